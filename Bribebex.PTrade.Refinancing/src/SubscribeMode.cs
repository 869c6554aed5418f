namespace Bribebex.PTrade.Refinancing
{
    /// <summary>
    /// AHStockRefreshMessage.Mode values: what a refresh message asks the query screens to reload.
    /// </summary>
    public static class SubscribeMode
    {
        public const int ENTRUST = 1;
    }
}
