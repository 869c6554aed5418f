namespace Bribebex.TradeApi
{
    /// <summary>
    /// 展期撤单应答
    /// </summary>
    public class IntentionExtendWithdrawResponse : Response
    {
        public string OrderId
        {
            get { return GetValue(() => OrderId); }
            set { SetValue(() => OrderId, value); }
        }
    }
}
