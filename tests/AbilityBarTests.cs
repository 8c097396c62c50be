/*
 * Exercises the ability bar's button set in a scene built anew for each test: a game state, a bar
 * with its managers under a selector, and a set that is activated only once its parts are in
 * place, with a companion holding equipment as the selected character. Each test fills the set
 * through Add calls, reads the buttons back by index and checks action, target, icon, label and
 * radio state. Clear between phases shows that buttons are pooled and reset before reuse. Dispose
 * clears the scene and the static tactical-mode flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Game.GameData;
using Game.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class AbilityBarTests : IDisposable
    {
        /// <summary>
        /// A field initializer, so the selector exists before the constructor body, which hangs the
        /// bar and the set under it.
        /// </summary>
        private readonly UIParentSelector<CharacterStats> m_selector = Scene.Add<UIParentSelector<CharacterStats>>("hud");
        private readonly UIAbilityBarButtonSet m_set;
        private readonly CharacterStats m_companion;

        /// <summary>
        /// xUnit creates a fresh instance, and so this whole scene, for every test.
        /// </summary>
        public AbilityBarTests()
        {
            Scene.Add<GameState>("game state");
            GameObject bar = Scene.Add<UIAbilityBar>("bar").gameObject;
            bar.AddComponent<UIAtlasManager>();
            bar.AddComponent<PartyManager>();
            bar.AddComponent<TalkingItemManager>();
            bar.transform.SetParent(m_selector.transform);
            GameObject set = new GameObject("set");
            // Deactivating first means the set's Awake and OnEnable wait for SetActive(true)
            // below, after ParentObject, the leader icon, divider, frame and parent are in place.
            set.SetActive(false);
            m_set = set.AddComponent<UIAbilityBarButtonSet>();
            m_set.ParentObject = set;
            m_set.LeaderIcon = Scene.Add<UIAbilityBarLeaderIcon>("leader");
            m_set.LeaderIcon.Icon = m_set.LeaderIcon.gameObject.AddComponent<UISprite>();
            m_set.Divider = Scene.Add<UISprite>("divider");
            m_set.SetFramingBackground = Scene.Add<UISprite>("frame");
            set.transform.SetParent(m_selector.transform);
            // Parenting happens before activation, so when the set wakes, its transform already
            // sits under the selector.
            set.SetActive(true);
            // The companion gets an Equipment component in its setup callback, which the
            // weapon-set, talking-item and grimoire checks rely on.
            m_companion = Scene.Character("Companion", true, stats => stats.gameObject.AddComponent<Equipment>());
            m_selector.SelectedObject = m_companion;
        }

        /// <summary>
        /// Tactical mode is a static flag and would otherwise carry into the next test.
        /// </summary>
        public void Dispose()
        {
            TacticalModeManager.IsTacticalModeEnabled = false;
            Scene.Clear();
        }

        /// <summary>
        /// Relies on GetButtonByIndex giving null one past the last button, as SetChromeAndTeardown
        /// asserts; an empty set yields an empty list.
        /// </summary>
        private List<UIAbilityBarButton> Buttons()
        {
            List<UIAbilityBarButton> buttons = new List<UIAbilityBarButton>();
            for (int i = 0; m_set.GetButtonByIndex(i) != null; ++i)
            {
                buttons.Add(m_set.GetButtonByIndex(i));
            }
            return buttons;
        }

        private string Actions()
        {
            return string.Join(",", Buttons().Select(button => button.Action));
        }

        [Fact]
        public void MiscAndPopoutButtonsFollowTheCharacter()
        {
            m_set.AddMiscButtons(false);
            m_set.AddMiscPopoutButtons(false);
            // With the flag false, the AI-state, weapon-set and item submenus appear, and the
            // first shows the AI-on icon.
            Assert.Equal("SubmenuAIState,SubmenuWeaponSets,SubmenuItems", Actions());
            Assert.Equal("ICO_ai_on", m_set.GetButtonByIndex(0).Icon.spriteName);

            m_set.Clear();
            // Tactical mode, an NPCInteraction component and a talking trinket are all set before
            // the second fill; after it the AI submenu is gone and TalkTo and TalkToItem appear.
            TacticalModeManager.IsTacticalModeEnabled = true;
            m_companion.gameObject.AddComponent<NPCInteraction>();
            m_companion.GetComponent<Equipment>().CurrentItems.GrimoireOrTrinket = new Equippable { IsTalkingItem = true };
            m_set.AddMultiselectionMiscButtons();
            // With true the popout call adds nothing after the Crafting button; the call with
            // false adds the rest.
            m_set.AddMiscPopoutButtons(true);
            Assert.Equal("Crafting", Actions());
            m_set.AddMiscPopoutButtons(false);
            Assert.Equal("Crafting,SubmenuWeaponSets,SubmenuItems,TalkTo,TalkToItem", Actions());
        }

        [Fact]
        public void TwoHandedWeaponFillsBothHalvesAndDimsTheSecond()
        {
            // The sword may take both hands, so weapon set 1 shows it on both halves.
            Equippable sword = new Equippable { Icon = "greatsword", PermittedEquipmentSlot = PermittedEquipmentSlot.BothPrimaryAndSecondary };
            m_companion.GetComponent<Equipment>().EquipWeaponSet(1, sword, null);
            m_set.AddCraftingButton();
            m_set.AddWeaponSetButtons(0);
            m_set.AddWeaponSetButtons(1);
            List<UIAbilityBarButton> buttons = Buttons();
            // Skip(1) passes over the crafting button; set 0 holds nothing, so its two halves have
            // no target and the unarmed icon.
            Assert.Equal(new object[] { null, null, sword, sword }, buttons.Skip(1).Select(button => button.Target));
            Assert.Equal("unarmed_S,unarmed_S,greatsword,greatsword", string.Join(",", buttons.Skip(1).Select(button => button.Icon.spriteName)));
            // Only the fifth button, the second half of the two-handed set, is dimmed to 0.35.
            Assert.Equal(new[] { 1f, 1f, 1f, 1f, 0.35f }, buttons.Select(button => button.Icon.alpha));
            // Buttons 3 and 4 are set 1's halves: the numeral II shows on the second half at alpha
            // 1, while the label on the first half is hidden at alpha 0.
            Assert.Equal(("II", 0f, 1f), (buttons[4].CountLabel.text, buttons[3].CountLabel.alpha, buttons[4].CountLabel.alpha));

            m_set.Clear();
            Assert.Equal(0, m_set.ButtonCount);
            m_set.AddWeaponSetButtons(0);
            // Clear hands buttons back for reuse: the first button after it is the same object as
            // before, and the dimming is gone from the second.
            Assert.Same(buttons[0], m_set.GetButtonByIndex(0));
            Assert.Equal(1f, m_set.GetButtonByIndex(1).Icon.alpha);
        }

        [Fact]
        public void ModalGroupsCollapseFromTwoAbilitiesAndOthersAreRadios()
        {
            // Group 0 collapses into a single submenu with the guard icon, while Focus stays a
            // plain cast button and is a radio.
            m_set.AddModalGroupPopoutButtons();
            Assert.Equal("SubmenuModalGroup,CastAbility", Actions());
            Assert.Equal(GameDataFile.Data.ModalGroups[0], Buttons()[0].Target);
            Assert.Equal("ICO_guard", Buttons()[0].Icon.spriteName);
            Assert.Equal("Focus", ((GenericAbility)Buttons()[1].Target).GenericAbilityData.DebugName);
            Assert.True(Buttons()[1].IsRadio);

            m_set.Clear();
            // With StrikeStance active, the group's button shows the strike icon instead of the
            // guard one.
            m_companion.AbilityList.Abilities.Find(ability => ability.GenericAbilityData.DebugName == "StrikeStance").IsActivated = true;
            m_set.AddModalGroupPopoutButton(GameDataFile.Data.ModalGroups[0]);
            Assert.Equal("ICO_strike", Buttons()[0].Icon.spriteName);
        }

        [Fact]
        public void PooledButtonsComeBackWithoutTheirLastNumeralOrRadio()
        {
            // The modal fill leaves a radio button in the pool; the empower button drawn from it
            // must not still be a radio.
            m_set.AddModalGroupPopoutButtons();
            m_set.Clear();
            m_set.AddEmpowerButton();
            Assert.False(Buttons()[0].IsRadio);

            m_set.Clear();
            // Weapon-set buttons leave a numeral and a hidden label behind; the AI toggles taken
            // from the pool must show none of it.
            m_set.AddWeaponSetButtons(0);
            m_set.AddWeaponSetButtons(1);
            m_set.Clear();
            m_set.AddAIToggles();
            Assert.All(Buttons(), button => Assert.Equal((string.Empty, 1f, false), (button.CountLabel.text, button.CountLabel.alpha, button.IsRadio)));
        }

        [Fact]
        public void SortKeysPutTheSmallestFirstAsTheRadioAndDuplicatesDrop()
        {
            // The three chants share one data object and differ only in UiIndex; the two added
            // after them are hidden from the UI or triggered automatically and get no button.
            GenericAbilityGameData data = new GenericAbilityGameData { ID = Guid.NewGuid(), Icon = "chant" };
            foreach (int uiIndex in new[] { 12, 7, 30 })
            {
                m_companion.AbilityList.Add(new Chant(data) { UiIndex = uiIndex });
            }
            m_companion.AbilityList.Add(new Chant(new GenericAbilityGameData { ID = Guid.NewGuid(), HideFromUI = true }));
            m_companion.AbilityList.Add(new Chant(new GenericAbilityGameData { ID = Guid.NewGuid(), TriggeredAutomatically = true }));
            m_set.AddChantButtons();
            // Buttons are named by their UiIndex padded to three digits and come out as 7, 12, 30,
            // not in the order 12, 7, 30 in which they were added.
            Assert.Equal("007.ActionBarButton,012.ActionBarButton,030.ActionBarButton", string.Join(",", Enumerable.Range(0, 3).Select(i => m_set.transform.GetComponentsInChildren<UIAbilityBarButton>()[i].name)));
            // Only the smallest key, 7, is the radio.
            Assert.Equal(new[] { true, false, false }, m_set.transform.GetComponentsInChildren<UIAbilityBarButton>().Select(button => button.IsRadio));

            m_set.Clear();
            // With the second argument true, the three chants sharing data give a single button.
            m_set.AddAbilityButtons(ability => ability is Chant, true);
            Assert.Single(Buttons());
        }

        [Fact]
        public void SpellLevelsHotkeysGrimoiresAndQuickItems()
        {
            // Sets the companion's m_level to 3; at that level two spell-level popouts appear, the
            // second of the submenu subtype.
            Scene.Set(m_companion, "m_level", 3);
            m_set.AddAllSpellLevelPopoutButtons();
            Assert.Equal("SubmenuSpells,SubmenuSpells", Actions());
            Assert.IsType<UIAbilityBarButtonSubmenuSpells>(Buttons()[1]);

            m_set.Clear();
            CharacterHotkeyBindings hotkeys = m_companion.gameObject.AddComponent<CharacterHotkeyBindings>();
            // Slot 1 holds the companion's first ability; slot 2 holds an ID no ability has and
            // gives no button, so one button labelled 1 remains.
            hotkeys.AbilityHotkeys[1] = m_companion.AbilityList[0].ID;
            hotkeys.AbilityHotkeys[2] = Guid.NewGuid();
            m_set.AddHotkeyButtons();
            m_set.RefreshHotkeys();
            Assert.Equal("1", Assert.Single(Buttons()).HotkeyLabel.text);

            m_set.Clear();
            QuickbarInventory quickbar = m_companion.gameObject.AddComponent<QuickbarInventory>();
            // Grimoires 0 and 2 sit in the quickbar and grimoire 1 is equipped; the potion and a
            // null entry fill the rest of the list.
            Equippable[] grimoires = { new Equippable { IsGrimoire = true }, new Equippable { IsGrimoire = true }, new Equippable { IsGrimoire = true, UiSlot = 5 } };
            Consumable potion = new Consumable { UiSlot = 1 };
            quickbar.ItemList.AddRange(new Item[] { grimoires[2], potion, null, grimoires[0] });
            m_companion.GetComponent<Equipment>().CurrentItems.GrimoireOrTrinket = grimoires[1];
            m_set.AddGrimoireButtons();
            // Grimoire buttons cover the equipped one and those in the quickbar alike, ordered by
            // unique ID.
            Assert.Equal(grimoires.OrderBy(item => item.GetUniqueID()), Buttons().Select(button => button.Target));
            m_set.Clear();
            m_set.AddQuickItemButtons(item => true, AbilityBarButtonType.CastAbility);
            // The buttons come out as grimoire 0 (no slot set), the potion (slot 1) and grimoire 2
            // (slot 5), not in list order; the null entry gives no button, and neither does the
            // equipped grimoire, which is not in the list.
            Assert.Equal(new Item[] { grimoires[0], potion, grimoires[2] }, Buttons().Select(button => button.Target));
        }

        [Fact]
        public void SetChromeAndTeardown()
        {
            // Class 1 at level 2 in Spells mode gives the Wizard spells sprite and a tooltip with
            // the level written as II.
            m_set.SetLeaderIcon(GameDataFile.Data.Classes[1], 2, UIAbilityBarLeaderIcon.Mode.Spells);
            Assert.Equal(("actionBar_Spells_Wizard", "Wizard II"), (m_set.LeaderIcon.Icon.spriteName, m_set.LeaderIcon.Tooltip));
            m_set.SetDividerVisible(false);
            Assert.False(m_set.Divider.gameObject.activeSelf);
            // A set with no buttons reports itself inactive; adding two buttons makes it active.
            Assert.False(m_set.Active);
            m_set.AddEmpowerButton();
            m_set.AddEditChantsButton();
            Assert.True(m_set.Active);
            // GetButtonIndex undoes GetButtonByIndex; index 2, past the two buttons, gives null.
            Assert.Equal(1, m_set.GetButtonIndex(m_set.GetButtonByIndex(1)));
            Assert.Null(m_set.GetButtonByIndex(2));

            // Destroying a set hands its buttons back to the bar; with the bar gone they are destroyed.
            UIAbilityBarButton pooled = m_set.GetButtonByIndex(0);
            UnityEngine.Object.Destroy(m_set.gameObject);
            Assert.True(pooled);
            UIAbilityBarButtonSet other = Scene.Add<UIAbilityBarButtonSet>("other");
            other.ParentObject = other.gameObject;
            other.AddEmpowerButton();
            // The bar goes first, so the later destroy of the other set finds no bar to hand
            // buttons to; by then pooled is destroyed too.
            UnityEngine.Object.Destroy(UIAbilityBar.Instance.gameObject);
            UnityEngine.Object.Destroy(other.gameObject);
            Assert.False(pooled);
        }

        [Fact]
        public void SpellCountersShowEachSpellcasterClassAndHideTheRest()
        {
            m_set.AddSpellLevelPopoutButton(1);
            UIAbilityBarButtonSubmenuSpells spells = (UIAbilityBarButtonSubmenuSpells)m_set.GetButtonByIndex(0);
            // Advances one 0.1-second frame so the counters refresh before they are read.
            Scene.Frame(0.1f);
            // Of the three counters, the first two show, one for each of the companion's
            // spellcaster classes, and the third stays hidden.
            Assert.Equal(new[] { true, true, false }, spells.Counters.Select(counter => counter.activeSelf));
            Assert.Equal(new[] { "2", "0" }, spells.Labels.Take(2).Select(label => label.text));
            // The first counter uses the Wizard nugget sprite and a label colour of (0.4, 0.6, 1).
            Assert.Equal(("tab_nugget_Wizard", new Color(0.4f, 0.6f, 1f)), (((UISprite)spells.Backgrounds[0]).spriteName, spells.Labels[0].color));

            // Selecting an enemy hides every counter at once, with no frame in between.
            m_selector.SelectedObject = Scene.Character("Bandit", false);
            Assert.All(spells.Counters, counter => Assert.False(counter.activeSelf));
            m_selector.SelectedObject = m_companion;
            // After reselecting the companion, dropping its level to 0 and running a frame sets
            // the first label to 0.
            Scene.Set(m_companion, "m_level", 0);
            Scene.Frame(0.1f);
            Assert.Equal("0", spells.Labels[0].text);
        }
    }
}
