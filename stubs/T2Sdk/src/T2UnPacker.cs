// Stand-in for the T2 SDK's unpacker: reads what T2Packer wrote, dataset by dataset and row by row.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace T2Sdk
{
    public sealed class T2UnPacker
    {
        private readonly List<T2Dataset> datasets;
        private T2Dataset current;
        private int row;

        /// <summary>Throws InvalidDataException when the bytes are not a packet.</summary>
        public T2UnPacker(byte[] buffer)
        {
            datasets = T2Packer.Read(buffer);
            Buffer = buffer;
            SetCurrentDataset(0);
        }

        public byte[] Buffer { get; private set; }
        public int DatasetCount => datasets.Count;
        public string DatasetName => current?.Name ?? "";

        public bool SetCurrentDataset(int index)
        {
            if (index < 0 || index >= datasets.Count)
            {
                if (datasets.Count == 0) current = new T2Dataset();
                return false;
            }
            current = datasets[index];
            row = 0;
            return true;
        }

        public int ColCount => current.Fields.Count;
        public int RowCount => current.Rows.Count;
        public string GetColName(int col) => InRange(col) ? current.Fields[col].Name : null;
        public char GetColType(int col) => InRange(col) ? current.Fields[col].Type : '\0';
        public int GetColWidth(int col) => InRange(col) ? current.Fields[col].Width : 0;
        public int GetColScale(int col) => InRange(col) ? current.Fields[col].Scale : 0;
        public int FindColIndex(string name) => current.FindField(name);

        public void First() => row = 0;
        public void Next() { if (row < RowCount) row++; }
        public void Go(int index) => row = Math.Max(0, Math.Min(index, RowCount));
        public bool IsEOF => row >= RowCount;
        public int Row => row;
        public bool IsEmpty => RowCount == 0;

        /// <summary>The value at a column of the current row, or null past the last row.</summary>
        public object GetValue(int col) => InRange(col) && !IsEOF ? current.Rows[row][col] : null;

        public string GetStrByIndex(int col)
        {
            var value = GetValue(col);
            if (value == null) return "";
            if (value is byte[] raw) return System.Text.Encoding.UTF8.GetString(raw);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public long GetIntByIndex(int col) => (long)T2Packer.Convert(GetValue(col), 'I');
        public double GetDoubleByIndex(int col) => (double)T2Packer.Convert(GetValue(col), 'D');
        public char GetCharByIndex(int col)
        {
            var text = GetStrByIndex(col);
            return text.Length > 0 ? text[0] : '\0';
        }
        public byte[] GetRawByIndex(int col) => GetValue(col) == null ? null : (byte[])T2Packer.Convert(GetValue(col), 'R');

        private bool InRange(int col) => col >= 0 && col < current.Fields.Count;
    }
}
