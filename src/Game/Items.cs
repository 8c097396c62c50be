/*
 * Item types, equipment-related holders and per-character components for quickbar items and
 * hotkeys. Each Item receives a fresh GUID at construction and resolves its icon through the
 * item-icon dynamic atlas. Grimoire.Find reads the character's Equipment component, whose
 * GrimoireOrTrinket slot may hold either kind of item, and wraps the item only when it is flagged
 * as a grimoire.
 */
using System;
using System.Collections.Generic;
using Game.UI;
using UnityEngine;

namespace Game
{
    public class Item : IIcon
    {
        /// <summary>
        /// Generated per instance, so two Item objects built from the same data still have
        /// different IDs.
        /// </summary>
        private readonly Guid m_uniqueID = Guid.NewGuid();

        public string Icon;
        public int UiSlot;
        public bool IsQuestItem;

        public Guid GetUniqueID()
        {
            return m_uniqueID;
        }

        public SpriteKey GetSpriteIcon()
        {
            return UIAtlasManager.Instance.GetKeyForDynamicSprite(DynamicAtlasType.ItemIcons, Icon);
        }
    }

    public class Equippable : Item
    {
        public PermittedEquipmentSlot PermittedEquipmentSlot;
        public bool IsGrimoire;
        public bool IsTalkingItem;
    }

    public class Consumable : Item
    {
    }

    /// <summary>
    /// A character's grimoire: the grimoire item it has equipped.
    /// </summary>
    public class Grimoire
    {
        public Item AttachedItem { get; private set; }

        public static Grimoire Find(GameObject owner)
        {
            Equipment equipment = owner.GetComponent<Equipment>();
            // A missing Equipment component, or a slot item that isn't Equippable, yields null
            // here and so a null Grimoire.
            Equippable item = equipment != null ? equipment.CurrentItems.GrimoireOrTrinket as Equippable : null;
            // Returns a new wrapper on each call, so two calls for one owner give distinct
            // Grimoire objects around the same item.
            return item != null && item.IsGrimoire ? new Grimoire { AttachedItem = item } : null;
        }
    }

    public class QuickbarInventory : MonoBehaviour
    {
        private readonly List<Item> m_itemList = new List<Item>();

        public List<Item> ItemList
        {
            get { return m_itemList; }
        }

        /// <summary>
        /// Returning List's struct enumerator lets foreach run directly over the inventory.
        /// </summary>
        public List<Item>.Enumerator GetEnumerator()
        {
            return m_itemList.GetEnumerator();
        }
    }

    public class EquipmentSet
    {
        public Item GrimoireOrTrinket { get; set; }
    }

    public class WeaponSet
    {
        public Equippable PrimaryWeapon { get; set; }
        public Equippable SecondaryWeapon { get; set; }

        public bool IsEmpty()
        {
            return PrimaryWeapon == null && SecondaryWeapon == null;
        }
    }

    public class NPCInteraction : MonoBehaviour
    {
    }

    public class CharacterHotkeyBindings : MonoBehaviour
    {
        private readonly Dictionary<int, Guid> m_abilityHotkeys = new Dictionary<int, Guid>();

        // Ability IDs by hotkey.
        public Dictionary<int, Guid> AbilityHotkeys
        {
            get { return m_abilityHotkeys; }
        }
    }
}
