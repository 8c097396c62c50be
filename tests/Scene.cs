using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Does what the engine's scene loader does for a test: builds objects and sets their serialized fields.
    /// </summary>
    public static class Scene
    {
        public static T Add<T>(string name) where T : Component, new()
        {
            return new GameObject(name).AddComponent<T>();
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
