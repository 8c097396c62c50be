/*
 * Settings objects deserialized as sections of the game data file. Each static Instance property
 * forwards to the matching field of GameDataFile.Data, so the first access anywhere loads the
 * file. A section absent from the file leaves that field, and so its Instance, null.
 */
using System.Collections.Generic;

namespace Game.GameData
{
    /// <summary>
    /// The global game settings, from the game data file.
    /// </summary>
    public class GlobalGameSettingsGameData
    {
        public static GlobalGameSettingsGameData Instance
        {
            // Each read goes through GameDataFile.Data, so the first one parses the whole data
            // file.
            get { return GameDataFile.Data.GlobalGameSettings; }
        }

        // One entry per GameDifficulty, in its order.
        public DifficultyAdjustment[] EnemyDifficultyAdjustments;
        public int LevelScalingArmorLevelIncrement;
        public int LevelScalingArmorModifier;
        public int LevelScalingPenetrationLevelIncrement;
        public int LevelScalingPenetrationModifier;
        public float MaxPerceptionDistance;
        public float MaxStealthRadius;
        public float CombatHealthRechargeRate;
        public float NormalHealthRechargeRate;
        public int PersonalInventorySize;
        public int BaseWeaponSets;
        public int BaseQuickbarSize;
        public int DefaultEnemiesToFlank;
        public int StoryTimeMinimumRollToCrit;
        public int MinimumRollToCrit;
        public int MinimumRollToHit;
        public int MinimumRollToGraze;
        public float CritDamageMult;
        public float GrazeDamageMult;
        public float EffectTimePerRound;
        public float InvisibilityLingerDuration;
        public float WeaponSwitchingTime;

        // Each attribute point above or below the base changes its multipliers by these amounts.
        public int AttributeBaseValue;
        public float HealthMultiplierPerConstitution;
        public float DamageHealMultiplierPerMight;
        public float TacticalStrideMultiplierPerDexterity;
        public float AttackSpeedMultiplierPerDexterity;
        public float EffectDurationMultiplierPerIntellect;
        public float HostileEffectDurationMultiplierPerResolve;
        public float SurvivalDurationMultiplierPerSkill;
        public float EffectAreaMultiplierPerIntellect;
        public int AccuracyPerPerception;

        public int GetMinimumRollToCrit()
        {
            return MinimumRollToCrit;
        }

        public int GetMinimumRollToHit()
        {
            return MinimumRollToHit;
        }

        public int GetMinimumRollToGraze()
        {
            return MinimumRollToGraze;
        }
    }

    /// <summary>
    /// One difficulty's enemy adjustments. Entries are stored by GameDifficulty order, so Hard, the
    /// fourth value, is the entry at index 3.
    /// </summary>
    public class DifficultyAdjustment
    {
        public int ArmorBonus;
        public int PenetrationBonus;
        public float LevelMultiplier;
        public float RecoveryTimeMultiplier;
        public int DisengagementAccuracyBonus;
    }

    public class GlobalReferencesGameData
    {
        public static GlobalReferencesGameData Instance
        {
            get { return GameDataFile.Data.GlobalReferences; }
        }

        public AfflictionGameData FlankedAffliction;
        public KeywordGameData InvisibleKeyword;
        public BloodGameData KithBlood;
        public GenericAbilityGameData SecondWindAbility;
        public List<GenericAbilityGameData> GlobalAbilities = new List<GenericAbilityGameData>();
    }

    public class AbilitySettingsGameData
    {
        public static AbilitySettingsGameData Instance
        {
            get { return GameDataFile.Data.AbilitySettings; }
        }

        public float ChantRadius;
    }

    public class CharacterProgressionGameData
    {
        public static CharacterProgressionGameData Instance
        {
            get { return GameDataFile.Data.CharacterProgression; }
        }

        // Empower points allowed at each level, starting at level 1.
        public int[] SuperChargesByLevel = new int[0];

        /// <summary>
        /// Level 1 reads index 0. Levels past the end of the table reuse its last entry; for
        /// example, with four entries, level 7 reads index min(7, 4) - 1 = 3. An empty table or a
        /// level below 1 returns 0 instead of reading out of range.
        /// </summary>
        public int GetNumSuperChargesAllowed(int level)
        {
            if (SuperChargesByLevel.Length == 0 || level < 1)
            {
                return 0;
            }
            return SuperChargesByLevel[System.Math.Min(level, SuperChargesByLevel.Length) - 1];
        }
    }

    public class StealthSettingsGameData
    {
        public float HearingMovementRatio;
    }
}
