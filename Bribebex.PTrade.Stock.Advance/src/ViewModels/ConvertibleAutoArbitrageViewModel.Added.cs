namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ConvertibleAutoArbitrageViewModel
    {
        /// <summary>
        /// Stock type of the convertible bonds in the trade-parameter lookup (inert token, named in the README:
        /// no file gives the code, so no trade-parameter row matches it).
        /// </summary>
        private const string CONVERTIBLE_BOND = "{ConvertibleAutoArbitrageViewModel:CONVERTIBLE_BOND}";

        /// <summary>
        /// Order statuses after which a bond may be bought again: the ended ones, "5689" as 001's
        /// CreTradeData tests an order that is over.
        /// </summary>
        private static class EntrustStatus
        {
            internal static readonly char[] wtzt = { '5', '6', '8', '9' };
        }
    }
}
