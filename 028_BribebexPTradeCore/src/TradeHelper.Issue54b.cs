namespace Bribebex.PTrade.Core
{
    public static partial class TradeHelper
    {
        /// <summary>
        /// The price <paramref name="rate"/> percent above the last close, the rows of 018's fast-trade panel's
        /// price list; with no close yet (0) the last price stands for it.
        /// </summary>
        public static double GetRateBy_LastClose(double last, double lastClose, int rate)
        {
            var close = lastClose > 0 ? lastClose : last;
            return System.Math.Round(close * (1 + rate / 100d), 3);
        }
    }
}
