/*
 * Keeps the list of status effects on one character and folds those of a requested type into a
 * single stat value. Applying or clearing an effect raises OnStatusEffectsChanged so listeners can
 * refresh, and each query scans the whole list. Types in s_multiplierTypes fold by product
 * starting from 1, all others by sum starting from 0. The overload taking a base value applies the
 * folded result to that base in the same way.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The status effects active on a character. Effects of one type combine: multipliers by product,
    /// the rest by sum.
    /// </summary>
    public class StatusEffectManager : MonoBehaviour
    {
        /// <summary>
        /// Membership here decides both the starting value and the combining rule in both
        /// CalculateValueForStat overloads.
        /// </summary>
        private static readonly HashSet<StatusEffectType> s_multiplierTypes = new HashSet<StatusEffectType>
        {
            StatusEffectType.MaxHealthMultiplier,
            StatusEffectType.InjuryMaxHealthMultiplier,
            StatusEffectType.HealthRechargeRateMultiplier,
            StatusEffectType.ChanterPhraseAoEMult
        };

        /// <summary>
        /// Duplicates are allowed: the same instance applied twice counts twice, and Remove clears
        /// one occurrence at a time.
        /// </summary>
        private readonly List<StatusEffectInstance> m_statusEffects = new List<StatusEffectInstance>();
        private readonly OnyxEvent m_onStatusEffectsChanged = new OnyxEvent();

        public ReadOnlyCollection<StatusEffectInstance> StatusEffects
        {
            // A read-only view over the live list, so later changes show through it.
            get { return m_statusEffects.AsReadOnly(); }
        }

        public OnyxEvent OnStatusEffectsChanged
        {
            get { return m_onStatusEffectsChanged; }
        }

        public void ApplyStatusEffect(StatusEffectInstance effect)
        {
            m_statusEffects.Add(effect);
            m_onStatusEffectsChanged.Raise();
        }

        public void ClearStatusEffect(StatusEffectInstance effect)
        {
            // Nothing is raised when the effect was not present.
            if (m_statusEffects.Remove(effect))
            {
                m_onStatusEffectsChanged.Raise();
            }
        }

        public bool HasStatusEffectByType(StatusEffectType type)
        {
            return m_statusEffects.Exists(effect => effect.GameData.StatusEffectType == type);
        }

        public bool HasStatusEffect(AfflictionGameData affliction)
        {
            // The static Equals accepts nulls, so passing null finds effects applied without an
            // affliction.
            return m_statusEffects.Exists(effect => Equals(effect.Affliction, affliction));
        }

        public bool HasStatusEffectWithKeyword(KeywordGameData keyword)
        {
            return m_statusEffects.Exists(effect => effect.GameData.Keywords.Contains(keyword));
        }

        public float CalculateValueForStat(StatusEffectType type, StatBreakdown breakdown)
        {
            bool multiplier = s_multiplierTypes.Contains(type);
            // With no matching effects the result is the starting value: 1 for a multiplier, 0
            // otherwise.
            float value = multiplier ? 1.0f : 0.0f;
            foreach (StatusEffectInstance effect in m_statusEffects)
            {
                if (effect.GameData.StatusEffectType == type)
                {
                    float effectValue = effect.CalculateValue(breakdown);
                    // Example: two MaxHealthMultiplier effects of 1.2 and 0.5 give 1 * 1.2 * 0.5 =
                    // 0.6, while two additive effects of 3 and -1 give 0 + 3 - 1 = 2.
                    value = multiplier ? value * effectValue : value + effectValue;
                    // Each contributing effect is recorded under its DebugName with its own value,
                    // not the running total.
                    StatBreakdown.AddEntry(breakdown, effect.GameData.DebugName, effectValue);
                }
            }
            return value;
        }

        public float CalculateValueForStat(float baseValue, StatusEffectType type, StatBreakdown breakdown)
        {
            float value = CalculateValueForStat(type, breakdown);
            // Continuing the example, a base of 100 gives 100 * 0.6 = 60 for the multiplier and
            // 100 + 2 = 102 for the sum.
            return s_multiplierTypes.Contains(type) ? baseValue * value : baseValue + value;
        }
    }

    public class StatusEffectInstance
    {
        public StatusEffectInstance(StatusEffectGameData gameData, AfflictionGameData affliction = null)
        {
            GameData = gameData;
            Affliction = affliction;
        }

        public StatusEffectGameData GameData { get; private set; }

        // The affliction that applied this effect, or null.
        public AfflictionGameData Affliction { get; private set; }

        public float CalculateValue(StatBreakdown breakdown)
        {
            // The breakdown is not used here; the value is the flat one from the game data.
            return GameData.Value;
        }
    }
}
