namespace Bribebex.PTrade.Stock.Basket.Models
{
    /// <summary>
    /// DealFlag values of a file-imported order row, set and compared by the file import only.
    /// </summary>
    public static class EntrustFlag
    {
        /// <summary>
        /// Read from the file, not placed yet.
        /// </summary>
        public const string EntrustDataDefault = "EntrustDataDefault";

        /// <summary>
        /// Being placed.
        /// </summary>
        public const string EntrustDataEntrusting = "EntrustDataEntrusting";

        /// <summary>
        /// Placed or refused: not placed again.
        /// </summary>
        public const string EntrustDataError = "EntrustDataError";
    }
}
