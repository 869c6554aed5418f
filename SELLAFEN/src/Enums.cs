namespace SELLAFEN
{
    /// <summary>Kind of an account that a module asks its container for. The stock, futures and option accounts answer to several names each.</summary>
    public enum OptionGroupAccountType
    {
        Secu, Stock = Secu, Securities = Secu, Ashare = Secu, STOCK = Secu, SEU = Secu, Spot = Secu, ComStock = Secu, 股票账户 = Secu, 经济账户 = Secu, StockAccount = Secu, StockCollective = Secu, StockDirAccount = Secu, ETF = Secu, RMPS = Secu, Hedging = Secu, Trade = Secu, Secondary = Secu, Normal = Secu, Foreign = Secu, Algorithm = Secu, B = Secu, CounterPartyAccount = Secu, ArrangementAccount = Secu,
        Futu, Futures = Futu, Future = Futu, FUTURE = Futu, FUTU = Futu, 期货资金账户 = Futu, 期货账户 = Futu, FuturesGroup = Futu, FutureAccout = Futu, FutuSub = Futu, FuturesHedgeAccount = Futu, cross_future = Futu, ArbiTypeA = Futu, Entrust = Futu, SP = Futu, Cash = Futu, Margin = Futu, S = Futu, CtpAccount = Futu, Quote = Futu, SettingWindow = Futu,
        Option, OPTION = Option, StockOption = Option, StockOptionGroup = Option, 期权保证金账户 = Option, OptionOpenAccount = Option, OptionDirAccount = Option, UFT_DEEPOPTION = Option,
    }

    /// <summary>Buy or sell side of an order.</summary>
    public enum EntrustBS
    {
        Buy, B = Buy, BUY = Buy, Buying = Buy, EntrustBS_nt_Buy = Buy, 买入 = Buy, EntrustBuy = Buy, Batbuy = Buy, Bid = Buy, 买入开仓 = Buy, 担保买入 = Buy,
        Sell, S = Sell, SELL = Sell, Selling = Sell, EntrustBS_nt_Sell = Sell, 卖出 = Sell, EntrustSell = Sell, Sale = Sell,
    }

    /// <summary>State of an order; the trade layer's states map onto the EntrustState_nt_ values, the other names are kept as aliases.</summary>
    public enum EntrustStatus
    {
        EntrustState_nt_nottouch, NoTrade = EntrustState_nt_nottouch, notSubmitted = EntrustState_nt_nottouch, allNotDeal = EntrustState_nt_nottouch, WaitTrigger = EntrustState_nt_nottouch,
        EntrustState_nt_waitreport, WAITINGSEND = EntrustState_nt_waitreport,
        EntrustState_nt_reported, 正在委托 = EntrustState_nt_reported, Declared = EntrustState_nt_reported, hangOn = EntrustState_nt_reported,
        EntrustState_nt_reported_waitcancel, Withdrawing = EntrustState_nt_reported_waitcancel, Cancenling = EntrustState_nt_reported_waitcancel, WAIT_CANCEL = EntrustState_nt_reported_waitcancel,
        EntrustState_nt_part_waitcancel,
        EntrustState_nt_part_cancel, PartDealedAndCanceled = EntrustState_nt_part_cancel, 部成部撤 = EntrustState_nt_part_cancel, PartialCanceled = EntrustState_nt_part_cancel, PartlyCanceldOrder = EntrustState_nt_part_cancel, PartedFilledCancelled = EntrustState_nt_part_cancel, PartDealAndWithdrew = EntrustState_nt_part_cancel, partDealOutWithDraw = EntrustState_nt_part_cancel, PartWithdraw = EntrustState_nt_part_cancel, PartWithdrawal = EntrustState_nt_part_cancel, 部撤 = EntrustState_nt_part_cancel,
        EntrustState_nt_cancel, Cancelled = EntrustState_nt_cancel, Cancel = EntrustState_nt_cancel, CANCELED = EntrustState_nt_cancel, AllCanceled = EntrustState_nt_cancel, Withdrawed = EntrustState_nt_cancel, EAS_Withdrawed = EntrustState_nt_cancel, AllWithdraw = EntrustState_nt_cancel, allWithDraw = EntrustState_nt_cancel, 全撤 = EntrustState_nt_cancel, ComCanceled = EntrustState_nt_cancel, OuttimeCancel = EntrustState_nt_cancel,
        EntrustState_nt_partsuccess, partDeal = EntrustState_nt_partsuccess, PartlyDeal = EntrustState_nt_partsuccess, Part = EntrustState_nt_partsuccess, partDealWait = EntrustState_nt_partsuccess,
        EntrustState_nt_success, DealAll = EntrustState_nt_success, Filled = EntrustState_nt_success, FILLED = EntrustState_nt_success, 全部成交 = EntrustState_nt_success, AllDealed = EntrustState_nt_success, EntrustStatusFullExecute = EntrustState_nt_success, Deal = EntrustState_nt_success,
        EntrustState_nt_invalid, 委托拒绝 = EntrustState_nt_invalid, INVALID = EntrustState_nt_invalid, Fail = EntrustState_nt_invalid, Illegal = EntrustState_nt_invalid, 废单 = EntrustState_nt_invalid, BadOrder = EntrustState_nt_invalid, EntrustFail = EntrustState_nt_invalid, Error = EntrustState_nt_invalid, Declined = EntrustState_nt_invalid, reject = EntrustState_nt_invalid, failure = EntrustState_nt_invalid, abandon = EntrustState_nt_invalid, Giveup = EntrustState_nt_invalid, Deleted = EntrustState_nt_invalid,
        EntrustState_nt_other, unknown = EntrustState_nt_other, EAS_Outage = EntrustState_nt_other, CIRCUIT = EntrustState_nt_other,
    }

    /// <summary>State of a historical order.</summary>
    public enum HistEntrustStatus
    {
        Success,
        Part_Cancel,
    }

    /// <summary>Open or close flag of a futures order.</summary>
    public enum FuturesDirection
    {
        FuturesDirection_nt_opening, Open = FuturesDirection_nt_opening, 开多 = FuturesDirection_nt_opening, TBS_Open = FuturesDirection_nt_opening,
        FuturesDirection_nt_closing, Close = FuturesDirection_nt_closing, OffSet = FuturesDirection_nt_closing,
        FuturesDirection_nt_forcecloseing,
        FuturesDirection_nt_other,
        CloseToday,
        Buy,
        Sell,
        委托,
        卖套保,
        买套保,
    }

    /// <summary>Call or put.</summary>
    public enum OptionType
    {
        CALL, OptionType_nt_Call = CALL,
        PUT, OptionType_nt_Put = PUT,
    }

    /// <summary>Whether a cancel of the order failed (StockEntrustQueryResponse.ErrorFlag).</summary>
    public enum ErrorFlagEnum
    {
        No,
        Yes,
    }

    /// <summary>Exercise style of an option.</summary>
    public enum OptionStyle
    {
        EUROPEAN, nt_Europe = EUROPEAN,
        AMERICAN, nt_America = AMERICAN,
    }

    /// <summary>Side of an option position.</summary>
    public enum OptionHoldDirection
    {
        Long, nt_Buy = Long,
        Short, nt_Sell = Short,
        Cover, nt_Cover = Cover,
    }

    /// <summary>Whether an option order is covered.</summary>
    public enum CoveredFlag
    {
        nt_NoCovered, Uncovered = nt_NoCovered,
        nt_Covered,
        Cash,
    }

    /// <summary>Kind of an instrument.</summary>
    public enum UnderlyingTypeEnum
    {
        Stock, STOCK = Stock, SZ = Stock,
        Futures, Future = Futures, FUTURE = Futures,
        Option,
        StockOption,
        Fund, ETF = Fund,
        IF,
        SZ_SH_A,
        Index,
        Price,
        Spot,
        StockCode,
        ETFOfStock,
        Other,
    }

    /// <summary>How a computed amount is rounded.</summary>
    public enum RoundType
    {
        Off,
        DesirablePrice,
        No,
        CrossRound,
        Round,
        Normal,
        跟随基期,
        RoundUp,
        Hand,
        Closest,
        Ceil,
        Ceiling,
        Integer,
        Single,
    }

    /// <summary>Direction of a spread arbitrage.</summary>
    public enum ArbitrageDirections
    {
        All,
        Long,
        Short,
        Sell,
        Buy,
        Forward,
        Reverse,
        OpenShelf,
        Nomal,
        IND,
        Backward,
    }

    /// <summary>Order placement style of an algorithm.</summary>
    public enum CommissionType
    {
        SWP,
        UCC,
        LCC,
        SCC,
        CounterPrice,
        BelowDealerDyBelowN,
        VolumeWeightedInterval,
        PriceVolumeWeightedInterval,
        OneMinutesWeightedInterval,
        FillSlice,
        PassiveFillSlice,
        ActiveFillSlice,
        SoftWithdraw,
        HardWithdraw,
        UrgentWithdraw,
        Normal,
        Direct_Crossing_Positive_Liquid,
        Direct_Crossing_Negative_Liquid,
        SATURDAY,
        None,
        AskOnly,
        BidOnly,
        BothSides,
        Numeric,
        Special,
        ActAmount,
        TotalActAmount,
        买三档成交额的1,
        卖三档成交额的1,
        双向盘口成交额,
        PrioritySide,
        Counterparty,
        Down3,
        SelfOwned,
        AheadTheNumber,
    }

    /// <summary>Time step of an algorithm's slices.</summary>
    public enum AlgorithmicStepTpye
    {
        FiveMins,
        M5,
        Second20,
        SliceTimeInterval_300,
        S5,
        S10,
        S20,
        S30,
        M1,
        M2,
        M10,
        M20,
        M30,
        H1,
        H2,
        H5,
        One,
        FiveMinute,
        C_5SECOND,
        S_10SECOND,
        S_20SECOND,
        S_30SECOND,
        M_1,
        M_2,
        M_5,
        Micro,
    }

    /// <summary>How a limit is expressed.</summary>
    public enum LimitFormType
    {
        Change,
        Price,
        Ratio,
        Lot,
        DiscountPoint,
        SubOrder,
        LimitPrice,
        Count,
        Percent,
        Limit,
        Percentage,
        Unit,
    }

    /// <summary>State of an algorithmic trade.</summary>
    public enum AlgoTradeStatus
    {
        已完成,
        已撤单,
        执行中,
        暂停,
        等待,
        Run,
        End,
        Complete,
        Pause,
        Revoking,
        Suspend,
        Started,
        Deleting,
        Runnning,
        INIT,
        Completed,
        TouchedModify,
        ModifyCompleted,
        Trading,
        Finished,
        Suspended,
        Canceled,
        Entrust,
        Modify,
        Withdrawal,
        Stop,
        Pend,
        Running,
        FINISHED,
        RUNING,
        TRADESETTING,
        MODIFIED,
        完成,
        准备,
        暂停前暂停,
        TradeWaiting,
        TradeRuning,
        TradeFinish,
        TradeChange,
        Withdraw,
        Cancelled,
        Stopped,
    }

    /// <summary>What to do with an order beyond the price limit.</summary>
    public enum LimitHandleMode
    {
        BeyondLimitNoEntrust,
        Discard,
        NoAction,
        指令不处理,
    }

    /// <summary>Kind of key a subscriber of order updates is registered under.</summary>
    public enum EntrustKeyType
    {
        TYPE_FUTURE,
        TYPE_SPOT,
        Contract,
        PlaceOrder,
        期权委托,
        ETFWithdraw,
        StockEntrust,
        EntrustNo,
        SingleKey,
        Option,
        Futures,
        StockKey,
        Future,
        FutureEntrust,
        OptionEntrust,
        AccountKey,
        Stock,
    }

    /// <summary>Priority of a subscriber of order updates; higher levels are told first.</summary>
    public enum SubscriberLevel
    {
        Low,
        Advanced,
        Hight,
        DispatchService,
    }

    /// <summary>Trading state of a security as the modules see it.</summary>
    public enum StockStatus
    {
        Normal,
        Halt, Suspend = Halt, HALT = Halt, Suspended = Halt,
        Close,
        Focusing,
        YetSold,
        YetBuy,
        UnBuy,
        Rejected,
        Changed,
        Abnormal,
        NonTradeability,
        PreTabulation,
        ProcessingOver,
    }

}
