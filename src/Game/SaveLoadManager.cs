/*
 * Records each persistent object that a load registers, with the version it was loaded with, and
 * resolves a TypeID Guid to its class. The type table is built lazily on the first lookup by
 * scanning this assembly once. Later lookups only read that table.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Onyx;

namespace Game
{
    /// <summary>
    /// Keeps the objects that a load has registered, with the version each was loaded with, and maps a
    /// persistent class's TypeID to its type.
    /// </summary>
    public static class SaveLoadManager
    {
        /// <summary>
        /// Keyed by the object itself, so registering the same object again overwrites its version
        /// rather than adding an entry.
        /// </summary>
        private static readonly Dictionary<IPersistentData, int> s_loadedObjects = new Dictionary<IPersistentData, int>();
        private static Dictionary<Guid, Type> s_persistentTypes;

        public static void RegisterIPersistentDataObjectLoaded(IPersistentData obj, int version)
        {
            s_loadedObjects[obj] = version;
        }

        public static Type GetObjectTypeForIPersistentGuid(Guid id)
        {
            if (s_persistentTypes == null)
            {
                s_persistentTypes = new Dictionary<Guid, Type>();
                foreach (Type type in typeof(SaveLoadManager).Assembly.GetTypes())
                {
                    // DeclaredOnly means a subclass does not pick up its base's TypeID here. Only
                    // a class that declares its own public static Guid TypeID and implements
                    // IPersistentData is mapped.
                    FieldInfo typeID = type.GetField("TypeID", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
                    if (typeID != null && typeID.FieldType == typeof(Guid) && typeof(IPersistentData).IsAssignableFrom(type))
                    {
                        // If two types share a TypeID, the one scanned later wins.
                        s_persistentTypes[(Guid)typeID.GetValue(null)] = type;
                    }
                }
            }
            Type found;
            // An unknown id leaves found null, so the caller gets null rather than an exception.
            s_persistentTypes.TryGetValue(id, out found);
            return found;
        }
    }
}
