/*
 * Pairs binary writers with readers that must be called in the same order. JSON is built by
 * appending fragments to a StringBuilder: each value writer adds a quoted name, a colon and then
 * the value. Separators and braces come only from the explicit Comma, Begin and End calls.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Onyx
{
    /// <summary>
    /// Read and write helpers of the save system. Each Read reads back exactly what its Write wrote; the
    /// JSON writers append bare text, and the caller puts the commas and the enclosing braces.
    /// </summary>
    public static class PersistentUtils
    {
        public static void WriteInt(BinaryWriter writer, int value)
        {
            writer.Write(value);
        }

        public static void WriteFloat(BinaryWriter writer, float value)
        {
            writer.Write(value);
        }

        public static void WriteBool(BinaryWriter writer, bool value)
        {
            writer.Write(value);
        }

        public static void WriteGuid(BinaryWriter writer, Guid value)
        {
            // A Guid is written as its 16 raw bytes with no length prefix, which is what ReadGuid
            // expects.
            writer.Write(value.ToByteArray());
        }

        public static int ReadInt(BinaryReader reader)
        {
            return reader.ReadInt32();
        }

        public static float ReadFloat(BinaryReader reader)
        {
            return reader.ReadSingle();
        }

        public static bool ReadBool(BinaryReader reader)
        {
            return reader.ReadBoolean();
        }

        public static Guid ReadGuid(BinaryReader reader)
        {
            // Reads back exactly the 16 bytes that WriteGuid wrote. If the stream is truncated,
            // fewer bytes come back and the Guid constructor throws.
            return new Guid(reader.ReadBytes(16));
        }

        public static void WriteJsonFloat(StringBuilder writer, string name, float value)
        {
            WriteJsonName(writer, name);
            // The "R" round-trip format with the invariant culture keeps a dot as the decimal
            // separator and enough digits to read back the same float; for example, 0.1f writes as
            // 0.1.
            writer.Append(value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static void WriteJsonBool(StringBuilder writer, string name, bool value)
        {
            WriteJsonName(writer, name);
            writer.Append(value ? "true" : "false");
        }

        public static void WriteJsonGuid(StringBuilder writer, string name, Guid value)
        {
            WriteJsonName(writer, name);
            // The Guid is written in its default hyphenated form inside quotes.
            writer.Append('"').Append(value.ToString()).Append('"');
        }

        public static void WriteJsonComma(StringBuilder writer)
        {
            writer.Append(',');
        }

        public static void WriteJsonArrayBegin(StringBuilder writer, string name)
        {
            WriteJsonName(writer, name);
            writer.Append('[');
        }

        public static void WriteJsonArrayEnd(StringBuilder writer)
        {
            writer.Append(']');
        }

        public static void WriteJsonObjectBegin(StringBuilder writer)
        {
            writer.Append('{');
        }

        public static void WriteJsonObjectEnd(StringBuilder writer)
        {
            writer.Append('}');
        }

        private static void WriteJsonName(StringBuilder writer, string name)
        {
            // The name is appended as given, with no escaping. Example: WriteJsonBool(writer,
            // "open", true) appends "open":true.
            writer.Append('"').Append(name).Append("\":");
        }
    }
}
