// Values the simple basket (BasketSimpleViewModel) reads that no file of the tree gives. Keys into
// the program's own settings take their own names (the shipped settings hold none of them);
// compare-only and order codes that no file shows are inert tokens that match nothing a counter knows.

namespace Bribebex.PTrade.Stock.Basket
{
    /// <summary>The other program's order settings the international-board stock order checks.</summary>
    internal static class Configs
    {
        /// <summary>The order properties such an order may carry (a token: no line's property is in it).</summary>
        internal static readonly System.Collections.Generic.HashSet<string> StockBoardTrdEntrustProp = new System.Collections.Generic.HashSet<string> { "{Configs:StockBoardTrdEntrustProp}" };
    }

    internal static class Entrust
    {
        /// <summary>The order property of a credit financing repayment (a token).</summary>
        internal const string margin = "{Entrust:margin}";
    }

    internal static class CommonConfig
    {
        /// <summary>The user setting under which the basket's trade day is saved (SaveTradeData) and read back (OnImportsSatisfied).</summary>
        internal const string ConfigBasketPermissionTime = "BasketSimpleTradeDay";
    }

    /// <summary>
    /// Another program's trade service, which the simple basket asks for its stock batch order when
    /// it opens: only the members it calls. Nothing of this program sets a batch order, so the screen
    /// never hooks a batch's completion.
    /// </summary>
    internal class TradeService
    {
        internal static readonly TradeService Instance = new TradeService();

        internal StockEntrustBatchOrder StockEntrustBatchOrder { get; set; }
    }

    internal class StockEntrustBatchOrder
    {
        internal event System.EventHandler TradeComplete;
    }

    internal static partial class Resources
    {
        /// <summary>
        /// The texts another piece of the simple basket shows (its cancel and collateral orders):
        /// no file gives them, so each is shown as its own key, as Str shows a key with no text.
        /// </summary>
        internal static class Common
        {
            internal static string UserTypeInvalid => Str(nameof(UserTypeInvalid));
            internal static string UserNotlogined => Str(nameof(UserNotlogined));
            internal static string RelatedSecuUserNotLogined => Str(nameof(RelatedSecuUserNotLogined));
            internal static string DealFlagReject => Str(nameof(DealFlagReject));
            internal static string DealFlagWaiting => Str(nameof(DealFlagWaiting));
            internal static string CancelFailedMsg => Str(nameof(CancelFailedMsg));
            internal static string FreezeFailedMsg => Str(nameof(FreezeFailedMsg));
            internal static string UnFreezeFailedMsg => Str(nameof(UnFreezeFailedMsg));
        }
    }
}
