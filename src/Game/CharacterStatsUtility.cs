using Game.GameData;

namespace Game
{
    /// <summary>
    /// Turns attribute and skill values into multipliers and bonuses: each point above the base
    /// attribute value adds the per-point amount of the settings, each point below takes it away.
    /// </summary>
    public static class CharacterStatsUtility
    {
        private static GlobalGameSettingsGameData Settings
        {
            get { return GlobalGameSettingsGameData.Instance; }
        }

        private static float PerPoint(int attribute, float perPoint)
        {
            return 1.0f + (attribute - Settings.AttributeBaseValue) * perPoint;
        }

        public static float GetStatHealthMultiplier(int constitution)
        {
            return PerPoint(constitution, Settings.HealthMultiplierPerConstitution);
        }

        public static float GetStatDamageHealMultiplier(int might)
        {
            return PerPoint(might, Settings.DamageHealMultiplierPerMight);
        }

        public static float GetStatTacticalStrideMultiplier(int dexterity)
        {
            return PerPoint(dexterity, Settings.TacticalStrideMultiplierPerDexterity);
        }

        public static float GetStatAttackSpeedMultiplier(int dexterity)
        {
            return PerPoint(dexterity, Settings.AttackSpeedMultiplierPerDexterity);
        }

        public static float GetStatEffectDurationMultiplier(int intellect)
        {
            return PerPoint(intellect, Settings.EffectDurationMultiplierPerIntellect);
        }

        public static float GetStatIncomingHostileEffectDurationMultiplier(int resolve)
        {
            return PerPoint(resolve, Settings.HostileEffectDurationMultiplierPerResolve);
        }

        // Skills start at 0, not at the attribute base.
        public static float GetStatSurvivalDurationMultiplier(int survivalSkill)
        {
            return 1.0f + survivalSkill * Settings.SurvivalDurationMultiplierPerSkill;
        }

        public static float GetStatEffectAreaMultiplier(int intellect)
        {
            return PerPoint(intellect, Settings.EffectAreaMultiplierPerIntellect);
        }

        public static int GetStatBonusAccuracy(int perception)
        {
            return (perception - Settings.AttributeBaseValue) * Settings.AccuracyPerPerception;
        }
    }

    /// <summary>
    /// A character's level in one class.
    /// </summary>
    public class CharacterClassLevelData
    {
        public CharacterClassLevelData(CharacterClassGameData characterClass)
        {
            CharacterClass = characterClass;
        }

        public CharacterClassGameData CharacterClass { get; private set; }

        public int Level { get; set; }

        // What the class has accrued so far (a class with an accrued resource).
        public int AccruedResource { get; set; }
    }
}
