/*
 * Turns ability game data into abilities that a character owns, and keeps them in a per-character
 * list. Each ability reads its class, level, usage and visibility straight from its data, so a
 * change in the data shows through at once. The list keeps abilities in the order they were added
 * and registers each one with OnyxObject under its ID. Clear unregisters every ID before it
 * empties the list. The predicate lookups filter that same list.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Game.UI;
using Onyx;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// An ability that a character has, made from its ability data.
    /// </summary>
    public class GenericAbility : IIcon
    {
        public GenericAbility(GenericAbilityGameData data)
        {
            GenericAbilityData = data;
            // Each instance gets a new Guid, so two abilities built from the same data have
            // different IDs but still both pass IsInstanceOf for that data.
            ID = Guid.NewGuid();
        }

        public Guid ID { get; private set; }

        public GenericAbilityGameData GenericAbilityData { get; private set; }

        // The item that grants this ability, or null.
        public Equippable EquippableOrigin { get; set; }

        // The ability whose status effect granted this one, or null.
        public GenericAbility StatusEffectGrantingAbility { get; set; }

        // A modal ability that is switched on.
        public bool IsActivated { get; set; }

        public CharacterClassGameData AbilityClass
        {
            get { return GenericAbilityData.Class; }
        }

        public int AbilityLevel
        {
            get { return GenericAbilityData.Level; }
        }

        public bool IsPassiveOrModal
        {
            // True when the data marks the ability as either passive or modal; the two flags are
            // not told apart here.
            get { return GenericAbilityData.IsPassive || GenericAbilityData.IsModal; }
        }

        public bool IsSpell
        {
            get { return GenericAbilityData.IsSpell; }
        }

        public bool IsCooldownUsageType
        {
            get { return GenericAbilityData.UsageType == CooldownType.Cooldown; }
        }

        public bool IsVisibleOnUI
        {
            get { return !GenericAbilityData.HideFromUI; }
        }

        public bool TriggeredAutomatically
        {
            get { return GenericAbilityData.TriggeredAutomatically; }
        }

        public bool IsInstanceOf(GenericAbilityGameData abilityData)
        {
            // Compares the game data with Equals, not the ID, so every ability built from one data
            // object matches it.
            return GenericAbilityData.Equals(abilityData);
        }

        public SpriteKey GetSpriteIcon()
        {
            // The sprite comes from the action bar atlas of UIAtlasManager.Instance, so a
            // UIAtlasManager must already be set up when the icon is asked for.
            return new SpriteKey(UIAtlasManager.Instance.ActionBar, GenericAbilityData.Icon);
        }
    }

    public class Chant : GenericAbility
    {
        public Chant(GenericAbilityGameData data) : base(data)
        {
        }

        public int UiIndex { get; set; }
    }

    /// <summary>
    /// A character's abilities, in list order.
    /// </summary>
    public class AbilityList : MonoBehaviour
    {
        private readonly List<GenericAbility> m_abilities = new List<GenericAbility>();

        public List<GenericAbility> Abilities
        {
            get { return m_abilities; }
        }

        public int Count
        {
            get { return m_abilities.Count; }
        }

        public GenericAbility this[int index]
        {
            get { return m_abilities[index]; }
        }

        public IEnumerable<GenericAbility> GetAbilities(Predicate<GenericAbility> predicate)
        {
            // FindAll returns a new list, so adding to or removing from the result does not change
            // the character's abilities.
            return m_abilities.FindAll(predicate);
        }

        public bool HasAbility(Predicate<GenericAbility> predicate)
        {
            return m_abilities.Exists(predicate);
        }

        public void Add(GenericAbility ability)
        {
            m_abilities.Add(ability);
            // Add does not check for duplicates: the same ability added twice appears twice in the
            // list and is registered twice under one ID.
            OnyxObject.Register(ability.ID, ability);
        }

        public void Clear()
        {
            // The IDs are read from the list, so unregistering has to come before the list is
            // cleared.
            m_abilities.ForEach(ability => OnyxObject.Unregister(ability.ID));
            m_abilities.Clear();
        }
    }
}
