namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 订阅方式。同义的名字取相同的值。
    /// </summary>
    public enum SubscribeType
    {
        /// <summary>追加订阅快照</summary>
        Subscribe = 0,
        Sub = Subscribe,
        Append = Subscribe,
        Auto = Subscribe,
        Normal = Subscribe,
        Snapshot = Subscribe,
        Quote = Subscribe,
        Quotation = Subscribe,
        PRICE = Subscribe,
        Basic = Subscribe,
        Stock = Subscribe,
        StockOption = Subscribe,
        Main = Subscribe,
        Portfolio = Subscribe,
        NoTick = Subscribe,
        LastNewest = Subscribe,
        TYPE_ONLY = Subscribe,
        Trust = Subscribe,
        LocalTable = Subscribe,
        QUOTE_SUB_STORAGE = Subscribe,
        /// <summary>订阅快照与全部盘口</summary>
        Full = 1,
        All = Full,
        FullInfo = Full,
        Level2 = Full,
        LastDepth = Full,
        OfferInfo = Full,
        /// <summary>订阅快照与逐笔成交</summary>
        SubscribeTick = 2,
        V2_TICK = SubscribeTick,
        FenShi = SubscribeTick,
        /// <summary>只取一次，不保留订阅</summary>
        Once = 3,
        /// <summary>取消这些代码的订阅</summary>
        Unsubscribe = 4,
        UnSubscribe = Unsubscribe,
        Remove = Unsubscribe,
        Suspend = Unsubscribe,
        /// <summary>取消该订阅者的全部订阅</summary>
        CanncelAll = 5
    }
}
