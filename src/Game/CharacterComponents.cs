/*
 * Provides the small components that sit next to CharacterStats on a character object. Health
 * turns its current value into a ratio against the max health of the stats on the same object.
 * Mover raises its started or stopped event only when its moving flag actually changes. Equipment
 * keeps weapon sets by index and raises its change event after each equip. The AI, party and empty
 * marker components give other code something to find on the object.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game
{
    public class Health : MonoBehaviour
    {
        public float CurrentHealth { get; set; }

        public float CurrentHealthRatio
        {
            // Divides by GetMaxHealth of the CharacterStats on the same object, so that component
            // must be present. A max health of 0 gives infinity or NaN rather than an exception.
            get { return CurrentHealth / GetComponent<CharacterStats>().GetMaxHealth(); }
        }
    }

    public class Mover : MonoBehaviour
    {
        [SerializeField]
        private float m_radius = 0.5f;
        private bool m_isMoving;
        private readonly OnyxEvent<Mover> m_onMovementStarted = new OnyxEvent<Mover>();
        private readonly OnyxEvent<Mover> m_onMovementStopped = new OnyxEvent<Mover>();

        public OnyxEvent<Mover> OnMovementStarted
        {
            get { return m_onMovementStarted; }
        }

        public OnyxEvent<Mover> OnMovementStopped
        {
            get { return m_onMovementStopped; }
        }

        public float Radius
        {
            get { return m_radius; }
        }

        public bool IsMoving
        {
            get { return m_isMoving; }
            set
            {
                // Setting the value it already has raises nothing. Going true, true, false raises
                // one started event and then one stopped event.
                if (value != m_isMoving)
                {
                    m_isMoving = value;
                    (value ? m_onMovementStarted : m_onMovementStopped).Raise(this);
                }
            }
        }
    }

    public class AIController : MonoBehaviour
    {
        private readonly AI.AIBehaviorStack m_behaviorStack = new AI.AIBehaviorStack();

        public AI.AIBehaviorStack BehaviorStack
        {
            get { return m_behaviorStack; }
        }
    }

    public class PartyMember : MonoBehaviour
    {
        public CharacterStats Stats
        {
            get { return GetComponent<CharacterStats>(); }
        }
    }

    public class ScaledContent : MonoBehaviour
    {
    }

    public class Destructible : MonoBehaviour
    {
    }

    public class AnimationAudioPlayer : MonoBehaviour
    {
    }

    /// <summary>
    /// An NPC's generated look. The look is the renderer's, so there is nothing to rebuild here.
    /// </summary>
    public class NPCAppearance : MonoBehaviour
    {
        public void OnValidate()
        {
        }

        public void Regenerate()
        {
        }
    }

    public class Equipment : MonoBehaviour
    {
        private readonly EquipmentSet m_currentItems = new EquipmentSet();
        private readonly System.Collections.Generic.List<WeaponSet> m_weaponSets = new System.Collections.Generic.List<WeaponSet>();

        public event Action OnEquipmentChanged;

        public EquipmentSet CurrentItems
        {
            get { return m_currentItems; }
        }

        // The weapon set at that index, or null.
        public WeaponSet GetWeaponSet(int index)
        {
            // Any index outside the list, including a negative one, returns null instead of
            // throwing.
            return index >= 0 && index < m_weaponSets.Count ? m_weaponSets[index] : null;
        }

        public void EquipWeaponSet(int index, Equippable primary, Equippable secondary)
        {
            // Grows the list up to the index. For example, equipping index 2 on an empty list
            // creates sets 0, 1 and 2, and sets 0 and 1 keep no weapons.
            while (m_weaponSets.Count <= index)
            {
                m_weaponSets.Add(new WeaponSet());
            }
            m_weaponSets[index].PrimaryWeapon = primary;
            m_weaponSets[index].SecondaryWeapon = secondary;
            // Raised after both weapons are stored, so handlers see the complete set.
            if (OnEquipmentChanged != null)
            {
                OnEquipmentChanged();
            }
        }
    }
}
