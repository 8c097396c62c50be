/*
 * Builds one group of ability bar buttons for the character picked by the parent selector. Each
 * public Add method reads the selected CharacterStats (ability list, equipment, quickbar
 * inventory, hotkey bindings, party role) and calls a private AddButton overload. That overload
 * gets a button from UIAbilityBar.Instance, records it in m_buttons, and sets its icon, action and
 * full alpha. Static predicate factories decide which abilities belong to the spell, modal,
 * class-pool and other groups. Clear hands the recorded buttons back to the bar's pool, or
 * destroys them when no bar instance exists, and also runs when the set is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.GameData;
using Onyx;
using Onyx.Accessibility;
using UnityEngine;

namespace Game.UI
{
	public class UIAbilityBarButtonSet : UIParentSelectorListener<CharacterStats>
	{
		[Tooltip("The object to parent clones to.")]
		public GameObject ParentObject;

		public Vector2 FramePadding = new Vector2(9, 9);

		public UIAbilityBarLeaderIcon LeaderIcon;
		public UISprite SetFramingBackground;

		public UISprite Divider;

		/// <summary>
		/// Shared by every set and cleared at the start of each AddAbilityButtons call. It holds
		/// the ability data already given a button in that call, but is only consulted when
		/// removeDuplicates is true.
		/// </summary>
		private static HashSet<GenericAbilityGameData> s_duplicateBuffer = new HashSet<GenericAbilityGameData>();
		/// <summary>
		/// Name, transform and button triples gathered when a sort key is supplied, so the new
		/// buttons can be reordered among their siblings once all have been created.
		/// </summary>
		private static List<Tuple<string, Transform, UIAbilityBarButton>> s_abilitySortBuffer = new List<Tuple<string, Transform, UIAbilityBarButton>>();


		/// <summary>
		/// Buttons created by this set, in creation order; GetButtonIndex and GetButtonByIndex
		/// index into this list.
		/// </summary>
		private List<UIAbilityBarButton> m_buttons = new List<UIAbilityBarButton>();

		public int ButtonCount
		{
			// Counts the transform's children, not the entries of m_buttons.
			get { return transform.childCount; }
		}

		public bool Active
		{
			// Uses activeSelf, so an inactive parent does not make this false.
			get { return ButtonCount > 0 && gameObject.activeSelf; }
		}

		public UIAbilityBarRow Owner { get; set; }

		protected override void OnyxDestroy()
		{
			// Returns the buttons to the pool before the base teardown runs.
			Clear();

			base.OnyxDestroy();
		}

		public void SetLeaderIcon(CharacterClassGameData characterClass, int spellLevel, UIAbilityBarLeaderIcon.Mode mode)
		{
			LeaderIcon.gameObject.SetActive(true);
			LeaderIcon.Set(characterClass, spellLevel, mode);
		}

		public void SetLeaderIcon(string sprite, string tooltip)
		{
			LeaderIcon.gameObject.SetActive(true);
			LeaderIcon.Set(sprite, tooltip);
		}

		public void HideLeaderIcon()
		{
			LeaderIcon.gameObject.SetActive(false);
		}

		public void SetDividerVisible(bool visible)
		{
			Divider.gameObject.SetActive(visible);
		}

		public void SetFrameBackgroundVisible(bool visible)
		{
			SetFramingBackground.gameObject.SetActive(visible);
		}

		public void Clear()
		{
			for (var i = 0; i < m_buttons.Count; ++i)
			{
				// Without the bar singleton there is no pool, so each button's object is destroyed
				// instead.
				if (UIAbilityBar.Instance)
				{
					UIAbilityBar.Instance.PoolButton(m_buttons[i]);
				}
				else
				{
					ResourceManager.DestroyGameObject(m_buttons[i].gameObject);
				}
			}

			m_buttons.Clear();
		}

		public void AddMiscButtons(bool isSummon)
		{
			AddAICustButton();
		}

		public void AddMiscPopoutButtons(bool isSummon)
		{
			// Summons get no weapon set, item, talk or talking-item buttons.
			if (!isSummon)
			{
				AddWeaponSetPopoutButton();
				AddItemsPopoutButton();
				AddTalkToButton();
				AddTalkToItemButton();
			}
		}

		public void AddMultiselectionMiscButtons()
		{
			AddAICustButton();
			AddCraftingButton();
		}

		public void AddWeaponSetPopoutButton()
		{
			var equipment = ParentSelector.SelectedObject.GetComponent<Equipment>();
			// Only a primary party member that has an Equipment component gets the weapon-set
			// popout.
			if (equipment && PartyManager.Instance.GetPartyMemberType(ParentSelector.SelectedObject) == PartyMemberType.Primary)
			{
				AddButton(AbilityBarButtonType.SubmenuWeaponSets);
			}
		}

		public void AddModalGroupPopoutButtons()
		{
			foreach (var group in CustomGameDataLookup.GetAllModalGroups())
			{
				var predicate = GetIsModalAbilityPredicate(group);

				var abilities = ParentSelector.SelectedObject.AbilityList.GetAbilities(predicate);

				// When AnyX(2) holds for the group's abilities, the whole group collapses into one
				// popout button. Otherwise its abilities are added inline, and only the first is
				// flagged as radio.
				if (abilities.AnyX(2))
				{
					AddModalGroupPopoutButton(group);
				}
				else
				{
					AddAbilityButtons(predicate, false, (button, index, ability) =>
					{
						button.SetIsRadio(index == 0);
					});
				}
			}

			// Modal abilities whose group equals ModalGroupGameData.Empty are added last, and
			// every one of them is marked radio.
			AddAbilityButtons(GetIsModalAbilityPredicate(ModalGroupGameData.Empty), false, (button, index, ability) =>
			{
				button.SetIsRadio(true);
			});
		}

		public void AddModalGroupPopoutButton(ModalGroupGameData modalGroup)
		{
			var modal = ParentSelector.SelectedObject.GetActiveModal(modalGroup);

			// With no active modal, the popout shows the first ability in the list that belongs to
			// the group. If none matches, modal stays null.
			if (modal == null)
			{
				for (int i = 0; i < ParentSelector.SelectedObject.AbilityList.Count; ++i)
				{
					var ability = ParentSelector.SelectedObject.AbilityList[i];
					if (ability.GenericAbilityData.IsModal && ability.GenericAbilityData.ModalGroup.Equals(modalGroup))
					{
						modal = ability;
						break;
					}
				}
			}

			AddButton(AbilityBarButtonType.SubmenuModalGroup, modal, modalGroup);
		}

		public void AddAICustButton()
		{
			// The AI customization button is left out while tactical mode is on.
			if (!TacticalModeManager.IsTacticalModeEnabled)
			{
				var button = AddButton(AbilityBarButtonType.SubmenuAIState, 
					new SpriteKey(UIAtlasManager.Instance.ActionBar, "ICO_ai_on"),
					null);
				button.SetIsRadio(false);
			}
		}

		public void AddCraftingButton()
		{
			var button = AddButton(AbilityBarButtonType.Crafting,
				new SpriteKey(UIAtlasManager.Instance.ActionBar, "ICO_crafting_on"),
				null);
			button.SetIsRadio(false);
		}

		public void AddEnchantingButton()
		{
			var button = AddButton(AbilityBarButtonType.Enchanting,
				new SpriteKey(UIAtlasManager.Instance.ActionBar, "ICO_enchanting_on"),
				null);
			button.SetIsRadio(false);
		}

		public void AddTalkToButton()
		{
			var npc = ComponentUtils.GetComponent<NPCInteraction>(ParentSelector.SelectedObject);
			if (npc)
			{
				var button = AddButton(AbilityBarButtonType.TalkTo);
				button.SetVisuals(new SpriteKey(UIAtlasManager.Instance.ActionBar, "ICO_talk"), UIInventoryBaseGridItem.GlowType.None);
			}
		}

		public void AddTalkToItemButton()
		{
			var talkingItem = TalkingItemManager.Instance.GetTalkingItemEquippedBy(ParentSelector.SelectedObject.gameObject);
			if (talkingItem != null)
			{
				var button = AddButton(AbilityBarButtonType.TalkToItem);
				button.SetVisuals(new SpriteKey(UIAtlasManager.Instance.ActionBar, "ICO_talk"),
					UIInventoryBaseGridItem.GlowType.None);
			}
		}

		public void AddAIToggles()
		{
			// Starts at AutoAttackState.Off and stops before the value 3, giving one AIState
			// button for each of the values 0, 1 and 2.
			for (var i = AutoAttackState.Off; (int)i < 3; ++i)
			{
				AddButton(AbilityBarButtonType.AIState, AutoAttackSettings.GetAbilityBarSprite(i), i);
			}
		}

		public void AddEditGrimoireButton()
		{
			var grimoire = Grimoire.Find(ParentSelector.SelectedObject.gameObject);

			if (grimoire != null)
			{
				var button = AddButton(AbilityBarButtonType.EditGrimoire, grimoire?.AttachedItem);
				button.SetVisuals(new SpriteKey(UIAtlasManager.Instance.ActionBar, "actionbar_edit_grimoire"), UIInventoryBaseGridItem.GlowType.None);
			}
		}

		public void AddEditChantsButton()
		{
			var button = AddButton(AbilityBarButtonType.EditChants);
			button.SetVisuals(new SpriteKey(UIAtlasManager.Instance.ActionBar, "actionbar_edit_chant"), UIInventoryBaseGridItem.GlowType.None);
		}

		public void AddItemsPopoutButton()
		{
			var button = AddButton(AbilityBarButtonType.SubmenuItems);
			button.SetVisuals(new SpriteKey(UIAtlasManager.Instance.ActionBar, "quickItems_S"), UIInventoryBaseGridItem.GlowType.None);
		}

		public void AddEmpowerButton()
		{
			var button = AddButton(AbilityBarButtonType.Empower);
			button.SetVisuals(new SpriteKey(UIAtlasManager.Instance.ActionBar, "EmpowerSpiral"), UIInventoryBaseGridItem.GlowType.None);
		}

		public void AddMartialClassPopoutButton(CharacterClassGameData characterClass)
		{
			var button = AddButton(AbilityBarButtonType.SubmenuClassPoolAbilities, null, characterClass);
			// The sprite name is built from the class's DebugName appended to
			// "actionBar_TallClass_".
			button.SetVisuals(new SpriteKey(UIAtlasManager.Instance.ActionBar, "actionBar_TallClass_" + characterClass.DebugName), UIInventoryBaseGridItem.GlowType.None);
		}

		public void AddAllSpellLevelPopoutButtons()
		{
			var list = ParentSelector.SelectedObject.AbilityList;
			var max = SpellMax.GetMaxSpellLevel(ParentSelector.SelectedObject);

			// Covers levels 1 to the maximum inclusive; a maximum of 0 adds nothing. A level gets
			// a popout only if at least one ability passes GetCanBeShownInSpellBar for it.
			for (int level = 1; level <= max; ++level)
			{
				var predicate = GetCanBeShownInSpellBar(level);

				if (list.HasAbility(predicate))
				{
					AddSpellLevelPopoutButton(level);
				}
			}
		}

		public void AddSpellLevelPopoutButton(int spellLevel)
		{
			AddButton(AbilityBarButtonType.SubmenuSpells, new SpriteKey(UIAtlasManager.Instance.ActionBar, "actionbar_spellcast_blank"), null, spellLevel, UIInventoryBaseGridItem.GlowType.None);
		}

		public static Predicate<GenericAbility> GetCanBeShownInSpellBar(int level)
		{
			// Non-passive, non-modal spells at exactly this level, excluding Second Wind instances
			// and abilities that come from equipment.
			return (ability) => ability.AbilityLevel == level && !IsAthleticsAbility(ability) && !ability.IsPassiveOrModal && ability.IsSpell && ability.EquippableOrigin == null;
		}

		public static Predicate<GenericAbility> GetIsSpell(CharacterClassGameData characterClass, int level)
		{
			return (ability) =>
			{
				// Also requires the given class. Through ShowOnSpellBar it excludes
				// accrued-resource and status-effect-granted abilities, which
				// GetCanBeShownInSpellBar keeps; unlike that predicate, it does not exclude Second
				// Wind.
				return ShowOnSpellBar(ability) && ability.AbilityLevel == level && ability.AbilityClass == characterClass && !ability.IsPassiveOrModal && ability.EquippableOrigin == null;
			};
		}
		public void AddChantsPopoutButton()
		{
			var button = AddButton(AbilityBarButtonType.SubmenuChants, new SpriteKey(UIAtlasManager.Instance.ActionBar, "ICO_roar"), null);
			button.SetIsRadio(false);
		}

		public void AddChantButtons()
		{
			// Chants are sorted by UiIndex through the sort key. The final sort pass resets the
			// radio flags, so only the chant with the lowest key stays radio.
			AddAbilityButtons((ability) => ability is Chant, (ability) => ((Chant)ability).UiIndex, false, ParentSelector.SelectedObject, (button, index, ability) =>
			{
				button.SetIsRadio(index == 0);
			});
		}

		public static Predicate<GenericAbility> GetIsModalAbilityPredicate()
		{
			// Any non-passive modal ability except chants, whatever its group.
			return (ability) => ability.GenericAbilityData.IsModal && !(ability is Chant) && !ability.GenericAbilityData.IsPassive;
		}

		public static Predicate<GenericAbility> GetIsModalAbilityPredicate(ModalGroupGameData group)
		{
			return (ability) => ability.GenericAbilityData.IsModal && ability.GenericAbilityData.ModalGroup.Equals(group) && !(ability is Chant) && !ability.GenericAbilityData.IsPassive;
		}

		public void AddWeaponSetButtons(int weaponSetIndex)
		{
			var equipment = ParentSelector.SelectedObject.GetComponent<Equipment>();
			// If the set is null, both buttons are added with empty icons and null weapons.
			var weaponSet = equipment.GetWeaponSet(weaponSetIndex);
			SpriteKey icon0 = SpriteKey.Empty;
			SpriteKey icon1 = SpriteKey.Empty;
			Equippable weapon0 = null;
			Equippable weapon1 = null;
			bool backgroundOnly = false;
			var icon0Bg = UIInventoryBaseGridItem.GlowType.None;
			var icon1Bg = UIInventoryBaseGridItem.GlowType.None;
			if (weaponSet != null)
			{
				if (weaponSet.IsEmpty())
				{
					// For an empty set, both halves show the unarmed icon and the weapons stay
					// null.
					var iconName = UIAtlasManager.Instance.GetKeyForDynamicSprite(DynamicAtlasType.ItemIcons, "unarmed_S");
					icon0 = iconName;
					icon1 = iconName;
				}
				else
				{
					weapon0 = weaponSet.PrimaryWeapon;
					if (weapon0 != null)
					{
						icon0 = weapon0.GetSpriteIcon();
						// A weapon allowed in both slots fills both halves. The second button
						// repeats its weapon, icon and glow and is then dimmed.
						backgroundOnly = weapon0.PermittedEquipmentSlot == PermittedEquipmentSlot.BothPrimaryAndSecondary;
						icon0Bg = UIInventoryBaseGridItem.GetGlowType(weapon0);
					}

					if (backgroundOnly)
					{
						weapon1 = weapon0;
						icon1 = icon0;
						icon1Bg = icon0Bg;
					}
					else if (weaponSet.SecondaryWeapon != null)
					{
						weapon1 = weaponSet.SecondaryWeapon;
						icon1 = weapon1.GetSpriteIcon();
						icon1Bg = UIInventoryBaseGridItem.GetGlowType(weapon1);
					}
				}
			}

			// Each set yields two buttons. The first hides its count label, and the second shows
			// the 1-based set number converted by RomanNumeral.Convert (index 0 passes 1).
			var button0 = AddButton(AbilityBarButtonType.WeaponSet, icon0, weapon0, weaponSetIndex, icon0Bg);
			button0.CountLabel.alpha = 0;
			var button1 = AddButton(AbilityBarButtonType.WeaponSet, icon1, weapon1, weaponSetIndex, icon1Bg);
			button1.CountLabel.text = RomanNumeral.Convert(weaponSetIndex + 1);
			button1.CountLabel.alpha = 1;

			if (backgroundOnly)
			{
				// Applied after AddButton, because AddButton resets alpha to 1.
				button1.SetAlpha(0.35f);
			}
		}

		public void AddCurrentCastButtons()
		{
			var controller = ComponentUtils.GetComponent<AIController>(ParentSelector.SelectedObject);
			if (controller != null)
			{
				// Retargeting is offered only when the character has an AIController.
				AddButton(AbilityBarButtonType.RetargetAbility);
			}
		}

		public static bool GetIsConsumableItem(Item item)
		{
			return item is Consumable;
		}

		public static bool GetIsEquipmentAbility(GenericAbility ability)
		{
			return !ability.GenericAbilityData.IsPassive && ability.EquippableOrigin != null;
		}

		public void AddGrimoireButtons()
		{
			// Grimoires are collected from the quickbar and the equipped slot, then sorted by
			// unique ID so their order does not depend on where they came from. Only the first is
			// marked radio.
			var grimoires = new List<Item>();

			var quickbarInvent = ComponentUtils.GetComponent<QuickbarInventory>(ParentSelector.SelectedObject);
			if (quickbarInvent != null)
			{
				foreach (var item in quickbarInvent)
				{
					var equippable = item as Equippable;
					if (equippable != null && equippable.IsGrimoire)
					{
						grimoires.Add(item);
					}
				}
			}

			var equip = ComponentUtils.GetComponent<Equipment>(ParentSelector.SelectedObject);
			if (equip != null && equip.CurrentItems.GrimoireOrTrinket != null)
			{
				grimoires.Add(equip.CurrentItems.GrimoireOrTrinket);
			}

			grimoires.Sort((a, b) => a.GetUniqueID().CompareTo(b.GetUniqueID()));

			for (var i = 0; i < grimoires.Count; ++i)
			{
				var button = AddButton(AbilityBarButtonType.Grimoire, grimoires[i]);
				button.SetIsRadio(i == 0);
			}
		}

		public static Predicate<GenericAbility> GetIsClassPoolAbilityPredicate(CharacterClassGameData characterClass, int level)
		{
			return (ability) => ability.GenericAbilityData.UsageType == CooldownType.ClassPowerPool && ability.AbilityLevel == level && ability.AbilityClass == characterClass && !ability.IsPassiveOrModal && ability.EquippableOrigin == null;
		}

		public static Predicate<GenericAbility> GetIsClassAccruedResourcePredicate(CharacterClassGameData characterClass, int level)
		{
			return (ability) => ability.GenericAbilityData.UsageType == CooldownType.ClassAccruedResource && ability.AbilityLevel == level && ability.AbilityClass == characterClass && !ability.IsPassiveOrModal && ability.EquippableOrigin == null;
		}

		public static Predicate<GenericAbility> GetIsOtherAbilityPredicate(CharacterStats stats)
		{
			// Keeps abilities that were not granted by a status effect, are neither passive nor
			// modal, do not come from equipment and are not Second Wind. Each must also use
			// cooldowns, have no class, or belong to a class the character lacks.
			return (ability) => ability.StatusEffectGrantingAbility == null && (ability.IsCooldownUsageType || DataObject.IsNullOrEmpty(ability.AbilityClass) || !stats.HasClass(ability.AbilityClass)) && !ability.IsPassiveOrModal && ability.EquippableOrigin == null && !IsAthleticsAbility(ability);
		}

		public static bool IsAthleticsAbility(GenericAbility ability)
		{
			return ability.IsInstanceOf(GlobalReferencesGameData.Instance.SecondWindAbility);
		}

		public static bool IsStolenAbility(GenericAbility ability)
		{
			return ability.StatusEffectGrantingAbility != null;
		}

		public void AddQuickItemButtons(Func<Item, bool> condition, AbilityBarButtonType action)
		{
			var quickbarInvent = ComponentUtils.GetComponent<QuickbarInventory>(ParentSelector.SelectedObject);
			if (quickbarInvent != null)
			{
				// Items are ordered by UiSlot. Null entries have a null key, so they sort first
				// and are then skipped.
				foreach (var item in quickbarInvent.ItemList.OrderBy(ii => ii?.UiSlot))
				{
					if (item != null && condition(item))
					{
						AddButton(action, item);
					}
				}
			}
		}

		public void AddAbilityButtons(Predicate<GenericAbility> condition, bool removeDuplicates = false, Action<UIAbilityBarButton, int, GenericAbility> setup = null, AbilityBarButtonType action = AbilityBarButtonType.CastAbility)
		{
			// Convenience form: no sort key, using the currently selected character.
			AddAbilityButtons(condition, null, removeDuplicates, ParentSelector.SelectedObject, setup, action);
		}

		public void AddAbilityButtons(Predicate<GenericAbility> condition, Func<GenericAbility, int> sortkey, bool removeDuplicates, CharacterStats stats, Action<UIAbilityBarButton, int, GenericAbility> setup = null, AbilityBarButtonType action = AbilityBarButtonType.CastAbility)
		{
			s_duplicateBuffer.Clear();
			s_abilitySortBuffer.Clear();

			var index = 0;
			for (int i = 0; i < stats.AbilityList.Abilities.Count; ++i)
			{
				var ability = stats.AbilityList.Abilities[i];
				if (ability != null && ability.IsVisibleOnUI)
				{
					// Automatically triggered abilities never get a button, even when the
					// condition passes.
					if (ability.TriggeredAutomatically)
					{
						continue;
					}

					if (condition.Invoke(ability))
					{
						// Duplicates are judged by shared GenericAbilityData, not by ability
						// instance.
						if (removeDuplicates && s_duplicateBuffer.Contains(ability.GenericAbilityData))
						{
							continue;
						}

						// Recorded on every match, but read only when removeDuplicates is true.
						s_duplicateBuffer.Add(ability.GenericAbilityData);

						var button = AddButton(action, ability);
						if (sortkey != null)
						{
							// The key is padded to three digits so string order matches numeric
							// order for keys 0 to 999. For example, key 7 becomes
							// "007.ActionBarButton" and sorts before "012.ActionBarButton".
							button.name = sortkey.Invoke(ability).ToStringInvariant("D3") + ".ActionBarButton";
							s_abilitySortBuffer.Add(new Tuple<string, Transform, UIAbilityBarButton>(button.name, button.transform, button));
						}
						if (setup != null)
						{
							setup.Invoke(button, index, ability);
							// index counts only buttons passed to setup, so the first matching
							// button receives 0.
							index++;
						}
					}
				}
			}

			if (sortkey != null && s_abilitySortBuffer.Count > 0)
			{
				// Walking the keys from high to low and moving each button to the front leaves the
				// lowest key first. For example, keys 003, 001 and 002 are moved as 003, 002, 001,
				// giving sibling order 001, 002, 003, and only the 001 button ends up radio.
				var sorted = s_abilitySortBuffer.OrderByDescending(tuple => tuple.First);

				for (int i = 0; i < sorted.Count(); ++i)
				{
					var item = sorted.ElementAt(i);
					item.Second.SetAsFirstSibling();
					item.Third.SetIsRadio(i == sorted.Count() - 1);
				}
			}
		}

		public void AddHotkeyButtons()
		{
			var stats = ParentSelector.SelectedObject;
			// GetOrAddComponent attaches bindings if they are missing. Only stored IDs that
			// resolve to a GenericAbility get a button, in the dictionary's key order.
			var hotkeys = ResourceManager.GetOrAddComponent<CharacterHotkeyBindings>(stats.gameObject);

			if (hotkeys)
			{
				if (hotkeys.AbilityHotkeys != null)
				{
					foreach (var hotkey in hotkeys.AbilityHotkeys.Keys)
					{
						var id = hotkeys.AbilityHotkeys[hotkey];
						if (OnyxObject.FindObjectByID(id) is GenericAbility ability)
						{
							AddButton(AbilityBarButtonType.CastAbility, ability);
						}
					}
				}
			}
		}

		private static bool ShowOnSpellBar(GenericAbility ability)
		{
			return ability != null && ability.IsSpell && !ability.GenericAbilityData.IsAccruedResourceUsageType && !ability.GenericAbilityData.IsPassive && ability.StatusEffectGrantingAbility == null;
		}

		private UIAbilityBarButton AddButton(AbilityBarButtonType action)
		{
			return AddButton(action, null, null, -1, UIInventoryBaseGridItem.GlowType.None);
		}

		private UIAbilityBarButton AddButton(AbilityBarButtonType action, Item target)
		{
			// The item serves as both icon and target, and its own glow type is used.
			return AddButton(action, target, target, -1, UIInventoryBaseGridItem.GetGlowType(target));
		}

		private UIAbilityBarButton AddButton(AbilityBarButtonType action, IIcon target)
		{
			return AddButton(action, target, target, -1, UIInventoryBaseGridItem.GlowType.None);
		}

		private UIAbilityBarButton AddButton(AbilityBarButtonType action, SpriteKey icon, object target)
		{
			return AddButton(action, icon, target, -1, UIInventoryBaseGridItem.GlowType.None);
		}

		private UIAbilityBarButton AddButton(AbilityBarButtonType action, IIcon icon, object target)
		{
			return AddButton(action, icon, target, -1, UIInventoryBaseGridItem.GlowType.None);
		}

		private UIAbilityBarButton AddButton(AbilityBarButtonType action, IIcon target, UIInventoryBaseGridItem.GlowType bgType)
		{
			return AddButton(action, target, target, -1, bgType);
		}

		private UIAbilityBarButton AddButton(AbilityBarButtonType action, IIcon icon, object target, int targetIndex, UIInventoryBaseGridItem.GlowType bgType)
		{
			// Allocation goes through the bar singleton, so unlike Clear, adding buttons requires
			// UIAbilityBar.Instance.
			var button = AllocateButton(action, target);
			button.Owner = this;
			m_buttons.Add(button);

			button.SetVisuals(icon, bgType);
			button.SetAction(action, target, targetIndex);
			// Restores full opacity so a reused button does not keep an earlier dimming.
			button.SetAlpha(1);

			return button;
		}

		private UIAbilityBarButton AddButton(AbilityBarButtonType action, SpriteKey icon, object target, int targetIndex, UIInventoryBaseGridItem.GlowType bgType)
		{
			var button = AllocateButton(action, target);
			button.Owner = this;
			m_buttons.Add(button);

			button.SetVisuals(icon, bgType);
			button.SetAction(action, target, targetIndex);
			button.SetAlpha(1);

			return button;
		}

		private UIAbilityBarButton AllocateButton(AbilityBarButtonType action, object target)
		{
			return UIAbilityBar.Instance.AllocateButton(this, action, target);
		}

		public void RefreshHotkeys()
		{
			foreach (var button in m_buttons)
			{
				button.RefreshHotkey();
			}
		}

		public int GetButtonIndex(UIAbilityBarButton button)
		{
			for (int i = 0; i < m_buttons.Count; ++i)
			{
				if (button == m_buttons[i])
				{
					return i;
				}
			}

			// Returned when the button was not created by this set.
			return -1;
		}

		public UIAbilityBarButton GetButtonByIndex(int index)
		{
			// Returns null for an index past the end or for a button whose own object is inactive.
			if (index < m_buttons.Count && m_buttons[index].gameObject.activeSelf)
			{
				return m_buttons[index];
			}

			return null;
		}

	}
}
