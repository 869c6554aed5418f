// Stands in for the H5 SDK's message (header ids, a head and a body record, batches) with its result-set view,
// message factory and batch answer. A message turns into bytes and back (GetBuffer, SetBuffer) for the wire.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace h5sdkCSharp
{
    public class CH5IHsCommMessage : IDisposable
    {
        /// <summary>Head fields of an answer: the error number and its text.</summary>
        internal const int TagErrorNo = 19, TagErrorInfo = 20;
        internal const uint PacketRequest = 0, PacketAnswer = 1, PacketPush = 2;

        private uint functionId, packetType, bizId;
        private CH5IRecord head, body;
        private List<string> timeStamps, tracks;
        private List<int> intTracks;
        private string lastError = "";

        /// <summary>The messages of a batch; null for a plain message.</summary>
        internal List<CH5IHsCommMessage> Batch;

        public CH5IHsCommMessage()
        {
            Clear();
        }

        public void Dispose()
        {
        }

        public int GetFunction() => (int)functionId;
        public void SetFunction(uint value) => functionId = value;
        public int GetPacketType() => (int)packetType;
        public void SetPacketType(uint value) => packetType = value;
        public int GetBizID() => (int)bizId;
        public void SetBizID(uint value) => bizId = value;

        public CH5IRecord GetHead() => head;
        public CH5IRecord GetBody() => body;

        /// <summary>A head field when the head holds the tag, else the body's.</summary>
        public CH5IHsCommTagItem GetItem(int tag) => head.IsExistPure(tag) ? head.GetItem(tag) : body.GetItem(tag);

        public int IsExist(int tag) => head.IsExist(tag) || body.IsExist(tag) ? 1 : 0;

        public int RemoveTag(int tag) => head.IsExistPure(tag) ? head.RemoveTag(tag) : body.RemoveTag(tag);

        public CH5IGroup SetGroup(int tag) => body.SetGroup(tag);

        public CH5IGroup GetGroup(int tag) => body.GetGroup(tag);

        public CH5IBizResultSet GetBizResultSet(int tag)
        {
            var group = body.GetGroup(tag);
            return group == null ? null : new CH5IBizResultSet(group);
        }

        public int AddTimeStamp(string timeStamp) => AddTo(timeStamps, timeStamp);
        public int AddTrack(string track) => AddTo(tracks, track);

        public int AddIntTrack(int track)
        {
            intTracks.Add(track);
            return 0;
        }

        private int AddTo(List<string> list, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                SetLastError("An empty trace entry.");
                return CPH5Interface.ErrArgument;
            }
            list.Add(value);
            return 0;
        }

        public byte[] GetBuffer()
        {
            using (var stream = new MemoryStream())
            {
                Write(new BinaryWriter(stream, Encoding.UTF8));
                return stream.ToArray();
            }
        }

        public int SetBuffer(byte[] buffer, int length)
        {
            try
            {
                using (var stream = new MemoryStream(buffer, 0, length))
                {
                    Load(Read(new BinaryReader(stream, Encoding.UTF8)));
                }
                return 0;
            }
            catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is ArgumentException)
            {
                SetLastError("The buffer holds no message: " + ex.Message);
                return CPH5Interface.ErrBadData;
            }
        }

        public CH5IHsCommMessage Clone()
        {
            var copy = new CH5IHsCommMessage();
            copy.CopyFrom(this);
            return copy;
        }

        public CH5IHsCommMessage Duplicate() => Clone();

        public int CopyFrom(CH5IHsCommMessage other)
        {
            if (other == null)
            {
                SetLastError("No message to copy from.");
                return CPH5Interface.ErrArgument;
            }
            var buffer = other.GetBuffer();
            return SetBuffer(buffer, buffer.Length);
        }

        public void Clear()
        {
            functionId = packetType = bizId = 0;
            head = new CH5IRecord { Owner = this };
            body = new CH5IRecord { Owner = this };
            timeStamps = new List<string>();
            tracks = new List<string>();
            intTracks = new List<int>();
            Batch = null;
        }

        public string GetLastErrInfo() => lastError;

        internal void SetLastError(string text) => lastError = text ?? "";

        /// <summary>Marks an answer with its error number and text in the head.</summary>
        internal void SetError(int errorNo, string errorInfo)
        {
            head.GetItem(TagErrorNo).SetInt32(unchecked((uint)errorNo), 0);
            head.GetItem(TagErrorInfo).SetString(errorInfo, 0);
        }

        private void Load(CH5IHsCommMessage other)
        {
            functionId = other.functionId;
            packetType = other.packetType;
            bizId = other.bizId;
            head = other.head;
            body = other.body;
            head.SetOwner(this);
            body.SetOwner(this);
            timeStamps = other.timeStamps;
            tracks = other.tracks;
            intTracks = other.intTracks;
            Batch = other.Batch;
        }

        private void Write(BinaryWriter writer)
        {
            writer.Write(functionId);
            writer.Write(packetType);
            writer.Write(bizId);
            foreach (var list in new[] { timeStamps, tracks })
            {
                writer.Write(list.Count);
                list.ForEach(writer.Write);
            }
            writer.Write(intTracks.Count);
            intTracks.ForEach(writer.Write);
            head.Write(writer);
            body.Write(writer);
            writer.Write(Batch?.Count ?? -1);
            Batch?.ForEach(m => m.Write(writer));
        }

        private static CH5IHsCommMessage Read(BinaryReader reader)
        {
            var message = new CH5IHsCommMessage
            {
                functionId = reader.ReadUInt32(),
                packetType = reader.ReadUInt32(),
                bizId = reader.ReadUInt32(),
            };
            foreach (var list in new[] { message.timeStamps, message.tracks })
            {
                for (int i = reader.ReadInt32(); i > 0; i--) list.Add(reader.ReadString());
            }
            for (int i = reader.ReadInt32(); i > 0; i--) message.intTracks.Add(reader.ReadInt32());
            message.head = CH5IRecord.Read(reader);
            message.body = CH5IRecord.Read(reader);
            message.head.SetOwner(message);
            message.body.SetOwner(message);
            int batch = reader.ReadInt32();
            if (batch >= 0) message.Batch = Enumerable.Range(0, batch).Select(i => Read(reader)).ToList();
            return message;
        }
    }

    /// <summary>A view over the records of a group as rows, with a cursor.</summary>
    public class CH5IBizResultSet
    {
        private readonly CH5IGroup rows;
        private int line;
        private List<KeyValuePair<int, CH5IHsCommTagItem>> tour;
        private int tourIndex;

        internal CH5IBizResultSet(CH5IGroup rows)
        {
            this.rows = rows;
        }

        private CH5IRecord Row => rows.GetRecord(line);

        public int IsEmpty() => rows.GetRecordCount() == 0 ? 1 : 0;
        public int IsEOF() => line >= rows.GetRecordCount() ? 1 : 0;
        public int GetLines() => rows.GetRecordCount();

        /// <summary>The field of the tag in the current row, or null.</summary>
        public CH5IHsCommTagItem GetItem(int tag) => Row != null && Row.IsExistPure(tag) ? Row.GetItem(tag) : null;

        public int IsExist(int tag) => Row != null && Row.IsExist(tag) ? 1 : 0;

        public int Next()
        {
            if (line < rows.GetRecordCount()) line++;
            tour = null;
            return line < rows.GetRecordCount() ? 1 : 0;
        }

        /// <summary>Starts a walk over the fields of the current row.</summary>
        public void BeginTour()
        {
            tour = Row?.Fields.ToList() ?? new List<KeyValuePair<int, CH5IHsCommTagItem>>();
            tourIndex = 0;
        }

        public unsafe CH5IHsCommTagItem GetPureTag(ushort* tag)
        {
            if (tour == null) BeginTour();
            if (tourIndex >= tour.Count) return null;
            var entry = tour[tourIndex++];
            *tag = (ushort)entry.Key;
            return entry.Value;
        }
    }

    /// <summary>Makes messages; field and function names come from the vendor's templates, which the stand-in does not have.</summary>
    public class CH5IHsComMessageFactory
    {
        public CH5IHsCommMessage GetESBMsg() => new CH5IHsCommMessage();
        public string GetFieldNameByID(int functionId, int fieldId) => "";
        public int GetFieldIDByName(string fieldName, int functionId) => -1;
        public int GetFieldType(int functionId, int fieldId) => 0;
        public int GetElementType(int functionId, int fieldId, int index) => 0;
        public string GetFuncNameByID(int functionId, int fieldId, int serverType) => "";
        public string GetFuncNote(int functionId, int fieldId, int serverType) => "";
    }

    /// <summary>The answers of a batch, one message for each request of it.</summary>
    public class CH5AnsBatch
    {
        private List<CH5IHsCommMessage> messages;

        internal CH5AnsBatch(List<CH5IHsCommMessage> messages)
        {
            this.messages = messages;
        }

        public int GetMessageCount() => messages?.Count ?? 0;

        public CH5IHsCommMessage GetMessage(int index) => index >= 0 && index < GetMessageCount() ? messages[index] : null;

        public void Release() => messages = null;
    }
}
