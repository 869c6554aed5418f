namespace Bribebex.TradeApi
{
    /// <summary>
    /// 心跳应答
    /// </summary>
    public class HeartBeatResponse : Response
    {
        public int ReturnCode
        {
            get { return GetValue(() => ReturnCode); }
            set { SetValue(() => ReturnCode, value); }
        }

        public string ErrorInfo
        {
            get { return GetValue(() => ErrorInfo); }
            set { SetValue(() => ErrorInfo, value); }
        }
    }
}
