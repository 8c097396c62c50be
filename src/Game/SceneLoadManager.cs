using Game.GameData;
using Onyx;

namespace Game
{
    /// <summary>
    /// Knows the active map, and switches to another.
    /// </summary>
    public class SceneLoadManager : SingletonBehavior<SceneLoadManager>
    {
        private MapGameData m_activeMap;

        public MapGameData GetActiveSceneType()
        {
            return m_activeMap;
        }

        /// <summary>
        /// Unloads the active level, telling its listeners the next map, then makes that map active. A
        /// null map returns to the main menu.
        /// </summary>
        public void LoadMap(MapGameData map)
        {
            GameState.LevelUnload(map);
            m_activeMap = map;
        }
    }
}
