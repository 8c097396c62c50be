using System;
using System.Collections.Generic;
using OEIFormats.FlowCharts;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Holds, for each event of its object, the script calls that its scene gave it, and runs them.
    /// </summary>
    public class ScriptEvent : MonoBehaviour
    {
        public enum ScriptEvents
        {
            OnTimerFinished
        }

        [SerializeField]
        private Dictionary<ScriptEvents, List<ScriptCallData>> m_scripts = new Dictionary<ScriptEvents, List<ScriptCallData>>();

        public void ExecuteScript(ScriptEvents scriptEvent)
        {
            List<ScriptCallData> calls;
            if (m_scripts.TryGetValue(scriptEvent, out calls))
            {
                foreach (ScriptCallData call in calls)
                {
                    ScriptManager.ExecuteScript(call, ExceptionMode.Catch);
                }
            }
        }
    }

    /// <summary>
    /// Names the script event that a component raises.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ScriptEventTypeAttribute : Attribute
    {
        public ScriptEventTypeAttribute(ScriptEvent.ScriptEvents eventType)
        {
        }
    }
}
