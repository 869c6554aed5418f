namespace Bribebex.TradeApi
{
    /// <summary>
    /// 展期委托应答
    /// </summary>
    public class IntentionExtendEntrustResponse : Response
    {
        public string OrderId
        {
            get { return GetValue(() => OrderId); }
            set { SetValue(() => OrderId, value); }
        }
    }
}
