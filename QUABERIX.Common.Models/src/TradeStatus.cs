namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 证券的交易状态。同义的名字取相同的值。
    /// </summary>
    public enum TradeStatus
    {
        /// <summary>未开盘、非交易时间</summary>
        NonTradeTime = 0,
        NonTradding = NonTradeTime,
        NonTradeable = NonTradeTime,
        UnTrading = NonTradeTime,
        未开盘 = NonTradeTime,
        WaitListing = NonTradeTime,
        /// <summary>集合竞价</summary>
        CallAuction = 1,
        Crossing = CallAuction,
        OpenAuctionPeriodCancellationPeriod = CallAuction,
        /// <summary>连续交易</summary>
        Trading = 2,
        Trade = Trading,
        Continue = Trading,
        Continuous = Trading,
        ContinuousTrading = Trading,
        Normal = Trading,
        EnableTrade = Trading,
        CanBuySell = Trading,
        Opened = Trading,
        TradedConstituent = Trading,
        /// <summary>休市</summary>
        Break = 3,
        Pause = Break,
        /// <summary>收盘集合竞价</summary>
        ClosedCallAuction = 4,
        /// <summary>临时停牌</summary>
        HALT = 5,
        StaticHalt = HALT,
        TradableHalt = 6,
        UntradableHalt = 7,
        /// <summary>停牌</summary>
        Suspended = 8,
        Suspend = Suspended,
        Suspending = Suspended,
        Suspension = Suspended,
        SUSPENDED = Suspended,
        STOPT = Suspended,
        Stop = Suspended,
        StopFlag = Suspended,
        停牌 = Suspended,
        S = Suspended,
        SuspendingChieckBalance = 9,
        NOEXECUTION = 10,
        /// <summary>闭市</summary>
        Closed = 11,
        EndTrade = Closed,
        EndTrading = Closed,
        TradingDone = Closed,
        CloseTransaction = Closed,
        Retard = 12,
        其他 = 13
    }
}
