/*
 * Defines the data used during a robot's standalone backtest. Three EventArgs subclasses carry
 * status, progress text and batches of detail results as event data. BackTestListInfo and
 * BackTestDetailInfo hold the report itself. A BackTestListInfo wraps a list of BackTestDetailInfo
 * entries together with an offset string, and AIRobotResultMessage reuses the same detail type in
 * both of its lists, so a change to BackTestDetailInfo reaches every one of these paths. All types
 * are plain property holders with empty constructors and no validation, so every member keeps its
 * default until a setter assigns it.
 */
namespace Bribebex.PTrade.SmartInvest
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    #region 机器人独立回测数据结构

    /// <summary>
    /// 机器人独立回测的回测类型
    /// </summary>
    public class StockChooseMessage : System.EventArgs
    {
        /// <summary>
        /// 返回类型
        /// </summary>
        public BackTestType ResultType { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// 错误编号
        /// </summary>
        public int ResultNo { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// 返回结果
        /// </summary>
        public string ResultInfo { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Nothing is initialised here: ResultType starts at the default of BackTestType, ResultNo
        /// at 0 and ResultInfo at null. A handler reading a message that was created but never
        /// filled sees those values rather than an error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StockChooseMessage() { }
    }

    /// <summary>
    /// 机器人独立回测的推送消息
    /// </summary>
    public class AIRobotMessage : System.EventArgs
    {
        /// <summary>
        /// 返回的dt数据
        /// 示例：2019-04-15 09:59:00
        /// </summary>
        public string Time { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string Content { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 获取此消息是否为重新开始，上一条消息需要清除时值为true
        /// </summary>
        public bool IsOver { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Time is a plain string, not a DateTime, so its documented form such as 2019-04-15
        /// 09:59:00 is neither parsed nor checked here, and any text, null included, is accepted.
        /// IsOver starts false, which by its own description means the previous message is kept
        /// rather than cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotMessage() { }
    }

    /// <summary>
    /// 机器人独立回测的结果消息
    /// </summary>
    public class AIRobotResultMessage : System.EventArgs
    {
        /// <summary>
        /// 获取此消息是否为结束消息，即是否回测结束
        /// </summary>
        public bool IsEnd { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 详细结果结果
        /// </summary>
        public List<BackTestDetailInfo> Details { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 获取或设置要新增的回测详细结果
        /// </summary>
        public List<BackTestDetailInfo> AddDetails { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Both Details and AddDetails start as null, not as empty lists, so readers must
        /// null-check before enumerating or adding, and IsEnd starts false. The two lists are
        /// independent references. Nothing here keeps them in step or stops the same
        /// BackTestDetailInfo object from appearing in both.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotResultMessage() { }
    }

    /// <summary>
    /// 回测总的报告
    /// </summary>
    public class BackTestListInfo
    {
        /// <summary>
        /// 回测报告
        /// </summary>
        public List<BackTestDetailInfo> factor_info_list { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 偏移量
        /// </summary>
        public string offset { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// factor_info_list and offset both start null. Because offset is held as a string, any
        /// numeric meaning it carries must be parsed by the caller. The lowercase underscore names
        /// are used as they stand, so anything that maps these objects by member name depends on
        /// that exact spelling.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BackTestListInfo() { }
    }

    /// <summary>
    /// 回测单次的报告
    /// </summary>
    public class BackTestDetailInfo
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public string user_id { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 回测ID
        /// </summary>
        public string backtest_id { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 回测时间
        /// </summary>
        public DateTime publish_time { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 回测波动率
        /// </summary>
        public decimal algo_volatility { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 回测期间收益率
        /// </summary>
        public decimal algorithm_period_return { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 基准波动率
        /// </summary>
        public decimal benchmark_volatility { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 基准总收益率
        /// </summary>
        public decimal benchmark_period_return { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 起始资金
        /// </summary>
        public decimal starting_cash { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 起始仓位
        /// </summary>
        public decimal starting_exposure { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 已使用资金
        /// </summary>
        public decimal capital_used { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 结束资金
        /// </summary>
        public decimal ending_cash { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 结束仓位
        /// </summary>
        public decimal ending_exposure { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 净杠杆率
        /// </summary>
        public decimal net_leverage { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 盈亏
        /// </summary>
        public decimal pnl { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// 股指期货多头盈亏
        /// </summary>
        public decimal pnl_up { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// 股指期货空头盈亏
        /// </summary>
        public decimal pnl_down { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// 总价值
        /// </summary>
        public decimal portfolio_value { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// Alpha
        /// </summary>
        public decimal alpha { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// Beta
        /// </summary>
        public decimal beta { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 夏普
        /// </summary>
        public decimal sharpe { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// Sortino
        /// </summary>
        public decimal sortino { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 收益率
        /// </summary>
        public decimal returns { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 最大回撤
        /// </summary>
        public decimal max_drawdown { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 交易次数
        /// </summary>
        public int number_of_transactions { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 年化收益率
        /// </summary>
        public decimal annualized_return { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 订单
        /// </summary>
        public BackTestOrdersInfo[] orders { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 交易
        /// </summary>
        public BackTestTransactions[] transactions { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// 头寸
        /// </summary>
        public BackTestPositions[] positions { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Every metric starts at its default: the decimals and number_of_transactions at 0,
        /// publish_time at DateTime.MinValue, and user_id, backtest_id and the orders, transactions
        /// and positions arrays at null. A zero here therefore looks the same as a metric that was
        /// never set, so a sharpe of 0 may mean either. Nothing ties the figures together; for
        /// example, ending_cash is not derived from starting_cash and capital_used, so each value
        /// is only what was assigned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BackTestDetailInfo() { }
    }

    #endregion
}
