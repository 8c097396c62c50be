using System;
using System.Collections.Generic;
using Game.GameData;

namespace Game
{
    public enum TimeType
    {
        EffectTime
    }

    /// <summary>
    /// Passes effect time on to what subscribed to it: in real time, every frame's time. In tactical
    /// (turn-based) mode it passes none; a character's turn start advances only that character's own
    /// timers, by one round of effect time.
    /// </summary>
    public static class TacticalModeManager
    {
        private static readonly List<Action<TimeType, float>> s_timeElapsedHandlers = new List<Action<TimeType, float>>();

        public static bool IsTacticalModeEnabled { get; set; }

        public static float EffectTimePerRound
        {
            get { return GlobalGameSettingsGameData.Instance.EffectTimePerRound; }
        }

        public static void BeginTurn(CharacterStats character)
        {
            character.OnTurnStarted();
        }

        public static void SubscribeTimeElapsed(object owner, Action<TimeType, float> handler)
        {
            s_timeElapsedHandlers.Add(handler);
        }

        public static void UnsubscribeTimeElapsed(object owner, Action<TimeType, float> handler)
        {
            s_timeElapsedHandlers.Remove(handler);
        }

        /// <summary>
        /// Called once a frame by the game state.
        /// </summary>
        public static void Update(float deltaTime)
        {
            if (!IsTacticalModeEnabled)
            {
                OnTimeElapsed(deltaTime);
            }
        }

        private static void OnTimeElapsed(float deltaTime)
        {
            foreach (Action<TimeType, float> handler in s_timeElapsedHandlers.ToArray())
            {
                handler(TimeType.EffectTime, deltaTime);
            }
        }
    }
}
