using System;
using System.Threading.Tasks;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
	public partial class GrabTradeEntrustPanelViewModel : ToolPlugin
	{
		private async Task ChangeStockCodeAsync(char entrustBS)
		{
			LinkageQuote(entrustBS == '1' ? QuoteCodeBuy : QuoteCodeSell);
			await QueryStockInfo(entrustBS);
			if (IsStockCodeRelation)
			{
				SyncStockCode();
			}
			// Focus moves to the price field of that side unless a different target is given.
			FocusedElement = ((entrustBS == '1') ? ((buyConfirmResponse != null) ? GetBuyFocusedElement() : FocusedElement.EntrustPriceBuy) : ((sellConfirmResponse != null) ? GetSellFocusedElement() : FocusedElement.EntrustPriceSell));
		}

		private async Task SubmitEntrustAsync(char entrustBS)
		{
			// The checks run left to right and stop at the first failure. The awaited check runs
			// last, so the cheaper checks fail first without waiting on it.
			if (BeforeEntrustValidate(entrustBS) && (!NeedLimitPrice() || BeforeEntrustValidatePriceChange(entrustBS)) && (!NeedLimitAmount() || BeforeEntrustValidateAmountSize(entrustBS)) && IsSplit(entrustBS) && await ConstractSignResult(entrustBS))
			{
				// Leaving here skips the waiting-flag reset at the end of this block.
				if (NeedConfirmEntrust() && !Confirm(entrustBS))
				{
					return;
				}
				SetEntrustWaiting(entrustBS);
				// The previous order state is cleared before sending, so a failed reply leaves
				// currentOperationFlag at '0'.
				currentOperation = null;
				currentOperationFlag = '0';
				Reply reply = await Entrust(entrustBS);
				if (reply.HasError)
				{
					MessageBox.Error(reply.ErrorInfo, "Error");
				}
				else
				{
					CodeLast(reply);
					currentOperationFlag = GetCollateralRatio(entrustBS);
					if (NeedNotifyEntrustSuccess())
					{
						RaiseReply(reply);
					}
					if (entrustBS == '1' && NeedAddOptional())
					{
						AddOptional(entrustBS);
					}
					if (NeedClearInput() && NeedClearCode())
					{
						ClearSecuCode(entrustBS);
					}
					else if (NeedClearInput())
					{
						ClearEntrustInfo(entrustBS);
					}
					GetEntrustAmountBS();
				}
				// The waiting flag for that side is cleared whether the reply failed or succeeded.
				if (entrustBS == '1')
				{
					IsWaitingBuy = false;
				}
				else
				{
					IsWaitingSell = false;
				}
			}
		}

		private async void RefreshUser()
		{
			User = GetCurrentUser();
			IsSupportSplit = UseCredit ? IsSupportCreditEntrustSplit : IsSupportSecuEntrustSplit;
			if (IsSelectedRowValid('1'))
			{
				await ReQueryCrdtEnableAmount('1');
			}
			if (IsSelectedRowValid('2'))
			{
				await ReQueryCrdtEnableAmount('2');
			}
		}

		private async void SyncStockCode()
		{
			// The side that has focus is the source, and its code is copied into the other side.
			if (FocusedPanel == FocusedPanel.BuyPanel)
			{
				if (IsSelectedRowValid('1'))
				{
					// A new QuoteCode is built so the two sides never share one instance.
					QuoteCodeSell = new QuoteCode
					{
						ProdCode = QuoteCodeBuy.ProdCode,
						MarketCode = QuoteCodeBuy.MarketCode
					};
					StockCodeSell = QuoteCodeSell.ProdCode;
					await QueryStockInfo('2');
				}
			}
			else if (IsSelectedRowValid('2'))
			{
				QuoteCodeBuy = new QuoteCode
				{
					ProdCode = QuoteCodeSell.ProdCode,
					MarketCode = QuoteCodeSell.MarketCode
				};
				StockCodeBuy = QuoteCodeBuy.ProdCode;
				await QueryStockInfo('1');
			}
		}

		public async void RefreshEntrustPrice(char entrustBS)
		{
			if (entrustBS == '1')
			{
				EntrustPriceBuy = GetDefaultEntrustPrice(entrustBS);
			}
			else
			{
				EntrustPriceSell = GetDefaultEntrustPrice(entrustBS);
			}
			await ReQueryCrdtEnableAmount(entrustBS);
		}

		public async void RefreshEntrustAmountBuy()
		{
			await UpdateEnableBuyAmount(StockCodeBuy, ExchangeTypeBuy, EntrustPriceBuy ?? GetDefaultFactor(), EntrustPropBuy);
			// In 标准手 mode the amount is set by EntrustAmountChanged, so the cash-based calculation below is
			// skipped.
			if (EntrustAmountTypeBuy == EntrustAmountType.FixedAmount)
			{
				EntrustAmountChanged('1');
				return;
			}
			int value = TradeHelperBase.GetAmountUnitStep(StockTypeBuy, ExchangeTypeBuy, GetCurrentUser().NodeType);
			double? num = EntrustPriceBuy * value;
			// Shares come from cash / (price × unit step), then floored to
			// EntrustAmountBuyInterval, as SetEntrustAmountType does, so the amount never costs
			// more than the balance. With no price the product is null and the amount is 0,
			// which also avoids dividing by zero. E.g. 10000 / (12.5 × 100) = 8.
			EntrustAmountBuy = ((num ?? 0.0) != 0.0) ? Utility.Round((int)((EntrustBalanceBuy / num) ?? 0.0), EntrustAmountBuyInterval, RoundType.Floor) : 0;
		}

		public async void RefreshEntrustAmountSell()
		{
			await UpdateEnableSellAmount(sellConfirmResponse, EntrustPriceSell ?? GetDefaultFactor(), EntrustPropSell);
			if (EntrustAmountTypeSell == EntrustAmountType.FixedAmount)
			{
				EntrustAmountChanged('2');
				return;
			}
			int value = TradeHelperBase.GetAmountUnitStep(StockTypeSell, ExchangeTypeSell, GetCurrentUser().NodeType);
			double? num = EntrustPriceSell * value;
			// Mirrors the buy side: cash / (price × unit step), floored to the sell interval, and
			// 0 when the price is missing or zero.
			EntrustAmountSell = ((num ?? 0.0) != 0.0) ? Utility.Round((int)((EntrustBalanceSell / num) ?? 0.0), EntrustAmountSellInterval, RoundType.Floor) : 0;
		}
	}
}
