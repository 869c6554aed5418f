namespace SELLAFEN.GridTrade
{
    /// <summary>
    /// Init is zero, so a new or uninitialized trigger starts as Init.
    /// </summary>
    public enum TriggersType
    {
        Init = 0,
        Low = 1,
        High = 2,
        /// <summary>A line below the Init line buys; a line above it sells.</summary>
        Buy = Low,
        Sell = High
    }
}
