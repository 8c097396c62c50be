/*
 * Loads the whole game data set lazily. The first read of Data finds GameData.json in the
 * assembly's directory, parses it with Json.NET into one GameDataFile, and keeps it in a static
 * field for every later read. Its lists, settings and string tables are what the settings Instance
 * properties, lookup helpers and managers read from.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using OEIFormats.GlobalScripts;

namespace Game.GameData
{
    /// <summary>
    /// The game data, read once from GameData.json beside the game's assembly.
    /// </summary>
    public class GameDataFile
    {
        /// <summary>
        /// Stays null until Data is first read successfully; after that it holds the parsed file.
        /// </summary>
        private static GameDataFile s_data;

        public List<ZoneGameData> Zones = new List<ZoneGameData>();
        public List<GlobalScriptData> GlobalScripts = new List<GlobalScriptData>();
        public GlobalGameSettingsGameData GlobalGameSettings;
        public GlobalReferencesGameData GlobalReferences;
        public AbilitySettingsGameData AbilitySettings;
        public CharacterProgressionGameData CharacterProgression;
        public StealthSettingsGameData StealthSettings;
        public List<CharacterClassGameData> Classes = new List<CharacterClassGameData>();
        public List<ModalGroupGameData> ModalGroups = new List<ModalGroupGameData>();
        public List<AttributeGameData> Attributes = new List<AttributeGameData>();
        public List<SkillGameData> Skills = new List<SkillGameData>();
        public List<CharacterStatsGameData> Characters = new List<CharacterStatsGameData>();
        /// <summary>
        /// Keyed first by table, then by string ID. StringTableManager.GetText returns an empty
        /// string when either lookup misses.
        /// </summary>
        public Dictionary<StringTableType, Dictionary<int, StringTableEntry>> StringTables = new Dictionary<StringTableType, Dictionary<int, StringTableEntry>>();

        public static GameDataFile Data
        {
            get
            {
                if (s_data == null)
                {
                    // A missing file or unparsable JSON throws here and leaves s_data null, so the
                    // next read of Data tries again.
                    string path = Path.Combine(Path.GetDirectoryName(typeof(GameDataFile).Assembly.Location), "GameData.json");
                    // Replace, so that a value read from the file never overwrites a shared default such as an Empty placeholder.
                    s_data = JsonConvert.DeserializeObject<GameDataFile>(File.ReadAllText(path), new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
                }
                return s_data;
            }
        }
    }
}
