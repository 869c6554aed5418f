namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class SmartAlgoEntrustViewModel
    {
        /// <summary>
        /// Stock types of the positions the screen lists. Compare-only token (named in the README):
        /// no file gives the codes, so no position matches it.
        /// </summary>
        private static readonly string[] THOST_FTDC_StockType_Zero = { "{THOST_FTDC_StockType_Zero}" };
    }
}
