/*
 * Party-related helpers: a three-value holder, Roman numeral formatting, classification of party
 * members, a search for an equipped talking item, the auto-attack sprite, and the highest spell
 * level a character can cast. PartyManager and TalkingItemManager are singleton behaviours; the
 * other helpers are static.
 */
using System.Text;
using Game.UI;
using Onyx;
using UnityEngine;

namespace Game
{
    public class Tuple<T1, T2, T3>
    {
        public Tuple(T1 first, T2 second, T3 third)
        {
            First = first;
            Second = second;
            Third = third;
        }

        public T1 First { get; private set; }
        public T2 Second { get; private set; }
        public T3 Third { get; private set; }
    }

    public static class RomanNumeral
    {
        /// <summary>
        /// Paired by index with s_numerals and ordered from largest to smallest, with subtractive
        /// pairs such as 900 and 4 in between, so the greedy loop emits them.
        /// </summary>
        private static readonly int[] s_values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
        private static readonly string[] s_numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

        /// <summary>
        /// Greedy subtraction from the largest value down. For example, 14 takes X, leaving 4, then
        /// IV, giving "XIV". Zero or a negative value gives an empty string, and 4000 gives "MMMM".
        /// </summary>
        public static string Convert(int value)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < s_values.Length; ++i)
            {
                for (; value >= s_values[i]; value -= s_values[i])
                {
                    text.Append(s_numerals[i]);
                }
            }
            return text.ToString();
        }
    }

    public class PartyManager : SingletonBehavior<PartyManager>
    {
        public PartyMemberType GetPartyMemberType(CharacterStats stats)
        {
            // Summon is checked first, so stats that are both a summon and a party member count as
            // Summon.
            if (stats.IsPartySummon)
            {
                return PartyMemberType.Summon;
            }
            return stats.IsPartyMember ? PartyMemberType.Primary : PartyMemberType.None;
        }
    }

    public class TalkingItemManager : SingletonBehavior<TalkingItemManager>
    {
        /// <summary>
        /// The talking item among the character's weapons and trinket, or null.
        /// </summary>
        public Equippable GetTalkingItemEquippedBy(GameObject character)
        {
            Equipment equipment = character.GetComponent<Equipment>();
            if (equipment == null)
            {
                return null;
            }
            // The trinket slot is checked before any weapon, so a talking trinket is returned
            // ahead of a talking weapon.
            Equippable trinket = equipment.CurrentItems.GrimoireOrTrinket as Equippable;
            if (trinket != null && trinket.IsTalkingItem)
            {
                return trinket;
            }
            WeaponSet weaponSet;
            // Walks weapon sets from index 0 and stops at the first null set; within each set,
            // primary is checked before secondary.
            for (int i = 0; (weaponSet = equipment.GetWeaponSet(i)) != null; ++i)
            {
                foreach (Equippable weapon in new[] { weaponSet.PrimaryWeapon, weaponSet.SecondaryWeapon })
                {
                    if (weapon != null && weapon.IsTalkingItem)
                    {
                        return weapon;
                    }
                }
            }
            return null;
        }
    }

    public static class AutoAttackSettings
    {
        public static SpriteKey GetAbilityBarSprite(AutoAttackState state)
        {
            return new SpriteKey(UIAtlasManager.Instance.ActionBar, "ICO_ai_" + state.ToString().ToLowerInvariant());
        }
    }

    public static class SpellMax
    {
        /// <summary>
        /// A spellcaster gains a spell level every two character levels; others cast none.
        /// </summary>
        public static int GetMaxSpellLevel(CharacterStats stats)
        {
            foreach (var characterClass in stats.GetClasses())
            {
                if (characterClass.IsSpellcaster)
                {
                    // Integer division rounds down: level 1 gives 1, level 4 gives 2 and level 5
                    // gives 3. The first spellcasting class found ends the loop.
                    return (stats.Level + 1) / 2;
                }
            }
            return 0;
        }
    }
}
