using System;
using System.Collections.Generic;

namespace OEIFormats.FlowCharts
{
    /// <summary>
    /// One script call: the full name of a script function (Namespace.Type.Method) and its arguments as text.
    /// </summary>
    public class ScriptCallData
    {
        public string Function;
        public List<string> Parameters = new List<string>();
    }
}

namespace OEIFormats.GlobalScripts
{
    using OEIFormats.FlowCharts;

    public class GlobalScriptData
    {
        public Guid ID;
        public List<ScriptCallData> ScriptCalls = new List<ScriptCallData>();
    }
}
