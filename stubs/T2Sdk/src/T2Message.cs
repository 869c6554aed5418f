// Stand-in for the T2 SDK's ESB message: numbered tags, each holding a list of values, and a body.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace T2Sdk
{
    public enum T2MessageKind { Request = 0, Answer = 1, Subscribe = 2, Unsubscribe = 3, Push = 4 }

    public sealed class T2Message
    {
        public const int TagKind = 1;
        public const int TagFunctionId = 8;
        public const int TagRoutePath = 9;
        public const int TagSendPath = 10;
        public const int TagPacketId = 11;
        public const int TagUserId = 12;
        public const int TagReturnCode = 19;
        public const int TagErrorNo = 20;
        public const int TagErrorInfo = 21;
        public const int TagTopic = 22;
        public const int TagFilter = 23;
        public const int TagSubscribeId = 24;
        /// <summary>The issue type of a business subscription (620001) and of the business messages pushed for it.</summary>
        public const int TagIssueType = 53;
        public const int TagInternalRoute = 100;
        public const int TagSystemNo = 140;
        public const int TagSubSystemNo = 141;

        private readonly SortedDictionary<int, List<string>> tags = new SortedDictionary<int, List<string>>();

        public byte[] Body { get; set; }

        public T2MessageKind Kind
        {
            get => (T2MessageKind)GetInt(TagKind, 0);
            set => SetInt(TagKind, (int)value);
        }

        public int FunctionId { get => GetInt(TagFunctionId, 0); set => SetInt(TagFunctionId, value); }
        public int PacketId { get => GetInt(TagPacketId, 0); set => SetInt(TagPacketId, value); }
        public int SystemNo { get => GetInt(TagSystemNo, 0); set => SetInt(TagSystemNo, value); }
        public int SubSystemNo { get => GetInt(TagSubSystemNo, 0); set => SetInt(TagSubSystemNo, value); }
        public int ReturnCode { get => GetInt(TagReturnCode, 0); set => SetInt(TagReturnCode, value); }
        public int ErrorNo { get => GetInt(TagErrorNo, 0); set => SetInt(TagErrorNo, value); }
        public string ErrorInfo { get => GetString(TagErrorInfo, 0); set => SetString(TagErrorInfo, value); }

        public int GetCount(int tag) => tags.TryGetValue(tag, out var values) ? values.Count : 0;

        public string GetString(int tag, int index)
        {
            return tags.TryGetValue(tag, out var values) && index >= 0 && index < values.Count ? values[index] : "";
        }

        public int GetInt(int tag, int index)
        {
            return int.TryParse(GetString(tag, index), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }

        public void SetString(int tag, string value) => tags[tag] = new List<string> { value ?? "" };

        /// <summary>Sets the value at an index of a tag, filling the values before it with "".</summary>
        public void SetString(int tag, int index, string value)
        {
            if (!tags.TryGetValue(tag, out var values)) tags[tag] = values = new List<string>();
            while (values.Count <= index) values.Add("");
            values[index] = value ?? "";
        }
        public void SetInt(int tag, int value) => SetString(tag, value.ToString(CultureInfo.InvariantCulture));

        public T2Message CreateAnswer()
        {
            var answer = new T2Message { Kind = T2MessageKind.Answer };
            foreach (var pair in tags)
            {
                if (pair.Key != TagKind) answer.tags[pair.Key] = new List<string>(pair.Value);
            }
            return answer;
        }

        public byte[] Encode()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                writer.Write(tags.Count);
                foreach (var pair in tags)
                {
                    writer.Write(pair.Key);
                    writer.Write(pair.Value.Count);
                    foreach (var value in pair.Value) writer.Write(value);
                }
                writer.Write(Body == null ? -1 : Body.Length);
                if (Body != null) writer.Write(Body);
                writer.Flush();
                return stream.ToArray();
            }
        }

        public static T2Message Decode(byte[] data)
        {
            var message = new T2Message();
            using (var reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    int tag = reader.ReadInt32();
                    int values = reader.ReadInt32();
                    var list = new List<string>(values);
                    for (int v = 0; v < values; v++) list.Add(reader.ReadString());
                    message.tags[tag] = list;
                }
                int length = reader.ReadInt32();
                message.Body = length < 0 ? null : reader.ReadBytes(length);
            }
            return message;
        }

        internal static void WriteFrame(Stream stream, T2Message message)
        {
            var data = message.Encode();
            var frame = new byte[data.Length + 4];
            BitConverter.GetBytes(data.Length).CopyTo(frame, 0);
            data.CopyTo(frame, 4);
            lock (stream) stream.Write(frame, 0, frame.Length);
        }

        /// <summary>Reads one length-prefixed message, or null when the peer has closed.</summary>
        internal static T2Message ReadFrame(Stream stream)
        {
            var head = ReadExactly(stream, 4);
            if (head == null) return null;
            int length = BitConverter.ToInt32(head, 0);
            if (length < 0 || length > 64 * 1024 * 1024) throw new InvalidDataException("Bad frame length.");
            var data = ReadExactly(stream, length);
            return data == null ? null : Decode(data);
        }

        private static byte[] ReadExactly(Stream stream, int length)
        {
            var data = new byte[length];
            int read = 0;
            while (read < length)
            {
                int n = stream.Read(data, read, length - read);
                if (n <= 0) return null;
                read += n;
            }
            return data;
        }
    }
}
