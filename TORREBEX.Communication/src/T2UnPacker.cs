using System;

namespace TORREBEX.Communication
{
    public interface IT2UnPacker : IDisposable
    {
        byte[] PackerBuffer { get; }
        int DatasetCount { get; }
        bool SetCurrentDataset(int index);
        int RowCount { get; }
        int RowNo { get; }
        int ColumnCount { get; }
        bool IsEOF { get; }
        bool IsEmpty { get; }
        void First();
        void Next();
        int FindColIndex(string name);
        string GetColName(int column);
        sbyte GetColType(int column);
        string GetStr(string name, string defaultValue = "");
        char GetChar(string name, char defaultValue = '\0');
        int GetInt(string name, int defaultValue = 0);
        long GetInt64(string name, long defaultValue = 0);
        double GetDouble(string name, double defaultValue = 0);
        float GetFloat(string name, float defaultValue = 0);
        decimal GetDecimal(string name, decimal defaultValue = 0);
        byte[] GetRaw(string name);
        string GetStrByIndex(int column);
        int GetIntByIndex(int column);
        double GetDoubleByIndex(int column);
        char GetCharByIndex(int column);
        byte[] GetRawByIndex(int column);
    }

    /// <summary>
    /// The unpacker seen as the result set of a reply; the trade API casts to it before reading rows.
    /// </summary>
    public interface IT2ResultSet : IT2UnPacker
    {
    }

    /// <summary>
    /// Reads a packet row by row. A field that the packet lacks gives the default value.
    /// </summary>
    public class T2UnPacker : IT2ResultSet
    {
        private T2Sdk.T2UnPacker unpacker;

        /// <summary>An empty buffer gives an unpacker with no rows, to be opened later.</summary>
        public T2UnPacker(byte[] buffer)
        {
            Open(buffer);
        }

        /// <summary>Reads another packet; throws T2PackerException when the bytes are not one.</summary>
        public void Open(byte[] buffer)
        {
            try
            {
                unpacker = new T2Sdk.T2UnPacker(buffer == null || buffer.Length == 0 ? Empty : buffer);
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is System.IO.InvalidDataException || ex is ArgumentException)
            {
                throw new T2PackerException("The data is not a T2 packet: " + ex.Message, ex);
            }
        }

        private static readonly byte[] Empty = EmptyPacket();

        private static byte[] EmptyPacket()
        {
            var packer = new T2Sdk.T2Packer(2);
            packer.BeginPack();
            packer.EndPack();
            return packer.GetPackBuf();
        }

        public void Dispose()
        {
        }

        public byte[] PackerBuffer => unpacker.Buffer;
        public int DatasetCount => unpacker.DatasetCount;
        public bool SetCurrentDataset(int index) => unpacker.SetCurrentDataset(index);
        public int RowCount => unpacker.RowCount;
        public int RowNo => unpacker.Row;
        public int ColumnCount => unpacker.ColCount;
        public bool IsEOF => unpacker.IsEOF;
        public bool IsEmpty => unpacker.IsEmpty;
        public void First() => unpacker.First();
        public void Next() => unpacker.Next();
        public int FindColIndex(string name) => unpacker.FindColIndex(name);
        public string GetColName(int column) => unpacker.GetColName(column);
        public sbyte GetColType(int column) => (sbyte)unpacker.GetColType(column);

        public string GetStr(string name, string defaultValue = "")
        {
            int column = FindColIndex(name);
            return column < 0 ? defaultValue : unpacker.GetStrByIndex(column);
        }

        public char GetChar(string name, char defaultValue = '\0')
        {
            int column = FindColIndex(name);
            return column < 0 ? defaultValue : unpacker.GetCharByIndex(column);
        }

        public int GetInt(string name, int defaultValue = 0)
        {
            int column = FindColIndex(name);
            return column < 0 ? defaultValue : (int)unpacker.GetIntByIndex(column);
        }

        public long GetInt64(string name, long defaultValue = 0)
        {
            int column = FindColIndex(name);
            return column < 0 ? defaultValue : unpacker.GetIntByIndex(column);
        }

        public double GetDouble(string name, double defaultValue = 0)
        {
            int column = FindColIndex(name);
            return column < 0 ? defaultValue : unpacker.GetDoubleByIndex(column);
        }

        public float GetFloat(string name, float defaultValue = 0) => (float)GetDouble(name, defaultValue);
        public decimal GetDecimal(string name, decimal defaultValue = 0) => FindColIndex(name) < 0 ? defaultValue : (decimal)GetDouble(name);

        public byte[] GetRaw(string name)
        {
            int column = FindColIndex(name);
            return column < 0 ? null : unpacker.GetRawByIndex(column);
        }

        public string GetStrByIndex(int column) => unpacker.GetStrByIndex(column);
        public int GetIntByIndex(int column) => (int)unpacker.GetIntByIndex(column);
        public double GetDoubleByIndex(int column) => unpacker.GetDoubleByIndex(column);
        public char GetCharByIndex(int column) => unpacker.GetCharByIndex(column);
        public byte[] GetRawByIndex(int column) => unpacker.GetRawByIndex(column);
    }
}
