using System.ComponentModel;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// The numbers identify each plugin kind and may be stored; append new kinds instead of
    /// renumbering. Descriptions are the Chinese display names.
    /// </summary>
    public enum DayTradePluginType
    {
        /// <summary>
        /// 无
        /// </summary>
        None = -1,
        /// <summary>
        /// 键盘交易
        /// </summary>
        [Description("键盘交易")]
        KeyboardTrade = 0,
        /// <summary>
        /// 鼠标交易
        /// </summary>
        [Description("鼠标交易")]
        MouseTrade = 1,
        /// <summary>
        /// 快速交易
        /// </summary>
        [Description("快速交易")]
        FastTrade = 2,
        /// <summary>
        /// 盘口交易
        /// </summary>
        [Description("盘口交易")]
        HandicapTrade = 3,
        /// <summary>
        /// 联动信息
        /// </summary>
        [Description("联动信息")]
        RelativeInfo = 4,
        /// <summary>
        /// 盈亏统计
        /// </summary>
        [Description("盈亏统计")]
        IncomeSummary = 5,
        /// <summary>
        /// 委托查询
        /// </summary>
        [Description("委托查询")]
        EntrustQuery = 6,
        /// <summary>
        /// 成交查询
        /// </summary>
        [Description("成交查询")]
        DealQuery = 7,
        /// <summary>
        /// 分额交易
        /// </summary>
        [Description("分额交易")]
        QuotaDistributionTrade = 8,
        /// <summary>
        /// 分额普通交易
        /// </summary>
        [Description("分额普通交易")]
        QuotaDistributionCommonTrade = 9,
        /// <summary>
        /// 分额券源信息
        /// </summary>
        [Description("分额券源信息")]
        QuotaDistributionQuotaQry = 10,
        /// <summary>
        /// 分额持仓交易
        /// </summary>
        [Description("分额持仓交易")]
        QuotaDistributionPositionQry = 11,
        /// <summary>
        /// 分额券源补漏
        /// </summary>
        [Description("分额券源补漏")]
        QuotaDistributionHisQuotaExport = 12,
        /// <summary>
        /// 分额委托补漏
        /// </summary>
        [Description("分额委托补漏")]
        QuotaDistributionOmissiveEntrustQry = 13

    }
}
