/*
 * Holds the parameters of one strategy scheme update as settable properties over private fields.
 * The constructor passes the user on to the Request base and starts the stock list empty. Callers
 * fill in the scheme fields and append stock entries in any order before the request is used.
 */
using System.Collections.Generic;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 定制策略组合方案更新请求
    /// </summary>
    public class StrategySchemeUpdateRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user"></param>
        public StrategySchemeUpdateRequest(IUser user) : base(user)
        {
            // Starting with an empty list lets callers Add entries straight away without creating
            // the list first.
            SchemeCodeInfos = new List<DayTradeStrategySchemeCodeInfo>();
        }

        private int initDate;
        /// <summary>
        /// 方案初始化日期
        /// </summary>
        public int InitDate { get { return initDate; } set { initDate = value; } }

        private string schemeNo;
        /// <summary>
        /// 方案编号
        /// </summary>
        public string SchemeNo { get { return schemeNo; } set { schemeNo = value; } }

        /// <summary>
        /// Strategy numbers are ints here, while the scheme number is a string.
        /// </summary>
        private int strategyNo;
        /// <summary>
        /// 策略编号
        /// </summary>
        public int StrategyNo { get { return strategyNo; } set { strategyNo = value; } }

        private string strategyParam;
        /// <summary>
        /// 策略参数
        /// </summary>
        public string StrategyParam { get { return strategyParam; } set { strategyParam = value; } }

        /// <summary>
        /// The setter replaces the whole list instance, so the empty list made by the constructor
        /// is dropped when another list is assigned.
        /// </summary>
        private List<DayTradeStrategySchemeCodeInfo> schemeCodeInfos;
        /// <summary>
        /// 方案股票列表
        /// </summary>
        public List<DayTradeStrategySchemeCodeInfo> SchemeCodeInfos { get { return schemeCodeInfos; } set { schemeCodeInfos = value; } }

        private int validDate;
        /// <summary>
        /// 方案有效日期
        /// </summary>
        public int ValidDate { get { return validDate; } set { validDate = value; } }

        /// <summary>
        /// Stored as a double, so very large or fractional quota values are rounded to double
        /// precision.
        /// </summary>
        private double totalQuota;
        /// <summary>
        /// 方案额度
        /// </summary>
        public double TotalQuota { get { return totalQuota; } set { totalQuota = value; } }

        private string schemeName;
        /// <summary>
        /// 方案名称
        /// </summary>
        public string SchemeName { get { return schemeName; } set { schemeName = value; } }

    }
}
