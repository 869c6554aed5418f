namespace Bribebex.TradeApi
{
    /// <summary>
    /// 内外资逐笔委托汇报结果响应
    /// </summary>
    public class SecuBatchEntrustResponse : Response
    {
        /// <summary>
        /// 委托日期
        /// </summary>
        public int InitDate { get; set; }
        /// <summary>
        /// 该批量委托的批次号
        /// </summary>
        public int BatchNo { get; set; }
        /// <summary>
        /// 委托成功的笔数
        /// </summary>
        public int SuccessNum { get; set; }
        /// <summary>
        /// 委托失败的笔数
        /// </summary>
        public int FailNum { get; set; }
        /// <summary>
        /// 委托结果数组
        ///    0：成功
        ///    1：失败
        ///    其他：未知　
        /// </summary>
        public string EntrustResult { get; set; }
        /// <summary>
        /// 按照半角逗号分割 错误信息
        /// </summary>
        public string EntrustErrinfoStr { get; set; }
        /// <summary>
        /// 整型数按照半角逗号分割 委托序号
        /// </summary>
        public string EntrustNoStr { get; set; }
        /// <summary>
        /// 整型数按照半角逗号分割 申报编号
        /// </summary>
        public string ReportNoStr { get; set; }
        /// <summary>
        /// 整型数按照半角逗号分割 席位编号
        /// </summary>
        public string SeatNoStr { get; set; }
        /// <summary>
        /// 整型数按照半角逗号分割 委托时间
        /// </summary>
        public string EntrustTimeStr { get; set; }
        /// <summary>
        /// 字符串按半角逗号分割 证券代码
        /// </summary>
        public string StockCodeStr { get; set; }
        /// <summary>
        /// 整型数按照半角逗号分割 委托数量
        /// </summary>
        public string EntrustAmountStr { get; set; }
        /// <summary>
        /// 内外资逐笔委托汇报结果响应
        /// </summary>
        public SecuBatchEntrustResponse() : base()
        {
        }
        public System.Collections.Generic.List<string> EntrustFailList { get; set; } = new System.Collections.Generic.List<string>();
        public int FailCount { get; set; }
        public int SuccessCount { get; set; }
        public int TotalEntrustCount { get; set; }
    }
}
