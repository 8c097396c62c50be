/*
 * Checks character stats derived from difficulty, level scaling, status effects, attributes, AI
 * state and time, on characters built by the scene helper with the flag false (an enemy) or true
 * (a party member). Each test starts from a fresh game state and applies effects through Apply,
 * which wraps a new effect type and value in an instance and hands it to the character's status
 * effect manager. Expected values are worked out in the comments where they combine several
 * inputs. Dispose resets the static combat, player and tactical-mode state so that no test leaks
 * into the next.
 */
using System;
using Game;
using Game.AI;
using Game.GameData;
using Xunit;

namespace Tests
{
    public class CharacterStatsTests : IDisposable
    {
        /// <summary>
        /// A field initializer, so each test gets a fresh game state whose Difficulty and
        /// IgnoreResourceLimits it may change.
        /// </summary>
        private readonly GameState m_gameState = Scene.Add<GameState>("game state");

        /// <summary>
        /// InCombat, PlayerCharacter and the tactical flag are static and would carry over; xUnit
        /// calls Dispose after each test.
        /// </summary>
        public void Dispose()
        {
            GameState.InCombat = false;
            GameState.PlayerCharacter = null;
            TacticalModeManager.IsTacticalModeEnabled = false;
            Scene.Clear();
        }

        /// <summary>
        /// A fresh ID per call keeps repeated calls with the same type and value apart, as the two
        /// injury effects need; the returned instance lets a test clear the effect later.
        /// </summary>
        private static StatusEffectInstance Apply(CharacterStats stats, StatusEffectType type, float value = 1f, KeywordGameData keyword = null, AfflictionGameData affliction = null)
        {
            StatusEffectGameData data = new StatusEffectGameData { ID = Guid.NewGuid(), StatusEffectType = type, Value = value };
            if (keyword != null)
            {
                data.Keywords.Add(keyword);
            }
            StatusEffectInstance effect = new StatusEffectInstance(data, affliction);
            stats.StatusEffectManager.ApplyStatusEffect(effect);
            return effect;
        }

        /// <summary>
        /// Sets current health as a fraction of the present maximum; a ratio of 0.4 sets it to 40%
        /// of GetMaxHealth().
        /// </summary>
        private static void SetHealthRatio(CharacterStats stats, float ratio)
        {
            stats.GetComponent<Health>().CurrentHealth = ratio * stats.GetMaxHealth();
        }

        [Fact]
        public void DifficultyAdjustsEnemiesOnlyAndStoryTimeEasesByHealth()
        {
            // Hard gives an enemy +2 armor, +1 penetration, a 1.25 level multiplier, 0.9 recovery
            // time and +10 disengagement accuracy; a companion and a party summon get the neutral
            // values.
            m_gameState.Difficulty = GameDifficulty.Hard;
            CharacterStats enemy = Scene.Character("Bandit", false);
            Assert.Equal((2, 1, 1.25f, 0.9f, 10), (enemy.DifficultyArmorBonus, enemy.DifficultyPenetrationBonus, enemy.DifficultyLevelMult, enemy.DifficultyRecoveryTimeMult, enemy.DifficultyDisengagementAccuracyBonus));
            foreach (CharacterStats neutral in new[] { Scene.Character("Companion", true), Scene.Character("Bandit", false, stats => Scene.Set(stats, "m_isPartySummon", true)) })
            {
                Assert.Equal((0, 0, 1f, 1f, 0), (neutral.DifficultyArmorBonus, neutral.DifficultyPenetrationBonus, neutral.DifficultyLevelMult, neutral.DifficultyRecoveryTimeMult, neutral.DifficultyDisengagementAccuracyBonus));
            }
            Health health = enemy.GetComponent<Health>();
            // On Hard the enemy damage multiplier stays 1 and crits still need a roll of 100.
            Assert.Equal(1f, CharacterStats.GetEnemyDamageMultiplierForDifficulty(health));
            Assert.Equal(100, enemy.MinimumRollToCrit);

            m_gameState.Difficulty = GameDifficulty.StoryTime;
            // On StoryTime a null health gives a multiplier of 1, enemies crit from 75, and
            // companions still need 100.
            Assert.Equal(1f, CharacterStats.GetEnemyDamageMultiplierForDifficulty(null));
            Assert.Equal(75, enemy.MinimumRollToCrit);
            Assert.Equal(100, Scene.Character("Companion", true).MinimumRollToCrit);
            // Pairs of (damage multiplier, hit-to-crit bonus), one pair per ratio and read as
            // expected[2i] and expected[2i+1]: at 60% health 0.75 and 0, at 40% 0.66 and 0.33, at
            // 20% 0.5 and 0.5.
            float[] expected = { 0.75f, 0f, 0.66f, 0.33f, 0.5f, 0.5f };
            float[] ratios = { 0.6f, 0.4f, 0.2f };
            for (int i = 0; i < ratios.Length; ++i)
            {
                SetHealthRatio(enemy, ratios[i]);
                Assert.Equal(expected[2 * i], CharacterStats.GetEnemyDamageMultiplierForDifficulty(health));
                Assert.Equal(expected[2 * i + 1], enemy.DifficultyHitToCritBonusChance);
            }
        }

        [Fact]
        public void LevelScalingStepsWithTheAdjustmentForEnemiesOnly()
        {
            // An m_levelAdjustment of 7 gives an enemy +4 armor and +3 penetration; a companion
            // with the same adjustment gets no armor bonus.
            Action<CharacterStats> adjusted = stats => Scene.Set(stats, "m_levelAdjustment", 7);
            CharacterStats enemy = Scene.Character("Bandit", false, adjusted);
            Assert.Equal(4, enemy.LevelScalingArmorBonus);
            Assert.Equal(3, enemy.LevelScalingPenetrationBonus);
            Assert.Equal(0, Scene.Character("Companion", true, adjusted).LevelScalingArmorBonus);
            // The settings instance is shared across tests, so the finally block puts the
            // increment back to 3 even if the assert fails; with an increment of 0 the armor bonus
            // drops to 0.
            GlobalGameSettingsGameData.Instance.LevelScalingArmorLevelIncrement = 0;
            try
            {
                Assert.Equal(0, enemy.LevelScalingArmorBonus);
            }
            finally
            {
                GlobalGameSettingsGameData.Instance.LevelScalingArmorLevelIncrement = 3;
            }
        }

        [Fact]
        public void InitiativeDelayAddsTheAttackOfANonFreeIntro()
        {
            CharacterStats stats = Scene.Character("Bandit", false);
            stats.RecoveryTimer = 2f;
            stats.InitiativeDelayFromReload = 1f;
            AIBehavior behavior = new AIBehavior();
            stats.GetComponent<AIController>().BehaviorStack.CurrentBehavior = behavior;
            AttackBase attack = new AttackBase { AnimationHitTime = 0.5f, RecoveryDuration = 1.5f };
            behavior.CurrentState = new AttackBaseState { Attack = attack };
            // With a plain attack state the delay is the recovery timer plus the reload delay: 2 +
            // 1 = 3.
            Assert.Equal(3f, stats.InitiativeDelay);
            behavior.CurrentState = new CastIntroState { Attack = attack };
            // A cast intro adds the attack's hit time and recovery: 3 + 0.5 + 1.5 = 5; a grapple
            // intro adds the same.
            Assert.Equal(5f, stats.InitiativeDelay);
            behavior.CurrentState = new GrappleIntroState { Attack = attack };
            Assert.Equal(5f, stats.InitiativeDelay);
            // Once the attack is a free action the intro adds nothing and the delay is back to 3.
            attack.IsFreeAction = true;
            Assert.Equal(3f, stats.InitiativeDelay);
        }

        [Fact]
        public void MaxHealthScalesInjuriesAfterTheAddsAndRefreshesWithEffects()
        {
            CharacterStats stats = Scene.Character("Companion", true);
            Assert.Equal(60f, stats.GetMaxHealth(), 3);
            Apply(stats, StatusEffectType.MaxHealthMultiplier, 1.5f);
            Apply(stats, StatusEffectType.MaxHealth, 10f);
            Apply(stats, StatusEffectType.InjuryMaxHealthMultiplier, 0.8f);
            Apply(stats, StatusEffectType.InjuryMaxHealthMultiplier, 0.8f);
            // Without injuries 60 × 1.5 + 10 = 100, so the multiplier comes before the flat add;
            // two 0.8 injuries give 60, which is 0.6 of 100, so their 0.2 reductions add up
            // instead of multiplying to 0.64, which would give 64.
            Assert.Equal(60f, stats.GetMaxHealth(), 3);
            Assert.Equal(100f, stats.GetMaxHealthWithoutInjuries(), 3);
            // A huge negative add leaves max health at 1, not below.
            Apply(stats, StatusEffectType.MaxHealth, -1000f);
            Assert.Equal(1f, stats.GetMaxHealth());

            Assert.False(stats.GetPauseRecoveryTimer() || stats.GetDisableModalAbilities() || stats.GetHideHealth());
            // Stun alone pauses the recovery timer, so clearing it ends the pause.
            StatusEffectInstance stun = Apply(stats, StatusEffectType.Stunned);
            Apply(stats, StatusEffectType.DisableModalAbilities);
            Apply(stats, StatusEffectType.HidesHealth);
            Assert.True(stats.GetPauseRecoveryTimer() && stats.GetDisableModalAbilities() && stats.GetHideHealth());
            stats.StatusEffectManager.ClearStatusEffect(stun);
            Assert.False(stats.GetPauseRecoveryTimer());
        }

        [Fact]
        public void EmpowerPointsAllowOnePerEncounterUnlessLimitsAreIgnored()
        {
            CharacterStats stats = Scene.Character("Companion", true);
            // An adjustment of 1 raises max empower points to 2, and the character starts with all
            // of them.
            Apply(stats, StatusEffectType.AdjustMaxEmpowerPoints, 1f);
            Assert.Equal("2", stats.EmpowerPoints.ToStringObfuscate());
            Assert.True(stats.CanEmpower);
            // With 1 point left out of combat, none is available for an encounter and empowering
            // is refused; entering combat makes 1 available.
            stats.EmpowerPoints = 1;
            Assert.Equal("1", stats.EmpowerPoints.ToStringObfuscate());
            Assert.Equal("0", stats.EmpowerPointsForEncounter.ToStringObfuscate());
            Assert.False(stats.CanEmpower);
            GameState.InCombat = true;
            Assert.True(stats.CanEmpower);
            Assert.Equal("1", stats.EmpowerPointsForEncounter.ToStringObfuscate());

            stats.EmpowerPoints = 0;
            // With resource limits ignored the count shows as the infinity sign and empowering is
            // allowed at 0 points; a party summon's maximum stays 0.
            m_gameState.IgnoreResourceLimits = true;
            Assert.Equal("\u221E", stats.EmpowerPoints.ToStringObfuscate());
            Assert.True(stats.CanEmpower);
            Assert.Equal("0", Scene.Character("Bandit", false, summon => Scene.Set(summon, "m_isPartySummon", true)).MaxEmpowerPoints.ToStringObfuscate());
        }

        [Fact]
        public void PerceptionHearingVisionAndStealth()
        {
            CharacterStats stats = Scene.Character("Bandit", false);
            // An idle enemy hears stealthed characters at 6; moving cuts that to 3, and a mover
            // radius of 4 raises it to 4.
            Assert.Equal(15f, stats.PerceptionDistance);
            Assert.Equal(6f, stats.StealthedCharacerHearingDistance);
            Mover mover = stats.GetComponent<Mover>();
            mover.IsMoving = true;
            Assert.Equal(3f, stats.StealthedCharacerHearingDistance);
            Scene.Set(mover, "m_radius", 4f);
            Assert.Equal(4f, stats.StealthedCharacerHearingDistance);
            Assert.Equal((12f, 90f, 10f), (stats.StealthedCharacterVisionDistance, stats.StealthedCharacterVisionAngle, stats.StealthValue));
        }

        [Fact]
        public void HealthRegenerationDependsOnCombatAndEffects()
        {
            CharacterStats stats = Scene.Character("Bandit", false);
            Assert.Equal(2f, stats.HealthRegenerationRate);
            GameState.InCombat = true;
            Apply(stats, StatusEffectType.HealthRechargeRate, 1f);
            Apply(stats, StatusEffectType.HealthRechargeRateMultiplier, 3f);
            // The multiplier scales the base rate; the add comes after it.
            Assert.Equal(2.5f, stats.HealthRegenerationRate);
        }

        [Fact]
        public void AttributesAndTheirMultipliers()
        {
            CharacterStats stats = Scene.Character("Companion", true);
            Assert.Equal((10, 14, 12, 13, 15, 11), (stats.Might, stats.Constitution, stats.Dexterity, stats.Perception, stats.Intellect, stats.Resolve));
            // Compared to four decimals, as float arithmetic leaves small errors.
            Assert.Equal(1.2f, stats.StatHealthMultiplier, 4);
            Assert.Equal(1.3f, stats.StatEffectAreaMultiplier, 4);
            Assert.Equal(0.98f, stats.StatIncomingHostileEffectDurationMultiplier, 4);
            Assert.Equal(1.1f, stats.StatSurvivalDurationMultiplier, 4);
            Assert.Equal((3, 12), (stats.StatBonusAccuracy, stats.StatTrapAccuracyBonus));
        }

        [Fact]
        public void InventoryCombatThresholdsAndStates()
        {
            // The bandit is made female, so the class title reads Swordswoman.
            CharacterStats stats = Scene.Character("Bandit", false, bandit => Scene.Set(bandit, "m_gender", Gender.Female));
            Assert.Equal((16, 2, 4), (stats.InventoryMaxSize, stats.MaxWeaponSets, stats.MaxQuickSlots));
            // Base thresholds: a crit needs 100, a hit 50 and a graze 15, with damage ×1.25 on a
            // crit and ×0.5 on a graze.
            Assert.Equal((100, 50, 15, 1.25f, 0.5f), (stats.MinimumRollToCrit, stats.MinimumRollToHit, stats.MinimumRollToGraze, CharacterStats.CritMultiplier, CharacterStats.GrazeMultiplier));
            Assert.Equal("Swordswoman", stats.CharacterClassTitle);
            Assert.False(stats.IsFlanked || stats.CanDetect);
            float radius = stats.GetChantRadius();
            // An AoE multiplier of 4 doubles the chant radius, as a fourfold area does to a
            // radius.
            Apply(stats, StatusEffectType.ChanterPhraseAoEMult, 4f);
            Apply(stats, StatusEffectType.BonusWeaponSets, 1f);
            Apply(stats, StatusEffectType.EnemiesNeededToFlankAdj, 1f);
            // A stun that carries the flanked affliction makes IsFlanked true; the +1 adjustments
            // raise enemies needed to flank and max weapon sets from 2 to 3 each.
            Apply(stats, StatusEffectType.Stunned, affliction: GlobalReferencesGameData.Instance.FlankedAffliction);
            Assert.Equal(2f * radius, stats.GetChantRadius(), 4);
            Assert.Equal((3, 3, true), (stats.MaxWeaponSets, stats.EnemiesNeededToFlank, stats.IsFlanked));

            Assert.True(stats.CanCastSpells);
            // A grimoire cooldown of 1 blocks spellcasting.
            stats.CurrentGrimoireCooldown = 1f;
            Assert.False(stats.CanCastSpells);
            // Unlike the bandit, a companion can detect and has a fog reveal bonus of 2.
            Assert.True(Scene.Character("Companion", true).CanDetect);
            Assert.Equal(2f, Scene.Character("Companion", true).FogRevealRadiusBonus);

            // A zero max-health effect carrying the invisible keyword is enough to make the
            // character invisible.
            StatusEffectInstance invisibility = Apply(stats, StatusEffectType.MaxHealth, 0f, GlobalReferencesGameData.Instance.InvisibleKeyword);
            Assert.True(stats.IsInvisible());
            stats.StatusEffectManager.ClearStatusEffect(invisibility);
            Assert.False(stats.IsInvisible());
            // With true, invisibility still holds right after the effect is cleared and lapses
            // after a 2.5-second frame.
            Assert.True(stats.IsInvisible(true));
            Scene.Frame(2.5f);
            Assert.False(stats.IsInvisible(true));
        }

        [Fact]
        public void StartGivesAbilitiesAndComponentsAndDestroyUndoesSubscriptions()
        {
            SpeakerGameData speaker = new SpeakerGameData { ID = Guid.NewGuid() };
            string order = "";
            CharacterStats bandit = Scene.Character("Bandit", false, stats =>
            {
                Scene.Set(stats, "m_speaker", speaker);
                // The handler records the ability count when StatsInitialized fires; "1" means it
                // fired once, after the bandit's single ability was given.
                stats.StatsInitialized += (sender, args) => order += stats.AbilityList.Count;
            });
            Assert.Equal("1", order);
            Assert.Equal("SecondWind", bandit.AbilityList[0].GenericAbilityData.DebugName);
            Assert.NotNull(bandit.GetComponent<AnimationAudioPlayer>());
            // An active character with a speaker is registered with the conversation manager, and
            // deactivating it removes that entry.
            Assert.Single(ConversationManager.GetActiveObjectsForSpeaker(speaker.ID));
            bandit.gameObject.SetActive(false);
            Assert.Empty(ConversationManager.GetActiveObjectsForSpeaker(speaker.ID));

            // The companion starts with five abilities, Missile first, and unlike the bandit gets
            // no AnimationAudioPlayer.
            CharacterStats companion = Scene.Character("Companion", true, stats => stats.gameObject.AddComponent<Destructible>());
            Assert.Equal("Missile", companion.AbilityList[0].GenericAbilityData.DebugName);
            Assert.Equal(5, companion.AbilityList.Count);
            Assert.Null(companion.GetComponent<AnimationAudioPlayer>());

            companion.EmpowerPoints = 0;
            // Points are spent to 0 before the destroy; after it, starting combat must still leave
            // CanEmpower false.
            UnityEngine.Object.Destroy(companion.gameObject);
            GameState.InCombat = true;
            Assert.False(companion.CanEmpower);
        }

        [Fact]
        public void TimeAdvancesTimersByFrameOrByRound()
        {
            CharacterStats stats = Scene.Character("Bandit", false);
            stats.RecoveryTimer = 3f;
            stats.CurrentGrimoireCooldown = 0.5f;
            // One second of real time takes recovery from 3 to 2 and the grimoire cooldown from
            // 0.5 to 0, stopping at zero rather than going negative.
            Scene.Frame(1f);
            Assert.Equal((2f, 0f), (stats.RecoveryTimer, stats.CurrentGrimoireCooldown));

            TacticalModeManager.IsTacticalModeEnabled = true;
            stats.CurrentGrimoireCooldown = 10f;
            stats.InitiativeDelayFromReload = 1f;
            Scene.Frame(1f);
            // In tactical mode a frame leaves the recovery timer at 2.
            Assert.Equal(2f, stats.RecoveryTimer);
            // Beginning a turn clears recovery and the reload delay and takes 6 off the grimoire
            // cooldown, 10 to 4.
            TacticalModeManager.BeginTurn(stats);
            Assert.Equal((0f, 0f, 4f), (stats.RecoveryTimer, stats.InitiativeDelayFromReload, stats.CurrentGrimoireCooldown));

            stats.RecoveryTimer = 3f;
            Apply(stats, StatusEffectType.Paralyzed);
            // For a paralyzed character, beginning a turn leaves recovery at 3.
            TacticalModeManager.BeginTurn(stats);
            Assert.Equal(3f, stats.RecoveryTimer);
        }
    }
}
