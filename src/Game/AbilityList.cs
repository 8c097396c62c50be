using System.Collections.Generic;
using Game.GameData;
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
        }

        public GenericAbilityGameData GenericAbilityData { get; private set; }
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

        public void Add(GenericAbility ability)
        {
            m_abilities.Add(ability);
        }

        public void Clear()
        {
            m_abilities.Clear();
        }
    }
}
