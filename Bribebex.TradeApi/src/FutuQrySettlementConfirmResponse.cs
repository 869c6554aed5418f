namespace Bribebex.TradeApi
{
    /// <summary>
    /// Date and time at which the settlement statement was confirmed, kept as strings.
    /// </summary>
    public class FutuQrySettlementConfirmResponse : Response
    {
        /// <summary>
        /// 确认日期
        /// </summary>
        public string ConfirmDate { get; set; }

        /// <summary>
        /// 确认时间
        /// </summary>
        public string ConfirmTime { get; set; }
    }
}
