namespace Bribebex.TradeApi
{
    /// <summary>
    /// 意向合约确认应答，不带数据
    /// </summary>
    public class IntentionContractConfirmResponse : Response
    {
        public int ErrorNo { get; set; }
        public string ErrorInfo { get; set; }
    }
}
