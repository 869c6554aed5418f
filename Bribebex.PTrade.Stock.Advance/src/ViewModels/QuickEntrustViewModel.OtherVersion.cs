// Left out (named in the README): another version's handler of a withdrawal, moved out of
// QuickEntrustViewModel.Commands.cs. This version's handler of the same message is
// OpenPhwdWindowByWithdrawSuccessHandle (QuickEntrustViewModel.StartEntrust.cs); this one is written against
// another program's MDI manager, a position-query interface, withdraw source flags, cash-group
// settings (GetCashGroupProp, ConfigItem.Property, a pricing-mode resolver) and an op-station
// object (UseCashGroup, NeedAutoQuery, TradeMenuId) that no file holds.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
	public partial class QuickEntrustViewModel : ToolPlugin
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnWithdrawSuccess(WithdrawSuccessMessage message)
		{
			// The refresh runs only for withdrawals whose source flag resolves to "QuickEntrust",
			// and only when the op station uses a cash group and wants auto query.
			if (WithdrawFlags.GetWithdrawSourceFlag(message.SourceFlag) == "QuickEntrust" && this._opStation.UseCashGroup && this._opStation.NeedAutoQuery())
			{
				IPlugin[] plugins = base.MDIManager.GetCurrentMDIPanel()?.GetPlugins();
				Type type = Type.GetType("Bribebex.PTrade.Stock.QueryPosition.ViewModels.CashStockPositionViewModel,PTrade.Stock.QueryPosition");
				// The position plugin is found through its type name. The refresh only happens if
				// that type loads, implements IPositionQuery, and an open plugin in the current
				// MDI panel shares this op station's TradeMenuId.
				bool flag = !(type == null) && type.GetInterfaces().Contains(typeof(IPositionQuery));
				if (flag)
				{
					IPlugin[] array = plugins;
					flag = (array != null && array.OfType<IPositionQuery>().Any((IPositionQuery v) => v.TradeMenuId == this._opStation.TradeMenuId));
				}
				if (flag)
				{
					// Waits one second before re-reading cash group props and querying entrusts.
					await Task.Delay(1000);
					ConfigItem item = base.GetCashGroupProp('1');
					string property = item.Property;
					base.GetCashGroupProp('2');
					string value = item.Value;
					string text = this.ResolvePricingSelectMode(this._pricingSelectMode, property, value);
					// With no last buy amount and a resolved mode other than
					// PRICING_SELECT_LATEST, the lighter RefreshEntrustQuery(false) is used.
					// Otherwise the full async query runs.
					if (this._lastEntrustAmountBuy.GetValueOrDefault() == 0 && text != "PRICING_SELECT_LATEST")
					{
						this.RefreshEntrustQuery(false);
					}
					else
					{
						await this.QueryEntrustsAsync();
					}
				}
			}
		}
	}
}
