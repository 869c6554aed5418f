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
        /// Order statuses after which a bond may be bought again (inert token: no file gives the codes, so no
        /// status matches it).
        /// </summary>
        private static class EntrustStatus
        {
            internal static readonly char[] wtzt = { };
        }
    }
}
