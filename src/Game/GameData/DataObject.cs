using System;

namespace Game.GameData
{
    /// <summary>
    /// Base of the game data objects. An object with no ID is an empty placeholder.
    /// </summary>
    public class DataObject
    {
        public Guid ID;
        public string DebugName;

        public static bool IsNullOrEmpty(DataObject data)
        {
            return data == null || data.ID == Guid.Empty;
        }

        // Game data objects are the same object when their IDs match, wherever they were read.
        public override bool Equals(object obj)
        {
            DataObject other = obj as DataObject;
            return other != null && other.GetType() == GetType() && other.ID == ID;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }
    }

    public class MapGameData : DataObject
    {
    }

    public class ZoneGameData : DataObject
    {
        public MapGameData[] Maps = new MapGameData[0];

        public bool ContainsMap(MapGameData map)
        {
            return Array.IndexOf(Maps, map) >= 0;
        }
    }
}
