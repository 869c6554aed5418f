// Stand-in for the T2 SDK's packer: datasets of typed fields and rows, written to a byte buffer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace T2Sdk
{
    public sealed class T2Field
    {
        public string Name;
        public char Type;
        public int Width;
        public int Scale;
    }

    public sealed class T2Dataset
    {
        public string Name = "";
        public List<T2Field> Fields = new List<T2Field>();
        public List<object[]> Rows = new List<object[]>();

        public int FindField(string name)
        {
            for (int i = 0; i < Fields.Count; i++)
            {
                if (string.Equals(Fields[i].Name, name, StringComparison.OrdinalIgnoreCase)) return i;
            }
            return -1;
        }
    }

    /// <summary>Fields are declared first; the n-th value then fills the n-th field of the current row.</summary>
    public sealed class T2Packer
    {
        private static readonly byte[] Magic = { (byte)'T', (byte)'2' };
        private readonly List<T2Dataset> datasets = new List<T2Dataset>();
        private T2Dataset current;
        private int column;
        private byte[] buffer;

        public T2Packer(int version)
        {
            Version = version;
        }

        public int Version { get; private set; }

        public void BeginPack()
        {
            datasets.Clear();
            buffer = null;
            NewDataset("");
        }

        public void NewDataset(string name)
        {
            current = new T2Dataset { Name = name ?? "" };
            datasets.Add(current);
            column = 0;
        }

        public void AddField(string name, char type, int width, int scale)
        {
            if (current == null) throw new InvalidOperationException("BeginPack was not called.");
            if (current.Rows.Count > 0) throw new InvalidOperationException($"Field {name} is declared after the first value.");
            if ("SCIDR".IndexOf(type) < 0) throw new ArgumentException($"Unknown field type '{type}'.");
            current.Fields.Add(new T2Field { Name = name, Type = type, Width = width, Scale = scale });
        }

        public void AddStr(string value) => AddValue(value);
        public void AddInt(long value) => AddValue(value);
        public void AddChar(char value) => AddValue(value);
        public void AddDouble(double value) => AddValue(value);
        public void AddRaw(byte[] value) => AddValue(value);

        private void AddValue(object value)
        {
            if (current == null) throw new InvalidOperationException("BeginPack was not called.");
            if (current.Fields.Count == 0) throw new InvalidOperationException("A value is added before any field.");
            if (column == 0) current.Rows.Add(new object[current.Fields.Count]);
            current.Rows[current.Rows.Count - 1][column] = Convert(value, current.Fields[column].Type);
            column = (column + 1) % current.Fields.Count;
        }

        public void EndPack()
        {
            if (current == null) throw new InvalidOperationException("BeginPack was not called.");
            if (column != 0) throw new InvalidOperationException($"The last row has {column} of {current.Fields.Count} values.");
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                writer.Write(Magic);
                writer.Write((byte)Version);
                writer.Write(datasets.Count);
                foreach (var set in datasets)
                {
                    writer.Write(set.Name);
                    writer.Write(set.Fields.Count);
                    foreach (var field in set.Fields)
                    {
                        writer.Write(field.Name);
                        writer.Write((byte)field.Type);
                        writer.Write(field.Width);
                        writer.Write(field.Scale);
                    }
                    writer.Write(set.Rows.Count);
                    foreach (var row in set.Rows)
                    {
                        for (int i = 0; i < set.Fields.Count; i++) Write(writer, set.Fields[i].Type, row[i]);
                    }
                }
                writer.Flush();
                buffer = stream.ToArray();
            }
        }

        public byte[] GetPackBuf() => buffer;

        private static void Write(BinaryWriter writer, char type, object value)
        {
            switch (type)
            {
                case 'I': writer.Write((long)value); break;
                case 'D': writer.Write((double)value); break;
                case 'R':
                    var raw = (byte[])value;
                    writer.Write(raw == null ? -1 : raw.Length);
                    if (raw != null) writer.Write(raw);
                    break;
                default: writer.Write((string)value ?? ""); break;
            }
        }

        internal static List<T2Dataset> Read(byte[] data)
        {
            if (data == null || data.Length < 7 || data[0] != Magic[0] || data[1] != Magic[1]) throw new InvalidDataException("Not a T2 packet.");
            var result = new List<T2Dataset>();
            using (var reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
            {
                reader.ReadBytes(3);
                int count = reader.ReadInt32();
                for (int d = 0; d < count; d++)
                {
                    var set = new T2Dataset { Name = reader.ReadString() };
                    int fields = reader.ReadInt32();
                    for (int i = 0; i < fields; i++)
                    {
                        set.Fields.Add(new T2Field { Name = reader.ReadString(), Type = (char)reader.ReadByte(), Width = reader.ReadInt32(), Scale = reader.ReadInt32() });
                    }
                    int rows = reader.ReadInt32();
                    for (int r = 0; r < rows; r++)
                    {
                        var row = new object[fields];
                        for (int i = 0; i < fields; i++) row[i] = ReadValue(reader, set.Fields[i].Type);
                        set.Rows.Add(row);
                    }
                    result.Add(set);
                }
            }
            return result;
        }

        private static object ReadValue(BinaryReader reader, char type)
        {
            switch (type)
            {
                case 'I': return reader.ReadInt64();
                case 'D': return reader.ReadDouble();
                case 'R':
                    int length = reader.ReadInt32();
                    return length < 0 ? null : reader.ReadBytes(length);
                default: return reader.ReadString();
            }
        }

        /// <summary>Turns a value into the stored form of a field type: a long for 'I', a double for 'D',
        /// bytes for 'R', and the whole text for 'S' and 'C'.</summary>
        internal static object Convert(object value, char type)
        {
            string text = value is char c ? (c == '\0' ? "" : c.ToString())
                : value as string ?? (value is byte[] bytes ? Encoding.UTF8.GetString(bytes) : System.Convert.ToString(value, CultureInfo.InvariantCulture)) ?? "";
            bool number = value is IConvertible && !(value is string) && !(value is char);
            switch (type)
            {
                case 'I':
                    if (number)
                    {
                        try { return System.Convert.ToInt64(value, CultureInfo.InvariantCulture); } catch (Exception) { }
                    }
                    return long.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var l) ? l
                        : double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? (long)f : 0L;
                case 'D':
                    if (number)
                    {
                        try { return System.Convert.ToDouble(value, CultureInfo.InvariantCulture); } catch (Exception) { }
                    }
                    return double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0d;
                case 'R':
                    return value as byte[] ?? (value == null ? null : Encoding.UTF8.GetBytes(text));
                default:
                    return text;
            }
        }
    }
}
