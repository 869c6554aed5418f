namespace SELLAFEN
{
    /// <summary>How an algorithm goes on after a pause or restart.</summary>
    public enum ProcessType
    {
        Cumulative,
        Continue,
        AveragingHistoryOnRestart,
        ContinueEnd,
        MoreSpecified,
        AutoExtendOrMove,
        Now,
        Origin,
        Reset,
        ContinueExecution,
        MOVE_BEHIND,
        PUSH_FURTHER,
        照常进行,
        暂停相同时间,
        Step,
        Auto,
        Cancel,
    }

    /// <summary>Kind of a trading algorithm.</summary>
    public enum AlgorithmicType
    {
        TWAP,
        TWAP_DWB,
        VWAP,
        VWAP_DWB,
        AlgoIceBerg,
        POV,
        TWAPAdptive,
        VWAPAdptive,
        IS,
        IceBerg,
        Iceberg,
        Adptive_Twap,
        Adptive_Vwap,
        AlgoAdaptive_Vwap,
        AdptionSmooth,
        POV算法,
    }

    /// <summary>Random shift of an algorithm's slice times.</summary>
    public enum RandomOffsetType
    {
        Thirty,
        Second3,
        Medium,
        Forwad,
        Default,
        None,
    }

    /// <summary>Reference price an algorithm compares against.</summary>
    public enum CompRefType
    {
        Side,
        QUABERIX8,
        Disabled,
        Enable,
        BusinessPrice,
        TimeSpan,
        SZIndex,
        None,
        SP,
        NBBO,
        Main,
        Underline,
        VWAP,
        Seller1Prize,
        Last,
    }

    /// <summary>Reference of an algorithm's relative limit price.</summary>
    public enum RelativeLimitPriceType
    {
        None,
        NoLimit,
        AvgPrice,
        OpenPrice,
        PreClosePrice,
        OnePrice,
        UseJustLimitPrice,
        Buy1Sell1,
        TickPriceMarketSide,
        price,
        And,
        VWAP,
        Open,
        PreClose,
        Client,
        Near,
        Customized,
        Best,
    }

    /// <summary>Time range an adaptive algorithm adjusts over.</summary>
    public enum TimeRangeToAdaptiveType
    {
        TodayRemainder,
        FullTime,
        Outset,
        One,
        Two,
        Three,
        Four,
        Five,
        SustainAdjustment,
        WHOLE_DAY,
        MIN_5,
        MIN_10,
        MIN_15,
        MIN_20,
        MIN_30,
        MIN_60,
    }

    /// <summary>How an algorithm estimates the market's traded amount.</summary>
    public enum TradeAMountEstimatedMethodType
    {
        Self,
        Historical,
        Median,
        Weight,
        VbAlgoHandled,
        MeanSD,
        Weighted,
    }

    /// <summary>Random shift of an algorithm's slice amounts.</summary>
    public enum SubQuantityRandomOffsetType
    {
        Average,
        Default,
        None,
    }

    /// <summary>Target price an algorithm aims at.</summary>
    public enum RelativeAimType
    {
        ByPrice,
        OpenPrice,
        Buyer5Mouth,
        UserPrize,
    }

    /// <summary>How a portfolio's components are weighted.</summary>
    public enum WeightType
    {
        EquallyWeighted,
        ZeroBetaWeighted,
        CostWeight,
        RelativeWeight,
        Relative,
        Value,
        Ratio,
    }

    /// <summary>How a portfolio's target is expressed.</summary>
    public enum TargetType
    {
        Cash,
        Relative,
        市值占比,
        Ratio,
        CashPercent,
    }

    /// <summary>How a portfolio's hedge exposure is computed.</summary>
    public enum ExposureType
    {
        Absolute,
        股数法,
        CustomExposure,
        StandardExposure,
    }

    /// <summary>How a portfolio's position is adjusted.</summary>
    public enum AdjustPositionType
    {
        Ratchet,
        AimPriceTransfer,
        Spread,
    }

    /// <summary>Price band that limits a grid.</summary>
    public enum LimitMode
    {
        None,
        TodayFiveMinutePriceStanderError,
        TodayTwelveMinutePriceStanderError,
        TodayTwentyTwoMinutePriceStanderError,
        HistoricalDayPriceStanderError,
        HistoricalWeekPriceStanderError,
        HistoricalMonthPriceStanderError,
        NetWorthFloatingProfit,
        StockPoolHigh,
        StockPoolLow,
    }

    /// <summary>How a grid trigger flattens.</summary>
    public enum TriggerMode
    {
        EqulaFlat,
        HalfFlat,
        DoubleFlat,
    }

    /// <summary>Period of the orders a grid shows.</summary>
    public enum TimeSpanMode
    {
        TodayEntrust,
        Day1,
        Day2,
        Day3,
    }

    /// <summary>Run state of a grid.</summary>
    public enum RunOpertor
    {
        SATRT,
        RUN,
        Stop,
        Start,
        Runing,
        Wait,
        LeaveOff,
        Running,
        Run,
    }

    /// <summary>Base price a grid starts from.</summary>
    public enum InitPrice
    {
        TodayClosePrice,
        TodayOpenPrice,
        TodaySettlementPrice,
        TodayDay5PriceAverage,
        TodayDay10PriceAverage,
        RealTime5MinutePriceAverage,
        RealTime10MinutePriceAverage,
        LastPrice,
        NoDefault,
    }

    /// <summary>How a grid's order amount is set.</summary>
    public enum OrderAmout
    {
        None,
    }

    /// <summary>What a grid does when the price passes several levels.</summary>
    public enum ThroughProcess
    {
        EntrustProcess,
        BreakupProcess,
        NoDefault,
    }

    /// <summary>How a grid prices its orders.</summary>
    public enum OrderMode
    {
        Pursue,
        Limit,
        NoDefault,
        Order,
    }

    /// <summary>Price a grid's stop loss watches.</summary>
    public enum StopLossMode
    {
        NewestPrice,
        MedianPrice,
        BidPrice,
        SidePrice,
        LastPrice,
        HandicapMidPrice,
        UpperLowerLimtiPrice,
    }

    /// <summary>How a grid withdraws its orders.</summary>
    public enum WithdrawMode
    {
        None,
        NoWithdraw,
        RetentionTrade,
        RevertTrade,
        K0,
        K1,
        All,
        LevelOut,
        Stop,
    }

    /// <summary>State of a grid's orders.</summary>
    public enum OrderStatusMode
    {
        Default,
        Filled,
    }

    /// <summary>State of a grid level's value: a level that may trigger (0, under all its names) or one that was made invalid.</summary>
    public enum ValueStatusMode
    {
        Valid, Normal = Valid, Triggering = Valid, NotTrigger = Valid, NoPurchase = Valid,
        Invalid,
    }

    /// <summary>Open or close side of a spread leg.</summary>
    public enum FuturesOrderDirection
    {
        Open,
        Close_Today,
    }

    /// <summary>Direction of a spread order.</summary>
    public enum GroupOrderDirection
    {
        Nomal,
        Forward,
        Backward,
    }

    /// <summary>Side of a futures position.</summary>
    public enum FuturesPositionDirection
    {
        Long,
        Short,
        BothWay,
    }

    /// <summary>Which group of a cross-futures portfolio is ordered first.</summary>
    public enum PortfolioEntrustOrder
    {
        AFirst,
        BFirst,
    }
}
