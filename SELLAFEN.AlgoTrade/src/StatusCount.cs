namespace SELLAFEN.AlgoTrade
{
    /// <summary>Message that an algorithm order's status changed: the change in the running count, the new status and, for a cancellation, the order's ID and code.</summary>
    public class StatusCount
    {
        public int Count { get; set; }

        public AlgoTradeStatus Status { get; set; }

        public string ID { get; set; }

        public string StockCode { get; set; }
    }

    /// <summary>Properties of an algorithm order kept with its monitor item.</summary>
    public class OrderCoder
    {
    }
}
