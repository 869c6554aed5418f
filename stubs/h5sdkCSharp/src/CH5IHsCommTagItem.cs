// Stands in for the H5 SDK's tag item: the values of one field (tag) of a record, each kept with its type.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace h5sdkCSharp
{
    public class CH5IHsCommTagItem : IDisposable
    {
        internal const byte TypeNone = 0, TypeInt8 = 1, TypeInt16 = 2, TypeInt32 = 3, TypeInt64 = 4, TypeDouble = 5,
            TypeString = 6, TypeRaw = 7, TypeIPV4 = 8, TypeIPV6 = 9, TypeMac = 10;

        private readonly List<object> values = new List<object>();
        private readonly List<byte> types = new List<byte>();
        private int cursor;

        public void Dispose()
        {
        }

        public int GetCount() => values.Count;

        /// <summary>Decimal places that a template gives the field; the stand-in has no templates.</summary>
        public int GetShift() => 0;

        public bool IsDouble() => GetValueType(0) == TypeDouble;

        public bool IsExist(int index) => GetValueType(index) != TypeNone;

        public int GetValueType(int index) => index >= 0 && index < types.Count ? types[index] : TypeNone;

        public byte GetInt8(int index) => (byte)Integer(index);
        public ushort GetInt16(int index) => (ushort)Integer(index);
        public uint GetInt32(int index) => (uint)Integer(index);
        public ulong GetInt64(int index) => Integer(index);

        public double GetDouble(int index)
        {
            var value = Value(index);
            if (value is double d) return d;
            if (value is string s) return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
            return value == null || value is byte[] ? 0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        public string GetString(int index)
        {
            var value = Value(index);
            return value == null || value is byte[] ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public int GetRawDataLen(int index) => (Value(index) as byte[])?.Length ?? 0;
        public byte[] GetRawData(int index) => (Value(index) as byte[])?.ToArray();

        public void SetInt8(byte value, int index) => Set(index, TypeInt8, value);
        public void SetInt16(ushort value, int index) => Set(index, TypeInt16, value);
        public void SetInt32(uint value, int index) => Set(index, TypeInt32, value);
        public void SetInt64(ulong value, int index) => Set(index, TypeInt64, value);
        public void SetDouble(double value, int index) => Set(index, TypeDouble, value);
        public void SetString(string value, int index) => Set(index, TypeString, value ?? "");

        public void SetRawData(byte[] data, int length, int index)
        {
            Set(index, TypeRaw, data.Take(Math.Max(0, Math.Min(length, data.Length))).ToArray());
        }

        public void SetIPV4(string value) => Set(0, TypeIPV4, value ?? "");
        public void SetIPV6(string value) => Set(0, TypeIPV6, value ?? "");
        public void SetMac(string value) => Set(0, TypeMac, value ?? "");
        public string GetIPV4() => GetValueType(0) == TypeIPV4 ? (string)values[0] : "";
        public string GetIPV6() => GetValueType(0) == TypeIPV6 ? (string)values[0] : "";
        public string GetMac() => GetValueType(0) == TypeMac ? (string)values[0] : "";

        /// <summary>Starts a walk over the values: nonzero while there is a current value.</summary>
        public int First()
        {
            cursor = 0;
            return values.Count > 0 ? 1 : 0;
        }

        public int Next()
        {
            if (cursor < values.Count) cursor++;
            return cursor < values.Count ? 1 : 0;
        }

        private void Set(int index, byte type, object value)
        {
            if (index < 0) return;
            while (values.Count <= index)
            {
                values.Add(null);
                types.Add(TypeNone);
            }
            values[index] = value;
            types[index] = type;
        }

        private object Value(int index) => index >= 0 && index < values.Count ? values[index] : null;

        private ulong Integer(int index)
        {
            var value = Value(index);
            switch (value)
            {
                case null:
                case byte[] _:
                    return 0;
                case double d:
                    return unchecked((ulong)(long)d);
                case string s:
                    if (ulong.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var u)) return u;
                    return long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l) ? unchecked((ulong)l) : 0;
                default:
                    return Convert.ToUInt64(value, CultureInfo.InvariantCulture);
            }
        }

        internal void Write(BinaryWriter writer)
        {
            writer.Write(values.Count);
            for (int i = 0; i < values.Count; i++)
            {
                writer.Write(types[i]);
                switch (types[i])
                {
                    case TypeInt8: writer.Write((byte)values[i]); break;
                    case TypeInt16: writer.Write((ushort)values[i]); break;
                    case TypeInt32: writer.Write((uint)values[i]); break;
                    case TypeInt64: writer.Write((ulong)values[i]); break;
                    case TypeDouble: writer.Write((double)values[i]); break;
                    case TypeRaw:
                        writer.Write(((byte[])values[i]).Length);
                        writer.Write((byte[])values[i]);
                        break;
                    case TypeNone: break;
                    default: writer.Write((string)values[i]); break;
                }
            }
        }

        internal static CH5IHsCommTagItem Read(BinaryReader reader)
        {
            var item = new CH5IHsCommTagItem();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                byte type = reader.ReadByte();
                object value;
                switch (type)
                {
                    case TypeNone: value = null; break;
                    case TypeInt8: value = reader.ReadByte(); break;
                    case TypeInt16: value = reader.ReadUInt16(); break;
                    case TypeInt32: value = reader.ReadUInt32(); break;
                    case TypeInt64: value = reader.ReadUInt64(); break;
                    case TypeDouble: value = reader.ReadDouble(); break;
                    case TypeRaw:
                        int length = reader.ReadInt32();
                        if (length < 0 || length > reader.BaseStream.Length - reader.BaseStream.Position) throw new InvalidDataException("A raw value runs past the end.");
                        value = reader.ReadBytes(length);
                        break;
                    case TypeString: case TypeIPV4: case TypeIPV6: case TypeMac: value = reader.ReadString(); break;
                    default: throw new InvalidDataException("Unknown value type " + type + ".");
                }
                item.values.Add(value);
                item.types.Add(type);
            }
            return item;
        }
    }
}
