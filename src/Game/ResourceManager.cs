using System;
using System.Collections.Generic;
using Game.GameData;
using OEIFormats.GlobalScripts;
using UnityEngine;

namespace Game
{
    public static class ResourceManager
    {
        private static readonly GlobalScriptDataManager s_globalScriptDataManager = new GlobalScriptDataManager();
        private static readonly Dictionary<string, GameObject> s_effectsPrefabs = new Dictionary<string, GameObject>();

        public static GlobalScriptDataManager GlobalScriptDataManager
        {
            get { return s_globalScriptDataManager; }
        }

        public static void DestroyGameObject(GameObject obj)
        {
            UnityEngine.Object.Destroy(obj);
        }

        public static T GetOrAddComponent<T>(GameObject obj) where T : Component, new()
        {
            T component = obj.GetComponent<T>();
            return component != null ? component : obj.AddComponent<T>();
        }

        /// <summary>
        /// Loads the named effect prefab once and keeps it. Effect art is not part of these scripts, so
        /// the prefab is a blank, inactive placeholder object.
        /// </summary>
        public static GameObject GetEffectsPrefab(string effectName, BloodGameData owner)
        {
            GameObject prefab;
            if (!s_effectsPrefabs.TryGetValue(effectName, out prefab))
            {
                prefab = new GameObject(effectName);
                prefab.SetActive(false);
                s_effectsPrefabs[effectName] = prefab;
                Debug.Log("Loaded effect " + effectName);
            }
            return prefab;
        }
    }

    /// <summary>
    /// The store of the global scripts in the game data.
    /// </summary>
    public class GlobalScriptDataManager
    {
        public GlobalScriptData GetGlobalScriptData(Guid id)
        {
            GlobalScriptData data = GameDataFile.Data.GlobalScripts.Find(script => script.ID == id);
            if (data == null)
            {
                throw new ArgumentException("No global script " + id);
            }
            return data;
        }
    }
}
