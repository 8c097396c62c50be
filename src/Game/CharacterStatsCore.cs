/*
 * Keeps a character's serialized data, its class levels, its recovery and empower counters, and
 * caches of values derived from status effects. A cache holding -1 means the value has to be
 * worked out again. The handlers for equipment, level scaling, level-up and status-effect changes
 * clear the caches through ResetCachedStats, and the status-effect handler also clears the caches
 * that come from effects. Frame updates advance time through OnTimeElapsed only outside tactical
 * mode; turns come in through OnTurnStarted. Abilities go into an AbilityList that is added to the
 * object the first time one is needed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The other part of CharacterStats: its state, the values that the scene gives it, and the
    /// handlers that keep its caches fresh.
    /// </summary>
    public partial class CharacterStats
    {
        /// <summary>
        /// Serialized, so a scene supplies this. Much of the class reads it without a null check,
        /// so it has to be set before Start runs.
        /// </summary>
        [SerializeField]
        private CharacterStatsGameData m_characterStatsData;
        [SerializeField]
        private SpeakerGameData m_speaker;
        [SerializeField]
        private int m_level = 1;
        [SerializeField]
        private int m_levelAdjustment;
        [SerializeField]
        private Gender m_gender;
        [SerializeField]
        private bool m_isPartySummon;

        private bool m_initialized;
        /// <summary>
        /// -1 marks the value as not yet worked out. The counters below use -1 the same way for
        /// their flag values.
        /// </summary>
        private float m_cachedMaxHealth = -1f;
        private float m_cachedMaxHealthNoInjuries = -1f;
        private int m_cachedDisableModalAbilities = -1;
        private int m_cachedPauseRecovery = -1;
        private int m_cachedHideHealth = -1;
        private float m_fogRevealRadiusBonus = -1f;
        /// <summary>
        /// The number of times empower points went up in the current encounter. It is reset at both
        /// combat start and combat end.
        /// </summary>
        private int m_empowerUsedPerEncounterCount;
        private OnyxInt m_empowerPointsUsed = 0;
        private float m_recoveryTimer;
        private float m_totalRecoveryTime;
        private float m_idleTimer;
        private bool m_hasChangeFormEffect;
        private bool m_isMoving;
        private bool m_wasInvisible;
        private int m_invisState;
        private float m_invisibleLingerDuration;
        private float m_weaponSwitchingTimer;
        private float m_interruptTimer;
        private int m_classTitleStringID;
        private readonly List<GenericTalentGameData> m_talents = new List<GenericTalentGameData>();
        private ReadOnlyCollection<GenericTalentGameData> m_talentsReadonly;
        private readonly Dictionary<CharacterClassGameData, CharacterClassLevelData> m_allClassLevelData = new Dictionary<CharacterClassGameData, CharacterClassLevelData>();
        private bool m_hasStartingAbilities;
        private int m_notifiedLevel;
        private AIController m_aiController;
        private Mover m_mover;
        private Equipment m_equipment;
        private ScaledContent m_scaledContent;
        private PartyMember m_partyMember;
        private StatusEffectManager m_statusEffectManager;

        public OnyxEvent OnLevelUp = new OnyxEvent();

        /// <summary>
        /// Raised once the stats are initialized, at the end of Start.
        /// </summary>
        public event EventHandler StatsInitialized;

        public bool IsPartyMember { get; private set; }

        public bool IsPartySummon
        {
            get { return m_isPartySummon; }
        }

        public int LevelAdjustment
        {
            get { return m_levelAdjustment; }
        }

        public int Level
        {
            get { return m_level; }
        }

        public Gender Gender
        {
            get { return m_gender; }
        }

        public CharacterStatsGameData CharacterStatsData
        {
            get { return m_characterStatsData; }
        }

        public SpeakerGameData Speaker
        {
            get { return m_speaker; }
        }

        /// <summary>
        /// The time left before the character can act again; setting it starts a new recovery.
        /// </summary>
        public float RecoveryTimer
        {
            get { return m_recoveryTimer; }
            set
            {
                m_recoveryTimer = value;
                // Only a positive value starts a new recovery and records its total. For example,
                // setting 4.0 stores a total of 4.0, and a later set to 0 leaves that total at
                // 4.0.
                if (value > 0f)
                {
                    m_totalRecoveryTime = value;
                }
            }
        }

        public float CurrentGrimoireCooldown { get; set; }

        /// <summary>
        /// Spending empower points counts as one empower in the current encounter.
        /// </summary>
        public OnyxInt EmpowerPointsUsed
        {
            get { return m_empowerPointsUsed; }
            set
            {
                // Only a rise counts as an empower: going from 0 to 2 adds one, while 2 to 2 or 2
                // to 0 adds nothing.
                if (value > m_empowerPointsUsed)
                {
                    ++m_empowerUsedPerEncounterCount;
                }
                m_empowerPointsUsed = value;
            }
        }

        /// <summary>
        /// Taken up on first use; from then on a change of the effects refreshes the cached values.
        /// </summary>
        public StatusEffectManager StatusEffectManager
        {
            get
            {
                // The field keeps the manager once it has been fetched, so the change handler is
                // subscribed only once per character.
                if (m_statusEffectManager == null)
                {
                    m_statusEffectManager = ResourceManager.GetOrAddComponent<StatusEffectManager>(gameObject);
                    m_statusEffectManager.OnStatusEffectsChanged.Subscribe(HandleStatusEffectsChanged);
                }
                return m_statusEffectManager;
            }
        }

        public AbilityList AbilityList
        {
            // Looked up on every read. It stays null until AddAbilities first adds the list.
            get { return GetComponent<AbilityList>(); }
        }

        // The character's classes, in class order.
        public IEnumerable<CharacterClassGameData> GetClasses()
        {
            // The order comes from GetAllClasses. HasClass then drops any class the character has
            // no level in.
            foreach (CharacterClassGameData characterClass in CustomGameDataLookup.GetAllClasses())
            {
                if (HasClass(characterClass))
                {
                    yield return characterClass;
                }
            }
        }

        public bool HasClass(CharacterClassGameData characterClass)
        {
            CharacterClassLevelData levelData;
            // A class with an entry but level 0 counts as not held.
            return m_allClassLevelData.TryGetValue(characterClass, out levelData) && levelData.Level > 0;
        }

        public OnyxInt GetAccruedResource(CharacterClassGameData characterClass)
        {
            // A class the character doesn't hold gives 0, not a missing-key exception.
            return HasClass(characterClass) ? m_allClassLevelData[characterClass].AccruedResource : 0;
        }

        /// <summary>
        /// Every spell level up to the character's maximum gets the class's casts.
        /// </summary>
        public OnyxInt GetSpellCastsRemaining(CharacterClassGameData characterClass, int spellLevel)
        {
            // Doesn't subtract casts already used. With a maximum spell level of 3, spell levels 1
            // to 3 give the class's SpellCastsPerLevel and level 4 gives 0.
            return HasClass(characterClass) && spellLevel <= SpellMax.GetMaxSpellLevel(this) ? characterClass.SpellCastsPerLevel : 0;
        }

        // The switched-on modal ability of the group, or null.
        public GenericAbility GetActiveModal(ModalGroupGameData modalGroup)
        {
            // AbilityList converts to false when it is missing, so a character with no abilities
            // yet gets null.
            return AbilityList ? AbilityList.Abilities.Find(ability => ability.GenericAbilityData.IsModal && ability.GenericAbilityData.ModalGroup.Equals(modalGroup) && ability.IsActivated) : null;
        }

        // A character's portrait is not part of these scripts.
        public Game.UI.SpriteKey GetSpriteIcon()
        {
            return Game.UI.SpriteKey.Empty;
        }

        public int CalculateAttribute(AttributeType attribute, StatBreakdown breakdown)
        {
            int value;
            // TryGetValue leaves 0 when the attribute is missing, so a missing attribute reads as
            // 0 rather than the attribute base.
            CharacterStatsData.Attributes.TryGetValue(attribute, out value);
            return (int)StatBreakdown.SetBaseValue(breakdown, value);
        }

        public int CalculateSkill(SkillGameData skill, StatBreakdown breakdown)
        {
            int value;
            CharacterStatsData.Skills.TryGetValue(skill.DebugName, out value);
            return (int)StatBreakdown.SetBaseValue(breakdown, value);
        }

        public AdjustedValue GetBaseMaxHealth(StatBreakdown breakdown)
        {
            // Level 1 adds nothing. For example, a base of 40 with 10 per level at level 3 gives
            // 40 + 10 * 2 = 60, which becomes an AdjustedValue with both multipliers at 1.
            return StatBreakdown.SetBaseValue(breakdown, CharacterStatsData.BaseMaxHealth + CharacterStatsData.MaxHealthPerLevel * (Level - 1));
        }

        /// <summary>
        /// Scales an area by the character's area multiplier.
        /// </summary>
        public AdjustedValue AdjustEffectArea(AdjustedValue value, object source, object target, StatBreakdown breakdown)
        {
            // The breakdown records the multiplier under the Intellect attribute's name.
            value.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, StatEffectAreaMultiplier, CustomGameDataLookup.GetAttributeGameDataObject(AttributeType.Intellect)));
            return value;
        }

        private float CalculateFogRevealRadiusBonus()
        {
            // A negative bonus in the data is clamped to 0.
            return Mathf.Max(0f, CharacterStatsData.FogRevealRadiusBonus);
        }

        /// <summary>
        /// Gives the character its starting classes at its level, and its starting abilities.
        /// </summary>
        private void HandleStartingProgression()
        {
            foreach (CharacterClassGameData characterClass in CharacterStatsData.StartingClasses)
            {
                // The dictionary must already hold every starting class; indexing a missing one
                // throws KeyNotFoundException.
                m_allClassLevelData[characterClass].Level = Level;
                // The class title is taken from the first starting class only, because later
                // classes find the ID already set.
                if (m_classTitleStringID == 0)
                {
                    m_classTitleStringID = m_allClassLevelData[characterClass].CharacterClass.TitleStringID;
                }
            }
            m_hasStartingAbilities = CharacterStatsData.StartingAbilities.Count > 0;
            AddAbilities(CharacterStatsData.StartingAbilities);
        }

        private void AddGlobalAbilities()
        {
            AddAbilities(GlobalReferencesGameData.Instance.GlobalAbilities);
        }

        private void AddAbilities(List<GenericAbilityGameData> abilities)
        {
            foreach (GenericAbilityGameData ability in abilities)
            {
                // Every ability added here gets its own new ID, even when two come from the same
                // data.
                ResourceManager.GetOrAddComponent<AbilityList>(gameObject).Add(new GenericAbility(ability));
            }
        }

        // The weapon's place on the body is the renderer's; the stats have nothing to move.
        private void HandleAttackMeleeAttachment(bool value)
        {
        }

        private void UpdateRecovery(float deltaTime)
        {
            // Nothing counts down while recovery is paused. The clamp keeps the timer at 0 or
            // more: 0.5 left with a deltaTime of 1.0 gives 0, not -0.5.
            if (m_recoveryTimer > 0f && !GetPauseRecoveryTimer())
            {
                m_recoveryTimer = Mathf.Max(0f, m_recoveryTimer - deltaTime);
            }
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            // In tactical mode, frames don't advance the character's timers.
            if (!TacticalModeManager.IsTacticalModeEnabled)
            {
                OnTimeElapsed(Time.deltaTime);
            }
        }

        internal void OnTurnStarted()
        {
            BeginTurn();
        }

        private void HandleOnCombatStart()
        {
            // The per-encounter count is cleared at both ends of combat, so an encounter always
            // starts from zero.
            m_empowerUsedPerEncounterCount = 0;
        }

        private void HandleOnCombatEnd()
        {
            m_empowerUsedPerEncounterCount = 0;
        }

        private void OnLevelScalingChanged()
        {
            ResetCachedStats();
        }

        private void OnPlayerLeveledUp()
        {
            m_notifiedLevel = Level;
            ResetCachedStats();
        }

        private void HandleOnEquipmentChanged()
        {
            // Any equipment change restarts the weapon switching timer at the full time from the
            // settings.
            m_weaponSwitchingTimer = GlobalGameSettingsGameData.Instance.WeaponSwitchingTime;
            ResetCachedStats();
        }

        private void HandleStartsMoving(Mover mover)
        {
            m_isMoving = true;
        }

        private void HandleStopsMoving(Mover mover)
        {
            m_isMoving = false;
        }

        /// <summary>
        /// Marks every value cached from the effects stale, and starts the invisibility linger when
        /// the character stops being invisible.
        /// </summary>
        private void HandleStatusEffectsChanged()
        {
            ResetCachedStats();
            // These caches depend on effects only, so the general reset doesn't clear them.
            m_cachedDisableModalAbilities = -1;
            m_cachedPauseRecovery = -1;
            m_cachedHideHealth = -1;
            m_fogRevealRadiusBonus = -1f;

            bool invisible = IsInvisible();
            // The linger starts only when the character goes from invisible to visible. Staying
            // visible, or becoming invisible, leaves it alone.
            if (m_wasInvisible && !invisible)
            {
                m_invisibleLingerDuration = GlobalGameSettingsGameData.Instance.InvisibilityLingerDuration;
            }
            m_wasInvisible = invisible;
        }
    }
}
