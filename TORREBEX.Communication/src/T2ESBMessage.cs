namespace TORREBEX.Communication
{
    public interface IT2TagItem
    {
        int GetCount();
        int GetInt(int index);
        string GetString(int index);
        void SetString(string value, int index);
        void SetInt(int value, int index);
        void SetRawData(byte[] value);
    }

    public interface IT2ESBMessage
    {
        int FunctionID { get; set; }
        int PacketID { get; set; }
        int SystemNo { get; set; }
        int SubSystemNo { get; set; }
        int ReturnCode { get; }
        int ErrorNo { get; }
        string ErrorInfo { get; }
        byte[] MsgBody { get; set; }
        IT2TagItem GetItem(int tag);
    }

    /// <summary>An ESB message: its header tags and the packed body.</summary>
    public class T2ESBMessage : IT2ESBMessage
    {
        internal T2ESBMessage(T2Sdk.T2Message message)
        {
            Message = message;
        }

        public T2ESBMessage(int functionNo) : this(new T2Sdk.T2Message { FunctionId = functionNo })
        {
        }

        internal T2Sdk.T2Message Message { get; private set; }

        public int FunctionID { get => Message.FunctionId; set => Message.FunctionId = value; }
        public int PacketID { get => Message.PacketId; set => Message.PacketId = value; }
        public int SystemNo { get => Message.SystemNo; set => Message.SystemNo = value; }
        public int SubSystemNo { get => Message.SubSystemNo; set => Message.SubSystemNo = value; }
        public int ReturnCode => Message.ReturnCode;
        public int ErrorNo => Message.ErrorNo;
        public string ErrorInfo => Message.ErrorInfo;
        public byte[] MsgBody { get => Message.Body; set => Message.Body = value; }

        public IT2TagItem GetItem(int tag) => new T2TagItem(Message, tag);

        private class T2TagItem : IT2TagItem
        {
            private readonly T2Sdk.T2Message message;
            private readonly int tag;

            public T2TagItem(T2Sdk.T2Message message, int tag)
            {
                this.message = message;
                this.tag = tag;
            }

            public int GetCount() => message.GetCount(tag);
            public int GetInt(int index) => message.GetInt(tag, index);
            public string GetString(int index) => message.GetString(tag, index);
            public void SetString(string value, int index) => message.SetString(tag, index, value);
            public void SetInt(int value, int index) => message.SetString(tag, index, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            public void SetRawData(byte[] value) => message.SetString(tag, 0, value == null ? "" : System.Convert.ToBase64String(value));
        }
    }
}
