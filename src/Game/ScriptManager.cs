/*
 * Runs a script call by reflection. The text before the last dot of Function is looked up as a
 * type in every loaded assembly, and the text after it as a public static method. Each text
 * argument is converted to its parameter's type before the call. Under ExceptionMode.Catch, any
 * failure along the way, from lookup to the invoked method itself, is logged and swallowed.
 */
using System;
using System.Globalization;
using System.Reflection;
using OEIFormats.FlowCharts;
using UnityEngine;

namespace Game
{
    public enum ExceptionMode
    {
        Catch
    }

    /// <summary>
    /// Runs script calls: a call names a public static method by its full type and method name, and
    /// its arguments are converted from text to the method's parameter types.
    /// </summary>
    public static class ScriptManager
    {
        public static void ExecuteScript(ScriptCallData script, ExceptionMode mode)
        {
            try
            {
                // For "Game.Scripts.Foo" split is 12, giving type "Game.Scripts" and method "Foo".
                int split = script.Function.LastIndexOf('.');
                MethodInfo method = FindType(script.Function.Substring(0, split)).GetMethod(script.Function.Substring(split + 1), BindingFlags.Public | BindingFlags.Static);
                ParameterInfo[] parameters = method.GetParameters();
                object[] arguments = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; ++i)
                {
                    Type type = parameters[i].ParameterType;
                    // Parameters must hold at least one entry per method parameter; extra entries
                    // are ignored.
                    string text = script.Parameters[i];
                    // Enums parse by name and object parameters get the raw text. Everything else
                    // converts with the invariant culture, so "1.5" means one and a half in every
                    // locale.
                    arguments[i] = type.IsEnum ? Enum.Parse(type, text) : type == typeof(object) ? text : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                }
                // DoNotWrapExceptions lets the method's own exception reach the catch unwrapped,
                // so its Message is logged instead of a TargetInvocationException's.
                method.Invoke(null, BindingFlags.DoNotWrapExceptions, null, arguments, null);
            }
            catch (Exception e) when (mode == ExceptionMode.Catch)
            {
                Debug.Log("Script " + script.Function + " failed: " + e.Message);
            }
        }

        private static Type FindType(string name)
        {
            // The first assembly that knows the name wins.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(name);
                if (type != null)
                {
                    return type;
                }
            }
            throw new ArgumentException("No script type " + name);
        }
    }
}
