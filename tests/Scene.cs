using System.Collections.Generic;
using System.Reflection;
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
        private static readonly List<GameObject> s_objects = new List<GameObject>();

        public static T Add<T>(string name) where T : Component, new()
        {
            GameObject gameObject = new GameObject(name);
            s_objects.Add(gameObject);
            return gameObject.AddComponent<T>();
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            foreach (GameObject gameObject in s_objects.ToArray())
            {
                gameObject.SendMessage("Update");
            }
        }

        public static void Clear()
        {
            foreach (GameObject gameObject in s_objects)
            {
                Object.Destroy(gameObject);
            }
            s_objects.Clear();
        }
    }
}
