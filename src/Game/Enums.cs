/*
 * Shared enumerations and marker interfaces used across the game. Every interface here is empty
 * except IIcon, which requires a sprite key; Item implements it to supply its icon.
 */
using Game.UI;

namespace Game
{
    public enum AttributeType
    {
        Might,
        Constitution,
        Dexterity,
        Perception,
        Intellect,
        Resolve
    }

    public enum StringTableType
    {
        Gui
    }

    /// <summary>
    /// Member order matters. GlobalGameSettingsGameData.EnemyDifficultyAdjustments holds one entry
    /// per value in this order, so inserting or reordering values shifts which adjustment each
    /// difficulty receives.
    /// </summary>
    public enum GameDifficulty
    {
        StoryTime,
        Easy,
        Normal,
        Hard
    }

    /// <summary>
    /// StringTableManager.GetText returns an entry's FemaleText only for Female, and only when that
    /// text is set.
    /// </summary>
    public enum Gender
    {
        Male,
        Female
    }

    public enum StatusEffectType
    {
        NonEngageable,
        MaxHealthMultiplier,
        MaxHealth,
        EngagementLimit,
        Stunned,
        KnockedDown,
        Paralyzed,
        DisableModalAbilities,
        HidesHealth,
        InjuryMaxHealthMultiplier,
        AdjustMaxEmpowerPoints,
        HealthRechargeRate,
        HealthRechargeRateMultiplier,
        BonusWeaponSets,
        BonusQuickSlots,
        EnemiesNeededToFlankAdj,
        ChanterPhraseAoEMult,
        DisableSpellcasting
    }

    public enum PartyMemberType
    {
        None,
        Primary,
        Summon
    }

    /// <summary>
    /// AutoAttackSettings.GetAbilityBarSprite builds sprite names from these lowercased names. For
    /// example, Defensive becomes "ICO_ai_defensive", so renaming a value changes which sprite is
    /// looked up.
    /// </summary>
    public enum AutoAttackState
    {
        Off,
        Defensive,
        Aggressive
    }

    public enum PermittedEquipmentSlot
    {
        Primary,
        BothPrimaryAndSecondary
    }

    /// <summary>
    /// Something that an ability bar button can show: it supplies the icon.
    /// </summary>
    public interface IIcon
    {
        SpriteKey GetSpriteIcon();
    }

    public interface IDisplayName
    {
    }

    public interface IGender
    {
    }

    public interface IAbilityTooltipContent
    {
    }

    public interface IStatusEffectTarget
    {
    }

    public interface IAttacker
    {
    }

    public interface IHasCharacterClasses
    {
    }

    public interface IUniqueID
    {
    }
}
