/*
 * Futures version of the order-entry panel. It reports the futures user as the current user. To
 * confirm an order, it copies the stored request into a confirmation dialog model, shows the
 * dialog modally and returns whether the user accepted.
 */
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Futures.ViewModels;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Futures.Models
{
    public class FutuEntrustPanel : EntrustPanel
    {
        protected override Bribebex.PBOXFAST.Infrastructure.User CurrentUser
        {
            get
            {
                return base.FutuUser;
            }
        }

        protected FutuEntrustRequest ConfirmEntrustInfos { get; set; }

        protected override bool ConfirmEntrust()
        {
            FutuEntrustConfirmViewModel vm = new FutuEntrustConfirmViewModel();
            // ConfirmEntrustInfos must be set before this runs, because every field is read from
            // it directly.
            vm.ExchangeType = ConfirmEntrustInfos.ExchangeType;
            vm.StockCode = ConfirmEntrustInfos.ContractCode;
            vm.StockName = ConfirmEntrustInfos.ContractName;
            vm.EntrustBS = ConfirmEntrustInfos.EntrustBS;
            vm.HedgeFlag = ConfirmEntrustInfos.HedgeType;
            vm.FuturesDirection = ConfirmEntrustInfos.FuturesDirection;
            vm.EntrustPrice = ConfirmEntrustInfos.EntrustPrice;
            vm.EntrustAmount = ConfirmEntrustInfos.EntrustAmount;
            bool? result = WindowManager.ShowDialog(vm);
            if (result != true)
            {
                return false;
            }
            // Reaching here means result is true, so this returns true; a false or null dialog
            // result has already returned false above.
            return result.HasValue;
        }
    }
}
