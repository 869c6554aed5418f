/*
 * Holds the amount and mode of a margin quota adjustment for a confirmation plugin, exposed as
 * change-notifying properties.
 */
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    public class MarginQuotaAdjustConfirmViewModel : EntrustConfirmPlugin
    {
        public double AdjustBalance
        {
            get { return GetValue(() => AdjustBalance); }
            set { SetValue(() => AdjustBalance, value); }
        }
        public string AdjustMode
        {
            get { return GetValue(() => AdjustMode); }
            set { SetValue(() => AdjustMode, value); }
        }
    }
}
