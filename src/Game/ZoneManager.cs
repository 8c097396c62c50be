using Game.GameData;

namespace Game
{
    public static class ZoneManager
    {
        /// <summary>
        /// The zone that holds the map, or null.
        /// </summary>
        public static ZoneGameData GetZoneDataForMap(MapGameData map)
        {
            foreach (ZoneGameData zone in GameDataFile.Data.Zones)
            {
                if (zone.ContainsMap(map))
                {
                    return zone;
                }
            }
            return null;
        }
    }
}
