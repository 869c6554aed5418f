/*
 * Closes this RPA variant of the stock order confirmation dialog whether the user answers yes or
 * no, replacing the base handlers.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
namespace Bribebex.PTrade.Stock.ViewModels
{
    public class RPAStockEntrustConfirmViewModel : StockEntrustConfirmViewModel
    {
        protected override void OnNo()
        {
            base.TryClose();
        }
        protected override void OnYes()
        {
            base.TryClose();
        }
    }
}
