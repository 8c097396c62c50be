using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Game
{
    /// <summary>
    /// A length of game time, in seconds; it may be negative.
    /// </summary>
    public class GameTimeInterval
    {
        public const int SaveVersion = 1;

        public GameTimeInterval()
        {
        }

        public GameTimeInterval(double totalSeconds)
        {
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
            writer.Append("\"IntervalSeconds\":").Append(TotalSeconds.ToString("R", CultureInfo.InvariantCulture));
        }

        public void Load(BinaryReader reader, int version)
        {
            if (version != SaveVersion)
            {
                throw new Exception("Invalid version number " + version + " passed into GameTimeInterval.");
            }
            TotalSeconds = reader.ReadDouble();
        }

        public override string ToString()
        {
            return TimeSpan.FromSeconds(System.Math.Abs(TotalSeconds)).ToString(TotalSeconds < 0 ? "'-'hh':'mm':'ss" : "hh':'mm':'ss");
        }
    }

    /// <summary>
    /// A point in game time: the seconds of game time since the game began.
    /// </summary>
    public class GameDateTime
    {
        public const int SaveVersion = 1;

        public GameDateTime()
        {
        }

        public GameDateTime(double totalSeconds)
        {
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
            writer.Append("\"DateTimeSeconds\":").Append(TotalSeconds.ToString("R", CultureInfo.InvariantCulture));
        }

        public void Load(BinaryReader reader, int version)
        {
            if (version != SaveVersion)
            {
                throw new Exception("Invalid version number " + version + " passed into GameDateTime.");
            }
            TotalSeconds = reader.ReadDouble();
        }
    }
}
