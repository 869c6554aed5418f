using System;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 网格交易指标
    /// </summary>
    public class GridTradeParameter : IToolParameter
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public GridTradeParameter()
        {
            // OrderGridCount is the only grid setting given a non-zero default, so a new parameter
            // set works one grid level at a time. Every other numeric setting starts at zero, and
            // the nullable limits start as null.
            this.OrderGridCount = 1;
            // Dates are whole numbers in yyyyMMdd form, so ordinary integer comparison matches
            // calendar order. For example, 20230901 < 20231015 < 29991231. BeginDate is a fixed
            // value and does not track the current date.
            this.BeginDate = 20230901;
            // 29991231 is still a valid yyyyMMdd value, and it sits far enough ahead that a new
            // parameter set has no practical end date.
            this.EndDate = 29991231;
            // Times are whole numbers in HHmmss form. The leading zero has no effect in a C#
            // integer literal: 091500 is the same as 91500, which reads as 09:15:00. It is not an
            // octal value. Because the value is an integer, any HHmmss string built from it loses
            // the leading zero, so formatting it back to text needs zero-padding to six digits
            // ("D6").
            this.BeginTime = 091500;
            // 153000 means 15:30:00. Integer comparison of HHmmss values follows clock order, so a
            // time t falls inside the window when 91500 <= t <= 153000. EndTime must stay greater
            // than BeginTime, or no time of day can fall in the window.
            this.EndTime = 153000;
        }

        /// <summary>
        /// 是否启用
        /// </summary>
        public Boolean IsUsed { get; set; }

        /// <summary>
        /// 交易模式
        /// </summary>
        public Boolean IsCredit { get; set; }

        #region 合约配置

        /// <summary>
        /// 价格精确度
        /// </summary>
        public Int32 Precision { get; set; }

        /// <summary>
        /// 价格跳动幅度
        /// </summary>
        public Double PriceStep { get; set; }

        /// <summary>
        /// 手数叠加幅度
        /// </summary>
        public Int32 AmountStep { get; set; }

        /// <summary>
        /// 交易开始手数
        /// </summary>
        public Int32 MinAmount { get; set; }

        /// <summary>
        /// 手数单位
        /// </summary>
        public String AmountUnit { get; set; }

        /// <summary>
        /// 交易乘数
        /// </summary>
        public Int32 Multiplier { get; set; }

        #endregion 合约配置

        #region 网格配置

        /// <summary>
        /// 计算网格的初始价格类型，固定或是浮动
        /// </summary>
        public InitPriceType InitPriceType { get; set; }

        /// <summary>
        /// 初始价格
        /// </summary>
        public Double InitPrice { get; set; }

        /// <summary>
        /// 网格值类型（绝对值交易、相对值交易）
        /// </summary>
        public GridValueType GridValueType { get; set; }

        /// <summary>
        /// 网格值
        /// </summary>
        public Double GridValue { get; set; }

        /// <summary>
        /// 到达某个网格后，自动调整成某个网格值，0为不进行调整
        /// </summary>
        public APGridValue APGridValue { get; set; }

        /// <summary>
        /// 价格上限设置类型
        /// </summary>
        public LimitPriceType UpLimitType { get; set; }

        /// <summary>
        /// 价格上限值
        /// </summary>
        public Double UpLimitPrice { get; set; }

        /// <summary>
        /// 价格下限设置类型
        /// </summary>
        public LimitPriceType DownLimitType { get; set; }

        /// <summary>
        /// 价格下限值
        /// </summary>
        public Double DownLimitPrice { get; set; }

        /// <summary>
        /// 委托量配置方式(固定量、比例量)
        /// </summary>
        public OrderAmountMode OrderAmountMode { get; set; }

        /// <summary>
        /// 委托数量比例值
        /// </summary>
        public Int32 OrderAmountValue { get; set; }

        /// <summary>
        /// 委托量策略
        /// </summary>
        public OrderAmountStrategy OrderAmountStrategy { get; set; }

        /// <summary>
        /// 委托量因子
        /// </summary>
        public Double OrderAmountFactor { get; set; }

        /// <summary>
        /// 交易方向类型
        /// </summary>
        public OrderMode OrderMode { get; set; }

        /// <summary>
        /// 委托网格数量
        /// </summary>
        public Int32 OrderGridCount { get; set; }

        /// <summary>
        /// 网格启动方式
        /// </summary>
        public StartMode StartMode { get; set; }

        /// <summary>
        /// 网格滑点保护
        /// </summary>
        public Int32? SlippageLimit { get; set; }

        #endregion 网格配置

        #region 委托配置

        /// <summary>
        /// 买入决策盘口模式
        /// </summary>
        public Handicap BuyHandicap { get; set; }

        /// <summary>
        /// 买卡点位
        /// </summary>
        public Int32 BuyHandicapOffset { get; set; }

        /// <summary>
        /// 卖出决策盘口模式
        /// </summary>
        public Handicap SellHandicap { get; set; }

        /// <summary>
        /// 卖卡点位
        /// </summary>
        public Int32 SellHandicapOffset { get; set; }

        /// <summary>
        /// 最大买入周转率
        /// </summary>
        public Decimal BuyTurn { get; set; }

        /// <summary>
        /// 最大卖出周转率
        /// </summary>
        public Decimal SellTurn { get; set; }

        #endregion 委托配置

        #region 信用交易

        /// <summary>
        /// 信用交易模式配置
        /// </summary>
        public CreditTradeDirection CreditTradeDirection { get; set; }

        #endregion 信用交易

        #region 详细设置

        /// <summary>
        /// 网格日期开始时间
        /// </summary>
        public Int32 BeginDate { get; set; }

        /// <summary>
        /// 网格日期结束时间
        /// </summary>
        public Int32 EndDate { get; set; }

        /// <summary>
        /// 网格时间开始时间
        /// </summary>
        public Int32 BeginTime { get; set; }

        /// <summary>
        /// 网格时间结束时间
        /// </summary>
        public Int32 EndTime { get; set; }

        /// <summary>
        /// 当前持股数＞持股数下限值,或者，当前持仓＞持仓下限值
        /// </summary>
        public Int32? MinHoldAmount { get; set; }

        /// <summary>
        /// 当前持股数＜持股数上限值,或者，当前持仓＜持仓上限值
        /// </summary>
        public Int32? MaxHoldAmount { get; set; }

        /// <summary>
        /// 资金余额＞资金余额下限值,或者，可用资金＞可用资金下限值
        /// </summary>
        public Double? MinHoldBalance { get; set; }

        /// <summary>
        /// 资金余额＜资金余额上限值,或者，可用资金＜可用资金上限值
        /// </summary>
        public Double? MaxHoldBalance { get; set; }

        /// <summary>
        /// 撤单延时.同一个网格内反向交易，档位偏移到更远的时候会发生撤单，为了避免策略因高频而引起封控，策略被设计成连续丢弃掉一定次数的撤单请求，就可以起到防止高频发单的目的
        /// </summary>
        public Int32? WithdrawDelay { get; set; }

        /// <summary>
        /// 自动撤单
        /// </summary>
        public Boolean AutoWithdraw { get; set; }

        /// <summary>
        /// 仅买入委托自动撤单
        /// </summary>
        public Boolean OnlyAutoWithdrawBuy { get; set; }

        /// <summary>
        /// 连续交易
        /// </summary>
        public Boolean ContinousTrade { get; set; }

        /// <summary>
        /// 价格笼子
        /// </summary>
        public Double? PriceCage { get; set; }

        /// <summary>
        /// 盘口数量大于零时不交易
        /// </summary>
        public Boolean SleepWhenDR { get; set; }

        #endregion 详细设置
    }
}
