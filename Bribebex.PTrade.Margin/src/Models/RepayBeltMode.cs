using System.ComponentModel;

namespace Bribebex.PTrade.Margin.Models
{
    /// <summary>
    /// Cash-loan repayments come first, stock-loan repayments after; implicit values follow this
    /// order.
    /// </summary>
    public enum RepayBeltMode
    {
        [Description("现金还款")]
        RepayByCash,

        [Description("卖券还款")]
        RepayBySellStock,

        [Description("现券还券")]
        RepayByStock,

        [Description("买券还券")]
        RepayByBuyStock,

        /// <summary>No belt mode (the style converter compares it; no panel sets it).</summary>
        None,
    }
}
