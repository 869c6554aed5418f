using System;
using System.Collections.Generic;

namespace TORREBEX.Communication
{
    public interface IT2Packer : IDisposable
    {
        byte[] PackerBuffer { get; }
        void BeginPack();
        void EndPack();
        void NewDataset(string name = "");
        void AddField(string name, T2PackerFieldType type = T2PackerFieldType.String, uint maxLength = 255, uint decLen = 4);
        void AddField(string name, char type, uint maxLength, uint decLen);
        void AddField(string name, object value);
        void AddValue(object value);
        void AddStr(string value);
        void AddChar(char value);
        void AddInt(long value);
        void AddDouble(double value);
        void AddRaw(byte[] value);
    }

    /// <summary>
    /// Packs a request: fields first, then values by position (the n-th value fills the n-th
    /// field of the current row). Errors of the packing order come out as T2PackerException.
    /// A field may also be added with its value (name, value): such a dataset is sent as one row,
    /// written when the dataset ends, and its fields added by name alone stay empty in it.
    /// </summary>
    public class T2Packer : IT2Packer
    {
        private readonly T2Sdk.T2Packer packer;
        private readonly List<object> row = new List<object>();
        private bool keyed;

        public T2Packer(int version = 2)
        {
            packer = new T2Sdk.T2Packer(version);
        }

        public byte[] PackerBuffer => packer.GetPackBuf();

        public void BeginPack()
        {
            row.Clear();
            keyed = false;
            Run(packer.BeginPack);
        }

        public void EndPack()
        {
            WriteKeyedRow();
            Run(packer.EndPack);
        }

        public void NewDataset(string name = "")
        {
            WriteKeyedRow();
            Run(() => packer.NewDataset(name));
        }

        public void AddField(string name, T2PackerFieldType type = T2PackerFieldType.String, uint maxLength = 255, uint decLen = 4)
        {
            Run(() => packer.AddField(name, (char)type, (int)Math.Min(maxLength, int.MaxValue), (int)decLen));
            row.Add(null);
        }

        public void AddField(string name, object value)
        {
            var type = value is char ? T2PackerFieldType.Char
                : value is double || value is float || value is decimal ? T2PackerFieldType.Double
                : value is IConvertible && !(value is string) && !(value is Enum) && !(value is DateTime) ? T2PackerFieldType.Int
                : T2PackerFieldType.String;
            AddField(name, type);
            row[row.Count - 1] = value;
            keyed = true;
        }

        private void WriteKeyedRow()
        {
            if (keyed)
            {
                keyed = false;
                foreach (var value in row) AddValue(value);
            }
            row.Clear();
        }

        public void AddField(string name, char type, uint maxLength, uint decLen) => AddField(name, (T2PackerFieldType)type, maxLength, decLen);

        public void AddValue(object value)
        {
            switch (value)
            {
                case byte[] raw: AddRaw(raw); break;
                case string text: AddStr(text); break;
                case char c: AddChar(c); break;
                case double d: AddDouble(d); break;
                case float f: AddDouble(f); break;
                case decimal m: AddDouble((double)m); break;
                case Enum e: AddStr(e.ToString("D")); break;
                case bool b: AddInt(b ? 1 : 0); break;
                case IConvertible n when !(n is DateTime): AddInt(Convert.ToInt64(n)); break;
                default: AddStr(value?.ToString()); break;
            }
        }

        public void AddStr(string value) => Run(() => packer.AddStr(value));
        public void AddChar(char value) => Run(() => packer.AddChar(value));
        public void AddInt(long value) => Run(() => packer.AddInt(value));
        public void AddDouble(double value) => Run(() => packer.AddDouble(value));
        public void AddRaw(byte[] value) => Run(() => packer.AddRaw(value));

        public void Dispose()
        {
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is ArgumentException)
            {
                throw new T2PackerException(ex.Message, ex);
            }
        }
    }

    public static class T2PackerExtensions
    {
        /// <summary>
        /// Adds a value whose type the caller names; packed as AddValue packs it.
        /// </summary>
        public static void AddValue<T>(this IT2Packer packer, T value) => packer.AddValue((object)value);
    }
}
