/*
 * Confirmation view model for basket orders, adding one bindable EntrustMode property on top of
 * the EntrustConfirmPlugin behaviour.
 */
using TORREBEX.Plus;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;


namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public class BasketEntrustConfirmViewModel : EntrustConfirmPlugin
    {
        public EntrustBsEnum EntrustMode
        {
            get { return GetValue(() => EntrustMode); }
            set { SetValue(() => EntrustMode, value); }
        }

        public BasketEntrustConfirmViewModel()
        {
        }
    }
}
