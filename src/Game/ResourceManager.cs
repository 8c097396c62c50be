using System;
using Game.GameData;
using OEIFormats.GlobalScripts;

namespace Game
{
    public static class ResourceManager
    {
        private static readonly GlobalScriptDataManager s_globalScriptDataManager = new GlobalScriptDataManager();

        public static GlobalScriptDataManager GlobalScriptDataManager
        {
            get { return s_globalScriptDataManager; }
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
