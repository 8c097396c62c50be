/*
 * Holds one pending timed script request: a wait interval, the game time it was queued at, a
 * script Guid and a flag for dropping it on a zone change. All four values live in a nested
 * PersistentData object, and the public properties read and write through it. Binary save writes
 * each nested time value as its own save version followed by its data, then the Guid and the bool,
 * and LoadVersion1 reads them back in that same order, so the two methods must change together.
 * JSON save writes the same four values separated by commas, while LoadJson only registers the
 * object.
 */
using System;
using UnityEngine;
using Onyx;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Game
{
    [Serializable]
    public class TimeBasedScriptCall : IPersistentData, IPersistentDataJson
    {
        [Serializable]
        private class PersistentData
        {
            /// <summary>
            /// [NonSerialized] keeps these fields out of the runtime serializer, so they reach disk
            /// only through Save and LoadVersion1 below.
            /// </summary>
            [NonSerialized] public GameTimeInterval TimeNeededToPass = new GameTimeInterval();
            [NonSerialized] public GameDateTime TimeScriptAdded = new GameDateTime();
            [NonSerialized] public Guid ScriptID = new Guid();
            [NonSerialized] public bool DeleteOnZoneTransition;
        }

        #region Persistence

        /// <summary>
        /// This is the only version Load accepts, so raising it needs a matching case in Load's
        /// switch.
        /// </summary>
        public const int SaveVersion = 1;
        /// <summary>
        /// The manager writes this Guid ahead of each saved call so that loading can look up which
        /// type to instantiate.
        /// </summary>
        public static readonly Guid TypeID = new Guid("ac37b946-c28e-4834-bee1-8a96a03b77c7");

        [HideInInspector]
        private PersistentData m_persistentTimeBasedScriptCall = new PersistentData();

        [NonSerialized]
        private int m_loadVersion;

        public virtual Guid GetTypeID() { return TypeID; }

        public virtual int GetSaveVersion() { return SaveVersion; }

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
            // Save out the save version and then the data itself - this way we are able to allow for versioning in the future without breaking saves.
            PersistentUtils.WriteInt(writer, m_persistentTimeBasedScriptCall.TimeNeededToPass.GetSaveVersion());
            m_persistentTimeBasedScriptCall.TimeNeededToPass.PreSave();
            m_persistentTimeBasedScriptCall.TimeNeededToPass.Save(writer);

            PersistentUtils.WriteInt(writer, m_persistentTimeBasedScriptCall.TimeScriptAdded.GetSaveVersion());
            m_persistentTimeBasedScriptCall.TimeScriptAdded.PreSave();
            m_persistentTimeBasedScriptCall.TimeScriptAdded.Save(writer);

            // The Guid and bool have no version prefix of their own, and LoadVersion1 reads them
            // at exactly this position after the two time values.
            PersistentUtils.WriteGuid(writer, m_persistentTimeBasedScriptCall.ScriptID);
            PersistentUtils.WriteBool(writer, m_persistentTimeBasedScriptCall.DeleteOnZoneTransition);
        }

        /// <summary>
        /// Only the fields are written, with commas between them and none after the last;
        /// TimeBasedScriptingManager.SaveJson wraps each call's output in a JSON object.
        /// </summary>
        public virtual void SaveJson(StringBuilder writer)
        {
            m_persistentTimeBasedScriptCall.TimeNeededToPass.PreSave();
            m_persistentTimeBasedScriptCall.TimeNeededToPass.SaveJson(writer);
            PersistentUtils.WriteJsonComma(writer);
            m_persistentTimeBasedScriptCall.TimeScriptAdded.PreSave();
            m_persistentTimeBasedScriptCall.TimeScriptAdded.SaveJson(writer);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonGuid(writer, "ScriptID", m_persistentTimeBasedScriptCall.ScriptID);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonBool(writer, "DeleteOnZoneTransition", m_persistentTimeBasedScriptCall.DeleteOnZoneTransition);
        }

        /// <summary>
        /// The object is registered with SaveLoadManager before any data is read, and any version
        /// other than 1 throws with the stream left unread.
        /// </summary>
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
                    throw new Exception("Invalid version number " + version + " passed into TimeBasedScriptCall.");
            }
        }

        /// <summary>
        /// This only registers the object at the current SaveVersion and reads nothing from
        /// jsonReader, so the fields keep whatever values they already hold.
        /// </summary>
        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }

        /// <summary>
        /// Each nested time value's own version is read first and passed to its Load, so those
        /// types can change their formats independently of this one.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            // Load in the save version and then the data itself - this way we are able to allow for versioning in the future without breaking saves.
            int timeNeededToPassSaveVersion = PersistentUtils.ReadInt(reader);
            m_persistentTimeBasedScriptCall.TimeNeededToPass.Load(reader, timeNeededToPassSaveVersion);
            int timeScriptAddedSaveVersion = PersistentUtils.ReadInt(reader);
            m_persistentTimeBasedScriptCall.TimeScriptAdded.Load(reader, timeScriptAddedSaveVersion);

            m_persistentTimeBasedScriptCall.ScriptID = PersistentUtils.ReadGuid(reader);
            m_persistentTimeBasedScriptCall.DeleteOnZoneTransition = PersistentUtils.ReadBool(reader);
        }
        #endregion
        #region Accessors
        /// <summary>
        /// The setter stores the given instance in the persistent data, and that instance is what
        /// Save writes; TimeBasedScriptingManager.Add sets it from the caller's interval.
        /// </summary>
        public GameTimeInterval TimeNeededToPass
        {
            get { return m_persistentTimeBasedScriptCall.TimeNeededToPass; }
            set { m_persistentTimeBasedScriptCall.TimeNeededToPass = value; }
        }

        public GameDateTime TimeScriptAdded
        {
            get { return m_persistentTimeBasedScriptCall.TimeScriptAdded; }
            set { m_persistentTimeBasedScriptCall.TimeScriptAdded = value; }
        }

        public Guid ScriptID
        {
            get { return m_persistentTimeBasedScriptCall.ScriptID; }
            set { m_persistentTimeBasedScriptCall.ScriptID = value; }
        }
        public bool DeleteOnZoneTransition
        {
            get { return m_persistentTimeBasedScriptCall.DeleteOnZoneTransition; }
            set { m_persistentTimeBasedScriptCall.DeleteOnZoneTransition = value; }
        }
        #endregion //Accessors
    }
}
