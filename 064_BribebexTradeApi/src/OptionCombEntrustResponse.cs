namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期权组合下单
    /// </summary>
    public class OptionCombEntrustResponse : Response
    {
        /// <summary>
        /// 委托日期
        /// </summary>
        public int InitDate { get; set; }

        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo { get; set; }

        /// <summary>
        /// 申报号
        /// </summary>
        public int ReportNo { get; set; }

        /// <summary>
        /// 批次号
        /// </summary>
        public int BatchNo { get; set; }

        /// <summary>
        /// 委托时间
        /// </summary>
        public int EntrustTime { get; set; }
    }
}
