using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure.Enums;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// Settings for the strategy that places orders at the daily price limit. Board-specific
    /// percentages are kept apart: UpDownPercent applies to main-board stocks, GEMUpDownPercent to
    /// STAR and ChiNext stocks. AutoWithdrawWaitTime is in seconds. CrdtBuyEntrustType and
    /// CrdtSellEntrustType serve the stock credit trading plan, not this strategy. Every property
    /// is a plain auto-property with no range checks, so values such as a negative wait time or an
    /// EndTime earlier than BeginTime are stored as given.
    /// </summary>
    public class GrabLimitUpParameter : ToolParameter
    {
        /// <summary>
        /// 主板涨跌幅-标的挂单策略使用
        /// </summary>
        public double UpDownPercent { get; set; }

        /// <summary>
        /// 科创/创业涨跌幅-标的挂单策略使用
        /// </summary>
        public double GEMUpDownPercent { get; set; }

        /// <summary>
        /// 委托金额-标的挂单策略使用
        /// </summary>
        public double EntrustBalance { get; set; }

        /// <summary>
        /// 委托价格-标的挂单策略使用
        /// </summary>
        public Handicap EntrustHandicap { get; set; }

        /// <summary>
        /// 挂单优化档位-标的挂单策略使用
        /// </summary>
        public int HandicapOffset { get; set; }

        /// <summary>
        /// 拆分方式
        /// </summary>
        public SplitTypeEnum SplitType { get; set; }

        /// <summary>
        /// 是否二次确认-标的挂单策略使用
        /// </summary>
        public bool EntrustConfirm { get; set; }

        /// <summary>
        /// 重挂二次确认-标的挂单策略使用
        /// </summary>
        public bool ReEntrustConfirm { get; set; }

        /// <summary>
        /// 是否开启自动挂单-标的挂单策略使用
        /// </summary>
        public bool IsAutoEntrust { get; set; }

        /// <summary>
        /// 自动挂单开始时间-标的挂单策略使用
        /// </summary>
        public int BeginTime { get; set; }

        /// <summary>
        /// 自动挂单结束时间-标的挂单策略使用
        /// </summary>
        public int EndTime { get; set; }

        /// <summary>
        /// 自动挂单触发类型-标的挂单策略使用
        /// </summary>
        public GrabLimitUpAutoEntrustTriggerType AutoEntrustTriggerType { get; set; }

        /// <summary>
        /// 卖一金额-标的挂单策略使用
        /// </summary>
        public double BidOneBalance { get; set; }

        /// <summary>
        /// 卖一金额手数-标的挂单策略使用
        /// </summary>
        public int BidOneAmount { get; set; }

        /// <summary>
        /// 自动撤单等待时间-标的挂单策略使用 单位 秒
        /// </summary>
        public int AutoWithdrawWaitTime { get; set; }


        /// <summary>
        /// 收盘均价数据类型-标的挂单策略使用
        /// </summary>
        public ClosureValueType ClosureValueType { get; set; }

        /// <summary>
        /// 收盘价后多少手-标的挂单策略使用
        /// </summary>
        public int ClosureAmount { get; set; }
        /// <summary>
        /// 收盘价后多少金额-标的挂单策略使用
        /// </summary>
        public double ClosureBalance { get; set; }


        /// <summary>
        /// 信用买入委托类型-股票信用交易计划使用
        /// </summary>
        public char CrdtBuyEntrustType { get; set; }

        /// <summary>
        /// 信用卖出委托类型-股票信用交易计划使用
        /// </summary>
        public char CrdtSellEntrustType { get; set; }

    }

}
