/*
 * Game data records read from the game data file: character stats with their attributes, skill
 * ranks, classes and abilities, plus the creature, blood, status effect, ability and class
 * definitions they refer to. Most records derive from DataObject, so they compare by type and ID,
 * and one with an empty ID counts as empty. ModalGroupGameData and CharacterClassGameData each
 * offer one shared Empty instance to use in place of null. CustomGameDataLookup reads its lists
 * from GameDataFile.Data, which parses the file on first use.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.GameData
{
    public class CharacterStatsGameData : DataObject
    {
        public bool ImmuneToEngagement;
        public bool ImmuneToAttacks;
        public int StartingMaxEngageableEnemyCount;
        public StealthDetectionData StealthDetection = new StealthDetectionData();
        public CreatureTypeGameData CreatureTypeGD;
        public float BaseMaxHealth;
        public float MaxHealthPerLevel;
        public float FogRevealRadiusBonus;
        public Dictionary<AttributeType, int> Attributes = new Dictionary<AttributeType, int>();
        // Skill ranks by the skill's DebugName.
        public Dictionary<string, int> Skills = new Dictionary<string, int>();
        public List<CharacterClassGameData> StartingClasses = new List<CharacterClassGameData>();
        public List<GenericAbilityGameData> StartingAbilities = new List<GenericAbilityGameData>();
    }

    public class StealthDetectionData
    {
        public float HearingRadius;
        public float VisionDistance;
        public float VisionAngle;
    }

    public class CreatureTypeGameData : DataObject
    {
        public BloodGameData BloodData;
    }

    public class BloodGameData : DataObject
    {
        public string PierceEffect;
        public string CrushEffect;
        public string SlashEffect;
    }

    public class StatusEffectGameData : DataObject
    {
        public StatusEffectType StatusEffectType;
        public float Value;
        public List<KeywordGameData> Keywords = new List<KeywordGameData>();
    }

    public class AfflictionGameData : DataObject
    {
    }

    public class KeywordGameData : DataObject
    {
    }

    public class AttributeGameData : DataObject
    {
        public AttributeType Type;
    }

    public class SkillGameData : DataObject
    {
    }

    public class SpeakerGameData : DataObject
    {
    }

    public class GenericTalentGameData : DataObject
    {
    }

    public enum CooldownType
    {
        None,
        Cooldown,
        ClassPowerPool,
        ClassAccruedResource
    }

    public class GenericAbilityGameData : DataObject
    {
        public bool IsModal;
        public bool IsPassive;
        public bool IsSpell;
        public bool HideFromUI;
        public bool TriggeredAutomatically;
        /// <summary>
        /// Defaults to the shared Empty group rather than null, so the group can be read without a
        /// null check. GameDataFile deserializes with Replace handling, so a group present in the
        /// file is created as a new object instead of being filled into the shared one.
        /// </summary>
        public ModalGroupGameData ModalGroup = ModalGroupGameData.Empty;
        public CooldownType UsageType;
        public CharacterClassGameData Class;
        public int Level;
        public string Icon;

        public bool IsAccruedResourceUsageType
        {
            get { return UsageType == CooldownType.ClassAccruedResource; }
        }
    }

    public class ModalGroupGameData : DataObject
    {
        /// <summary>
        /// Its ID keeps the default Guid.Empty, so DataObject.IsNullOrEmpty and
        /// DataReference.IsNullOrEmpty report it as empty.
        /// </summary>
        private static readonly ModalGroupGameData s_empty = new ModalGroupGameData();

        public static ModalGroupGameData Empty
        {
            get { return s_empty; }
        }
    }

    public struct GameDataColor
    {
        public float R;
        public float G;
        public float B;

        public Color Color()
        {
            // Unity's three-argument Color constructor sets alpha to 1, so the data supplies only
            // the red, green and blue parts.
            return new Color(R, G, B);
        }
    }

    public class CharacterClassGameData : DataObject
    {
        private static readonly CharacterClassGameData s_empty = new CharacterClassGameData();

        public static CharacterClassGameData Empty
        {
            get { return s_empty; }
        }

        public int TitleStringID;
        public bool IsSpellcaster;
        public bool HasAccruedResource;
        public int SpellCastsPerLevel;
        public GameDataColor LightColor;

        public Game.UI.SpriteKey GetTabNuggetIcon()
        {
            // The sprite name comes from DebugName. For example, a class whose DebugName is
            // "Wizard" looks up "tab_nugget_Wizard" in the action bar atlas, so changing a
            // DebugName in the data changes the icon.
            return new Game.UI.SpriteKey(Game.UI.UIAtlasManager.Instance.ActionBar, "tab_nugget_" + DebugName);
        }
    }

    public static class DataReference
    {
        public static bool IsNullOrEmpty(DataObject data)
        {
            // True for null or for an object whose ID is Guid.Empty, such as the Empty
            // placeholders.
            return DataObject.IsNullOrEmpty(data);
        }
    }

    public interface IGameDataSelectionListener
    {
    }

    public interface IGameDataOwner
    {
    }

    public static class CustomGameDataLookup
    {
        public static IEnumerable<CharacterClassGameData> GetAllClasses()
        {
            // Reading GameDataFile.Data loads the data file on first use. The sequence returned is
            // the loaded list itself, not a copy.
            return GameDataFile.Data.Classes;
        }

        public static IEnumerable<ModalGroupGameData> GetAllModalGroups()
        {
            return GameDataFile.Data.ModalGroups;
        }

        public static AttributeGameData GetAttributeGameDataObject(AttributeType attribute)
        {
            // List.Find returns the first attribute whose Type matches, or null when the data has
            // none for that type, so any later duplicates are never returned.
            return GameDataFile.Data.Attributes.Find(data => data.Type == attribute);
        }
    }
}
