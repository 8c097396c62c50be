/*
 * Works out a character's derived combat numbers: enemy difficulty and level-scaling bonuses,
 * initiative delay, maximum health, empower points, perception and stealth distances,
 * attribute-based multipliers and roll thresholds. Most values combine global settings data with
 * totals from StatusEffectManager. Max health and the status flags for pausing recovery, disabling
 * modal abilities and hiding health are cached behind a negative sentinel, but only once
 * m_initialized is set at the end of OnyxStart; before that, every call recomputes them. Setup
 * runs through InitializeDefaultValues, Preactivate, CacheComponents and OnyxStart, and
 * OnyxDestroy undoes the subscriptions. BeginTurn resets per-turn recovery and then advances every
 * countdown timer by one round through OnTimeElapsed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Game.AI;
using Game.GameData;
using Newtonsoft.Json.Linq;
using Onyx;
using UnityEngine;

namespace Game
{
    public partial class CharacterStats : OnyxBehavior, IPersistentData, IPersistentDataJson, IDisplayName, IGender,
        IAbilityTooltipContent, IStatusEffectTarget, IAttacker, IHasCharacterClasses, IGameDataSelectionListener,
        IGameDataOwner, IIcon, IUniqueID
    {
        #region Difficulty Adjustments

        /// <summary>
        /// Only characters that are neither party members nor party summons get this bonus, and
        /// only while a GameState exists. The current difficulty enum is cast to an int and used as
        /// the index into EnemyDifficultyAdjustments, so that table needs an entry for every
        /// difficulty value.
        /// </summary>
        public int DifficultyArmorBonus
        {
            get
            {
                if (!IsPartyMember && GameState.Instance != null &&
                    !IsPartySummon && GameState.Instance != null)
                {
                    return GlobalGameSettingsGameData.Instance.EnemyDifficultyAdjustments[(int)GameState.Instance.Difficulty].ArmorBonus;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Uses the same gating and difficulty-indexed table row as DifficultyArmorBonus. Party
        /// members, party summons and calls with no GameState get 0.
        /// </summary>
        public int DifficultyPenetrationBonus
        {
            get
            {
                if (!IsPartyMember && GameState.Instance != null &&
                       !IsPartySummon && GameState.Instance != null)
                {
                    return GlobalGameSettingsGameData.Instance.EnemyDifficultyAdjustments[(int)GameState.Instance.Difficulty].PenetrationBonus;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Uses the same gating as the other difficulty values. The fallback is 1 rather than 0
        /// because callers multiply by this value, and 1 leaves the level unchanged.
        /// </summary>
        public float DifficultyLevelMult
        {
            get
            {
                if (!IsPartyMember && GameState.Instance != null &&
                    !IsPartySummon && GameState.Instance != null)
                {
                    return GlobalGameSettingsGameData.Instance.EnemyDifficultyAdjustments[(int)GameState.Instance.Difficulty].LevelMultiplier;
                }
                else
                {
                    return 1f;
                }
            }
        }

        /// <summary>
        /// Returns a multiplier, so the neutral result for party characters and summons is 1.
        /// </summary>
        public float DifficultyRecoveryTimeMult
        {
            get
            {
                if (!IsPartyMember && GameState.Instance != null &&
                    !IsPartySummon && GameState.Instance != null)
                {
                    return GlobalGameSettingsGameData.Instance.EnemyDifficultyAdjustments[(int)GameState.Instance.Difficulty].RecoveryTimeMultiplier;
                }
                else
                {
                    return 1f;
                }
            }
        }

        /// <summary>
        /// Uses the same enemy-only gating. The result is an additive accuracy bonus, so the
        /// neutral value is 0.
        /// </summary>
        public int DifficultyDisengagementAccuracyBonus
        {
            get
            {
                if (!IsPartyMember && GameState.Instance != null &&
                    !IsPartySummon && GameState.Instance != null)
                {
                    return GlobalGameSettingsGameData.Instance.EnemyDifficultyAdjustments[(int)GameState.Instance.Difficulty].DisengagementAccuracyBonus;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Only Story Time difficulty scales damage, and the scale depends on the target's
        /// remaining health, not the attacker's. Below 0.33 the multiplier is 0.5, from 0.33 up to
        /// 0.5 it is 0.66, and otherwise it is 0.75. For example, a target at 40% health takes 0.66
        /// of the damage. A null target, or any other difficulty, returns 1.
        /// </summary>
        public static float GetEnemyDamageMultiplierForDifficulty(Health target)
        {
            if (GameState.Instance != null &&
                GameState.Instance.IsDifficultyStoryTime)
            {
                if (target == null)
                {
                    return 1f;
                }

                float healthRatio = target.CurrentHealthRatio;

                if (healthRatio < 0.33f)
                {
                    return 0.5f;
                }
                else if (healthRatio < 0.5f)
                {
                    return 0.66f;
                }
                return 0.75f;
            }
            return 1f;
        }

        /// <summary>
        /// Under Story Time, enemies that are not party summons gain a chance to turn hits into
        /// crits as their own health drops: 0.5 below a third of their health, 0.33 below half, and
        /// 0 otherwise. It reads this character's Health property, which CacheComponents fills from
        /// the attached Health component.
        /// </summary>
        public float DifficultyHitToCritBonusChance
        {
            get
            {
                if (GameState.Instance != null &&
                    GameState.Instance.IsDifficultyStoryTime &&
                    !IsPartyMember &&
                    !IsPartySummon)
                {
                    if (Health.CurrentHealthRatio < 0.33f)
                    {
                        return 0.5f;
                    }
                    else if (Health.CurrentHealthRatio < 0.5f)
                    {
                        return 0.33f;
                    }
                    return 0f;
                }
                else
                {
                    return 0f;
                }
            }
        }

        #endregion

        #region Level Adjustment

        /// <summary>
        /// Party members and summons are excluded. Integer division turns LevelAdjustment into
        /// whole steps. For example, an adjustment of 7, an increment of 3 and a modifier of 2 give
        /// (7/3)*2 = 4, and a negative adjustment of -4 gives -1 steps because C# truncates toward
        /// zero. The increment &gt; 0 check prevents a division by zero when the setting is 0.
        /// </summary>
        public int LevelScalingArmorBonus
        {
            get
            {
                if (!IsPartyMember && !GameUtilities.IsSummon(gameObject))
                {
                    var gameSettings = GlobalGameSettingsGameData.Instance;
                    if (gameSettings.LevelScalingArmorLevelIncrement > 0)
                    {
                        return (LevelAdjustment / gameSettings.LevelScalingArmorLevelIncrement) * gameSettings.LevelScalingArmorModifier;
                    }
                }
                return 0;
            }
        }
        /// <summary>
        /// Follows the same stepped formula as LevelScalingArmorBonus, using the penetration
        /// increment and modifier.
        /// </summary>
        public int LevelScalingPenetrationBonus
        {
            get
            {
                if (!IsPartyMember && !GameUtilities.IsSummon(gameObject))
                {
                    var gameSettings = GlobalGameSettingsGameData.Instance;
                    if (gameSettings.LevelScalingPenetrationLevelIncrement > 0)
                    {
                        return (LevelAdjustment / gameSettings.LevelScalingPenetrationLevelIncrement) * gameSettings.LevelScalingPenetrationModifier;
                    }
                }
                return 0;
            }
        }

        #endregion

        #region Initiative

        /// <summary>
        /// Starts from the remaining recovery plus any delay added by reloading. If the AI is in
        /// the intro state of a cast or grapple, the pending attack's hit time and recovery are
        /// added as well, so a character that has committed to a non-free action counts as acting
        /// later.
        /// </summary>
        public float InitiativeDelay
        {
            get
            {
                float initDelay = RecoveryTimer + InitiativeDelayFromReload;

                if (m_aiController != null)
                {
                    AIBehavior behavior = m_aiController.BehaviorStack.CurrentBehavior;
                    if (behavior != null)
                    {
                        if (behavior.CurrentState is CastIntroState ||
                            behavior.CurrentState is GrappleIntroState)
                        {
                            // The cast requires CastIntroState and GrappleIntroState both to be
                            // AttackBaseState types; any other state would throw here.
                            var state = (AttackBaseState)behavior.CurrentState;
                            if (state.Attack != null && !state.Attack.IsFreeAction)
                            {
                                initDelay += state.Attack.GetAnimationHitTime();
                                initDelay += state.Attack.GetRecoveryDuration();
                            }
                        }
                    }
                }
                
                return initDelay;
            }
        }

        /// <summary>
        /// BeginTurn sets this back to 0 at the start of each turn, so a reload delay only affects
        /// the current round.
        /// </summary>
        public float InitiativeDelayFromReload { get; set; }
        #endregion

        public bool IsImmuneToEngagement
        {
            get
            {
                // Either the data flag or any active NonEngageable status effect makes the
                // character immune.
                return CharacterStatsData.ImmuneToEngagement || StatusEffectManager.HasStatusEffectByType(StatusEffectType.NonEngageable);
            }
        }

        public bool IsImmuneToAttacks
        {
            get { return CharacterStatsData.ImmuneToAttacks; }
        }

        #region Health

        public float StatHealthMultiplier
        {
            get
            {
                // Recomputes Constitution on every read, so it follows any attribute changes
                // immediately.
                return CharacterStatsUtility.GetStatHealthMultiplier(Constitution);
            }
        }

        /// <summary>
        /// Only the two max-health caches are cleared here. The modal, pause-recovery and
        /// hide-health caches keep their values.
        /// </summary>
        public void ResetCachedStats()
        {
            ResetCachedHealth();
        }

        public void ResetCachedHealth()
        {
            // -1 is the "not computed" sentinel. Any negative value makes the next getter call
            // recalculate.
            m_cachedMaxHealth = -1f;
            m_cachedMaxHealthNoInjuries = -1f;
        }

        /// <summary>
        /// After initialization the first call computes the value and later calls reuse the cache
        /// until ResetCachedHealth. Before initialization the value is calculated fresh on every
        /// call and nothing is stored. The starting value of 1 is always overwritten.
        /// </summary>
        public float GetMaxHealth()
        {
            float health = 1f;

            if (m_initialized)
            {
                if (m_cachedMaxHealth < 0f)
                {
                    m_cachedMaxHealth = CalculateMaxHealth();
                }
                health = m_cachedMaxHealth;
            }
            else
            {
                health = CalculateMaxHealth();
            }
            return health;
        }

        /// <summary>
        /// Uses the same caching rule as GetMaxHealth, with its own cache field, and excludes
        /// injury penalties.
        /// </summary>
        public float GetMaxHealthWithoutInjuries()
        {
            float health = 1f;

            if (m_initialized)
            {
                if (m_cachedMaxHealthNoInjuries < 0f)
                {
                    m_cachedMaxHealthNoInjuries = CalculateMaxHealthNoInjuries();
                }
                health = m_cachedMaxHealthNoInjuries;
            }
            else
            {
                health = CalculateMaxHealthNoInjuries();
            }
            return health;
        }

        /// <summary>
        /// The cache is a three-state int: negative means not yet computed, 0 means false and 1
        /// means true. The bool is produced by testing for a value greater than 0.
        /// </summary>
        public bool GetDisableModalAbilities()
        {
            int modalval = 0;
            if (m_initialized)
            {
                if (m_cachedDisableModalAbilities < 0)
                {
                    m_cachedDisableModalAbilities = CalculateDisableModalAbilities();
                }
                modalval = m_cachedDisableModalAbilities;
            }
            else
            {
                modalval = CalculateDisableModalAbilities();
            }
            return modalval > 0 ? true : false;
        }

        /// <summary>
        /// Uses the same three-state caching. BeginTurn checks this to decide whether the recovery
        /// timer may be reset.
        /// </summary>
        public bool GetPauseRecoveryTimer()
        {
            int pauseval = 0;
            if (m_initialized)
            {
                if (m_cachedPauseRecovery < 0)
                {
                    m_cachedPauseRecovery = CalculatePauseRecovery();
                }
                pauseval = m_cachedPauseRecovery;
            }
            else
            {
                pauseval = CalculatePauseRecovery();
            }
            return pauseval > 0 ? true : false;
        }

        /// <summary>
        /// Uses the same three-state caching for whether the character's health display is hidden.
        /// </summary>
        public bool GetHideHealth()
        {
            int healthval = 0;
            if (m_initialized)
            {
                if (m_cachedHideHealth < 0)
                {
                    m_cachedHideHealth = CalculateHideHealth();
                }
                healthval = m_cachedHideHealth;
            }
            else
            {
                healthval = CalculateHideHealth();
            }
            return healthval > 0 ? true : false;
        }

        /// <summary>
        /// These overloads use the current Constitution and no breakdown. Passing an explicit
        /// constitution lets a caller compute health for a different score.
        /// </summary>
        public float CalculateMaxHealth()
        {
            return CalculateMaxHealth(Constitution, null);
        }

        public float CalculateMaxHealth(StatBreakdown breakdown)
        {
            return CalculateMaxHealth(Constitution, breakdown);
        }

        public float CalculateMaxHealth(int constitution)
        {
            return CalculateMaxHealth(constitution, null);
        }

        /// <summary>
        /// Starting from the base maximum, this multiplies by the Constitution multiplier, then the
        /// MaxHealthMultiplier effects, then the injury multiplier at the MultiplyPostAdd stage,
        /// and adds flat MaxHealth effects. The StatBreakdown helpers record each contribution when
        /// a breakdown is supplied and accept null otherwise. The result is floored at 1. For
        /// example, a total that works out to 0.4 returns 1.
        /// </summary>
        public float CalculateMaxHealth(int constitution, StatBreakdown breakdown)
        {
            AdjustedValue maxHealth = GetBaseMaxHealth(breakdown);
            maxHealth.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, CharacterStatsUtility.GetStatHealthMultiplier(constitution),
                CustomGameDataLookup.GetAttributeGameDataObject(AttributeType.Constitution)));

            maxHealth.Multiply(StatusEffectManager.CalculateValueForStat(StatusEffectType.MaxHealthMultiplier, breakdown));

            maxHealth.Multiply(StatBreakdown.AddMultiplicativePostAddBonus(breakdown, InjuryHealthMultiplier,
                    StringTableType.Gui, 3874), StatBreakdown.MultiplyStage.MultiplyPostAdd);

            maxHealth.Add(StatusEffectManager.CalculateValueForStat(StatusEffectType.MaxHealth, breakdown));
            maxHealth = Mathf.Max(1f, maxHealth); // Can't be below 1
            return maxHealth;
        }

        /// <summary>
        /// Leaves the injury multiplier out and always uses the current Constitution through
        /// StatHealthMultiplier. GetMaxHealthWithoutInjuries caches the result.
        /// </summary>
        private float CalculateMaxHealthNoInjuries()
        {
            return CalculateMaxHealthNoInjuries(null);
        }

        private float CalculateMaxHealthNoInjuries(StatBreakdown breakdown)
        {
            AdjustedValue maxHealth = GetBaseMaxHealth(breakdown);
            maxHealth.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, StatHealthMultiplier, CustomGameDataLookup.GetAttributeGameDataObject(AttributeType.Constitution)));

            maxHealth.Multiply(StatusEffectManager.CalculateValueForStat(StatusEffectType.MaxHealthMultiplier, breakdown));

            maxHealth.Add(StatusEffectManager.CalculateValueForStat(StatusEffectType.MaxHealth, breakdown));
            maxHealth = Mathf.Max(1f, maxHealth); // Can't be below 1
            return maxHealth;
        }

        #endregion

        /// <summary>
        /// Adds the summed EngagementLimit effects to the data's starting count. The int cast
        /// truncates toward zero, so a bonus of 1.7 adds 1.
        /// </summary>
        private int CalculateEngageableCount()
        {
            return CharacterStatsData.StartingMaxEngageableEnemyCount + (int)StatusEffectManager.CalculateValueForStat(StatusEffectType.EngagementLimit, null);
        }

        /// <summary>
        /// Any one of Stunned, KnockedDown or Paralyzed is enough to pause recovery. The result is
        /// returned as 1 or 0 so it fits the int cache.
        /// </summary>
        private int CalculatePauseRecovery()
        {
            if (StatusEffectManager.HasStatusEffectByType(StatusEffectType.Stunned) ||
                 StatusEffectManager.HasStatusEffectByType(StatusEffectType.KnockedDown) ||
                 StatusEffectManager.HasStatusEffectByType(StatusEffectType.Paralyzed))
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        private int CalculateDisableModalAbilities()
        {
            if (StatusEffectManager.HasStatusEffectByType(StatusEffectType.DisableModalAbilities))
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        private int CalculateHideHealth()
        {
            if (StatusEffectManager.HasStatusEffectByType(StatusEffectType.HidesHealth))
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Each InjuryMaxHealthMultiplier effect's multiplier is converted into a value, the values
        /// are summed, and the sum is converted back into one multiplier. Several injuries
        /// therefore combine additively rather than by chaining multipliers. With no injury effects
        /// the result is ValueToMultiplier(0).
        /// </summary>
        public float InjuryHealthMultiplier
        {
            get
            {
                float injuryHealthValue = 0.0f;
                ReadOnlyCollection<StatusEffectInstance> statusEffects = StatusEffectManager.StatusEffects;
                int count = statusEffects.Count;
                for (int i = 0; i < count; i++)
                {
                    StatusEffectInstance statusEffect = statusEffects[i];
                    if (statusEffect.GameData.StatusEffectType == StatusEffectType.InjuryMaxHealthMultiplier)
                    {
                        injuryHealthValue += Onyx.Math.MultiplierToValue(statusEffect.CalculateValue(null));
                    }
                }
                injuryHealthValue = Onyx.Math.ValueToMultiplier(injuryHealthValue);
                return injuryHealthValue;
            }
        }

        public float BaseMaxHealth
        {
            get
            {
                // Without character data there is nothing to read a base value from, so 1 is
                // returned.
                if (DataReference.IsNullOrEmpty(CharacterStatsData))
                    return 1f;

                return GetBaseMaxHealth(null);
            }
        }

        /// <summary>
        /// Summons always have 0. When IgnoreResourceLimits is set the maximum is infinite.
        /// Otherwise it is the level-based super-charge allowance plus AdjustMaxEmpowerPoints
        /// effects, truncated to int. This getter reads GameState.Instance without a null check.
        /// </summary>
        public OnyxInt MaxEmpowerPoints
        {
            get
            {
                if (GameUtilities.IsSummon(gameObject))
                {
                    return 0;
                }
                if (GameState.Instance.IgnoreResourceLimits)
                {
                    return OnyxInt.PositiveInfinity;
                }
                else
                {
                    return MaxSuperChargesAllowed + (int)StatusEffectManager.CalculateValueForStat(StatusEffectType.AdjustMaxEmpowerPoints, null);
                }
            }
        }

        /// <summary>
        /// The stored quantity is the number used. The getter returns max minus used, and the
        /// setter turns a desired remaining amount into a used count. With a maximum of 3, setting
        /// 1 stores 2 used, and setting 5 stores 0 because of the floor at 0.
        /// </summary>
        public OnyxInt EmpowerPoints
        {
            get { return OnyxInt.Max(0, (MaxEmpowerPoints - EmpowerPointsUsed)); }
            set { EmpowerPointsUsed = OnyxInt.Max(0, MaxEmpowerPoints - value); }
        }

        public OnyxInt MaxEmpowerPointsPerEncounter
        {
            // The per-encounter allowance is fixed at one empower.
            get { return 1; }
        }

        public OnyxInt EmpowerPointsForEncounter
        {
            // Computes 1 minus the empowers used this encounter, clamped between 0 and the points
            // left overall. For example, with nothing used this encounter but EmpowerPoints at 0,
            // the result is 0.
            get { return OnyxInt.Clamp(MaxEmpowerPointsPerEncounter - m_empowerUsedPerEncounterCount, 0, EmpowerPoints); }
        }

        public bool CanEmpower
        {
            // Requires at least one point left, and either no empower used yet this encounter or
            // IgnoreResourceLimits set.
            get { return EmpowerPoints > 0 && (m_empowerUsedPerEncounterCount == 0 || GameState.Instance.IgnoreResourceLimits); }
        }

        /// <summary>
        /// The perception distance is the distance that this creature can untilize to detect any character
        /// </summary>
        public float PerceptionDistance
        {
            // Ignores stealth and returns the non-stealth distance.
            get { return NonStealthPerceptionDistance; }
        }

        /// <summary>
        /// the distance that a stealthed character can be heard
        /// </summary>
        public float StealthedCharacerHearingDistance
        {
            // The base hearing radius comes from the character data and is scaled by the movement
            // ratio while the mover is moving. The result is never below the mover's radius, or 1
            // when there is no mover. For example, a radius of 4 with a ratio of 1.5 gives 6 while
            // moving, and a radius of 0.5 with a mover radius of 0.8 gives 0.8.
            get
            {
                float moverRadius = 1f;
                float distance = CharacterStatsData.StealthDetection.HearingRadius;

                if (m_mover != null)
                {
                    moverRadius = m_mover.Radius;

                    if (m_mover.IsMoving)
                    {
                        distance *= SkillManager.StealthSettings.HearingMovementRatio;
                    }
                }

                return Mathf.Max(distance, moverRadius);
            }
        }

        /// <summary>
        /// the character's vision distance while stealthed
        /// </summary>
        public float StealthedCharacterVisionDistance
        {
            get { return CharacterStatsData.StealthDetection.VisionDistance; }
        }

        /// <summary>
        /// the character's vision angle while stealthed
        /// </summary>
        public float StealthedCharacterVisionAngle
        {
            get { return CharacterStatsData.StealthDetection.VisionAngle; }
        }

        public float NonStealthPerceptionDistance
        {
            get
            {
                // The value comes only from global settings, so every character gets the same
                // distance.
                GlobalGameSettingsGameData settings = GlobalGameSettingsGameData.Instance;
                return settings.MaxPerceptionDistance + settings.MaxStealthRadius;
            }
        }

        public float StealthValue
        {
            get
            {
                // Computes the stealth skill times 5. For example, a skill of 4 gives 20.
                return CalculateSkill(SkillManager.StealthSkill, null) * 5f;
            }
        }

        #region Health Regeneration

        /// <summary>
        /// Starts from the combat or out-of-combat base rate depending on GameState.InCombat. Flat
        /// HealthRechargeRate effects are added, and then the result is multiplied by
        /// HealthRechargeRateMultiplier.
        /// </summary>
        public float HealthRegenerationRate
        {
            get
            {
                AdjustedValue healthRate;
                if (GameState.InCombat)
                {
                    healthRate = GlobalGameSettingsGameData.Instance.CombatHealthRechargeRate;
                }
                else
                {
                    healthRate = GlobalGameSettingsGameData.Instance.NormalHealthRechargeRate;
                }

                healthRate.Add(StatusEffectManager.CalculateValueForStat(StatusEffectType.HealthRechargeRate, null));

                healthRate.Multiply(StatusEffectManager.CalculateValueForStat(StatusEffectType.HealthRechargeRateMultiplier, null));

                return healthRate;
            }
        }

        #endregion

        /// <summary>
        /// Every attribute getter recalculates through CalculateAttribute with no breakdown on each
        /// read, so nothing here is cached.
        /// </summary>
        public int Resolve
        {
            get { return CalculateAttribute(AttributeType.Resolve, null); }
        }

        public int Might
        {
            get { return CalculateAttribute(AttributeType.Might, null); }
        }

        public int Dexterity
        {
            get { return CalculateAttribute(AttributeType.Dexterity, null); }
        }

        public int Intellect
        {
            get { return CalculateAttribute(AttributeType.Intellect, null); }
        }

        public int Constitution
        {
            get { return CalculateAttribute(AttributeType.Constitution, null); }
        }

        public int Perception
        {
            get { return CalculateAttribute(AttributeType.Perception, null); }
        }

        #region Local Attribute Multipliers

        /// <summary>
        /// Each multiplier below passes the current attribute score to CharacterStatsUtility.
        /// </summary>
        public float StatDamageHealMultiplier
        {
            get
            {
                return CharacterStatsUtility.GetStatDamageHealMultiplier(Might);
            }
        }

        public float StatTacticalStrideMultiplier
        {
            get
            {
                return CharacterStatsUtility.GetStatTacticalStrideMultiplier(Dexterity);
            }
        }

        public float StatAttackSpeedMultiplier
        {
            get
            {
                return CharacterStatsUtility.GetStatAttackSpeedMultiplier(Dexterity);
            }
        }

        public float StatEffectDurationMultiplier
        {
            get
            {
                return CharacterStatsUtility.GetStatEffectDurationMultiplier(Intellect);
            }
        }

        public float StatIncomingHostileEffectDurationMultiplier
        {
            get
            {
                return CharacterStatsUtility.GetStatIncomingHostileEffectDurationMultiplier(Resolve);
            }
        }

        public float StatSurvivalDurationMultiplier
        {
            get
            {
                // Uses the Survival skill rather than an attribute as its input.
                return CharacterStatsUtility.GetStatSurvivalDurationMultiplier(CalculateSkill(SkillManager.SurvivalSkill, null));
            }
        }

        public float StatEffectAreaMultiplier
        {
            get
            {
                return CharacterStatsUtility.GetStatEffectAreaMultiplier(Intellect);
            }
        }

        public int StatTrapAccuracyBonus
        {
            get
            {
                // Computes the Mechanics skill times 3. For example, a skill of 5 gives a +15 trap
                // accuracy bonus.
                return CalculateSkill(SkillManager.MechanicsSkill, null) * 3;
            }
        }

        public int StatBonusAccuracy
        {
            get
            {
                return CharacterStatsUtility.GetStatBonusAccuracy(Perception);
            }
        }

        #endregion

        #region Inventory and Weapon Sets/Quickslots

        public int InventoryMaxSize
        {
            get { return GlobalGameSettingsGameData.Instance.PersonalInventorySize; }
        }

        public int MaxWeaponSets
        {
            // Both limits add status effect bonuses to the global base, truncated to int.
            get { return GlobalGameSettingsGameData.Instance.BaseWeaponSets + (int)StatusEffectManager.CalculateValueForStat(StatusEffectType.BonusWeaponSets, null); }
        }

        public int MaxQuickSlots
        {
            get { return GlobalGameSettingsGameData.Instance.BaseQuickbarSize + (int)StatusEffectManager.CalculateValueForStat(StatusEffectType.BonusQuickSlots, null); }
        }

        #endregion

        public bool IsFlanked
        {
            get { return StatusEffectManager.HasStatusEffect(GlobalReferencesGameData.Instance.FlankedAffliction); }
        }

        public int EnemiesNeededToFlank
        {
            // Starts from the global default and adjusts it by EnemiesNeededToFlankAdj effects,
            // with the result truncated to int.
            get { return (int)StatusEffectManager.CalculateValueForStat(GlobalGameSettingsGameData.Instance.DefaultEnemiesToFlank, StatusEffectType.EnemiesNeededToFlankAdj, null); }
        }

        /// <summary>
        /// The radius is squared into an area, area adjustments and ChanterPhraseAoEMult are
        /// applied to that area, and the square root turns it back into a radius. Multipliers
        /// therefore scale the covered area, not the radius. For example, a radius of 4 gives an
        /// area of 16; a 1.5 multiplier makes it 24, which is a radius of about 4.90.
        /// </summary>
        public float GetChantRadius(StatBreakdown breakdown = null)
        {
            float chantVal = StatBreakdown.SetBaseValue(breakdown, AbilitySettingsGameData.Instance.ChantRadius);
            AdjustedValue chantAreaVal = chantVal * chantVal;
            chantAreaVal = AdjustEffectArea(chantAreaVal, null, null, breakdown);
            chantAreaVal *= StatusEffectManager.CalculateValueForStat(StatusEffectType.ChanterPhraseAoEMult, breakdown);
            return Mathf.Sqrt(chantAreaVal);
        }

        public float TotalRecoveryTime { get { return m_totalRecoveryTime; } }

        public float IdleTimer
        {
            get { return m_idleTimer; }
            set { m_idleTimer = value; }
        }

        public bool HasChangeFormEffect
        {
            get { return m_hasChangeFormEffect; }
            set { m_hasChangeFormEffect = value; }
        }

        public int MinimumRollToCrit
        {
            get
            {
                // Story Time lowers the crit threshold for everyone who is not a party member.
                // IsPartySummon is not checked here, so party summons also fall under this rule.
                if (GameState.Instance != null &&
                    GameState.Instance.IsDifficultyStoryTime &&
                    !IsPartyMember)
                {
                    return GlobalGameSettingsGameData.Instance.StoryTimeMinimumRollToCrit;
                }
                else
                {
                    return GlobalGameSettingsGameData.Instance.GetMinimumRollToCrit();
                }
            }
        }

        public int MinimumRollToHit
        {
            get
            {
                return GlobalGameSettingsGameData.Instance.GetMinimumRollToHit();
            }
        }

        public int MinimumRollToGraze
        {
            get
            {
                return GlobalGameSettingsGameData.Instance.GetMinimumRollToGraze();
            }
        }

        public static float CritMultiplier
        {
            get { return GlobalGameSettingsGameData.Instance.CritDamageMult; }
        }

        public static float GrazeMultiplier
        {
            get { return GlobalGameSettingsGameData.Instance.GrazeDamageMult; }
        }

        public bool CanCastSpells
        {
            // Casting needs both no DisableSpellcasting effect and a grimoire cooldown at or below
            // 0. OnTimeElapsed counts that cooldown down.
            get { return !StatusEffectManager.HasStatusEffectByType(StatusEffectType.DisableSpellcasting) && CurrentGrimoireCooldown <= 0; }
        }

        public bool CanDetect
        {
            // Only party members that are not summons can detect.
            get { return IsPartyMember && !GameUtilities.IsSummon(gameObject); }
        }

        public bool IsInvisible(bool checkLingerDuration = false)
        {
            // && binds tighter than ||, so the linger time is consulted only when
            // checkLingerDuration is true. An invisibility state count above 0 or an effect with
            // the invisible keyword counts on its own.
            return m_invisState > 0
                   || StatusEffectManager.HasStatusEffectWithKeyword(GlobalReferencesGameData.Instance.InvisibleKeyword)
                   || checkLingerDuration && m_invisibleLingerDuration > 0;
        }

        public bool ImmuneToParticleEffects { get; set; }

        public int MaxSuperChargesAllowed
        {
            // The allowance is looked up from character progression data by current Level.
            get { return CharacterProgressionGameData.Instance.GetNumSuperChargesAllowed(Level); }
        }

        public string CharacterClassTitle
        {
            get
            {
                // Passing Gender selects gendered text for the class title.
                return StringTableManager.GetText(StringTableType.Gui, m_classTitleStringID,
                    Gender);
            }
        }

        public IList<GenericTalentGameData> Talents
        {
            get
            {
                // The read-only wrapper is created once and only wraps m_talents, so later changes
                // to the list show through it.
                if (m_talentsReadonly == null)
                {
                    m_talentsReadonly = new ReadOnlyCollection<GenericTalentGameData>(m_talents);
                }
                return m_talentsReadonly;
            }
        }

        // This value is cached on min value to avoid
        // querying every frame unless something has changed
        public float FogRevealRadiusBonus
        {
            // A negative value means not yet computed. If the calculation itself returned a
            // negative value, it would be recomputed on every read.
            get
            {
                if (m_fogRevealRadiusBonus < 0f)
                {
                    m_fogRevealRadiusBonus = CalculateFogRevealRadiusBonus();
                }
                return m_fogRevealRadiusBonus;
            }
        }

        /// <summary>
        /// CacheComponents sets this from the attached Health component.
        /// </summary>
        public Health Health { get; private set; }

        /// <summary>
        /// Creates one CharacterClassLevelData for every class from the lookup, plus one for
        /// CharacterClassGameData.Empty, so lookups with the empty class also find an entry.
        /// Assigning through the indexer replaces an existing entry instead of throwing on a
        /// duplicate key.
        /// </summary>
        protected override void InitializeDefaultValues()
        {
            base.InitializeDefaultValues();

            foreach (var classData in CustomGameDataLookup.GetAllClasses())
            {
                var classLevelData = new CharacterClassLevelData(classData);

                m_allClassLevelData[classData] = classLevelData;
            }
            m_allClassLevelData[CharacterClassGameData.Empty] = new CharacterClassLevelData(CharacterClassGameData.Empty);
        }

        /// <summary>
        /// Objects with a Destructible component don't get an AnimationAudioPlayer. Starting
        /// progression is handled after the component check.
        /// </summary>
        protected override void Preactivate()
        {
            base.Preactivate();

            if (GetComponent<Destructible>() == null)
            {
                ResourceManager.GetOrAddComponent<AnimationAudioPlayer>(gameObject);
            }

            HandleStartingProgression();
        }

        protected override void OnyxValidate()
        {
            base.OnyxValidate();
            var npcAppearance = GetComponent<NPCAppearance>();
            // Unity's overloaded bool test on the component treats a missing or destroyed
            // NPCAppearance as false.
            if (npcAppearance)
            {
                npcAppearance.OnValidate();
            }
        }

        /// <summary>
        /// Choosing a new data reference regenerates the NPC appearance so it matches the new data.
        /// </summary>
        public void OnGameDataReferenceSelected()
        {
            var npcAppearance = GetComponent<NPCAppearance>();
            if (npcAppearance)
            {
                npcAppearance.Regenerate();
            }
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();

            // Global abilities are added only when the character has no starting abilities.
            if (!m_hasStartingAbilities)
            {
                AddGlobalAbilities();
            }

            // Records the current level as already notified, so only later level changes are
            // reported.
            m_notifiedLevel = Level;

            GameState.OnCombatStart.Subscribe(HandleOnCombatStart);
            GameState.OnCombatEnd.Subscribe(HandleOnCombatEnd);
            GameState.OnLevelScalingChanged.Subscribe(OnLevelScalingChanged);

            // The level-up handler is attached only when this is the player character's own stats.
            if (GameState.PlayerCharacter != null && GameState.PlayerCharacter.Stats == this)
            {
                OnLevelUp.Subscribe(OnPlayerLeveledUp);
            }
            if (m_equipment)
            {
                m_equipment.OnEquipmentChanged += HandleOnEquipmentChanged;
            }

            HandleAttackMeleeAttachment(false);

            //Precache Blood effects
            BloodGameData blood = null;
            // Uses the creature type's blood data when one is set, and otherwise falls back to the
            // global kith blood. Each non-empty effect path is then preloaded so the first hit
            // does not have to load it.
            if (!DataObject.IsNullOrEmpty(CharacterStatsData.CreatureTypeGD))
            {
                blood = CharacterStatsData.CreatureTypeGD.BloodData;
            }
            else
            {
                blood = GlobalReferencesGameData.Instance.KithBlood;
            }

            if (!string.IsNullOrEmpty(blood.PierceEffect))
            {
                ResourceManager.GetEffectsPrefab(blood.PierceEffect, blood);
            }
            if (!string.IsNullOrEmpty(blood.CrushEffect))
            {
                ResourceManager.GetEffectsPrefab(blood.CrushEffect, blood);
            }
            if (!string.IsNullOrEmpty(blood.SlashEffect))
            {
                ResourceManager.GetEffectsPrefab(blood.SlashEffect, blood);
            }

            // StatsInitialized is raised last, after abilities, subscriptions and the blood
            // precache are in place.
            if (StatsInitialized != null)
            {
                StatsInitialized(this, null);
            }

            // This flag is set after StatsInitialized fires, so handlers of that event still get
            // freshly computed, uncached values from the cached getters.
            m_initialized = true;
        }

        protected override void OnyxEnable()
        {
            // Removing and then adding re-registers this object under its speaker ID each time it
            // is enabled.
            if (Speaker != null)
            {
                ConversationManager.RemoveObjectFromActiveSpeakerGuidCache(Speaker.ID, gameObject);
                ConversationManager.AddObjectToActiveSpeakerGuidCache(Speaker.ID, gameObject);
            }
            base.OnyxEnable();
        }

        protected override void OnyxDisable()
        {
            // Takes the object out of the active speaker cache while it is disabled.
            if (Speaker != null)
            {
                ConversationManager.RemoveObjectFromActiveSpeakerGuidCache(Speaker.ID, gameObject);
            }
            base.OnyxDisable();
        }

        /// <summary>
        /// Unsubscribes from the previous mover before references are refreshed, so calling this
        /// again does not leave handlers attached twice. IsPartyMember is set from whether a
        /// PartyMember component is present, and the difficulty and detection rules rely on it.
        /// </summary>
        public override void CacheComponents()
        {
            base.CacheComponents();

            if (m_mover)
            {
                m_mover.OnMovementStarted.Unsubscribe(HandleStartsMoving);
                m_mover.OnMovementStopped.Unsubscribe(HandleStopsMoving);
            }

            m_mover = GetComponent<Mover>();
            m_equipment = GetComponent<Equipment>();
            m_scaledContent = GetComponent<ScaledContent>();
            m_aiController = GetComponent<AIController>();
            Health = GetComponent<Health>();
            m_partyMember = GetComponent<PartyMember>();
            IsPartyMember = m_partyMember != null;

            if (m_mover)
            {
                m_mover.OnMovementStarted.Subscribe(HandleStartsMoving);
                m_mover.OnMovementStopped.Subscribe(HandleStopsMoving);

                // Calls the matching handler right away, so the movement-dependent state matches
                // the mover's current state without waiting for its next event.
                if (m_mover.IsMoving)
                {
                    HandleStartsMoving(m_mover);
                }
                else
                {
                    HandleStopsMoving(m_mover);
                }
            }
        }

        /// <summary>
        /// Clears the abilities and talents, then detaches every game, mover and status-effect
        /// handler. UnsubscribeSafe is used here.
        /// </summary>
        protected override void OnyxDestroy()
        {
            if (AbilityList)
            {
                AbilityList.Clear();
            }
            m_talents.Clear();

            GameState.OnCombatStart.UnsubscribeSafe(HandleOnCombatStart);
            GameState.OnCombatEnd.UnsubscribeSafe(HandleOnCombatEnd);
            GameState.OnLevelScalingChanged.UnsubscribeSafe(OnLevelScalingChanged);

            if (GameState.PlayerCharacter != null && GameState.PlayerCharacter.Stats != null && GameState.PlayerCharacter.Stats == this)
            {
                OnLevelUp -= OnPlayerLeveledUp;
            }

            if (m_mover != null)
            {
                m_mover.OnMovementStarted.UnsubscribeSafe(HandleStartsMoving);
                m_mover.OnMovementStopped.UnsubscribeSafe(HandleStopsMoving);
            }

            if (m_statusEffectManager != null)
            {
                m_statusEffectManager.OnStatusEffectsChanged.UnsubscribeSafe(HandleStatusEffectsChanged);
            }

            base.OnyxDestroy();
        }

        /// <summary>
        /// Unless the character is stunned, knocked down or paralyzed, any leftover recovery is
        /// cleared at the start of the turn. The reload delay is always cleared. All timers then
        /// advance by one round's worth of effect time.
        /// </summary>
        private void BeginTurn()
        {
            if (!GetPauseRecoveryTimer())
            {
                RecoveryTimer = 0f;
            }

            InitiativeDelayFromReload = 0f;

            OnTimeElapsed(TacticalModeManager.EffectTimePerRound);
        }

        /// <summary>
        /// Recovery is updated first. Each countdown is decremented only while it is at or above 0,
        /// so it can end slightly negative and then stays there. For example, 0.5 minus 2 leaves
        /// -1.5. The grimoire cooldown is clamped to 0 instead, so 1.5 minus 2 becomes 0.
        /// </summary>
        protected virtual void OnTimeElapsed(float deltaTime)
        {
            UpdateRecovery(deltaTime);

            if (m_weaponSwitchingTimer >= 0)
            {
                m_weaponSwitchingTimer -= deltaTime;
            }
            if (m_interruptTimer >= 0)
            {
                m_interruptTimer -= deltaTime;
            }
            if (m_invisibleLingerDuration >= 0)
            {
                m_invisibleLingerDuration -= deltaTime;
            }

            if (CurrentGrimoireCooldown > 0)
            {
                CurrentGrimoireCooldown -= deltaTime;
                if (CurrentGrimoireCooldown < 0)
                {
                    CurrentGrimoireCooldown = 0;
                }
            }
        }
    }
}
