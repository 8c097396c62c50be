/*
 * Stands in for the engine in tests. Add and Character build GameObjects and record them for Clear
 * to destroy, Set writes a field by reflection whatever its access, and Frame sets the frame time
 * and sends Update to every GameObject. That list, Time.deltaTime and the game's statics are
 * shared, so the assembly disables parallel test runs.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Game;
using Game.GameData;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Does the engine's part for a test: builds objects, sets their serialized fields, sends frames,
    /// and destroys what it built.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Holds only objects from Add or Character; GameObjects made directly with new are not
        /// recorded and survive Clear.
        /// </summary>
        private static readonly List<GameObject> s_objects = new List<GameObject>();

        public static T Add<T>(string name) where T : Component, new()
        {
            GameObject gameObject = new GameObject(name);
            s_objects.Add(gameObject);
            return gameObject.AddComponent<T>();
        }

        /// <summary>
        /// A character as its prefab would hold it, made from the stats data of that name, then started.
        /// </summary>
        public static CharacterStats Character(string data, bool partyMember, Action<CharacterStats> setup = null)
        {
            GameObject gameObject = new GameObject(data);
            s_objects.Add(gameObject);
            // The object stays inactive until its components, stats data and setup are all in
            // place, and Start is then sent by hand.
            gameObject.SetActive(false);
            gameObject.AddComponent<Game.Health>();
            gameObject.AddComponent<Game.Mover>();
            gameObject.AddComponent<Game.AIController>();
            if (partyMember)
            {
                gameObject.AddComponent<Game.PartyMember>();
            }
            CharacterStats stats = gameObject.AddComponent<CharacterStats>();
            // A name with no matching stats data makes Find return null, and that null is stored
            // as it is.
            Set(stats, "m_characterStatsData", GameDataFile.Data.Characters.Find(character => character.DebugName == data));
            if (setup != null)
            {
                setup(stats);
            }
            gameObject.SetActive(true);
            gameObject.SendMessage("Start");
            return stats;
        }

        public static void Set(object target, string field, object value)
        {
            // An unknown name makes GetField return null and then throws NullReferenceException;
            // private fields declared on a base class are not found.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            foreach (GameObject gameObject in UnityEngine.Object.FindObjectsOfType<GameObject>())
            {
                gameObject.SendMessage("Update");
            }
        }

        public static void Clear()
        {
            foreach (GameObject gameObject in s_objects)
            {
                UnityEngine.Object.Destroy(gameObject);
            }
            s_objects.Clear();
        }
    }
}
