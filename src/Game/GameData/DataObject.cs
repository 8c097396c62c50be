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
