using System.Collections.Generic;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// What UfxFunction.CallAsyncAwait gives back: the error of the call, or the reply's data.
    /// </summary>
    public class UfxResult
    {
        public int ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        public UfxResponseData ResponseData { get; set; }
    }

    /// <summary>
    /// The result sets of one reply, one per dataset of the packet.
    /// </summary>
    public class UfxResponseData
    {
        public UfxResponseData(byte[] buffer)
        {
            ResultSets = new List<UfxResultSet>();
            var count = new T2UnPacker(buffer).DatasetCount;
            for (int i = 0; i < count; i++)
            {
                ResultSets.Add(new UfxResultSet(buffer, i));
            }
        }

        public List<UfxResultSet> ResultSets { get; private set; }

        public UfxResultSet GetResultSet(int index) => ResultSets[index];
    }

    /// <summary>
    /// Rows of one dataset, read forward: MoveNext steps onto the first row, then each next one.
    /// </summary>
    public class UfxResultSet
    {
        private readonly T2UnPacker unpacker;
        private bool started;

        public UfxResultSet(byte[] buffer, int dataset)
        {
            unpacker = new T2UnPacker(buffer);
            unpacker.SetCurrentDataset(dataset);
        }

        public int RecordCount => unpacker.RowCount;

        public bool MoveNext()
        {
            if (started)
            {
                unpacker.Next();
            }
            else
            {
                unpacker.First();
                started = true;
            }
            return !unpacker.IsEOF;
        }

        public string GetString(string name) => unpacker.GetStr(name);
        public int GetInt(string name) => unpacker.GetInt(name);
        public long GetLong(string name) => unpacker.GetInt64(name);
        public char GetChar(string name) => unpacker.GetChar(name);
        public double GetDouble(string name) => unpacker.GetDouble(name);
        public float GetFloat(string name) => unpacker.GetFloat(name);

        /// <summary>Reads the rows, from the first, into the reply (Reply.ReadRows).</summary>
        public void ReadInto<TResponse>(Reply<TResponse> reply) where TResponse : IResponse, new()
        {
            unpacker.First();
            reply.ReadRows(unpacker);
        }
    }
}
