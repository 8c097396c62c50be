using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Game
{
    /// <summary>
    /// A value of game time in seconds, with its own versioned persistence.
    /// </summary>
    public abstract class GameTimeValue
    {
        public const int SaveVersion = 1;

        private readonly string m_jsonName;

        protected GameTimeValue(string jsonName, double totalSeconds)
        {
            m_jsonName = jsonName;
            TotalSeconds = totalSeconds;
        }

        public double TotalSeconds { get; private set; }

        public int GetSaveVersion() { return SaveVersion; }

        public void PreSave()
        {
        }

        public void Save(BinaryWriter writer)
        {
            writer.Write(TotalSeconds);
        }

        public void SaveJson(StringBuilder writer)
        {
            writer.Append('"').Append(m_jsonName).Append("\":").Append(TotalSeconds.ToString("R", CultureInfo.InvariantCulture));
        }

        public void Load(BinaryReader reader, int version)
        {
            if (version != SaveVersion)
            {
                throw new Exception("Invalid version number " + version + " passed into " + GetType().Name + ".");
            }
            TotalSeconds = reader.ReadDouble();
        }
    }

    /// <summary>
    /// A length of game time; it may be negative.
    /// </summary>
    public class GameTimeInterval : GameTimeValue
    {
        public GameTimeInterval() : this(0.0)
        {
        }

        public GameTimeInterval(double totalSeconds) : base("IntervalSeconds", totalSeconds)
        {
        }

        public override string ToString()
        {
            return TimeSpan.FromSeconds(System.Math.Abs(TotalSeconds)).ToString(TotalSeconds < 0 ? "'-'hh':'mm':'ss" : "hh':'mm':'ss");
        }
    }

    /// <summary>
    /// A point in game time: the seconds of game time since the game began.
    /// </summary>
    public class GameDateTime : GameTimeValue
    {
        public GameDateTime() : this(0.0)
        {
        }

        public GameDateTime(double totalSeconds) : base("DateTimeSeconds", totalSeconds)
        {
        }
    }
}
