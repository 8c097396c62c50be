/*
 * Keeps a list of TimeBasedScriptCall entries. Each update it runs the global scripts of any entry
 * whose wait has elapsed in world time and then removes that entry. Add queues an entry stamped
 * with the current world time. A level-unload handler, subscribed in OnyxAwake and removed in
 * OnyxDestroy, drops entries flagged DeleteOnZoneTransition when play leaves the current zone. The
 * list is saved in binary as a count followed by each entry's version, type Guid and data, and in
 * JSON as an array of objects. A static debug flag shows the remaining time of each entry on the
 * debug overlay.
 */
using System;
using System.Collections.Generic;
using OEIFormats.GlobalScripts;
using Onyx;
using UnityEngine;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Game.GameData;
using Color = UnityEngine.Color;

namespace Game
{
    [Serializable]
    public class TimeBasedScriptingManager : SingletonBehavior<TimeBasedScriptingManager>, IPersistentData
        , IPersistentDataJson
    {
        [Serializable]
        private class PersistentData
        {
            /// <summary>
            /// Entries stay in insertion order; the update, unload and debug loops all walk the
            /// list from the end.
            /// </summary>
            [NonSerialized] public List<TimeBasedScriptCall> m_timedScriptCalls = new List<TimeBasedScriptCall>();
        }

        #region Persistence

        public const int SaveVersion = 1;
        public static readonly Guid TypeID = new Guid("3f9a2c45-2e2c-433c-994c-7bf32cb8b169");

        [HideInInspector]
        private PersistentData m_persistentTimeBasedScriptingManager = new PersistentData();

        [NonSerialized]
        private int m_loadVersion;

        public virtual Guid GetTypeID() { return TypeID; }

        public virtual int GetSaveVersion() { return SaveVersion; }

        /// <summary>
        /// This private property shares the field's name and forwards to the persistent list, and
        /// SaveJson uses nameof on it, so the JSON array key is m_timedScriptCalls.
        /// </summary>
        private List<TimeBasedScriptCall> m_timedScriptCalls
        {
            get { return m_persistentTimeBasedScriptingManager.m_timedScriptCalls; }
            set { m_persistentTimeBasedScriptingManager.m_timedScriptCalls = value; }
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
            // The count comes first so that LoadVersion1 knows how many version, Guid and data
            // records follow.
            PersistentUtils.WriteInt(writer, m_persistentTimeBasedScriptingManager.m_timedScriptCalls.Count);
            for (int i = 0; i < m_persistentTimeBasedScriptingManager.m_timedScriptCalls.Count; ++i)
            {
                // Save out the save version and type id and then the data itself - this way we are able to allow for versioning in the future without breaking saves.
                PersistentUtils.WriteInt(writer,
                    m_persistentTimeBasedScriptingManager.m_timedScriptCalls[i].GetSaveVersion());
                // LoadVersion1 resolves this Guid through
                // SaveLoadManager.GetObjectTypeForIPersistentGuid, so the type registered for it
                // is the one that gets instantiated.
                PersistentUtils.WriteGuid(writer,
                    m_persistentTimeBasedScriptingManager.m_timedScriptCalls[i].GetTypeID());
                m_persistentTimeBasedScriptingManager.m_timedScriptCalls[i].PreSave();
                m_persistentTimeBasedScriptingManager.m_timedScriptCalls[i].Save(writer);
            }
        }

        public virtual void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonArrayBegin(writer, nameof(m_timedScriptCalls));
            for (int i = 0; i < m_persistentTimeBasedScriptingManager.m_timedScriptCalls.Count; ++i)
            {
                // A comma goes before every element except the first, which keeps the array valid
                // whether it has zero, one or many entries.
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }

                // Each entry's SaveJson writes bare fields, so the object braces are added around
                // it here.
                PersistentUtils.WriteJsonObjectBegin(writer);
                m_persistentTimeBasedScriptingManager.m_timedScriptCalls[i].PreSave();
                m_persistentTimeBasedScriptingManager.m_timedScriptCalls[i].SaveJson(writer);
                PersistentUtils.WriteJsonObjectEnd(writer);
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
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
                    throw new Exception("Invalid version number " + version + " passed into TimeBasedScriptingManager.");
            }
        }

        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            // This only registers the manager, and the list is left as it was before the call.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }

        private void LoadVersion1(BinaryReader reader)
        {
            // The list is cleared first so that loading into the live singleton replaces the
            // queued calls instead of appending to them.
            m_timedScriptCalls.Clear();
            int timedScriptCallsCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < timedScriptCallsCount; ++i)
            {
                int commandDataSaveVersion = PersistentUtils.ReadInt(reader);
                Guid id = PersistentUtils.ReadGuid(reader);

                Type type = SaveLoadManager.GetObjectTypeForIPersistentGuid(id);
                // The instance is created from the registered type and then reads its own data
                // using the version stored just before its Guid.
                TimeBasedScriptCall compData = Activator.CreateInstance(type) as TimeBasedScriptCall;
                compData.Load(reader, commandDataSaveVersion);

                m_persistentTimeBasedScriptingManager.m_timedScriptCalls.Add(compData);
            }
        }
        #endregion

        #region Core
        /// <summary>
        /// Nothing checks for duplicates, so adding the same id twice runs its scripts twice. For
        /// example, an entry added at world time 100 s with a 30 s interval fires on the first
        /// update where the current time is at least 130 s.
        /// </summary>
        public void Add(Guid id, GameTimeInterval timeNeededToPass, bool deleteOnZoneTransition)
        {
            TimeBasedScriptCall timedScriptCall = new TimeBasedScriptCall();
            timedScriptCall.TimeNeededToPass = timeNeededToPass;
            timedScriptCall.TimeScriptAdded = WorldTime.Instance.CurrentTime;
            timedScriptCall.ScriptID = id;
            timedScriptCall.DeleteOnZoneTransition = deleteOnZoneTransition;

            m_timedScriptCalls.Add(timedScriptCall);
        }

        // Called on level unload. Checks to see if any timedScriptCalls need to be deleted due to a zone transition.
        private void ClearAllTimedScriptCallsThatDeleteOnZoneTransition()
        {
            // The loop runs backward so that RemoveAt does not shift an unvisited entry into the
            // slot just checked.
            for (int i = m_timedScriptCalls.Count - 1; i >= 0; --i)
            {
                var timedScriptCall = m_timedScriptCalls[i];
                if (timedScriptCall.DeleteOnZoneTransition)
                {
                    m_timedScriptCalls.RemoveAt(i);
                }
            }
        }
        #endregion

        #region Zone Callbacks
        private void OnLevelUnload(MapGameData nextMap)
        {
            // Return to main menu?
            if (DataObject.IsNullOrEmpty(nextMap) || !SceneLoadManager.Instance)
            {
                // With no next map or no SceneLoadManager, the transition is treated as leaving
                // the zone.
                ClearAllTimedScriptCallsThatDeleteOnZoneTransition();
                return;
            }

            // Same Zone?
            ZoneGameData zone = ZoneManager.GetZoneDataForMap(nextMap);
            // Entries flagged for deletion survive only when the next map's zone is known and
            // contains the active scene type, meaning the move stays within one zone.
            if (zone == null || !zone.ContainsMap(SceneLoadManager.Instance.GetActiveSceneType()))
            {
                ClearAllTimedScriptCallsThatDeleteOnZoneTransition();
            }
        }
        #endregion //Zone Callbacks

        #region OnyxBehavior Overrides
        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            // This pairs with the unsubscribe in OnyxDestroy so that a destroyed manager receives
            // no more unload callbacks.
            GameState.OnLevelUnload += OnLevelUnload;
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();
            GameState.OnLevelUnload -= OnLevelUnload;
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            // Elapsed time is the current world time minus the time the entry was added. For
            // example, an entry added at 500 s that needs 60 s does nothing at 559 s (59 s
            // elapsed) and fires at 560 s; an entry with a zero interval fires on the next update.
            // Each entry fires once.
            for (int i = m_timedScriptCalls.Count - 1; i >= 0; --i)
            {
                var timedScriptCall = m_timedScriptCalls[i];
                // Time to kick it off?
                if (timedScriptCall.TimeNeededToPass.TotalSeconds <= WorldTime.Instance.CurrentTime.TotalSeconds - timedScriptCall.TimeScriptAdded.TotalSeconds)
                {
                    // Every script call listed in the global script data for the entry's id is
                    // executed in order before the entry is removed.
                    GlobalScriptData scriptData = ResourceManager.GlobalScriptDataManager.GetGlobalScriptData(timedScriptCall.ScriptID);
                    var scripts = scriptData.ScriptCalls;
                    for (int s = 0; s < scripts.Count; ++s)
                    {
                        ScriptManager.ExecuteScript(scripts[s], ExceptionMode.Catch);
                    }
                    // Because the loop runs backward, index i still points to this entry even if
                    // an executed script appended a new one, and the appended entry is not checked
                    // until the next update.
                    m_timedScriptCalls.RemoveAt(i);
                }
            }


            // The overlay text is rebuilt on every update while the static flag is on.
            if (ShowDebug)
            {
                DrawDebug();
            }
        }

        private void DrawDebug()
        {
            string debugMessage = "-- Time Based Scripts Debug --";
            for (int i = m_timedScriptCalls.Count - 1; i >= 0; --i)
            {
                var timedScriptCall = m_timedScriptCalls[i];
                // Remaining time is the added time plus the interval minus now, for example 500 +
                // 60 − 530 = 30 s. Due entries were already removed earlier in this update, so the
                // listed values are positive.
                GameTimeInterval timeRemaining = new GameTimeInterval(timedScriptCall.TimeScriptAdded.TotalSeconds + timedScriptCall.TimeNeededToPass.TotalSeconds - WorldTime.Instance.CurrentTime.TotalSeconds);
                debugMessage += "\n" + timedScriptCall.ScriptID + " " + timeRemaining;
            }
            UIDebug.Instance.SetText(s_debugTextName, debugMessage, Color.cyan);
        }

        /// <summary>
        /// The flag is static and so shared by every instance. Turning it off removes the overlay
        /// text only if it was previously on.
        /// </summary>
        public static bool ShowDebug
        {
            get { return s_showDebug; }
            set
            {
                if (!value && s_showDebug)
                {
                    UIDebug.Instance.RemoveText(s_debugTextName);
                }
                s_showDebug = value;
            }
        }
        #endregion OnyxBehavior Overrides

        private static string s_debugTextName = "TimeBasedScriptingManager";
        private static bool s_showDebug = false;
    }
}
