/*
 * Counts a delay down in one kind of game time. When the delay reaches zero, it stops and fires
 * OnTimerFinished on a ScriptEvent component of the same object, if one exists. Ticks arrive
 * through a TacticalModeManager subscription made on enable and removed on disable, and they count
 * only while the timer runs, matches the time type and the game is not loading. SetDelay sets the
 * remaining time, and StartTimer and StopTimer switch the running state without resetting it.
 * Delay and the running state are saved in binary and JSON, but JSON load reads neither.
 */
using OEIFormats.FlowCharts;
using Onyx;
using UnityEngine;
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Game
{
    [Serializable]
    [ScriptEventType(ScriptEvent.ScriptEvents.OnTimerFinished)]
    public class Timer : OnyxBehavior, IPersistentData, IPersistentDataJson
    {
        [Serializable]
        private class PersistentData
        {
            /// <summary>
            /// Delay is the remaining time and is decremented in place, so after the timer finishes
            /// it is zero or negative. Calling StartTimer again without SetDelay therefore fires on
            /// the next matching tick.
            /// </summary>
            public float Delay;
            /// <summary>
            /// Only Delay is serialized by Unity with the component; the running state is restored
            /// from save data alone.
            /// </summary>
            [NonSerialized] public bool m_running;
            public void Clear()
            {
                Delay = 0.0f;
                m_running = false;
            }
        }

        #region Persistence

        public const int SaveVersion = 1;
        public static readonly Guid TypeID = new Guid("e31c5667-7500-4551-aeb8-b664498c53ff");

        [SerializeField]
        private PersistentData m_persistentTimer = new PersistentData();

        [NonSerialized]
        private int m_loadVersion;

        public virtual Guid GetTypeID() { return TypeID; }

        public virtual int GetSaveVersion() { return SaveVersion; }

        private float Delay
        {
            get { return m_persistentTimer.Delay; }
            set { m_persistentTimer.Delay = value; }
        }
        /// <summary>
        /// This private property shares the field's name and forwards to the persistent data, so
        /// callers below read and write the saved value.
        /// </summary>
        private bool m_running
        {
            get { return m_persistentTimer.m_running; }
            set { m_persistentTimer.m_running = value; }
        }
        public virtual void PreSave()
        {
        }

        public virtual void PostLoad()
        {
        }

        public virtual bool ShouldSave()
        {
            return true;
        }

        public virtual void Save(BinaryWriter writer)
        {
            // Delay is written before the running flag, and LoadVersion1 reads them in that order.
            PersistentUtils.WriteFloat(writer, m_persistentTimer.Delay);
            PersistentUtils.WriteBool(writer, m_persistentTimer.m_running);
        }

        public virtual void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonFloat(writer, nameof(m_persistentTimer.Delay), m_persistentTimer.Delay);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonBool(writer, nameof(m_persistentTimer.m_running), m_persistentTimer.m_running);
        }

        public virtual void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
            switch (m_loadVersion)
            {
                case 1:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new Exception("Invalid version number " + version + " passed into Timer.");
            }
        }

        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }

        private void LoadVersion1(BinaryReader reader)
        {
            // Clear resets both values before reading, so the loaded stream fully determines the
            // timer's state.
            m_persistentTimer.Clear();
            m_persistentTimer.Delay = PersistentUtils.ReadFloat(reader);
            m_persistentTimer.m_running = PersistentUtils.ReadBool(reader);
        }
        #endregion

        /// <summary>
        /// SetTimeType always sets EffectTime, so only EffectTime ticks advance this timer.
        /// </summary>
        private TimeType m_timeType = TimeType.EffectTime;

        protected override void InitializeDefaultValues()
        {
            base.InitializeDefaultValues();
            SetTimeType();
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            // This pairs with the unsubscribe in OnyxDisable so that a disabled timer neither
            // counts down nor fires.
            TacticalModeManager.SubscribeTimeElapsed(null, OnTimeElapsed);
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            TacticalModeManager.UnsubscribeTimeElapsed(null, OnTimeElapsed);
        }

        private void OnTimeElapsed(TimeType timeType, float deltaTime)
        {
            // For example, a delay of 2.0 with ticks of 0.5 reaches 0 on the fourth tick and
            // fires. A delay of 1.0 given a 1.5 tick ends at −0.5 and fires, and the overshoot is
            // not carried anywhere.
            if (timeType == m_timeType && m_running && !GameState.IsLoading)
            {
                Delay -= deltaTime;
                if (Delay <= 0.0f)
                {
                    // Stopped before the event runs, so a script that calls StartTimer from the
                    // event keeps the timer running.
                    m_running = false;
                    // The component is looked up at the moment the timer finishes, and without one
                    // the timer stops with no event.
                    ScriptEvent scriptEvent = GetComponent<ScriptEvent>();
                    if (scriptEvent != null)
                    {
                        scriptEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnTimerFinished);
                    }
                }
            }
        }

        /// <summary>
        /// This does not change the running state, so a running timer counts the new value down
        /// from its next tick.
        /// </summary>
        public void SetDelay(float value)
        {
            Delay = value;
            SetTimeType();
        }

        /// <summary>
        /// The remaining delay is not reset here; use SetDelay first to restart from a fresh value.
        /// </summary>
        public void StartTimer()
        {
            m_running = true;
        }

        public void StopTimer()
        {
            m_running = false;
        }

        private void SetTimeType()
        {
            m_timeType = TimeType.EffectTime;
        }
    }
}
