/*
 * Stores named debug texts with a colour for each. Setting a name replaces both its text and
 * colour, removing it drops both, and an unknown name reads back as null.
 */
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Named lines of debug text, each in its colour.
    /// </summary>
    public class UIDebug : SingletonBehavior<UIDebug>
    {
        /// <summary>
        /// Both dictionaries share their keys, because SetText and RemoveText always change them
        /// together.
        /// </summary>
        private readonly Dictionary<string, string> m_texts = new Dictionary<string, string>();
        private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();

        public string GetText(string name)
        {
            string text;
            m_texts.TryGetValue(name, out text);
            return text;
        }

        public void SetText(string name, string text, Color color)
        {
            m_texts[name] = text;
            m_colors[name] = color;
        }

        public void RemoveText(string name)
        {
            m_texts.Remove(name);
            m_colors.Remove(name);
        }
    }
}
