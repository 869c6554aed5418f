namespace Bribebex.TradeApi
{
    /// <summary>
    /// 业务通道心跳应答。
    /// </summary>
    public class BizSecuHeartbeatResponse : IResponse
    {
        /// <summary>
        /// 构造方法。
        /// </summary>
        public BizSecuHeartbeatResponse()
        {
        }
    }
}
