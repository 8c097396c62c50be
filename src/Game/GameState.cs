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
        private static readonly OnyxEvent s_onCombatStart = new OnyxEvent();
        private static readonly OnyxEvent s_onCombatEnd = new OnyxEvent();
        private static readonly OnyxEvent s_onLevelScalingChanged = new OnyxEvent();
        private static bool s_inCombat;

        public GameDifficulty Difficulty { get; set; } = GameDifficulty.Normal;

        public bool IsDifficultyStoryTime
        {
            get { return Difficulty == GameDifficulty.StoryTime; }
        }

        public bool IgnoreResourceLimits { get; set; }

        public static PartyMember PlayerCharacter { get; set; }

        public static OnyxEvent OnCombatStart
        {
            get { return s_onCombatStart; }
        }

        public static OnyxEvent OnCombatEnd
        {
            get { return s_onCombatEnd; }
        }

        public static OnyxEvent OnLevelScalingChanged
        {
            get { return s_onLevelScalingChanged; }
        }

        /// <summary>
        /// Entering or leaving combat raises OnCombatStart or OnCombatEnd.
        /// </summary>
        public static bool InCombat
        {
            get { return s_inCombat; }
            set
            {
                if (value != s_inCombat)
                {
                    s_inCombat = value;
                    (value ? s_onCombatStart : s_onCombatEnd).Raise();
                }
            }
        }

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
