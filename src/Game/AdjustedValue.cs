using System.Collections.Generic;
using System.Globalization;
using Game.GameData;

namespace Game
{
    /// <summary>
    /// A stat value: the base times its multipliers, plus its adds, times its post-add multipliers.
    /// It is worked out when read, so a post-add multiplier also scales adds made after it.
    /// </summary>
    public struct AdjustedValue
    {
        private float m_base;
        private float m_multiplier;
        private float m_add;
        private float m_postAddMultiplier;

        public void Multiply(float multiplier, StatBreakdown.MultiplyStage stage = StatBreakdown.MultiplyStage.Multiply)
        {
            if (stage == StatBreakdown.MultiplyStage.MultiplyPostAdd)
            {
                m_postAddMultiplier *= multiplier;
            }
            else
            {
                m_multiplier *= multiplier;
            }
        }

        public void Add(float value)
        {
            m_add += value;
        }

        public static implicit operator float(AdjustedValue value)
        {
            return (value.m_base * value.m_multiplier + value.m_add) * value.m_postAddMultiplier;
        }

        public static implicit operator AdjustedValue(float value)
        {
            return new AdjustedValue { m_base = value, m_multiplier = 1.0f, m_postAddMultiplier = 1.0f };
        }
    }

    /// <summary>
    /// Records how a stat was worked out, a line an entry, for display. Every helper accepts a null
    /// breakdown and still returns the value.
    /// </summary>
    public class StatBreakdown
    {
        public enum MultiplyStage
        {
            Multiply,
            MultiplyPostAdd
        }

        public readonly List<string> Entries = new List<string>();

        public static void AddEntry(StatBreakdown breakdown, string source, float value)
        {
            if (breakdown != null)
            {
                breakdown.Entries.Add(source + " " + value.ToString(CultureInfo.InvariantCulture));
            }
        }

        public static float SetBaseValue(StatBreakdown breakdown, float value)
        {
            AddEntry(breakdown, "Base", value);
            return value;
        }

        public static float AddMultiplicativeBonus(StatBreakdown breakdown, float multiplier, AttributeGameData source)
        {
            if (breakdown != null)
            {
                AddEntry(breakdown, "x " + source.DebugName, multiplier);
            }
            return multiplier;
        }

        public static float AddMultiplicativePostAddBonus(StatBreakdown breakdown, float multiplier, StringTableType table, int stringId)
        {
            // The label is looked up only when a breakdown records it.
            if (breakdown != null)
            {
                AddEntry(breakdown, "x " + StringTableManager.GetText(table, stringId, Gender.Male), multiplier);
            }
            return multiplier;
        }
    }
}
