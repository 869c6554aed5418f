using System.ComponentModel;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 停盘标志类型
    /// </summary>
    public enum ReloadFlag
    {
        /// <summary>
        /// 未停盘
        /// </summary>
        None = 0,

        /// <summary>
        /// 证券停盘, 设置为停盘
        /// </summary>
        Secu = 1,

        /// <summary>
        /// 信用停盘, 停止信用交易对应逻辑
        /// </summary>
        Credit = 2,
    }

    /// <summary>
    /// 交易场景
    /// </summary>
    public enum TradeScene
    {
        /// <summary>
        /// 普通智能算法
        /// </summary>
        [Description("普通智能算法")]
        OrdinaryAlgo = 0,

        /// <summary>
        /// 总资产比例
        /// </summary>
        [Description("总资产比例")]
        TotalAssetRatio,

        /// <summary>
        /// 金额
        /// </summary>
        [Description("金额")]
        Balance,

        /// <summary>
        /// 数量
        /// </summary>
        [Description("数量")]
        Amount,

        /// <summary>
        /// 持仓市值比例
        /// </summary>
        [Description("持仓市值比例")]
        PositionMarketValueRatio,
        /// <summary>
        /// 股指对应市值
        /// </summary>
        [Description("股指对应市值")]
        StockIndexToMarketValue,
    }

    /// <summary>
    /// 智能算法方式
    /// </summary>
    public enum AlgoStragyType
    {
        /// <summary>
        /// TWAP
        /// </summary>
        [Description("TWAP")]
        TWAP = 5180150,

        /// <summary>
        /// VWAP
        /// </summary>
        [Description("VWAP")]
        VWAP = 5180151,

        /// <summary>
        /// Sniper
        /// </summary>
        [Description("Sniper")]
        Sniper = 5180152,

        /// <summary>
        /// PxInLine
        /// </summary>
        [Description("PxInLine")]
        PxInLine = 5180153,

        /// <summary>
        /// Percent
        /// </summary>
        [Description("Percent")]
        Percent = 5180154,

        /// <summary>
        /// DMA
        /// </summary>
        [Description("DMA")]
        DMA = 5180155,
        /// <summary>
        /// G-VWAP+
        /// </summary>
        [Description("G-VWAP+")]
        VWAPPlus = 5180282,
    }

    /// <summary>
    /// 交易算法方式
    /// </summary>
    public enum StragyType
    {
        /// <summary>
        /// TWAP
        /// </summary>
        [Description("TWAP")]
        TWAP = 0,

        /// <summary>
        /// VWAP
        /// </summary>
        [Description("VWAP")]
        VWAP,

        /// <summary>
        /// PxInLine
        /// </summary>
        [Description("PxInLine")]
        PxInLine,

        /// <summary>
        /// Sniper
        /// </summary>
        [Description("Sniper")]
        Sniper,

        /// <summary>
        /// Percent
        /// </summary>
        [Description("Percent")]
        Percent,

        /// <summary>
        /// DMA
        /// </summary>
        [Description("DMA")]
        DMA,
        /// <summary>
        /// 大资金算法G-VWAP+
        /// </summary>
        [Description("VWAPPlus")]
        VWAPPlus,
    }

    /// <summary>
    /// 买入模式
    /// </summary>
    public enum BuyModeType
    {
        /// <summary>
        /// 智能买入
        /// </summary>
        [Description("智能买入")]
        Auto = 1,

        /// <summary>
        /// 普通融资买入
        /// </summary>
        [Description("融资买入")]
        FinBuy,

        /// <summary>
        /// 担保品买入
        /// </summary>
        [Description("担保品买入")]
        CollBuy,
    }

    /// <summary>
    /// 卖出模式
    /// </summary>
    public enum SellModeType
    {
        /// <summary>
        /// 智能卖出
        /// </summary>
        [Description("智能卖出")]
        Auto = 1,

        /// <summary>
        /// 卖券还款
        /// </summary>
        [Description("卖券还款")]
        FinSell,

        /// <summary>
        /// 担保品卖出
        /// </summary>
        [Description("担保品卖出")]
        CollSell,
    }

    /// <summary>
    /// Values are implicit from 0, so a new or unset grid is Stopped. Inserting a member renumbers
    /// every later one.
    /// </summary>
    public enum GridTradeStatus
    {
        /// <summary>
        /// 未启动
        /// </summary>
        [Description("未启动")]
        Stopped,

        /// <summary>
        /// 运行中
        /// </summary>
        [Description("运行中")]
        Running,

        /// <summary>
        /// 休眠中
        /// </summary>
        [Description("休眠中")]
        Sleeping,
    }

    /// <summary>
    /// The explicit values follow the stage order: prepare, buy the base position, then continuous
    /// trading.
    /// </summary>
    public enum GridTradeProgress
    {
        /// <summary>
        /// 准备阶段
        /// </summary>
        [Description("准备阶段")]
        Ready = 0,

        /// <summary>
        /// 买入底仓
        /// </summary>
        [Description("买入底仓")]
        Build = 1,

        /// <summary>
        /// 连续交易
        /// </summary>
        [Description("连续交易")]
        Trade = 2,
    }

    /// <summary>
    /// Unsupported is 0, so an unset or zero class counts as unsupported. Unlike most enums here,
    /// these members carry no Description caption.
    /// </summary>
    public enum GridTradeClass
    {
        Unsupported = 0,
        Stock,
        StockSTB,
        StockHK,
        ETF,
        BondConvertible,
        Future,
        Option,
    }

    /// <summary>
    /// 按资产比例时处理数据
    /// </summary>
    public enum BuildAmountMode
    {
        /// <summary>
        /// 指定数量
        /// </summary>
        [Description("指定数量")]
        FixedAmount = 0,

        /// <summary>
        /// 可用资金比例
        /// </summary>
        [Description("可用资金比例")]
        EnableBalancePercent = 1
    }

    /// <summary>
    /// 价格形式
    /// </summary>
    public enum InitPriceType
    {

        /// <summary>
        /// 指定价格
        /// </summary>
        [Description("指定价格")]
        FixedPrice = 0,

        /// <summary>
        /// 最新价
        /// </summary>
        [Description("最新价")]
        LastPrice = 1,

        /// <summary>
        /// 昨收盘
        /// </summary>
        [Description("昨收盘")]
        PrevClosePrice = 2,

        /// <summary>
        /// 开盘价
        /// </summary>
        [Description("开盘价")]
        OpenPrice = 3,

        /// <summary>
        /// 5分钟均价
        /// </summary>
        [Description("5分钟均价")]
        AvgMin5 = 4,

        /// <summary>
        /// 10分钟均价
        /// </summary>
        [Description("10分钟均价")]
        AvgMin10 = 5,
        /// <summary>
        /// 5日均价
        /// </summary>
        [Description("5日均价")]
        AvgDay5 = 6,
        /// <summary>
        /// 10日均价
        /// </summary>
        [Description("10日均价")]
        AvgDay10 = 7,
    }
    /// <summary>
    /// 跌停价格
    /// </summary>
    public enum LimitPriceType
    {
        /// <summary>
        /// 指定价格
        /// </summary>
        [Description("指定价格")]
        FixedPrice = 0,

        /// <summary>
        /// 当日最高价
        /// </summary>
        [Description("当日最高价")]
        HighPrice = 1,

        /// <summary>
        /// 当日最低价
        /// </summary>
        [Description("当日最低价")]
        LowPrice = 2,

        /// <summary>
        /// 5分钟波动率
        /// </summary>
        [Description("5分钟波动率")]
        VolMin5 = 3,

        /// <summary>
        /// 10分钟波动率
        /// </summary>
        [Description("10分钟波动率")]
        VolMin10 = 4,
        /// <summary>
        /// 20分钟波动率
        /// </summary>
        [Description("20分钟波动率")]
        VolMin20 = 5,
        /// <summary>
        /// 5日波动率
        /// </summary>
        [Description("5日波动率")]
        VolDay5 = 6,
        /// <summary>
        /// 10日波动率
        /// </summary>
        [Description("10日波动率")]
        VolDay10 = 7,
        /// <summary>
        /// 20日波动率
        /// </summary>
        [Description("20日波动率")]
        VolDay20 = 8,
        /// <summary>
        /// 5日ATR
        /// </summary>
        [Description("5日ATR")]
        ATR5 = 9,
        /// <summary>
        /// 10日ATR
        /// </summary>
        [Description("10日ATR")]
        ATR10 = 10,
        /// <summary>
        /// 20日ATR
        /// </summary>
        [Description("20日ATR")]
        ATR20 = 11,
    }
    
    /// <summary>
    /// 盘口档位类型
    /// </summary>
    public enum GearPriceType
    {
        /// <summary>
        /// 最新价
        /// </summary>
        [Description("最新价")]
        LastPrice = 0,

        /// <summary>
        /// 买一价
        /// </summary>
        [Description("买一价")]
        BidOne = 1,

        /// <summary>
        /// 买二价
        /// </summary>
        [Description("买二价")]
        BidTwo = 2,

        /// <summary>
        /// 买三价
        /// </summary>
        [Description("买三价")]
        BidThree = 3,

        /// <summary>
        /// 买四价
        /// </summary>
        [Description("买四价")]
        BidFour = 4,

        /// <summary>
        /// 买五价
        /// </summary>
        [Description("买五价")]
        BidFive = 5,

        /// <summary>
        /// 买六价
        /// </summary>
        [Description("买六价")]
        BidSix = 6,

        /// <summary>
        /// 买七价
        /// </summary>
        [Description("买七价")]
        BidSeven = 7,

        /// <summary>
        /// 买八价
        /// </summary>
        [Description("买八价")]
        BidEight = 8,

        /// <summary>
        /// 买九价
        /// </summary>
        [Description("买九价")]
        BidNine = 9,

        /// <summary>
        /// 买十价
        /// </summary>
        [Description("买十价")]
        BidTen = 10,

        /// <summary>
        /// 卖一价
        /// </summary>
        [Description("卖一价")]
        OfferOne = 11,

        /// <summary>
        /// 卖二价
        /// </summary>
        [Description("卖二价")]
        OfferTwo = 12,

        /// <summary>
        /// 卖三价
        /// </summary>
        [Description("卖三价")]
        OfferThree = 13,

        /// <summary>
        /// 卖四价
        /// </summary>
        [Description("卖四价")]
        OfferFour = 14,

        /// <summary>
        /// 卖五价
        /// </summary>
        [Description("卖五价")]
        OfferFive = 15,

        /// <summary>
        /// 卖六价
        /// </summary>
        [Description("卖六价")]
        OfferSix = 16,

        /// <summary>
        /// 卖七价
        /// </summary>
        [Description("卖七价")]
        OfferSeven = 17,

        /// <summary>
        /// 卖八价
        /// </summary>
        [Description("卖八价")]
        OfferEight = 18,

        /// <summary>
        /// 卖九价
        /// </summary>
        [Description("卖九价")]
        OfferNine = 19,

        /// <summary>
        /// 卖十价
        /// </summary>
        [Description("卖十价")]
        OfferTen = 20,
    }
    
    /// <summary>
    /// 盘口档位类型
    /// </summary>
    public enum GearValueType
    {
        /// <summary>
        /// 买一量
        /// </summary>
        [Description("买一量")]
        BidOneAmount = 0,

        /// <summary>
        /// 卖一量
        /// </summary>
        [Description("卖一量")]
        OfferOneAmount,

        /// <summary>
        /// 买一金额
        /// </summary>
        [Description("买一金额")]
        BidOneBalance,

        /// <summary>
        /// 卖一金额
        /// </summary>
        [Description("卖一金额")]
        OfferOneBalance,
    }

    /// <summary>
    /// 网格交易单标的网格类型
    /// </summary>
    public enum GridValueType
    {
        /// <summary>
        /// 绝对值(实际价格的差值)
        /// </summary>
        [Description("绝对值")]
        Value = 0,
        /// <summary>
        /// 百分比
        /// </summary>
        [Description("百分比")]
        Percent = 1,
        /// <summary>
        /// 动态百分比
        /// </summary>
        [Description("动态百分比")]
        DynamicPercent = 2,
        /// <summary>
        /// 等差数列
        /// </summary>
        [Description("等差数列")]
        AP = 3,
    }
    
    /// <summary>
    /// 策略运行状态
    /// </summary>
    public enum StrategyStatus
    {
        /// <summary>
        /// 未触发
        /// </summary>
        [Description("未触发")]
        NotTriggerd,

        /// <summary>
        /// 已触发
        /// </summary>
        [Description("已触发")]
        Triggerd
    }

    /// <summary>
    /// 双向网格资金分配方式
    /// </summary>
    public enum AmountAssignType
    {
        /// <summary>
        /// 固定数量
        /// </summary>
        [Description("固定数量")]
        Quantity = 0,

        /// <summary>
        /// 资金比例
        /// </summary>
        [Description("资金比例")]
        CapitalRatio = 1,

        /// <summary>
        /// 持仓比例
        /// </summary>
        [Description("持仓比例")]
        PositionRatio = 2,

        /// <summary>
        /// 平均分配
        /// </summary>
        [Description("平均分配")]
        Average = 3,

        /// <summary>
        /// 随机分配
        /// </summary>
        [Description("随机分配")]
        Randam = 4,

        /// <summary>
        /// 增量分配
        /// </summary>
        [Description("增量分配")]
        Increment = 5,

        /// <summary>
        /// 账户顺序
        /// </summary>
        [Description("账户顺序")]
        Sequence = 6,

        /// <summary>
        /// 新增总量下单
        /// </summary>
        [Description("总量按资产占比")]
        TotalAssetRatio = 7,

        /// <summary>
        /// 新增总量下单
        /// </summary>
        [Description("总量按资金占比")]
        TotalCapitalRatio = 8,
        /// <summary>
        /// 新增按资产币种比例下单
        /// </summary>
        [Description("资产比例")]
        AssetRatio = 9
    }

    /// <summary>
    /// 数量模式枚举
    /// </summary>
    public enum AmountType
    {
        /// <summary>
        /// 固定数量
        /// </summary>
        [Description("固定数量")]
        Quantity = 0,

        /// <summary>
        /// 比例
        /// </summary>
        [Description("比例")]
        Proportion = 1,
    }

    /// <summary>
    /// 金额模式枚举
    /// </summary>
    public enum BalanceType
    {
        /// <summary>
        /// 固定金额
        /// </summary>
        [Description("固定金额")]
        Balance = 0,

        /// <summary>
        /// 资产比例
        /// </summary>
        [Description("资产比例")]
        AssetRatio = 1,

        /// <summary>
        /// 可用资金比例
        /// </summary>
        [Description("可用资金比例")]
        EnableBalanceRatio = 2,
    }

    /// <summary>
    /// 金额类型
    /// </summary>
    public enum AlgoAmountType
    {
        /// <summary>
        /// 绝对金额
        /// </summary>
        [Description("绝对金额")]
        Balance = 1,

        /// <summary>
        /// 绝对数量
        /// </summary>
        [Description("绝对数量")]
        Quantity = 2
    }

    /// <summary>
    /// 网格交易标的类型
    /// </summary>
    public enum StockClass
    {
        /// <summary>
        /// 沪深
        /// </summary>
        Stock = 0,
        /// <summary>
        /// 沪深创业板
        /// </summary>
        StockM = 1,
        /// <summary>
        /// 科创板
        /// </summary>
        StockB = 2,
        /// <summary>
        /// 港股
        /// </summary>
        StockHK = 3,
    }

    /// <summary>
    /// 触发点，起点发起计算类型
    /// </summary>
    public enum StartMode
    {
        /// <summary>
        /// 市价
        /// </summary>
        [Description("市价启动")]
        ATLastPrice = 0,
        /// <summary>
        /// 基准价
        /// </summary>
        [Description("基准价启动")]
        ATBasePrice = 1
    }

    /// <summary>
    /// 盘面扫盘怪监控状态
    /// </summary>
    public enum HandicapSweepMonitorStatus
    {
        /// <summary>
        /// Values are implicit from 0: an unset status is NoMonitoring, and Completed is 2.
        /// </summary>
        [Description("未监控")]
        NoMonitoring,
        [Description("监控中")]
        Monitoring,
        [Description("已完成")]
        Completed
    }
    /// <summary>
    /// 盘面扫盘怪变化方式
    /// </summary>
    public enum MonitorChangeType
    {
        /// <summary>
        /// 按幅度
        /// </summary>
        [Description("按幅度")]
        PctChange = 1,
        /// <summary>
        /// 按价格
        /// </summary>
        [Description("按价格")]
        PriceChange = 2
    }
    /// <summary>
    /// 扫盘策略档位方式
    /// </summary>
    public enum HandicapSpreadEntrustStatus
    {
        /// <summary>
        /// BidOneSelling (3) is a state of its own, separate from Selling (2). Its caption is
        /// selling at the bid-one price.
        /// </summary>
        [Description("正常")]
        Normal = 0,
        [Description("买入")]
        Buying = 1,
        [Description("卖出")]
        Selling = 2,
        [Description("买一价卖出")]
        BidOneSelling = 3,
        [Description("清仓")]
        Clearing = 4,
    }

    /// <summary>
    /// 盘口价差交易监控状态
    /// </summary>
    public enum HandicapSpreadTradeMonitorStatus
    {
        [Description("未监控")]
        NoMonitoring,
        [Description("监控中")]
        Monitoring,
    }

    /// <summary>
    /// The value is a position, not a term in days. BuySevenDay is 4, so never use the number as
    /// the day count.
    /// </summary>
    public enum EntrustRepoEnum
    {
        [Description("1天期")]
        BuyOneDay,

        [Description("2天期")]
        BuyTwoDay,

        [Description("3天期")]
        BuyThreeDay,

        [Description("4天期")]
        BuyFourDay,

        [Description("7天期")]
        BuySevenDay,
    }

    /// <summary>
    /// An unset status is NoMonitoring (0), and Cancelled is the last member (3).
    /// </summary>
    public enum GrabLimitUpMonitorStatus
    {
        [Description("未监控")]
        NoMonitoring,

        [Description("监控中")]
        Monitoring,

        [Description("已触发")]
        Triggered,

        [Description("已作废")]
        Cancelled,
    }

    /// <summary>
    /// The order differs from GearValueType. Here BidOneBalance is 0 and BidOneAmount is 1, while
    /// there BidOneAmount is 0 and BidOneBalance is 2. Do not convert between them by number.
    /// </summary>
    public enum GrabLimitUpAutoEntrustTriggerType
    {
        [Description("买一金额")]
        BidOneBalance,

        [Description("买一数量")]
        BidOneAmount,
    }

    /// <summary>
    /// Collateral is 0, so an unset direction means collateral buy and sell, not margin trading.
    /// </summary>
    public enum CreditTradeDirection
    {
        [Description("担保品买入/卖出")]
        Collateral,

        [Description("融资买入/卖券还款")]
        MarginTrade,
    }

    /// <summary>
    /// Values are implicit, 0 to 6 in the order listed. Adding a member in the middle renumbers the
    /// rest.
    /// </summary>
    public enum ChaseLimitUpTwoMonitorStatus
    {
        [Description("未监控")]
        NoMonitoring,

        [Description("监控中")]
        Monitoring,

        [Description("已触发")]
        Triggered,

        /// <summary>
        /// This shares the 已触发 caption with Triggered, so screens show both the same way. Tell them
        /// apart by value.
        /// </summary>
        [Description("已触发")]
        Triggering,

        [Description("已撤单")]
        Withdrawed,

        [Description("已完成")]
        Completed,

        [Description("已作废")]
        Cancelled,
    }

    /// <summary>
    /// BeforeOrder (0) places the order ahead of time. Per the captions, both trigger modes place
    /// it on trigger.
    /// </summary>
    public enum OrderMode
    {
        /// <summary>
        /// 提前挂单
        /// </summary>
        [Description("提前挂单")]
        BeforeOrder = 0,
        /// <summary>
        /// 触发挂单
        /// </summary>
        [Description("触发挂单")]
        TriggerOrder = 1,
        /// <summary>
        /// 触发挂单(优化)
        /// </summary>
        [Description("触发挂单(优化)")]
        TriggerOrderOptimized = 2,
    }

    /// <summary>
    /// Stop is 0. Note the captions: Start shows as monitoring and Trigger shows as triggered.
    /// </summary>
    public enum TimeMomentumStatus
    {
        /// <summary>
        /// 已停止
        /// </summary>
        [Description("已停止")]
        Stop,
        /// <summary>
        /// 监控中
        /// </summary>
        [Description("监控中")]
        Start,
        /// <summary>
        /// 已触发
        /// </summary>
        [Description("已触发")]
        Trigger,
        /// <summary>
        /// 已停牌
        /// </summary>
        [Description("已停牌")]
        Suspension,
        /// <summary>
        /// 异常
        /// </summary>
        [Description("异常")]
        Wrong
    }

    /// <summary>
    /// None is 0, so an unset risk status means not blacklisted.
    /// </summary>
    public enum TimeMomentumRiskStatus
    {
        /// <summary>
        /// 否
        /// </summary>
        [Description("否")]
        None = 0,
        /// <summary>
        /// 黑名单
        /// </summary>
        [Description("黑名单")]
        Black
    }
    
    /// <summary>
    /// Per the captions, MoreAmount (0) is volume expansion and LessAmount (1) is volume
    /// contraction.
    /// </summary>
    public enum SizeType
    {
        /// <summary>
        /// 放量
        /// </summary>
        [Description("放量")]
        MoreAmount,

        /// <summary>
        /// 缩量
        /// </summary>
        [Description("缩量")]
        LessAmount,
    }

    /// <summary>
    /// The captions make both comparisons inclusive: Greater shows as &gt;= and Less shows as
    /// &lt;=.
    /// </summary>
    public enum LogicalType
    {
        [Description(">=")]
        Greater,

        [Description("<=")]
        Less,
    }

    /// <summary>
    /// Per the captions, AppointDay and Holiday reserve withdrawable funds, while TradeDay reserves
    /// available funds.
    /// </summary>
    public enum MoneyTypeEnum
    {
        [Description("指定日期预留可取资金")]
        AppointDay,

        [Description("每个节假日预留可取资金")]
        Holiday,

        [Description("每个交易日预留可用资金")]
        TradeDay,
    }

    /// <summary>
    /// Stop is 0 and shows as not monitoring. Error is the last member (6).
    /// </summary>
    public enum MonitorState
    {
        [Description("未监控")]
        Stop,

        [Description("准备中")]
        Prepare,

        [Description("监控中")]
        Start,

        [Description("涨停监控中")]
        LimitUp,

        [Description("交易监控中")]
        Dealing,

        [Description("已完成")]
        Completed,

        [Description("出错")]
        Error
    }
    
    /// <summary>
    /// Per the captions, Dealing means partly filled and Dealed means fully filled. None (0) is the
    /// unset state.
    /// </summary>
    public enum MonitorWorkState
    {
        /// <summary>
        /// 无
        /// </summary>
        [Description("无")]
        None,

        /// <summary>
        /// 委托中
        /// </summary>
        [Description("委托中")]
        Entrusting,

        /// <summary>
        /// 已委托
        /// </summary>
        [Description("已委托")]
        Entrusted,

        /// <summary>
        /// 委托失败
        /// </summary>
        [Description("委托失败")]
        EntrustFailed,

        /// <summary>
        /// 部成
        /// </summary>
        [Description("部成")]
        Dealing,

        /// <summary>
        /// 全成
        /// </summary>
        [Description("全成")]
        Dealed,

        /// <summary>
        /// 撤单中
        /// </summary>
        [Description("撤单中")]
        WithDrawing,

        /// <summary>
        /// 已撤
        /// </summary>
        [Description("已撤")]
        WithDrawed,

        /// <summary>
        /// 撤单失败
        /// </summary>
        [Description("撤单失败")]
        WithDrawedFailed,
    }

    /// <summary>
    /// Buy members take even values and the matching sell takes the next odd one: SecuBuy 0,
    /// SecuSell 1, up to HKSell 7.
    /// </summary>
    public enum SwerveEntrustMode
    {
        /// <summary>
        /// 证券买入
        /// </summary>
        [Description("证券买入")]
        SecuBuy = 0,

        /// <summary>
        /// 证券卖出
        /// </summary>
        [Description("证券卖出")]
        SecuSell,

        /// <summary>
        /// 担保品买入
        /// </summary>
        [Description("担保品买入")]
        CollBuy,

        /// <summary>
        /// 担保品卖出
        /// </summary>
        [Description("担保品卖出")]
        CollSell,

        /// <summary>
        /// 融资买入
        /// </summary>
        [Description("融资买入")]
        FinanceBuy,

        /// <summary>
        /// 融券卖出
        /// </summary>
        [Description("融券卖出")]
        SecuritySell,

        /// <summary>
        /// 港股通买入
        /// </summary>
        [Description("港股通买入")]
        HKBuy,

        /// <summary>
        /// 港股通卖出
        /// </summary>
        [Description("港股通卖出")]
        HKSell,
    }
    /// <summary>
    /// ClosureAmount is 0 and counts the sealed-order quantity. ClosureBalance counts its money
    /// value.
    /// </summary>
    public enum ClosureValueType
    {
        /// <summary>
        /// 封单量
        /// </summary>
        [Description("封单量")]
        ClosureAmount,

        /// <summary>
        /// 封单金额
        /// </summary>
        [Description("封单金额")]
        ClosureBalance
    }

    /// <summary>
    /// 条件单状态
    /// </summary>
    public enum ConditionSheetStatus
    {
        /// <summary>
        /// The values are explicit, 0 and 1, so an unset condition sheet is Stopped.
        /// </summary>
        [Description("未启动")]
        Stopped = 0,

        [Description("已启动")]
        Running = 1,
    }

    /// <summary>
    /// 下单数量方式
    /// </summary>
    public enum OrderAmountMode
    {
        /// <summary>
        /// Amount is 0, so an unset mode orders by quantity rather than by money.
        /// </summary>
        [Description("按数量下单")]
        Amount = 0,

        [Description("按金额下单")]
        Balance = 1,
    }

    /// <summary>
    /// 下单数量策略
    /// </summary>
    public enum OrderAmountStrategy
    {
        /// <summary>
        /// The values are explicit, 0 to 4. Average is 0, so it is the unset strategy.
        /// </summary>
        [Description("平均触发")]
        Average = 0,

        [Description("金字塔策略")]
        Pyramid = 1,

        [Description("倒金字塔策略")]
        InvertedPyramid = 2,

        [Description("马丁格尔策略")]
        Martingale = 3,

        [Description("递增策略")]
        Incremental = 4,
    }

    /// <summary>
    /// 模板编辑方式
    /// </summary>
    public enum TemplateEditMode
    {
        /// <summary>
        /// These members have no captions. Update and Modify are distinct values, 1 and 2.
        /// </summary>
        Add = 0,
        Update = 1,
        Modify = 2,
    }
}
