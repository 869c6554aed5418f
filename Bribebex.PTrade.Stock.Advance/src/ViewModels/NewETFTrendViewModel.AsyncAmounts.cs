/*
 * Fills ETF order amounts, the redeemable amount and the component grid for the ETF trend screen.
 * Per-trade data lives in TradeNoInfosDictionary, keyed by trade number. The async methods update
 * those entries first. They copy results to the bound properties only when that trade or ETF is
 * still the one selected once the awaits finish. The component grid is built from deep copies of
 * CodeSourceDictionary entries, then filled in from positions and one batch of quote snapshots.
 * AddQuoteSnapshots turns snapshot lists into a dictionary keyed by code and exchange.
 */
using DevExpress.Xpf.Grid;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
using Bribebex.PTrade.Stock.Advance.Views;
using Bribebex.TradeApi;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
	public partial class NewETFTrendViewModel : NewETFTrendSingleEntrustModel
	{
		private async Task SelectTrendSingleEntrustInfoAsync(int tradeNo)
		{
			await CalculateETFEntrustAmountAsync(tradeNo);

			// The check runs after the await, so it compares against the selection at the time the
			// work completes, not when it was started.
			if (tradeNo == this.SelectProcessTradeNo)
			{
				this.ETFEntrustAmount = this.TradeNoInfosDictionary[tradeNo].TradePramInfo.ETFEntrustAmount;
			}
		}

		/// <summary>
		/// The trade entry's component dictionary is assigned as the same object, not copied, so
		/// later edits to either are seen by both.
		/// </summary>
		private async Task UpdateEntrustAffirmEtfPurchaseRedeemAsync(int tradeNo)
		{
			await ResetComponentEntrustAmountAsync(tradeNo);

			if (tradeNo == this.SelectProcessTradeNo)
			{
				this.ETFComponentCodesDictionary = this.TradeNoInfosDictionary[tradeNo].ComponentCodesDictionary;
			}
		}

		/// <summary>
		/// Looks up the fund by the trade's ETF code and exchange type and writes one result into
		/// both ETFEntrustAmount and ETFCalculateEntrustAmount.
		/// </summary>
		private async Task CalculateETFEntrustAmountAsync(int tradeNo)
		{
			int etfEntrustAmount = 0;
			string etfCode = this.TradeNoInfosDictionary[tradeNo].ProcessInfo.ETFCode;
			string exchangeType = this.TradeNoInfosDictionary[tradeNo].ProcessInfo.ExchangeType;
			var etfKey = new ETFTrendCodeKey(etfCode, exchangeType);

			if (this.ETF_OptionDictionary.TryGetValue(etfKey, out ETFTrendETFCodeInfo etfCodeInfo))
			{
				// The 8-second wait happens only when the fund is in ETF_OptionDictionary;
				// otherwise zero is written at once.
				await Task.Delay(8000);
				// Order size is ReportUnit times BasketUnit; the "* 100 / 100" is taken in long
				// and leaves the product unchanged, e.g. 1000000 * 2 * 100 / 100 = 2000000.
				etfEntrustAmount = (int)((long)etfCodeInfo.ReportUnit * this.TradeNoInfosDictionary[tradeNo].TradePramInfo.BasketUnit * 100 / 100);
			}

			this.TradeNoInfosDictionary[tradeNo].TradePramInfo.ETFEntrustAmount = etfEntrustAmount;
			this.TradeNoInfosDictionary[tradeNo].TradePramInfo.ETFCalculateEntrustAmount = etfEntrustAmount;
		}

		/// <summary>
		/// As async void it cannot be awaited. Any failure in the lookup or the service call is
		/// logged with its message, and the finally block stops redeemAmountTimer on every path, so
		/// each timer start leads to at most one fetch.
		/// </summary>
		private async void UpdateETFRedeemAmountAsync()
		{
			try
			{
				// A null or empty fund code skips the fetch, and ETFRedeemAmount keeps its
				// previous value.
				if (!string.IsNullOrEmpty(this.SelectedETFCodeInfo.FundCode))
				{
					var etfKey = new ETFTrendCodeKey(this.SelectedETFCodeInfo.FundCode, this.SelectedETFCodeInfo.ExchangeType);
					if (this.ETF_OptionDictionary.TryGetValue(etfKey, out ETFTrendETFCodeInfo etfCodeInfo))
					{
						this.ETFRedeemAmount = await CompanyService.Instance.GetCompany(SecuUser)
							.GetETFRedeemAmount(etfCodeInfo.StockCode, etfCodeInfo.ExchangeType);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.LogError(String.Format(@"获取ETF交易品种最大申购赎回份额集合错误：{0}", ex.Message), null);
			}
			finally
			{
				this.redeemAmountTimer.Stop();
			}
		}

		/// <summary>
		/// Does nothing when the key is not in CodeSourceDictionary. Otherwise it builds a new
		/// component dictionary and, if the ETF is still selected, replaces the screen's values
		/// with it.
		/// </summary>
		private async void UpdateETFRedeemPurchaseAmountAsync(ETFTrendCodeKey etfCodeKey)
		{
			if (this.CodeSourceDictionary.TryGetValue(etfCodeKey, out ETFTrendCodeSourceInfo trendSourceInfo))
			{
				var etfPositionDictionary = this.GetETFComponentPosition();
				var componentCodesDictionary = new Dictionary<ETFTrendCodeKey, ETFTrendComponentCodeInfo>();
				ETFTrendCodeKey[] componentCodeKeys = trendSourceInfo.ETFComponentCodesDictionary.Keys.ToArray();
				List<ETFTrendCodeInfo> trendCodeInfoList = new List<ETFTrendCodeInfo>();
				for (int i = 0; i < componentCodeKeys.Length; i++)
				{
					// Deep copying lets the row edits below (checked state, amounts, prices) leave
					// the shared source entries untouched.
					var componentCodeInfo =
						DataHelper.DeepCopy(trendSourceInfo.ETFComponentCodesDictionary[componentCodeKeys[i]]);
					componentCodesDictionary.Add(componentCodeKeys[i], componentCodeInfo);

					var innerdirectoryCode = new ETFTrendCodeInfo
					{
						StockCode = componentCodeInfo.ComponentCode,
						ExchangeType = componentCodeInfo.ComponentMarket
					};

					trendCodeInfoList.Add(innerdirectoryCode);
				}

				// All components are quoted in one request rather than one request per code.
				var snapshotDictionary = GetETFComponentQuoteSnapshots(trendCodeInfoList);

				ETFTrendCodeKey[] simpleCodeKeyArray = componentCodesDictionary.Keys.ToArray();
				for (int i = 0; i < simpleCodeKeyArray.Length; i++)
				{
					var componentCodeInfo = componentCodesDictionary[simpleCodeKeyArray[i]];
					// Every row starts checked, which matches IsComponentCheckedAll being set to
					// true further down.
					componentCodeInfo.IsChecked = true;
					// A component with no position keeps the EnableAmount and HoldAmount from its
					// copied source entry.
					if (etfPositionDictionary.TryGetValue(simpleCodeKeyArray[i], out PositionQryResponse tradePosition))
					{
						componentCodeInfo.EnableAmount = tradePosition.EnableAmount;
						componentCodeInfo.HoldAmount = tradePosition.CurrentAmount;
					}
					if (snapshotDictionary.TryGetValue(simpleCodeKeyArray[i], out QuoteSnapshot snapshot))
					{
						componentCodeInfo.Snapshot = snapshot;
						componentCodeInfo.ComponentLastPrice = (double)snapshot.LastPrice;
						componentCodeInfo.ChangePct = snapshot.ChangePct;
						componentCodeInfo.ComponentBuyPrice = GetCodeHandicap(snapshot, BuyComponentPriceType).HandicapPrice;
						componentCodeInfo.ComponentSellPrice = GetCodeHandicap(snapshot, SellComponentPriceType).HandicapPrice;
						// The char argument pairs '1' with the buy price type and '2' with the
						// sell price type.
						componentCodeInfo.BuyHandicapPrice = GetComponentCodeHandicapPrice(componentCodeInfo, '1', BuyComponentPriceType);
						componentCodeInfo.SellHandicapPrice = GetComponentCodeHandicapPrice(componentCodeInfo, '2', SellComponentPriceType);
						componentCodeInfo.PreClose = (double)snapshot.PreClose;
						componentCodeInfo.ComponentTradeStatus = snapshot.TradeStatus.ToString();
						componentCodeInfo.Status = GetEntrustStatus(snapshot);
					}

					// Rows whose Status equals IdConverter.VarietyStop keep their copied
					// EntrustAmount. All other rows are recalculated from the prices and positions
					// set just above.
					if (componentCodeInfo.Status != IdConverter.VarietyStop)
					{
						componentCodeInfo.EntrustAmount = CalculateComponentCodeEntrustAmount(componentCodeInfo);
					}

					componentCodeInfo.IsScheduleVisibility = GetETFTrendComponentCodeControlVisibility(componentCodeInfo, "ScheduleColumn");
					componentCodeInfo.IsReplaceVisibility = GetETFTrendComponentCodeControlVisibility(componentCodeInfo, "ReplaceColumn");
					componentCodeInfo.IsPositionVisibility = GetETFTrendComponentCodeControlVisibility(componentCodeInfo, "PositionColumn");
				}

				// The selection check comes after this await, so a result for an ETF that was
				// deselected in the meantime is not shown.
				int etfRedeemAmount = await CompanyService.Instance.GetCompany(SecuUser)
					.GetETFRedeemAmount(trendSourceInfo.ETFCodeInfo.StockCode,
						trendSourceInfo.ETFCodeInfo.ExchangeType);
				if (etfCodeKey.Code == this.SelectedETFCodeInfo.FundCode &&
					etfCodeKey.ExchangeType == this.SelectedETFCodeInfo.ExchangeType)
				{
					this.TradeDate = trendSourceInfo.ETFCodeInfo.TradingDay;
					this.ReportUnit = trendSourceInfo.ETFCodeInfo.ReportUnit;
					this.ETFIOPV = trendSourceInfo.ETFCodeInfo.IOPV;
					this.MaxCashRatio = trendSourceInfo.ETFCodeInfo.MaxCashRatio;

					// The order amount resets to one ReportUnit, and the wait, deal, progress and
					// completion fields are cleared for the new ETF.
					this.ETFEntrustAmount = trendSourceInfo.ETFCodeInfo.ReportUnit;
					this.ETFWaitAmount = 0;
					this.ETFDealAmount = 0;
					this.ETFSchedule = 0.00;
					this.IsETFComplete = false;

					this.ETFBuyPrice = trendSourceInfo.ETFCodeInfo.ETFBuyPrice;
					this.ETFSellPrice = trendSourceInfo.ETFCodeInfo.ETFSellPrice;

					// Without a position, ETFEnableAmount keeps its previous value.
					if (etfPositionDictionary.TryGetValue(etfCodeKey, out PositionQryResponse tradePosition))
					{
						this.ETFEnableAmount = tradePosition.EnableAmount;
					}

					this.ETFRedeemAmount = etfRedeemAmount;
					this.IsComponentCheckedAll = true;
					// The grid dictionary is assigned last, so the bound view receives rows that
					// are already filled in.
					this.ETFComponentCodesDictionary = componentCodesDictionary;
				}
				etfPositionDictionary = null;
				componentCodesDictionary = null;
			}
		}

		/// <summary>
		/// The key pairs ProdCode with the exchange type converted from MarketCode. When two
		/// snapshots share a key, the first one is kept and the later one is ignored.
		/// </summary>
		private static void AddQuoteSnapshots(Dictionary<ETFTrendCodeKey, QuoteSnapshot> snapshotDictionary, List<QuoteSnapshot> snapshotList)
		{
			foreach (var snapshot in snapshotList)
			{
				var simpleCodeKey = new ETFTrendCodeKey(snapshot.ProdCode, MarketExchangeTypeHelper.MarketCodeToExchangeType(snapshot.MarketCode));
				if (!snapshotDictionary.ContainsKey(simpleCodeKey))
				{
					snapshotDictionary.Add(simpleCodeKey, snapshot);
				}
			}
		}

	}
}
