/*
 * Runs one futures grid level. When price reaches the trigger value it places opening orders on
 * the level's side: sells in UpTrigger, buys in DownTrigger. When those orders fill, it places
 * opposite end-profit orders. Amounts are capped by the plan, the net cumulative buy and sell
 * limits and the position limits. Order then splits them into open, close or close-today legs, and
 * DoEntrust sends each leg and registers it in EntrustManager and in the buy or sell manager.
 * Order reports come in through UpdateResponse, are handled on the container's event queue and are
 * cached in FutusResponse, which the withdraw timer, BreakTrigger, ReverseEntrust, ManualRefresh
 * and Withdraw all read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SELLAFEN.DataCenter;
using TORREBEX.Log;
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using TriggerValueStatus = SELLAFEN.ValueStatusMode;

namespace SELLAFEN.GridTrade
{
	/// <summary>
	/// Apart from FutusResponse, the state used here (container, EntrustManager, BuyManger,
	/// SellManger, ClosePrice, BusinessAmount, RotationNumber, PlanAmount, TriggerType,
	/// TriggerValue) is not declared in this class and comes from GTTriggerItem.
	/// </summary>
	public class GTFuturesTriggerItem : GTTriggerItem
	{
		/// <summary>
		/// Marked with JsonProperty so Newtonsoft.Json serializes this private field with the
		/// trigger. UpdateRESPONSE keeps one entry per ArbitrageHelper.GetFutureKey and replaces it
		/// only when the new report's BusinessAmount is not lower.
		/// </summary>
		[JsonProperty]
		private List<FutureEntrustQueryResponse> FutusResponse;
		public GTFuturesTriggerItem()
		{
			this.FutusResponse = new List<FutureEntrustQueryResponse>();
		}
		/// <summary>
		/// Empties the report cache after the base end-of-day work, so the next day starts without
		/// old orders.
		/// </summary>
		public override void TodayFinished()
		{
			base.TodayFinished();
			this.FutusResponse = new List<FutureEntrustQueryResponse>();
		}
		/// <summary>
		/// Registers this trigger again as subscriber for every cached order still in a trading
		/// state; finished orders are left unsubscribed.
		/// </summary>
		public override void ReSubscribe()
		{
			foreach (FutureEntrustQueryResponse current in this.FutusResponse)
			{
				if (ArbitrageHelper.IsStockOnTrading(current.EntrustStatus))
				{
					SELLAFENContext.EntrustData.AddSubscriber(current.GetEntrustKey(), this, EntrustKeyType.AccountKey);
				}
			}
		}
		/// <summary>
		/// Handles one order report inside the event-queue action queued by UpdateResponse. Under
		/// lock(this) it checks the key, drops reports whose fill went backwards and refreshes the
		/// cache. It then runs add-point, rotation, side manager, stop checks, withdraw handling
		/// and end-profit handling in that order, driven by the fill delta against the previously
		/// cached report.
		/// </summary>
		protected void UpdateRESPONSE(Response response)
		{
			try
			{
				lock (this)
				{
					this.container.UpdateHold();
					SELLAFENUserContext.Logger.LogDebug(string.Format("[{0}_应答信息]:{1}_{2}_{3}", new object[]
					{
						this.container.UnderlyingCode,
						JsonConvert.SerializeObject(response),
						this.TriggerValue,
						response.GetHashCode()
					}), null);
					FutureEntrustQueryResponse newinfo = ((FutureEntrustQueryResponse)response).Clone();
					string key = ArbitrageHelper.GetFutureKey(newinfo);
					// Reports for orders this trigger did not register in EntrustManager are only
					// logged and never reach the cache.
					if (!this.EntrustManager.ContainsKey(key))
					{
						SELLAFENUserContext.Logger.LogDebug(string.Format("[{0}_应答信息][{1}]:{2}", this.container.UnderlyingCode, "不匹配应答", this.TriggerValue), null);
					}
					else
					{
						FutureEntrustQueryResponse futureEntrustQueryResponse = this.FutusResponse.FirstOrDefault((FutureEntrustQueryResponse e) => ArbitrageHelper.GetFutureKey(e) == key);
						if (futureEntrustQueryResponse != null)
						{
							// Out-of-order reports are dropped: if the cached report already shows
							// more filled lots, for example 3 cached against 2 new, nothing
							// changes. Equal amounts pass, so a status change without new fills is
							// still applied.
							if (futureEntrustQueryResponse.BusinessAmount > newinfo.BusinessAmount)
							{
								return;
							}
							this.FutusResponse.Remove(futureEntrustQueryResponse);
						}
						this.FutusResponse.Add(newinfo);
						this.container.GTUpdateResponse(futureEntrustQueryResponse, newinfo);
						GTEntrustInfo gridTradeOrderInfo = this.EntrustManager[key];
						// Adds the grid point at most once per order: only when AddPoint marked
						// the entry, no point was added yet, and this report carries a positive
						// fill amount and price.
						if (gridTradeOrderInfo.IsNeedAddPoint && !gridTradeOrderInfo.IsAddedPonit && newinfo.BusinessAmount > 0 && newinfo.BusinessPrice > 0.0)
						{
							this.container.AddPoint(newinfo.EntrustBS, new FuturesDirection?(newinfo.FuturesDirection), DateTime.Now, newinfo.BusinessPrice);
							gridTradeOrderInfo.IsAddedPonit = true;
						}
						// Fill delta since the previous report: 2 lots cached and 5 now gives 3,
						// and the first report for a key counts from 0. Rotation and end-profit
						// handling use this delta, not the cumulative amount.
						int deltaBuss = newinfo.BusinessAmount - ((futureEntrustQueryResponse == null) ? 0 : futureEntrustQueryResponse.BusinessAmount);
						double value = newinfo.BusinessBalance - ((futureEntrustQueryResponse == null) ? 0.0 : futureEntrustQueryResponse.BusinessBalance);
						this.RotationDeal(newinfo, deltaBuss, futureEntrustQueryResponse);
						// The side managers get the full new report; the trigger methods subtract
						// their EntrustAmount from the plan.
						if (newinfo.EntrustBS == EntrustBS.Buy)
						{
							this.BuyManger.UpdateResponse(newinfo);
						}
						else
						{
							this.SellManger.UpdateResponse(newinfo);
						}
						double businessPrice = newinfo.BusinessBalance / deltaBuss;
						GTEntrustInfo gridTradeOrderInfo2 = new GTEntrustInfo();
						bool isExisted = this.EntrustManager.TryGetValue(key, out gridTradeOrderInfo2);
						// A NoTrade or Cancenling status on an order this trigger did not withdraw
						// itself stops the container and logs a warning. Orders withdrawn by this
						// trigger skip this, because isWithdrawed is set on them.
						if (isExisted && !gridTradeOrderInfo2.isWithdrawed && (newinfo.EntrustStatus == EntrustStatus.NoTrade || newinfo.EntrustStatus == EntrustStatus.Cancenling))
						{
							this.container.Stop();
							this.container.Container.LogRegion.AddLog(string.Format("[{0}]下单柜台已静默，等待一段时间后再次尝试", this.container.UnderlyingCode), HSLogLevel.Warning);
						}
						// A ComCanceled status stops the container whether or not the withdrawal
						// came from this trigger.
						if (newinfo.EntrustStatus == EntrustStatus.ComCanceled)
						{
							this.container.Stop();
							this.container.Container.LogRegion.AddLog(string.Format("[{0}]下单已撤单", this.container.UnderlyingCode), HSLogLevel.Warning);
						}
						// Withdraw handling runs after the stop checks, and end-profit handling
						// comes last with the fill delta; EndprofitDeal checks the run status
						// itself before placing any order.
						this.IntervalWithdraw(isExisted, gridTradeOrderInfo2, newinfo);
						this.EndprofitDeal(newinfo, deltaBuss);
						this.container.GTUpdateResponse(newinfo, newinfo);
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception is logged and swallowed, so the queued event ends normally; steps
				// done before the failure, such as the cache update, stay applied.
				SELLAFENUserContext.Logger.LogError(ex.ToString(), null);
			}
		}
		/// <summary>
		/// Clears the cache after the base cancel and removes this trigger's subscription at
		/// DispatchService level, passing an empty key.
		/// </summary>
		public override void Cancel()
		{
			base.Cancel();
			this.FutusResponse.Clear();
			SELLAFENContext.EntrustData.CancelSubscriber("", this, SubscriberLevel.DispatchService);
		}
		/// <summary>
		/// Places the counter order for new fills on the level's own side: sells of a High trigger
		/// or buys of a Low trigger. It sends exactly the newly filled lots on the opposite side at
		/// the price from GetEndProfitValue; for example, a High trigger with 2 more sold lots
		/// sends a 2-lot buy. A zero or negative delta does nothing.
		/// </summary>
		protected void EndprofitDeal(QueryResponse info, int businessamount)
		{
			if (businessamount > 0 && ((this.TriggerType == TriggersType.High && info.EntrustBS == EntrustBS.Sell) || (this.TriggerType == TriggersType.Low && info.EntrustBS == EntrustBS.Buy)))
			{
				double value = this.EndProfitValue = this.container.GetEndProfitValue(this.TriggerValue, info.EntrustBS, this);
				EntrustBS entrustBS = (info.EntrustBS == EntrustBS.Buy) ? EntrustBS.Sell : EntrustBS.Buy;
				// This direction is only passed to AddPoint; Order picks the legs' open or close
				// directions from the settings.
				FuturesDirection futuresDirection = this.container.TradePrepareSetting.IsLockedPosition ? FuturesDirection.Open : FuturesDirection.Close;
				// Orders go out only while the container is started, but the fill is added to
				// BusinessAmount either way, so EndProfitOrder's gap calculation includes it.
				if (this.container.RunStatus == RunOpertor.Start)
				{
					List<QueryResponse> orders = this.Order(value, businessamount, entrustBS, GridTradeOrderType.EndProfit, false, true);
					foreach (QueryResponse current in orders)
					{
						if (!current.HasError)
						{
							this.AddPoint(true, current.GetEntrustKey(), entrustBS, futuresDirection, true);
							// ClosePrice stores the fill price that this counter order closes,
							// under the new order's key.
							this.ClosePrice.Add(current.GetEntrustKey(), info.BusinessPrice);
						}
						else
						{
							SELLAFENUserContext.Logger.LogWarn(string.Format("[{0}]:{1}.{2}", this.container.UnderlyingCode, this.TriggerValue, current.ErrorInfo), null);
						}
					}
				}
				this.BusinessAmount += businessamount;
			}
		}
		/// <summary>
		/// Handles timed withdraw and re-order for entries created with NeedWithdrawed. While the
		/// order is still trading and not yet withdrawn, it schedules a withdraw after WithdrawTime
		/// trading seconds. Once the order has left trading after that withdraw, it re-orders the
		/// unfilled rest at the current handicap price, and isRedeem limits this to once per entry.
		/// </summary>
		protected void IntervalWithdraw(bool isExisted, GTEntrustInfo item, FutureEntrustQueryResponse info)
		{
			if (isExisted && item.NeedWithdrawed)
			{
				if (!ArbitrageHelper.IsStockOnTrading(info.EntrustStatus))
				{
					// A re-order happens only on Cancenling, or on NoTrade when WithdrawAction is
					// K0.
					if (item.isWithdrawed && !item.isRedeem && (info.EntrustStatus == EntrustStatus.Cancenling || (info.EntrustStatus == EntrustStatus.NoTrade && this.container.TradePrepareSetting.WithdrawAction == WithdrawMode.K0)))
					{
						// The unfilled rest is ordered: 5 entrusted and 2 filled re-orders 3 lots.
						// needWithdraw is true, so the new order can get the same timed withdraw.
						List<QueryResponse> orders = this.Order(this.GetTriggerPrice(info.EntrustBS), info.EntrustAmount - info.BusinessAmount, info.EntrustBS, GridTradeOrderType.Reorder, true, true);
						// Set right after Order returns, even if some legs failed, so a later
						// report for the same old order cannot re-order again.
						item.isRedeem = true;
						foreach (QueryResponse current in orders)
						{
							if (!current.HasError)
							{
								if (this.ClosePrice.ContainsKey(info.GetEntrustKey()))
								{
									// The re-order inherits the close price recorded for the order
									// it replaces, when that order has one.
									this.ClosePrice.Add(current.GetEntrustKey(), this.ClosePrice[info.GetEntrustKey()]);
								}
								// Re-orders are registered without the add-point flag, so their
								// fills add no grid point.
								this.AddPoint(false, current.GetEntrustKey(), info.EntrustBS, info.FuturesDirection, false);
							}
						}
					}
				}
				else
				{
					if (!item.isWithdrawed)
					{
						// Each report of a still-trading, not-yet-withdrawn order schedules its
						// own timer action. The check inside the action skips the withdraw once
						// isWithdrawed has been set.
						SELLAFENContext.Timer.AddAction(Utility.AddTradeSeconds(DateTime.Now, this.container.TradePrepareSetting.WithdrawTime), delegate(object e)
						{
							string key = info.GetEntrustKey();
							FutureEntrustQueryResponse futureEntrustQueryResponse;
							lock (this)
							{
								// The cache is read under lock(this) because this code runs from
								// the timer, outside the event queue. If the order is not cached,
								// the captured report is used.
								futureEntrustQueryResponse = this.FutusResponse.FirstOrDefault((FutureEntrustQueryResponse r) => ArbitrageHelper.GetFutureKey(r) == ArbitrageHelper.GetFutureKey(info)) ?? info;
							}
							FutureEntrustQueryResponse latestReport = null;
							if (futureEntrustQueryResponse != null)
							{
								latestReport = futureEntrustQueryResponse;
							}
							// Checked again when the timer fires, because the order may have been
							// withdrawn or finished in the meantime; the latest cached report for
							// the order is used.
							if (!item.isWithdrawed && ArbitrageHelper.IsStockOnTrading(latestReport.EntrustStatus))
							{
								// The withdraw request runs off the timer thread; isWithdrawed is
								// set before the request is sent.
								Task.Factory.StartNew(delegate
								{
									item.isWithdrawed = true;
									// The withdraw uses the identifiers of the captured report and
									// the margin account's ID.
									SELLAFENContext.EntrustData.FutureWithdraw(new FutureWithdrawRequset
									{
										ContractCode = info.ContractCode,
										FrontId = info.FrontId,
										OrderRef = info.OrderRef,
										SessionId = info.SessionId,
										EntrustNo = info.EntrustNo,
										Account = this.container.Container.GetAccount(OptionGroupAccountType.Margin).AccountID
									}, new TriggerInfos(this.container.Container.GetAccount(OptionGroupAccountType.Margin)));
								});
							}
						}, null);
					}
				}
			}
		}
		/// <summary>
		/// Requests a fresh query for every cached order still trading, using the margin account.
		/// Without a margin account nothing is queried. A failing query for one order is logged and
		/// the loop goes on with the next.
		/// </summary>
		public override void ManualRefresh()
		{
			Account account = this.container.Container.GetAccount(OptionGroupAccountType.Margin);
			if (account == null)
			{
				return;
			}
			foreach (FutureEntrustQueryResponse current in this.FutusResponse)
			{
				if (ArbitrageHelper.IsStockOnTrading(current.EntrustStatus))
				{
					try
					{
						SELLAFENContext.EntrustData.QueryFutureEntrustByEntrustNo(account, new FutureQryEntrustRequest
						{
							ContractCode = current.ContractCode,
							EntrustNo = current.EntrustNo,
							ExchangeType = current.ExchangeType,
							FrontId = current.FrontId,
							Account = current.AccountID,
							SessionId = current.SessionId,
							OrderRef = current.OrderRef
						});
					}
					catch
					{
						SELLAFENUserContext.Logger.LogWarn("刷新委托失败,datas:" + JsonConvert.SerializeObject(current), null);
					}
				}
			}
		}
		/// <summary>
		/// Does no processing on the caller's thread: it adds an action to the container's event
		/// queue, and that action later calls UpdateRESPONSE with the captured response.
		/// </summary>
		public override void UpdateResponse(QueryResponse response)
		{
			this.container.oEventQueue.AddEvent(OEventItemType.Other, null, delegate(OEventItem e)
			{
				this.UpdateRESPONSE(response);
			});
		}
		/// <summary>
		/// Sell-side entry of the level. It returns without ordering when there is no order code,
		/// the trigger value status is not Normal, or the sell position already exceeds its limit.
		/// It then places any due end-profit order, works out the lots still needed and, depending
		/// on the order mode, sends sell-open orders at the trigger value. A failed leg is rethrown
		/// as OrderErrorException after the loop.
		/// </summary>
		public override void UpTrigger()
		{
			if (string.IsNullOrEmpty(this.container.OrderCode))
			{
				return;
			}
			if (this.ValueStatus != TriggerValueStatus.Normal)
			{
				return;
			}
			double sellPosition = this.container.SellPosition;
			int? sellPositionLimitValue = this.container.TradePrepareSetting.SellPositionLimitValue;
			// In C#, comparing with a null nullable gives false, so with no SellPositionLimitValue
			// this check never returns.
			if (sellPosition > ((sellPositionLimitValue != null) ? new double?(sellPositionLimitValue.GetValueOrDefault()) : null))
			{
				return;
			}
			// End-profit orders go out before the new entry, and this also runs when the amount
			// below turns out to be zero.
			this.EndProfitOrder();
			// Lots still to sell are the plan minus filled lots minus sell lots still working,
			// plus RotationNumber: 10 - 4 - 3 + 1 = 4. GetTriggerAmount may then lower this.
			int needAmount = this.PlanAmount - this.BusinessAmount - this.SellManger.EntrustAmount + this.RotationNumber;
			needAmount = this.GetTriggerAmount(FuturesDirection.Open, needAmount, EntrustBS.Sell, true);
			if (needAmount <= 0)
			{
				this.NeedEntrustAmount = 0;
				return;
			}
			// NeedEntrustAmount keeps the computed amount even if a later guard returns without
			// ordering.
			this.NeedEntrustAmount = needAmount;
			double value = this.container.CumulativeSellAmount - this.container.CumulativeBuyAmount;
			double? sellAmount = this.container.TradePrepareSetting.SellAmount;
			// The net-sell cap applies only when SellAmount is set; once cumulative sells minus
			// buys reach it, no order goes out.
			if (value >= sellAmount.GetValueOrDefault() && sellAmount != null)
			{
				return;
			}
			GridTradeOrderType describer = (this.container.TradePrepareSetting.OrderMode == OrderMode.Limit) ? GridTradeOrderType.LimitOrder : GridTradeOrderType.MarketOrder;
			// queryResponse ends up holding the last failed leg of the loops below; otherwise it
			// stays this new object and nothing is thrown.
			Response queryResponse = new Response();
			if (this.container.TradePrepareSetting.OrderMode == OrderMode.Limit)
			{
				QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(this.container.UnderlyingCode, this.container.Market);
				// In limit mode the sell is placed whenever the trigger value is not above the
				// snapshot's up-limit price, without any comparison with the last price.
				if (this.TriggerValue <= (double)snapshot.UpPrice)
				{
					int amount = this.NeedEntrustAmount;
					List<QueryResponse> source = this.Order(this.TriggerValue, amount, EntrustBS.Sell, describer, false, true);
					foreach (QueryResponse current in source)
					{
						if (!current.HasError)
						{
							this.AddPoint(true, current.GetEntrustKey(), EntrustBS.Sell, FuturesDirection.Open, false);
						}
						else
						{
							queryResponse = current;
						}
					}
				}
			}
			else if (this.container.LastPrice >= this.TriggerValue && this.TriggerType == TriggersType.High)
			{
				// Market mode reaches here only for a High trigger whose trigger value the last
				// price has reached or passed.
				int amount = this.NeedEntrustAmount;
				// Both branches send the same sell; the locked-position branch checks the sell
				// position limit once more first.
				if (this.container.TradePrepareSetting.IsLockedPosition)
				{
					double sellPosition2 = this.container.SellPosition;
					sellPositionLimitValue = this.container.TradePrepareSetting.SellPositionLimitValue;
					if (sellPosition2 > ((sellPositionLimitValue != null) ? new double?(sellPositionLimitValue.GetValueOrDefault()) : null))
					{
						return;
					}
					List<QueryResponse> source = this.Order(this.TriggerValue, amount, EntrustBS.Sell, describer, false, true);
					foreach (QueryResponse current in source)
					{
						if (!current.HasError)
						{
							this.AddPoint(true, current.GetEntrustKey(), EntrustBS.Sell, FuturesDirection.Open, false);
						}
						else
						{
							queryResponse = current;
						}
					}
				}
				else
				{
					List<QueryResponse> source = this.Order(this.TriggerValue, amount, EntrustBS.Sell, describer, false, true);
					foreach (QueryResponse current in source)
					{
						if (!current.HasError)
						{
							this.AddPoint(true, current.GetEntrustKey(), EntrustBS.Sell, FuturesDirection.Open, false);
						}
						else
						{
							queryResponse = current;
						}
					}
				}
			}
			// Only the last failed leg is thrown; legs that succeeded in the same call stay placed
			// and registered.
			if (queryResponse.HasError)
			{
				throw new OrderErrorException
				{
					response = queryResponse
				};
			}
		}
		/// <summary>
		/// Buy-side mirror of UpTrigger. Here the net-buy cap is checked before EndProfitOrder. The
		/// position limit is checked only just before ordering, in limit mode and in the
		/// locked-position branch, and it blocks once Position is at or above PositionLimitValue.
		/// </summary>
		public override void DownTrigger()
		{
			if (string.IsNullOrEmpty(this.container.OrderCode))
			{
				return;
			}
			if (this.ValueStatus != TriggerValueStatus.Normal)
			{
				return;
			}
			double? sellAmount = this.container.TradePrepareSetting.SellAmount;
			double? buyAmount = this.container.TradePrepareSetting.BuyAmount;
			// This net-buy cap applies only when BuyAmount is set.
			if (buyAmount != null && this.container.CumulativeBuyAmount - this.container.CumulativeSellAmount >= buyAmount.GetValueOrDefault())
			{
				return;
			}
			this.EndProfitOrder();
			// Lots still to buy: a plan of 8, 2 filled, 1 buy working and RotationNumber 0 gives
			// 5.
			int needAmount = this.PlanAmount - this.BusinessAmount - this.BuyManger.EntrustAmount + this.RotationNumber;
			needAmount = this.GetTriggerAmount(FuturesDirection.Open, needAmount, EntrustBS.Buy, true);
			if (needAmount <= 0)
			{
				this.NeedEntrustAmount = 0;
				return;
			}
			this.NeedEntrustAmount = needAmount;
			GridTradeOrderType describer = (this.container.TradePrepareSetting.OrderMode == OrderMode.Limit) ? GridTradeOrderType.LimitOrder : GridTradeOrderType.MarketOrder;
			Response queryResponse = new Response();
			if (this.container.TradePrepareSetting.OrderMode == OrderMode.Limit)
			{
				QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(this.container.UnderlyingCode, this.container.Market);
				// Limit mode needs the trigger value to be at or above the snapshot's down-limit
				// price.
				if (this.TriggerValue >= (double)snapshot.DownPrice)
				{
					double position = this.container.Position;
					int? positionLimitValue = this.container.TradePrepareSetting.PositionLimitValue;
					// As with the sell limit, a null PositionLimitValue makes this comparison
					// false, so no cap applies.
					if (position >= ((positionLimitValue != null) ? new double?(positionLimitValue.GetValueOrDefault()) : null))
					{
						return;
					}
					List<QueryResponse> source = this.Order(this.TriggerValue, this.NeedEntrustAmount, EntrustBS.Buy, describer, false, true);
					foreach (QueryResponse current in source)
					{
						if (!current.HasError)
						{
							this.AddPoint(true, current.GetEntrustKey(), EntrustBS.Buy, FuturesDirection.Open, false);
						}
						else
						{
							queryResponse = current;
						}
					}
				}
			}
			else if (this.container.LastPrice <= this.TriggerValue && this.TriggerType == TriggersType.Low)
			{
				// Market mode reaches here only for a Low trigger whose trigger value the last
				// price has reached or gone below.
				int amount = this.NeedEntrustAmount;
				if (this.container.TradePrepareSetting.IsLockedPosition)
				{
					double position2 = this.container.Position;
					int? positionLimitValue = this.container.TradePrepareSetting.PositionLimitValue;
					if (position2 >= ((positionLimitValue != null) ? new double?(positionLimitValue.GetValueOrDefault()) : null))
					{
						return;
					}
					List<QueryResponse> source = this.Order(this.TriggerValue, amount, EntrustBS.Buy, describer, false, true);
					foreach (QueryResponse current in source)
					{
						if (!current.HasError)
						{
							this.AddPoint(true, current.GetEntrustKey(), EntrustBS.Buy, FuturesDirection.Open, false);
						}
						else
						{
							queryResponse = current;
						}
					}
				}
				else
				{
					List<QueryResponse> source = this.Order(this.TriggerValue, amount, EntrustBS.Buy, describer, false, true);
					foreach (QueryResponse current in source)
					{
						if (!current.HasError)
						{
							this.AddPoint(true, current.GetEntrustKey(), EntrustBS.Buy, FuturesDirection.Open, false);
						}
						else
						{
							queryResponse = current;
						}
					}
				}
			}
			if (queryResponse.HasError)
			{
				throw new OrderErrorException
				{
					response = queryResponse
				};
			}
		}
		/// <summary>
		/// Only the Default direction setting of the order's side sends the amount through
		/// GetOrderAmount's caps. Build, CloseFirst, Close and every other value return it
		/// unchanged, and a zero or negative amount gives 0.
		/// </summary>
		protected int GetTriggerAmount(FuturesDirection direction, int amount, EntrustBS entrustBS, bool needDefineDirection)
		{
			if (amount <= 0)
			{
				return 0;
			}
			if (entrustBS != EntrustBS.Buy)
			{
				switch (this.container.TradePrepareSetting.SellDirection)
				{
				case GridTradeOrderDirection.Build:
				case GridTradeOrderDirection.CloseFirst:
					return amount;
				case GridTradeOrderDirection.Close:
					return amount;
				case GridTradeOrderDirection.Default:
					return this.GetOrderAmount(direction, amount, entrustBS);
				default:
					return amount;
				}
			}
			switch (this.container.TradePrepareSetting.BuyDirection)
			{
			case GridTradeOrderDirection.Build:
			case GridTradeOrderDirection.CloseFirst:
				return amount;
			case GridTradeOrderDirection.Close:
				return amount;
			case GridTradeOrderDirection.Default:
				return this.GetOrderAmount(direction, amount, entrustBS);
			default:
				return amount;
			}
		}
		/// <summary>
		/// Caps an opening amount by the room left under its side's net cumulative limit and
		/// position limit, both reduced by lots already pending on that side. Close directions
		/// return the amount unchanged.
		/// </summary>
		protected int GetOrderAmount(FuturesDirection direction, int amount, EntrustBS entrustBS)
		{
			if (amount <= 0)
			{
				return 0;
			}
			double value = 0.0;
			int orderAmount = this.container.GetPendingOrdeAmount(entrustBS);
			if (direction != FuturesDirection.Open)
			{
				return amount;
			}
			if (entrustBS == EntrustBS.Sell)
			{
				// Example for a sell: cumulative sells 8, buys 3 and 2 pending lots give 7 used.
				// With SellAmount 10 the room is 3, so an amount of 5 becomes 3. A negative net
				// counts as 0, and a used value above the limit leaves room 0.
				value = this.container.CumulativeSellAmount - this.container.CumulativeBuyAmount + orderAmount;
				value = ((value > 0.0) ? value : 0.0);
				if (this.container.TradePrepareSetting.SellAmount.HasValue)
				{
					value = ((value > this.container.TradePrepareSetting.SellAmount.Value) ? 0.0 : (this.container.TradePrepareSetting.SellAmount.Value - value));
				}
				else
				{
					// Without a net limit the room is int.MaxValue, so Math.Min keeps the amount.
					value = int.MaxValue;
				}
				value = Math.Min(amount, value);
			}
			else
			{
				value = this.container.CumulativeBuyAmount - this.container.CumulativeSellAmount + orderAmount;
				value = ((value > 0.0) ? value : 0.0);
				if (this.container.TradePrepareSetting.BuyAmount.HasValue)
				{
					value = ((value > this.container.TradePrepareSetting.BuyAmount.Value) ? 0.0 : (this.container.TradePrepareSetting.BuyAmount.Value - value));
				}
				else
				{
					value = int.MaxValue;
				}
				value = Math.Min(amount, value);
			}
			if (entrustBS == EntrustBS.Sell)
			{
				if (this.container.TradePrepareSetting.SellPositionLimitValue.HasValue)
				{
					// Continuing the example: SellPositionLimitValue 6, SellPosition 2 and 2
					// pending lots leave room 2, so the result becomes 2.
					double sellPositionRoom = this.container.TradePrepareSetting.SellPositionLimitValue.Value - this.container.SellPosition - orderAmount;
					if (sellPositionRoom <= 0.0)
					{
						sellPositionRoom = 0.0;
					}
					// The position room is further bounded by the wanted amount.
					sellPositionRoom = ((sellPositionRoom < amount) ? sellPositionRoom : amount);
					value = Math.Min(sellPositionRoom, value);
				}
			}
			else
			{
				if (this.container.TradePrepareSetting.PositionLimitValue.HasValue)
				{
					double positionRoom = this.container.TradePrepareSetting.PositionLimitValue.Value - this.container.Position - orderAmount;
					if (positionRoom <= 0.0)
					{
						positionRoom = 0.0;
					}
					positionRoom = ((positionRoom < amount) ? positionRoom : amount);
					value = Math.Min(positionRoom, value);
				}
			}
			// The room is a double and the int cast truncates it, so a room of 2.5 gives 2.
			if (amount > value)
			{
				amount = (int)value;
			}
			return amount;
		}
		/// <summary>
		/// Checks the price, then sends up to two legs. A price below 0 or outside the snapshot's
		/// up and down limits returns one error entry and sends nothing. A close amount is capped
		/// by the total hold on the side being closed, long for sells and short for buys. It is
		/// then split into two legs whose directions depend on whether the market closes today's
		/// positions first.
		/// </summary>
		protected virtual List<QueryResponse> OldOrder(double price, int amount, EntrustBS entrustBS, FuturesDirection direction, GridTradeOrderType Describer, bool needWithdraw = false, bool isNormalTrade = true)
		{
			List<QueryResponse> list = new List<QueryResponse>();
			if (price < 0.0)
			{
				list.Add(new QueryResponse
				{
					HasError = true,
					ErrorInfo = "触发价小于0"
				});
				return list;
			}
			QuoteSnapshot quoteSnapshot = QuoteHelper.GetSnapshot(this.container.UnderlyingCode, this.container.Market);
			if (price > (double)quoteSnapshot.UpPrice || price < (double)quoteSnapshot.DownPrice)
			{
				list.Add(new QueryResponse
				{
					HasError = true,
					ErrorInfo = "触发价超过涨跌停价范围"
				});
				return list;
			}
			if (this.container.TradePrepareSetting.IsLockedPosition)
			{
				// In locked-position mode nothing is closed; every order opens.
				direction = FuturesDirection.Open;
			}
			GTFuturesMonitorItem container = (GTFuturesMonitorItem)this.container;
			if (direction != FuturesDirection.Open)
			{
				if (entrustBS == EntrustBS.Sell)
				{
					int value = container.NowLongHold + container.LastlongHold;
					amount = Math.Min(value, amount);
				}
				else
				{
					if (entrustBS == EntrustBS.Buy)
					{
						int value = container.NoShortHold + container.LastShortHold;
						amount = Math.Min(value, amount);
					}
				}
			}
			// Returns an empty list, not an error, when there is nothing to close; the CloseFirst
			// path in Order then opens the whole amount.
			if (amount <= 0)
			{
				return list;
			}
			long firstLegAmount = 0L;
			FuturesDirection direction2 = FuturesDirection.Open;
			FuturesDirection direction3 = FuturesDirection.Open;
			// For an open order both legs stay Open and the first leg takes the whole amount, so
			// only one order is sent.
			if (direction != FuturesDirection.Open)
			{
				if (ArbitrageHelper.GetMarketIsCloseTodayFirst(this.container.Market))
				{
					if (this.container.TradePrepareSetting.CloseTodayFirst)
					{
						direction2 = FuturesDirection.CloseToday;
						direction3 = FuturesDirection.Close;
					}
					else
					{
						direction2 = FuturesDirection.Close;
						direction3 = FuturesDirection.CloseToday;
					}
				}
				else
				{
					direction2 = FuturesDirection.Close;
					direction3 = FuturesDirection.CloseToday;
				}
			}
			if (direction == FuturesDirection.Open)
			{
				firstLegAmount = amount;
			}
			else
			{
				// End-profit closes send the whole amount in the first leg.
				if (Describer == GridTradeOrderType.EndProfit)
				{
					firstLegAmount = amount;
				}
				else
				{
					if (ArbitrageHelper.GetMarketIsCloseTodayFirst(this.container.Market))
					{
						if (entrustBS == EntrustBS.Sell)
						{
							// In a close-today-first market the first leg takes up to today's hold
							// when CloseTodayFirst is set, and otherwise up to the earlier hold.
							// Example: a sell of 5 with NowLongHold 3 and LastlongHold 4 sends 3
							// as CloseToday, then 2 as Close.
							int hold = this.container.TradePrepareSetting.CloseTodayFirst ? container.NowLongHold : container.LastlongHold;
							firstLegAmount = (hold > amount) ? amount : hold;
						}
						else
						{
							if (entrustBS == EntrustBS.Buy)
							{
								int hold = this.container.TradePrepareSetting.CloseTodayFirst ? container.NoShortHold : container.LastShortHold;
								firstLegAmount = (hold > amount) ? amount : hold;
							}
						}
					}
					else
					{
						// In markets without today-first rules the first leg covers the whole hold
						// being closed.
						int hold = (entrustBS == EntrustBS.Buy) ? (container.NoShortHold + container.LastShortHold) : (container.NowLongHold + container.LastlongHold);
						firstLegAmount = (hold > amount) ? amount : hold;
					}
				}
			}
			// The second leg is not sent when the first one fails.
			if (firstLegAmount > 0L)
			{
				QueryResponse queryResponse = this.DoEntrust((int)firstLegAmount, price, direction2, entrustBS, Describer, needWithdraw, isNormalTrade);
				list.Add(queryResponse);
				if (queryResponse.HasError)
				{
					return list;
				}
			}
			if (amount - firstLegAmount > 0L)
			{
				QueryResponse queryResponse2 = this.DoEntrust(amount - (int)firstLegAmount, price, direction3, entrustBS, Describer, needWithdraw, isNormalTrade);
				list.Add(queryResponse2);
				if (queryResponse2.HasError)
				{
					return list;
				}
			}
			return list;
		}
		/// <summary>
		/// Picks the open or close split from the direction setting of the order's side. Build, or
		/// None on the level's own side (Low for buys, High for sells), sends one open order. Every
		/// other case closes through OldOrder. With CloseFirst, whatever the close legs did not
		/// cover is then opened, for example 5 lots with 3 closed opens 2, unless a close leg
		/// failed.
		/// </summary>
		protected virtual List<QueryResponse> Order(double price, int amount, EntrustBS entrustBS, GridTradeOrderType Describer, bool needWithdraw = false, bool isNormalTrade = true)
		{
			if (entrustBS == EntrustBS.Buy)
			{
				if (this.container.TradePrepareSetting.BuyDirection == GridTradeOrderDirection.Build || (this.container.TradePrepareSetting.BuyDirection == GridTradeOrderDirection.None && this.TriggerType == TriggersType.Low))
				{
					QueryResponse item = this.DoEntrust(amount, price, FuturesDirection.Open, entrustBS, Describer, needWithdraw, isNormalTrade);
					return new List<QueryResponse>
					{
						item
					};
				}
				List<QueryResponse> list = this.OldOrder(price, amount, entrustBS, FuturesDirection.Close, Describer, needWithdraw, isNormalTrade);
				if (this.container.TradePrepareSetting.BuyDirection == GridTradeOrderDirection.CloseFirst)
				{
					int uncoveredAmount = amount - list.Sum((QueryResponse e) => e.EntrustAmount);
					if (!list.Exists((QueryResponse e) => e.HasError) && uncoveredAmount > 0)
					{
						if (uncoveredAmount == amount && list.Count > 0)
						{
							SELLAFENUserContext.Logger.LogWarn("优先平仓失败:" + this.container.OrderCode + ",已经下了平仓，还剩余需要下开仓。请检查持仓计划与总价限制是否允许平昨与开仓同时下单。", null);
						}
						list.Add(this.DoEntrust(uncoveredAmount, price, FuturesDirection.Open, entrustBS, Describer, needWithdraw, isNormalTrade));
					}
				}
				return list;
			}
			else
			{
				if (this.container.TradePrepareSetting.SellDirection == GridTradeOrderDirection.Build || (this.container.TradePrepareSetting.SellDirection == GridTradeOrderDirection.None && this.TriggerType == TriggersType.High))
				{
					QueryResponse item = this.DoEntrust(amount, price, FuturesDirection.Open, entrustBS, Describer, needWithdraw, isNormalTrade);
					return new List<QueryResponse>
					{
						item
					};
				}
				List<QueryResponse> list = this.OldOrder(price, amount, entrustBS, FuturesDirection.Close, Describer, needWithdraw, isNormalTrade);
				if (this.container.TradePrepareSetting.SellDirection == GridTradeOrderDirection.CloseFirst)
				{
					int uncoveredAmount = amount - list.Sum((QueryResponse e) => e.EntrustAmount);
					if (!list.Exists((QueryResponse e) => e.HasError) && uncoveredAmount > 0)
					{
						if (uncoveredAmount == amount && list.Count > 0)
						{
							SELLAFENUserContext.Logger.LogWarn("优先平仓失败:" + this.container.OrderCode + ",已经下了平仓，还剩余需要下开仓。请检查持仓计划与总价限制是否允许平昨与开仓同时下单。", null);
						}
						list.Add(this.DoEntrust(uncoveredAmount, price, FuturesDirection.Open, entrustBS, Describer, needWithdraw, isNormalTrade));
					}
				}
				return list;
			}
		}
		/// <summary>
		/// Sends one futures order on the margin account, tagged with the underlying code, the
		/// trigger value and the order type. The reply is converted to a query response before the
		/// error check. On failure it logs, stops the container and returns an error-only response,
		/// so nothing is registered or subscribed. On success it logs and registers the order
		/// through EntrustDeal.
		/// </summary>
		protected virtual QueryResponse DoEntrust(int amount, double price, FuturesDirection direction, EntrustBS entrustBS, GridTradeOrderType Describer, bool needWithdraw = false, bool isNormalTrade = true)
		{
			FutureEntrustRequest request = new FutureEntrustRequest
			{
				ContractCode = this.container.OrderCode,
				EntrustAmount = amount,
				EntrustBS = entrustBS,
				EntrustPrice = price,
				ExchangeType = this.container.Market,
				FuturesDirection = direction,
				ModelID = "AFTT"
			};
			FutureEntrustResponse futureEntrustResponse = SELLAFENContext.EntrustData.FutuEntrust(request, new TriggerInfos(this.container.Container.GetAccount(OptionGroupAccountType.Margin))
			{
				ModelId = "AFTT",
				StrategyID = this.container.UnderlyingCode,
				TriggerId = this.TriggerValue.ToString(),
				TriggerInfo = Describer.ToString()
			}, true);
			FutureEntrustQueryResponse futureEntrustQueryResponse = ArbitrageHelper.ConvertFutureResponse(futureEntrustResponse, request);
			if (futureEntrustResponse.HasError)
			{
				this.container.Container.LogRegion.AddLog(string.Format("[{0}]:下单失败，原因:{1}. {2}", this.container.UnderlyingCode, futureEntrustResponse.ErrorInfo, JsonConvert.SerializeObject(request)), HSLogLevel.Warning);
				this.container.Stop();
				return new QueryResponse
				{
					HasError = true,
					ErrorInfo = futureEntrustResponse.ErrorInfo
				};
			}
			this.container.Container.LogRegion.AddLog(string.Format("[{0}]:挂单成功，委托价格{1},orderref:{2},{3},{4}手,触发价[{5}],{6}", new object[]
			{
				this.container.UnderlyingCode,
				price,
				futureEntrustResponse.OrderRef,
				entrustBS,
				amount,
				this.TriggerValue,
				Describer
			}), HSLogLevel.Trace);
			this.EntrustDeal(request, futureEntrustQueryResponse, isNormalTrade, Describer, needWithdraw);
			return futureEntrustQueryResponse;
		}
		/// <summary>
		/// Registers a sent order. For normal trades it records the side in BSDirection, adds an
		/// EntrustManager entry and adds the lots to the buy or sell manager; TryAdd keeps any
		/// existing entry for the same key. The subscription and the deal record happen for every
		/// order.
		/// </summary>
		protected void EntrustDeal(FutureEntrustRequest request, FutureEntrustQueryResponse response, bool isNormalTrade, GridTradeOrderType Describer, bool needWithdraw)
		{
			string entrustKey = ArbitrageHelper.GetFutureKey(response);
			if (isNormalTrade)
			{
				this.BSDirection = new EntrustBS?(request.EntrustBS);
				// The timed withdraw is enabled only when the caller asked for it and
				// WithdrawAction is not K1.
				bool withdrawEnabled = this.container.TradePrepareSetting.WithdrawAction != WithdrawMode.K1;
				this.EntrustManager.TryAdd(entrustKey, new GTEntrustInfo
				{
					EntrsutKey = entrustKey,
					isWithdrawed = false,
					NeedWithdrawed = (needWithdraw && withdrawEnabled)
				});
				if (request.EntrustBS == EntrustBS.Buy)
				{
					this.BuyManger.AddEntrsut(request.EntrustAmount);
				}
				else
				{
					this.SellManger.AddEntrsut(request.EntrustAmount);
				}
			}
			SELLAFENContext.EntrustData.AddSubscriber(entrustKey, this, EntrustKeyType.AccountKey);
			// The time is passed as an HHmm integer, so 14:05 becomes 1405; the fill amount and
			// price start at 0.
			this.container.AddDealInfo(int.Parse(DateTime.Now.ToString("HHmm")), request.EntrustBS, new FuturesDirection?(request.FuturesDirection), request.EntrustAmount, request.EntrustPrice, entrustKey, 0, 0.0, Describer, this.container.Container.GetAccount(OptionGroupAccountType.Margin));
		}
		/// <summary>
		/// Current order price for a side, taken from the quote snapshot with that side's handicap
		/// setting and offset.
		/// </summary>
		protected double GetTriggerPrice(EntrustBS entrustBS)
		{
			if (entrustBS == EntrustBS.Buy)
			{
				return ArbitrageHelper.GetEntrustPrice(QuoteHelper.GetSnapshot(this.container.UnderlyingCode, this.container.Market), EntrustBS.Buy, this.container.TradePrepareSetting.BuyHandicap, this.container.TradePrepareSetting.BuyHandicapOffset);
			}
			return ArbitrageHelper.GetEntrustPrice(QuoteHelper.GetSnapshot(this.container.UnderlyingCode, this.container.Market), EntrustBS.Sell, this.container.TradePrepareSetting.SellHandicap, this.container.TradePrepareSetting.SellHandicapOffset);
		}
		/// <summary>
		/// Returns a new list holding the same report objects; BreakTrigger calls it under
		/// lock(this).
		/// </summary>
		protected virtual List<QueryResponse> GetCacheResponse()
		{
			return new List<QueryResponse>(this.FutusResponse);
		}
		/// <summary>
		/// Waits up to five tries of 300 ms for the cached orders to stop trading. It then closes
		/// the level's net fill on the event queue.
		/// </summary>
		public override void BreakTrigger()
		{
			Task.Factory.StartNew(delegate
			{
				int triesLeft = 5;
				List<QueryResponse> cacheResponse;
				// Polls up to 5 times, 300 ms apart. If orders are still trading after the last
				// try, it goes on anyway.
				while (triesLeft-- > 0)
				{
					lock (this)
					{
						cacheResponse = this.GetCacheResponse();
					}
					if (!cacheResponse.Exists((QueryResponse e) => ArbitrageHelper.IsStockOnTrading(e.EntrustStatus)))
					{
						break;
					}
					Thread.Sleep(300);
				}
				// The close-out order is placed from the event queue, the same queue that runs
				// UpdateRESPONSE.
				this.container.oEventQueue.AddEvent(OEventItemType.Other, null, delegate(OEventItem e)
				{
					// Lots to close are the filled amount minus RotationNumber. GetOrderAmount is
					// called with Open, so the closing side's net and position caps still apply.
					int amount = this.BusinessAmount - this.RotationNumber;
					if (this.TriggerType == TriggersType.High)
					{
						amount = this.GetOrderAmount(FuturesDirection.Open, amount, EntrustBS.Buy);
						if (amount > 0)
						{
							List<QueryResponse> list = this.Order(this.GetTriggerPrice(EntrustBS.Buy), amount, EntrustBS.Buy, GridTradeOrderType.OverEndProfit, true, true);
							foreach (QueryResponse current in list)
							{
								if (!current.HasError)
								{
									// ClosePrice stores the trigger value for these orders, not a
									// fill price.
									this.ClosePrice.Add(current.GetEntrustKey(), this.TriggerValue);
									this.AddPoint(true, current.GetEntrustKey(), EntrustBS.Buy, this.container.TradePrepareSetting.CloseTodayFirst ? FuturesDirection.CloseToday : FuturesDirection.Close, false);
								}
							}
							return;
						}
					}
					else
					{
						if (this.TriggerType == TriggersType.Low)
						{
							amount = this.GetOrderAmount(FuturesDirection.Open, amount, EntrustBS.Sell);
							if (amount > 0)
							{
								List<QueryResponse> list = this.Order(this.GetTriggerPrice(EntrustBS.Sell), amount, EntrustBS.Sell, GridTradeOrderType.OverEndProfit, true, true);
								foreach (QueryResponse current in list)
								{
									if (!current.HasError)
									{
										this.ClosePrice.Add(current.GetEntrustKey(), this.TriggerValue);
										this.AddPoint(true, current.GetEntrustKey(), EntrustBS.Sell, this.container.TradePrepareSetting.CloseTodayFirst ? FuturesDirection.CloseToday : FuturesDirection.Close, false);
									}
								}
							}
						}
					}
				});
			});
		}
		/// <summary>
		/// Replaces the cache reference without lock(this) and without subscribing; ReSubscribe is
		/// what registers its still-trading orders.
		/// </summary>
		public void SetResponse(List<FutureEntrustQueryResponse> responses)
		{
			this.FutusResponse = responses;
		}
		/// <summary>
		/// Withdraws every live order first, then polls for up to about 6 seconds. When orders are
		/// still live it logs and gives up the reverse.
		/// </summary>
		public override void ReverseEntrust(bool isOpen)
		{
			// Withdraws live orders of both sides before the wait starts.
			this.Withdraw(null);
			Task.Factory.StartNew(delegate
			{
				DateTime now = DateTime.Now;
				bool allWithdrawn = false;
				while (true)
				{
					// Every 500 ms it checks, under lock(this), whether any cached order is still
					// trading; 6 seconds after the start it stops waiting.
					Thread.Sleep(500);
					FutureEntrustQueryResponse futureEntrustQueryResponse;
					lock (this)
					{
						futureEntrustQueryResponse = this.FutusResponse.FirstOrDefault((FutureEntrustQueryResponse e) => ArbitrageHelper.IsStockOnTrading(e.EntrustStatus));
					}
					if (futureEntrustQueryResponse == null)
					{
						allWithdrawn = true;
						break;
					}
					if (now.AddSeconds(6.0) < DateTime.Now)
					{
						break;
					}
				}
				if (!allWithdrawn)
				{
					this.container.Container.LogRegion.AddLog(string.Format("[{0}]:快速成交反手开仓检测到，仍有委托单没有撤单，此次反手开仓取消,请手动操作！", this.container.UnderlyingCode), HSLogLevel.Info);
					return;
				}
				// The reverse goes to the side opposite the level: buy for High, sell for Low.
				EntrustBS entrustBs = EntrustBS.Sell;
				if (this.TriggerType == TriggersType.High)
				{
					entrustBs = EntrustBS.Buy;
				}
				// The amount is filled lots minus RotationNumber, divided by ReverseAmount plus
				// one: (9 - 1) / (3 + 1) = 2 lots.
				int amount = Utility.Round((double)(this.BusinessAmount - this.RotationNumber) / ((int)this.container.TradePrepareSetting.ReverseAmount + 1), RoundType.Integer, 1);
				if (amount <= 0)
				{
					return;
				}
				GridTradeOrderType gridTradeOrderType = GridTradeOrderType.Reverse;
				// The price is taken now on this background thread, with the self-owned handicap
				// and offset 0; the order itself goes out later from the event queue.
				double price = ArbitrageHelper.GetEntrustPrice(QuoteHelper.GetSnapshot(this.container.UnderlyingCode, this.container.Market), entrustBs, CommissionType.SelfOwned, 0);
				FuturesDirection direction = this.container.TradePrepareSetting.IsLockedPosition ? FuturesDirection.Open : FuturesDirection.Close;
				this.container.oEventQueue.AddEvent(OEventItemType.Other, null, delegate(OEventItem e)
				{
					List<QueryResponse> list = this.Order(price, amount, entrustBs, gridTradeOrderType, true, true);
					foreach (QueryResponse current in list)
					{
						// A null entry is logged as a failure with an empty reason.
						if (current != null && !current.HasError)
						{
							this.ClosePrice.Add(current.GetEntrustKey(), this.TriggerValue);
							this.AddPoint(true, current.GetEntrustKey(), entrustBs, direction, true);
						}
						else
						{
							this.container.Container.LogRegion.AddLog(string.Format("快速成交反手开仓委托失败，reason:{0}", (current == null) ? "" : current.ErrorInfo), HSLogLevel.Warning);
						}
					}
				});
			});
		}
		/// <summary>
		/// Places the remaining planned lots at once on the level's side at the current handicap
		/// price. The amount is read under lock(this) and capped by GetOrderAmount; if nothing is
		/// left it only logs. All live orders are withdrawn first, but unlike ReverseEntrust it
		/// does not wait for them to leave trading.
		/// </summary>
		public override void RushEntrust()
		{
			int amount = 0;
			lock (this)
			{
				amount = this.PlanAmount - this.BusinessAmount + this.RotationNumber;
			}
			EntrustBS entrustBS = (this.TriggerType == TriggersType.High) ? EntrustBS.Sell : EntrustBS.Buy;
			amount = this.GetOrderAmount(FuturesDirection.Open, amount, entrustBS);
			if (amount <= 0)
			{
				this.container.Container.LogRegion.AddLog(string.Format("[{0}:{1}]快速成交检测到，无可委托单.", this.container.UnderlyingCode, this.TriggerValue), HSLogLevel.Info);
				return;
			}
			this.Withdraw(null);
			List<QueryResponse> list = this.Order(this.GetTriggerPrice(entrustBS), amount, entrustBS, GridTradeOrderType.RushOrder, true, true);
			foreach (QueryResponse current in list)
			{
				if (!current.HasError)
				{
					this.AddPoint(true, current.GetEntrustKey(), entrustBS, FuturesDirection.Open, true);
				}
			}
		}
		/// <summary>
		/// Withdraws cached orders that are still trading, going over a copy of the list. A null
		/// argument withdraws both sides. true keeps only the level's own side (sells for High,
		/// buys for Low) and false only the opposite side, so false on a High trigger withdraws
		/// only buys. The withdraw response is not checked.
		/// </summary>
		public override void Withdraw(bool? isNormalDirection = null)
		{
			List<FutureEntrustQueryResponse> list = this.FutusResponse.ToList<FutureEntrustQueryResponse>();
			foreach (FutureEntrustQueryResponse current in list)
			{
				if (ArbitrageHelper.IsStockOnTrading(current.EntrustStatus))
				{
					EntrustBS entrustBS = EntrustBS.Buy;
					if ((isNormalDirection == true && this.TriggerType == TriggersType.High) || (isNormalDirection == false && this.TriggerType == TriggersType.Low))
					{
						entrustBS = EntrustBS.Sell;
					}
					if (ArbitrageHelper.IsStockOnTrading(current.EntrustStatus) && (!isNormalDirection.HasValue || entrustBS == current.EntrustBS))
					{
						GTEntrustInfo gTEntrustInfo;
						if (this.EntrustManager.TryGetValue(current.GetEntrustKey(), out gTEntrustInfo))
						{
							// isWithdrawed is set before sending. This keeps UpdateRESPONSE from
							// stopping the container on the following NoTrade or Cancenling
							// report, and, for entries with NeedWithdrawed, lets IntervalWithdraw
							// re-order the rest.
							gTEntrustInfo.isWithdrawed = true;
						}
						FutureWithdrawResponse futureWithdrawResponse = SELLAFENContext.EntrustData.FutureWithdraw(new FutureWithdrawRequset
						{
							EntrustNo = current.EntrustNo,
							ContractCode = this.container.OrderCode,
							OrderRef = current.OrderRef,
							FrontId = current.FrontId,
							Account = this.container.Container.GetAccount(OptionGroupAccountType.Margin).AccountID,
							SessionId = current.SessionId
						}, new TriggerInfos(this.container.Container.GetAccount(OptionGroupAccountType.Margin)));
					}
				}
			}
		}
		/// <summary>
		/// Places the counter order for filled lots not yet covered, and only while the container
		/// is started. It sends on the side opposite the level (buys for High, sells for Low) at
		/// GetEndProfitValue's price. It covers BusinessAmount minus the opposite side's working
		/// lots minus RotationNumber, for example 6 - 2 - 1 = 3.
		/// </summary>
		public override void EndProfitOrder()
		{
			if (this.container.RunStatus != RunOpertor.Start)
			{
				return;
			}
			int workingAmount = (this.TriggerType == TriggersType.High) ? this.BuyManger.EntrustAmount : this.SellManger.EntrustAmount;
			if (this.BusinessAmount <= workingAmount + this.RotationNumber)
			{
				return;
			}
			EntrustBS entrustBS = (this.TriggerType == TriggersType.High) ? EntrustBS.Buy : EntrustBS.Sell;
			EntrustBS entrustBS2 = (this.TriggerType == TriggersType.High) ? EntrustBS.Sell : EntrustBS.Buy;
			if (this.container == null)
			{
				return;
			}
			FuturesDirection futuresDirection = this.container.TradePrepareSetting.IsLockedPosition ? FuturesDirection.Open : FuturesDirection.Close;
			double endProfitValue = this.container.GetEndProfitValue(this.TriggerValue, entrustBS2, this);
			int amount = this.BusinessAmount - workingAmount - this.RotationNumber;
			// Without locked positions the amount is capped by the position being closed,
			// SellPosition for buys and Position for sells, truncated to int.
			if (futuresDirection == FuturesDirection.Close)
			{
				double position = (entrustBS == EntrustBS.Buy) ? this.container.SellPosition : this.container.Position;
				amount = Math.Min((int)position, amount);
			}
			if (amount == 0)
			{
				return;
			}
			List<QueryResponse> list = this.Order(endProfitValue, amount, entrustBS, GridTradeOrderType.EndProfit, false, true);
			foreach (QueryResponse current in list)
			{
				if (!current.HasError)
				{
					// ClosePrice stores the trigger value under each new order key.
					this.ClosePrice.Add(current.GetEntrustKey(), this.TriggerValue);
					this.AddPoint(true, current.GetEntrustKey(), entrustBS, futuresDirection, true);
				}
			}
		}
		/// <summary>
		/// Sets the add-point flags of an entry that EntrustDeal must already have created; every
		/// Order call in this class passes isNormalTrade true, so each successful order has one.
		/// true marks the entry so its first filled report adds a point in UpdateRESPONSE, and
		/// false turns that off.
		/// </summary>
		protected void AddPoint(bool isNeedAddPoint, string key, EntrustBS entrustBS, FuturesDirection direction, bool isEndProfit)
		{
			GTEntrustInfo gTEntrustInfo = this.EntrustManager[key];
			if (!isNeedAddPoint)
			{
				gTEntrustInfo.IsNeedAddPoint = false;
				gTEntrustInfo.IsAddedPonit = false;
				return;
			}
			gTEntrustInfo.IsNeedAddPoint = true;
			gTEntrustInfo.IsAddedPonit = false;
		}
	}
}
