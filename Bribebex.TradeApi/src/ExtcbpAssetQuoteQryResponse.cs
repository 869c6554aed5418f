/*
 * Carries one row of a position net-quota query: the account, market, holder account and security
 * it applies to, the total, used and day-used quotas, a clearing date, a check total, a surplus
 * and a position-detail string. Twelve of its properties read and write through BindableBase's
 * GetValue/SetValue with a lambda naming the property. The last two, SpecialUserFlag and
 * ResVersion, are plain auto-properties that bypass that path.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 持仓净额额度信息查询响应
    /// </summary>
    public class ExtcbpAssetQuoteQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 审批日期
        /// </summary>
        public int InitDate
        {
            // Like DateClear, InitDate is an int rather than a DateTime, and no date parsing or
            // checking happens in this class.
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }

        /// <summary>
        /// 资产账户
        /// </summary>
        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }

        /// <summary>
        /// 市场类型
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// 股东账户
        /// </summary>
        public string StockAccount
        {
            get { return GetValue(() => StockAccount); }
            set { SetValue(() => StockAccount, value); }
        }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 总额度
        /// </summary>
        public double TotalQuota
        {
            // The quota amounts are doubles, and this class computes nothing from them. No
            // relation among TotalQuota, UsedQuota, DayUsedQuota and SurplusQuota is enforced
            // here.
            get { return GetValue(() => TotalQuota); }
            set { SetValue(() => TotalQuota, value); }
        }

        /// <summary>
        /// 已经使用的额度
        /// </summary>
        public double UsedQuota
        {
            get { return GetValue(() => UsedQuota); }
            set { SetValue(() => UsedQuota, value); }
        }

        /// <summary>
        /// 当日已使用的额度
        /// </summary>
        public double DayUsedQuota
        {
            get { return GetValue(() => DayUsedQuota); }
            set { SetValue(() => DayUsedQuota, value); }
        }

        /// <summary>
        /// 清算日期
        /// </summary>
        public int DateClear
        {
            get { return GetValue(() => DateClear); }
            set { SetValue(() => DateClear, value); }
        }

        /// <summary>
        /// 校验总额度
        /// </summary>
        public double CheckTotalQuota
        {
            // CheckTotalQuota is stored alongside TotalQuota and is not derived from it.
            get { return GetValue(() => CheckTotalQuota); }
            set { SetValue(() => CheckTotalQuota, value); }
        }

        /// <summary>
        /// 额度使用情况（持仓使用情况）
        /// </summary>
        public double SurplusQuota
        {
            get { return GetValue(() => SurplusQuota); }
            set { SetValue(() => SurplusQuota, value); }
        }

        /// <summary>
        /// 持仓详情
        /// </summary>
        public string PositionStr
        {
            // PositionStr is kept as a single string, and the class does not split or parse the
            // position details it holds.
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }

        /// <summary> 特殊主体标识 </summary>
        public string SpecialUserFlag { get; set; }
        /// <summary> 研究端本地版本谱系 </summary>
        public string ResVersion { get; set; }
    }
}
