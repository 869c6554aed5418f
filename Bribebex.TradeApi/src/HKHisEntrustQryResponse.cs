/*
 * Extends the general historical order query result with fields for the Hong Kong market. The
 * first three properties store through the inherited GetValue/SetValue pair like the other
 * responses. The remaining ones, from AssetPrice down, are plain auto-properties that keep their
 * values in ordinary backing fields instead.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 港股账户历史成交委托查询返回结果
    /// </summary>
    public class HKHisEntrustQryResponse : HisEntrustQryResponse
    {
        /// <summary>
        /// 汇率
        /// </summary>
        public double ExchangeRate 
        {
            get { return GetValue(() => ExchangeRate); }
            set { SetValue(() => ExchangeRate, value); } 
        }
        /// <summary>
        /// 最大价位档数
        /// </summary>
        public int MaxPriceLevels 
        {
            get { return GetValue(() => MaxPriceLevels); }
            set { SetValue(() => MaxPriceLevels, value); } 
        }
        /// <summary>
        /// 交易市场类别:0.港交所 1.港交所暗池 / 3.港交所直接开通（8Api更新如下）：0.港交所 1.港交所暗池 G.港交所直接开通 5/f.港交所N盘 6/g.港交所
        /// P盘暂时去除
        /// </summary>
        public char TradeTimeType 
        {
            // One character code; the summary lists some markets under both a digit and a letter
            // form, such as 5 and f, so a check against one form alone will miss the other.
            get { return GetValue(() => TradeTimeType); }
            set { SetValue(() => TradeTimeType, value); } 
        }
        /// <summary>
        /// From here on the properties keep their values in their own fields, not in the
        /// GetValue/SetValue store used above, so anything relying on that store sees only the
        /// first three properties of this class.
        /// </summary>
        public double AssetPrice { get; set; }
        public int CancelAmount { get; set; }
        public string CompactId { get; set; }
        public char CompactType { get; set; }
        public string Confirm { get; set; }
        public double EntrustBalance { get; set; }
        public string EntrustDirection { get; set; }
        public int EntrustNo2 { get; set; }
        public int ExecType { get; set; }
        public int FrozenCode { get; set; }
        public string ISIN { get; set; }
        public string IpAddress { get; set; }
        public string MacAddress { get; set; }
        public int MatchAmount { get; set; }
        public double MatchBalance { get; set; }
        public double MatchPrice { get; set; }
        public int MatchTime { get; set; }
        public string MoneyType { get; set; }
        public string OpOperator { get; set; }
        public string OpStation { get; set; }
        public string ReportResult { get; set; }
        public int RevokedNo { get; set; }
        public string SecuType { get; set; }
    }
}
