using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The state of the running game; every frame it moves the game's time on.
    /// </summary>
    public class GameState : SingletonBehavior<GameState>
    {
        /// <summary>
        /// True while a saved game is loading.
        /// </summary>
        public static bool IsLoading { get; set; }

        /// <summary>
        /// Raised before a level unloads, with the next map (null or empty for the main menu).
        /// </summary>
        public static event Action<MapGameData> OnLevelUnload;

        internal static void LevelUnload(MapGameData nextMap)
        {
            if (OnLevelUnload != null)
            {
                OnLevelUnload(nextMap);
            }
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            TacticalModeManager.Update(Time.deltaTime);
        }
    }
}
