using Onyx;

namespace Game
{
    /// <summary>
    /// The game's clock: it advances with effect time.
    /// </summary>
    public class WorldTime : SingletonBehavior<WorldTime>
    {
        private double m_totalSeconds;

        /// <summary>
        /// A snapshot: it does not move once read.
        /// </summary>
        public GameDateTime CurrentTime
        {
            get { return new GameDateTime(m_totalSeconds); }
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            TacticalModeManager.SubscribeTimeElapsed(null, OnTimeElapsed);
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            TacticalModeManager.UnsubscribeTimeElapsed(null, OnTimeElapsed);
        }

        private void OnTimeElapsed(TimeType timeType, float deltaTime)
        {
            m_totalSeconds += deltaTime;
        }
    }
}
