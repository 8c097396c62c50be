/*
 * Defines the ability bar's button kinds and the button component itself. A button holds what it
 * does as an action, a target object and an index, all set together by SetAction, and shows an
 * icon and glow through SetVisuals. To show a hotkey, it finds the selected character through the
 * nearest UIParentSelector above it. The leader icon builds its sprite name and tooltip from a
 * character class and a spell level.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// UIAbilityBar chooses the component by these names: SubmenuSpells gets the spells submenu
	/// button, and any other name starting with Submenu gets the plain submenu button.
	/// </summary>
	public enum AbilityBarButtonType
	{
		CastAbility,
		AIState,
		SubmenuAIState,
		SubmenuWeaponSets,
		SubmenuModalGroup,
		SubmenuClassPoolAbilities,
		SubmenuSpells,
		SubmenuChants,
		SubmenuItems,
		WeaponSet,
		Grimoire,
		Crafting,
		Enchanting,
		TalkTo,
		TalkToItem,
		EditGrimoire,
		EditChants,
		Empower,
		RetargetAbility
	}

	public class UIInventoryBaseGridItem
	{
		public enum GlowType
		{
			None,
			QuestItem
		}

		/// <summary>
		/// A null item gets no glow.
		/// </summary>
		public static GlowType GetGlowType(Item item)
		{
			return item != null && item.IsQuestItem ? GlowType.QuestItem : GlowType.None;
		}
	}

	/// <summary>
	/// One button of the ability bar: its icon, glow, labels, and what it does.
	/// </summary>
	public class UIAbilityBarButton : UIParentSelectorListener<CharacterStats>
	{
		protected int m_targetIndex;

		public UISprite Icon;
		public UILabel CountLabel;
		public UILabel HotkeyLabel;

		public UIAbilityBarButtonSet Owner { get; set; }

		public AbilityBarButtonType Action { get; private set; }

		public object Target { get; private set; }

		public UIInventoryBaseGridItem.GlowType Glow { get; private set; }

		public bool IsRadio { get; private set; }

		public void SetIsRadio(bool isRadio)
		{
			IsRadio = isRadio;
		}

		public void SetVisuals(SpriteKey icon, UIInventoryBaseGridItem.GlowType bgType)
		{
			icon.CopyDataToSprite(Icon);
			Glow = bgType;
		}

		public void SetVisuals(IIcon icon, UIInventoryBaseGridItem.GlowType bgType)
		{
			// A null icon clears the sprite by copying an empty key, which has no atlas and no
			// name.
			SetVisuals(icon != null ? icon.GetSpriteIcon() : SpriteKey.Empty, bgType);
		}

		public void SetAction(AbilityBarButtonType action, object target, int targetIndex)
		{
			Action = action;
			Target = target;
			m_targetIndex = targetIndex;
		}

		public void SetAlpha(float alpha)
		{
			Icon.alpha = alpha;
		}

		/// <summary>
		/// Shows the hotkey that the selected character bound to this button's ability, if any.
		/// </summary>
		public void RefreshHotkey()
		{
			HotkeyLabel.text = string.Empty;
			GenericAbility ability = Target as GenericAbility;
			// Without a parent selector or a selected character, hotkeys is null and the label
			// stays empty.
			CharacterHotkeyBindings hotkeys = ParentSelector != null && ParentSelector.SelectedObject != null ? ParentSelector.SelectedObject.GetComponent<CharacterHotkeyBindings>() : null;
			if (ability != null && hotkeys != null)
			{
				// Every binding is checked, so if several keys map to the ability, the last one
				// found is shown.
				foreach (var hotkey in hotkeys.AbilityHotkeys)
				{
					if (hotkey.Value == ability.ID)
					{
						// The key is written as plain decimal digits using the invariant culture.
						HotkeyLabel.text = hotkey.Key.ToStringInvariant("D");
					}
				}
			}
		}
	}

	public class UIAbilityBarSubmenuButton : UIAbilityBarButton
	{
	}

	public class UIAbilityBarRow
	{
	}

	/// <summary>
	/// The icon at the head of a button set.
	/// </summary>
	public class UIAbilityBarLeaderIcon : MonoBehaviour
	{
		public enum Mode
		{
			Spells,
			Abilities
		}

		public UISprite Icon;

		public string Tooltip { get; private set; }

		public void Set(CharacterClassGameData characterClass, int spellLevel, Mode mode)
		{
			// Example: mode Spells and class DebugName Wizard give sprite
			// "actionBar_Spells_Wizard". The spell level enters only the tooltip, after the class
			// name and a space.
			Set("actionBar_" + mode + "_" + characterClass.DebugName, characterClass.DebugName + " " + RomanNumeral.Convert(spellLevel));
		}

		public void Set(string sprite, string tooltip)
		{
			new SpriteKey(UIAtlasManager.Instance.ActionBar, sprite).CopyDataToSprite(Icon);
			Tooltip = tooltip;
		}
	}
}
