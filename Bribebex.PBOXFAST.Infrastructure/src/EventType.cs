namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 事件类型
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// These values are fixed explicitly, so reordering members does not change what a stored
        /// or compared number means.
        /// </summary>
        Price = 0,
        Amount = 1,
        Click = 2,
        DoubleClick = 3,
        Add = 4,
        Remove = 5,
        Optional =6,
        OnBtnClick = 7,
        SelectChanged = 8,
        /// <summary>
        /// Published by 018's multi-account order screen to add a new share to the watch list (a value no handler of
        /// this version compares).
        /// </summary>
        SendNewShare = 12,
        // The chart events 031's market detail and quote list publish and compare (only inside the program).
        VisibilityChange = 9,
        QUOTE_QUERY_STOCK = 10,
        QUOTE_SELECT_STOCK = 11,
        Delete = Remove
    }
}
