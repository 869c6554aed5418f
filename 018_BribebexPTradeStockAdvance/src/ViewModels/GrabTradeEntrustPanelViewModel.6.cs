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
			UUAGS2HKiE(entrustBS == '1' ? QuoteCodeBuy : QuoteCodeSell);
			await Kx8oGRNaIk(entrustBS);
			if (IsStockCodeRelation)
			{
				ASKoZTSrq5();
			}
			// Focus moves to the price field of that side unless a different target is given.
			FocusedElement = ((entrustBS == '1') ? ((f5MsriBjqN != null) ? jQVGOeNTnw() : FocusedElement.EntrustPriceBuy) : ((NZ3sC1JABv != null) ? mkfsvulGP9() : FocusedElement.EntrustPriceSell));
		}

		private async Task SubmitEntrustAsync(char entrustBS)
		{
			// The checks run left to right and stop at the first failure. The awaited check runs
			// last, so the cheaper checks fail first without waiting on it.
			if (RZNopdRd1h(entrustBS) && (!C80GYd4yD9() || wgyoKHsGpk(entrustBS)) && (!xlAG653W85() || sJpomDrHyu(entrustBS)) && uFQoOpkDT3(entrustBS) && await KZPoz7AKgc(entrustBS))
			{
				// Leaving here skips the waiting-flag reset at the end of this block.
				if (TW8GHnAKWa() && !X2tGtdWHAY(entrustBS))
				{
					return;
				}
				L0Fo7NXdax(entrustBS);
				// The previous order state is cleared before sending, so a failed reply leaves
				// JFIsg3dmm8 at '0'.
				Co3sUSqUu3 = null;
				JFIsg3dmm8 = '0';
				Reply reply = await Entrust(entrustBS);
				if (reply.HasError)
				{
					MessageBox.Error(reply.ErrorInfo, "Error");
				}
				else
				{
					oyqGUsxDSV(reply);
					JFIsg3dmm8 = wWEGdLoNk0(entrustBS);
					if (kitGEpiCI0())
					{
						q6dGNXyLP2(reply);
					}
					if (entrustBS == '1' && o1wGk0YhPW())
					{
						AddOptional(entrustBS);
					}
					if (GWIG25tuHP() && gVmGmr14ST())
					{
						IkWGrmvjvN(entrustBS);
					}
					else if (GWIG25tuHP())
					{
						wfjGw98eNK(entrustBS);
					}
					tIjGqa5682();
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
			User = SE3Gl9Ts21();
			IsSupportSplit = UseCredit ? IsSupportCreditEntrustSplit : IsSupportCreditEntrustSplit;
			if (OIqoPWER5F('1'))
			{
				await vo5oWENQau('1');
			}
			if (OIqoPWER5F('2'))
			{
				await vo5oWENQau('2');
			}
		}

		private async void SyncStockCode()
		{
			// The side that has focus is the source, and its code is copied into the other side.
			if (FocusedPanel == FocusedPanel.Buy)
			{
				if (OIqoPWER5F('1'))
				{
					// A new QuoteCode is built so the two sides never share one instance.
					QuoteCodeSell = new QuoteCode
					{
						ProdCode = QuoteCodeBuy.ProdCode,
						MarketCode = QuoteCodeBuy.MarketCode
					};
					StockCodeSell = QuoteCodeSell.ProdCode;
					await Kx8oGRNaIk('2');
				}
			}
			else if (OIqoPWER5F('2'))
			{
				QuoteCodeBuy = new QuoteCode
				{
					ProdCode = QuoteCodeSell.ProdCode,
					MarketCode = QuoteCodeSell.MarketCode
				};
				StockCodeBuy = QuoteCodeBuy.ProdCode;
				await Kx8oGRNaIk('1');
			}
		}

		public async void RefreshEntrustPrice(char entrustBS)
		{
			if (entrustBS == '1')
			{
				EntrustPriceBuy = lp0o6Sbt8r(entrustBS);
			}
			else
			{
				EntrustPriceSell = lp0o6Sbt8r(entrustBS);
			}
			await vo5oWENQau(entrustBS);
		}

		public async void RefreshEntrustAmountBuy()
		{
			await SJKoHNIDQv(StockCodeBuy, ExchangeTypeBuy, EntrustPriceBuy ?? pA0GPgX2qQ(), EntrustPropBuy);
			// In 标准手 mode the amount is set by Mh7oEfwi0Z, so the cash-based calculation below is
			// skipped.
			if (EntrustAmountTypeBuy == EntrustAmountType.标准手)
			{
				Mh7oEfwi0Z('1');
				return;
			}
			int value = TradeHelperBase.GetAmountUnitStep(StockTypeBuy, ExchangeTypeBuy, SE3Gl9Ts21().NodeType);
			double? num = EntrustPriceBuy * value;
			// Shares come from cash / (price × unit step), then rounded to
			// EntrustAmountBuyInterval. With no price the product is null and the amount is 0,
			// which also avoids dividing by zero. E.g. 10000 / (12.5 × 100) = 8.
			EntrustAmountBuy = ((num ?? 0.0) != 0.0) ? Utility.Round((int)((EntrustBalanceBuy / num) ?? 0.0), EntrustAmountBuyInterval, RoundType.Round) : 0;
		}

		public async void RefreshEntrustAmountSell()
		{
			await N5xonG6Npn(NZ3sC1JABv, EntrustPriceSell ?? pA0GPgX2qQ(), EntrustPropSell);
			if (EntrustAmountTypeSell == EntrustAmountType.标准手)
			{
				Mh7oEfwi0Z('2');
				return;
			}
			int value = TradeHelperBase.GetAmountUnitStep(StockTypeSell, ExchangeTypeSell, SE3Gl9Ts21().NodeType);
			double? num = EntrustPriceSell * value;
			// Mirrors the buy side: cash / (price × unit step), rounded to the sell interval, and
			// 0 when the price is missing or zero.
			EntrustAmountSell = ((num ?? 0.0) != 0.0) ? Utility.Round((int)((EntrustBalanceSell / num) ?? 0.0), EntrustAmountSellInterval, RoundType.Round) : 0;
		}
	}
}
