/*
 * Static helpers over scene objects and loaded game data: a summon test, a registry of active
 * scene objects per speaker ID, skill lookups by name, and string table text lookup. The skill and
 * text lookups go through GameDataFile.Data, so the first of them loads the data file. The speaker
 * registry is static state that holds each object until it is removed.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using UnityEngine;

namespace Game
{
    public static class GameUtilities
    {
        // Summoned creatures are the ones whose stats say so.
        public static bool IsSummon(GameObject obj)
        {
            CharacterStats stats = obj.GetComponent<CharacterStats>();
            return stats != null && stats.IsPartySummon;
        }
    }

    /// <summary>
    /// The objects that are active in the scene for each speaker.
    /// </summary>
    public static class ConversationManager
    {
        private static readonly Dictionary<Guid, List<GameObject>> s_activeSpeakers = new Dictionary<Guid, List<GameObject>>();

        public static void AddObjectToActiveSpeakerGuidCache(Guid speakerId, GameObject obj)
        {
            List<GameObject> objects;
            if (!s_activeSpeakers.TryGetValue(speakerId, out objects))
            {
                // The list is created with a speaker's first object. Adding the same object twice
                // stores it twice, and a later Remove drops only one copy.
                s_activeSpeakers[speakerId] = objects = new List<GameObject>();
            }
            objects.Add(obj);
        }

        public static void RemoveObjectFromActiveSpeakerGuidCache(Guid speakerId, GameObject obj)
        {
            List<GameObject> objects;
            if (s_activeSpeakers.TryGetValue(speakerId, out objects))
            {
                // List.Remove drops only the first match. A list emptied this way stays in the
                // dictionary under its speaker ID.
                objects.Remove(obj);
            }
        }

        public static IList<GameObject> GetActiveObjectsForSpeaker(Guid speakerId)
        {
            List<GameObject> objects;
            s_activeSpeakers.TryGetValue(speakerId, out objects);
            // An unknown speaker gets a fresh empty list, so adding to it never reaches the
            // registry. A known speaker gets the stored list itself.
            return objects ?? new List<GameObject>();
        }
    }

    public static class SkillManager
    {
        public static SkillGameData StealthSkill
        {
            // Searches by exact, case-sensitive DebugName on every read. The result is null when
            // no skill has that name.
            get { return GameDataFile.Data.Skills.Find(skill => skill.DebugName == "Stealth"); }
        }

        public static SkillGameData SurvivalSkill
        {
            get { return GameDataFile.Data.Skills.Find(skill => skill.DebugName == "Survival"); }
        }

        public static SkillGameData MechanicsSkill
        {
            get { return GameDataFile.Data.Skills.Find(skill => skill.DebugName == "Mechanics"); }
        }

        public static StealthSettingsGameData StealthSettings
        {
            get { return GameDataFile.Data.StealthSettings; }
        }
    }

    public class StringTableEntry
    {
        public string Text;
        public string FemaleText;
    }

    /// <summary>
    /// The game's texts, from the string tables of the game data file.
    /// </summary>
    public static class StringTableManager
    {
        public static string GetText(StringTableType table, int stringId, Gender gender)
        {
            Dictionary<int, StringTableEntry> entries;
            StringTableEntry entry;
            if (!GameDataFile.Data.StringTables.TryGetValue(table, out entries) || !entries.TryGetValue(stringId, out entry))
            {
                return string.Empty;
            }
            // A Female lookup on an entry with only Text set falls back to Text; every other
            // gender always gets Text.
            return gender == Gender.Female && entry.FemaleText != null ? entry.FemaleText : entry.Text;
        }
    }
}
