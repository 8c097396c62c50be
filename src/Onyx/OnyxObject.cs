using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Onyx
{
    /// <summary>
    /// Finds live objects by their unique ID.
    /// </summary>
    public class OnyxObject
    {
        private static readonly Dictionary<Guid, object> s_objects = new Dictionary<Guid, object>();

        public static void Register(Guid id, object obj)
        {
            s_objects[id] = obj;
        }

        public static void Unregister(Guid id)
        {
            s_objects.Remove(id);
        }

        // The object, or null when the ID no longer resolves.
        public static object FindObjectByID(Guid id)
        {
            object found;
            s_objects.TryGetValue(id, out found);
            return found;
        }
    }

    public static class ComponentUtils
    {
        public static T GetComponent<T>(Component component)
        {
            return component.GetComponent<T>();
        }
    }

    public static class OnyxExtensions
    {
        // Whether the sequence has at least count elements; it stops looking once it has.
        public static bool AnyX<T>(this IEnumerable<T> source, int count)
        {
            foreach (T item in source)
            {
                if (--count <= 0)
                {
                    return true;
                }
            }
            return count <= 0;
        }

        public static string ToStringInvariant(this int value, string format)
        {
            return value.ToString(format, CultureInfo.InvariantCulture);
        }
    }
}

namespace Onyx.Accessibility
{
}
