namespace SELLAFEN.DataCenter
{
    /// <summary>The module that placed an order; its name marks the order's trigger record.</summary>
    public enum TriggerInfoType
    {
        SOURCE_PORTFOLIOMODULE,
    }

    /// <summary>The action that a trigger record tells of.</summary>
    public enum TriggerEnums
    {
        OrderBuy,
        Cancel,
    }

    /// <summary>Names under which the modules' records are saved.</summary>
    public static class HsConstants
    {
        /// <summary>The last order series number of an account pair.</summary>
        public const string OrderSeries = "OrderSeries";
    }
}
