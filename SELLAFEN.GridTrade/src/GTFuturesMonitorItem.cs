/*
 * Runs one futures contract inside a grid strategy. It builds a grid of trigger items from the
 * prepared settings, sends opening orders when the trend reverses, and reacts to each order status
 * update it receives. Each update is recorded in EntrustManager and merged into the item totals
 * through GTUpdateResponse. It may then schedule a timed withdrawal or, once the order is
 * withdrawn, re-enter the unfilled remainder. Position figures are read from the futures account's
 * holdings for OrderCode and split into long and short sides, and Init zeroes the hold counters
 * before UpdateHold refills them.
 */
using SELLAFEN.DataCenter;
using QUABERIX.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELLAFEN.GridTrade
{
    /// <summary>
    /// Futures amounts are whole contracts, so amounts from TradePrepareSetting are sent unscaled,
    /// while the stock item multiplies them by 100.
    /// </summary>
    public class GTFuturesMonitorItem : GTMonitorItem
    {
        /// <summary>
        /// 市场类型
        /// </summary>
        public string MarketType { get; set; }

        public GTFuturesMonitorItem()
        {
        }

        /// <summary>
        /// 上一次多单持仓
        /// </summary>
        public int LastlongHold { get; set; }

        /// <summary>
        /// 现在多单持仓
        /// </summary>
        public int NowLongHold { get; set; }

        /// <summary>
        /// 上一次空单持仓
        /// </summary>
        public int LastShortHold { get; set; }

        /// <summary>
        /// 现在空单持仓
        /// </summary>
        public int NoShortHold { get; set; }

        /// <summary>
        /// Opens a position on the broken side: isUpper buys and anything else sells, always with
        /// TBS_Open and OverTargetAmount contracts. The price comes from
        /// ArbitrageHelper.GetEntrustPrice using the handicap and offset of the chosen side.
        /// </summary>
        public override void ReverseTrendTrade(QuoteSnapshot shot, bool isUpper)
        {
            double breakPrice = this.GetBreakPrice(shot, isUpper);

            FutureEntrustRequest entrust = new FutureEntrustRequest
            {
                ContractCode = this.OrderCode,
                EntrustAmount = TradePrepareSetting.OverTargetAmount,
                EntrustBS = isUpper ? EntrustBS.B : EntrustBS.S,
                FuturesDirection = FuturesDirection.TBS_Open,
                ExchangeType = this.Market,
                ModelID = "SELLAFEN.GridTrade.GTStockMonitorItem"
            };

            entrust.EntrustPrice = ArbitrageHelper.GetEntrustPrice(shot, entrust.EntrustBS, 
                                      isUpper? TradePrepareSetting.BuyHandicap :TradePrepareSetting.SellHandicap, 
                                      isUpper? TradePrepareSetting.BuyHandicapOffset : TradePrepareSetting.SellHandicapOffset);

            // The send returns its response directly, so the deal record and subscription below
            // can read the future key from it.
            var response = SELLAFENContext.EntrustData.FutuEntrust(entrust, new TriggerInfos(Container.GetAccount(OptionGroupAccountType.Futures))
            {
                ModelId = "SELLAFEN.GridTrade.GTStockMonitorItem",
                StrategyID = this.UnderlyingCode,
                TriggerId = "btnTOver_Click",
                TriggerInfo = "参数调整,反转开仓"
            }, true);

            if (!response.HasError)
            {
                this.AddDealInfo(int.Parse(DateTime.Now.ToString("MMdd")), entrust.EntrustBS, entrust.FuturesDirection,
                                 entrust.EntrustAmount, entrust.EntrustPrice, ArbitrageHelper.GetFutureKey(response), 0, 0, GridTradeOrderType.TOver, Container.GetAccount(OptionGroupAccountType.Futures));

                // Subscribes this item under the same future key that was stored in the deal
                // record just above.
                SELLAFENContext.EntrustData.AddSubscriber(ArbitrageHelper.GetFutureKey(response), this, EntrustKeyType.Future);
            }
            else
            {
                // A failed send is only logged, so the item keeps no deal record or subscription
                // for that order.
                Container.LogRegion.AddLog(string.Format("[{0}]创建反转开仓交易时发生错误:[{1}]", UnderlyingCode, response.ErrorInfo), TORREBEX.Log.HSLogLevel.Error);
            }
        }

        /// <summary>
        /// Rebuilds one trigger per grid value. OrderHander is read by the same index, so it needs
        /// at least GridValueList.Count entries. The base reset runs only when a list already
        /// exists, and the first call just creates an empty one.
        /// </summary>
        public override void InitTriggerList()
        {
            if (this.TriggerList == null)
            {
                this.TriggerList = new System.Collections.ObjectModel.ObservableCollection<GTTriggerItem>();
            }
            else
            {
                base.InitTriggerList();
                this.TriggerList.Clear();
            }

            for (int i = 0; i < TradePrepareSetting.GridValueList.Count; i++)
            {
                GTTriggerItem item = new GTFuturesTriggerItem();

                item.TriggerValue = TradePrepareSetting.GridValueList[i];
                item.PlanAmount = TradePrepareSetting.OrderHander[i];
                item.ValueStatus = ValueStatusMode.NoPurchase;
                item.OrderStatus = OrderStatusMode.Filled;

                // Example with PriceOffset 10: value 9 with amount 1 is Low, value 10 with amount
                // 0 is Init, and value 11 with amount 2 is High. A value equal to PriceOffset with
                // a nonzero amount falls to Low.
                if (item.PlanAmount == 0)
                {
                    item.TriggerType = TriggersType.Init;
                }
                else if (item.TriggerValue > TradePrepareSetting.PriceOffset)
                {
                    item.TriggerType = TriggersType.High;
                }
                else
                {
                    item.TriggerType = TriggersType.Low;
                }

                TriggerList.Add(item);
                item.SetContainer(this);
            }
        }

        /// <summary>
        /// Handles one futures order status update. The order number is first registered in
        /// EntrustManager with isWithdrawed false, so the indexer in the timer action below finds
        /// an entry. The earlier update with the same entrust key, or null if there is none, is
        /// passed with the new one to GTUpdateResponse before any withdraw or re-entry decision.
        /// </summary>
        public override void UpdateResponse(QueryResponse response)
        {
            FutureEntrustQueryResponse entrust = (FutureEntrustQueryResponse)response;

            if (!EntrustManager.ContainsKey(entrust.EntrustNo.ToString()))
            {
                EntrustManager.TryAdd(entrust.EntrustNo.ToString(), new GTEntrustInfo { EntrsutKey = entrust.EntrustNo.ToString(), isWithdrawed = false });
            }

            QueryResponse before = this.MonitorResponses.FirstOrDefault(e => e.GetEntrustKey() == entrust.GetEntrustKey());
            GTUpdateResponse(before, entrust);

            if (ArbitrageHelper.IsStockOnTrading(entrust.EntrustStatus))
            {
                if (TradePrepareSetting.WithdrawAction != WithdrawMode.NoWithdraw)
                {
                    // While the order is still trading and a withdraw mode is set, an action is
                    // scheduled WithdrawTime/1000 trading seconds ahead, so 3000 gives 3. Every
                    // such update schedules its own action. Each action re-reads the captured
                    // response's status and the isWithdrawed flag, then sends a withdrawal built
                    // from the order's front, session and reference fields.
                    SELLAFENContext.Timer.AddAction((Utility.AddTradeSeconds(DateTime.Now, TradePrepareSetting.WithdrawTime / 1000)), e =>
                    {
                        if (ArbitrageHelper.IsStockOnTrading(entrust.EntrustStatus))
                        {
                            if (!this.EntrustManager[entrust.EntrustNo.ToString()].isWithdrawed)
                                SELLAFENContext.EntrustData.FutureWithdraw(
                                new FutureWithdrawRequset()
                                {
                                    EntrustNo    = entrust.EntrustNo,
                                    ContractCode = entrust.ContractCode,
                                    FrontId      = entrust.FrontId,
                                    OrderRef     = entrust.OrderRef,
                                    Account      = ((GridTrade)Container).GetAccount(OptionGroupAccountType.Futures).AccountID,
                                    SessionId    = entrust.SessionId,
                                    ModelID = "SELLAFEN.GridTrade.GTStockMonitorItem"
                                }, new TriggerInfos(Container.GetAccount(OptionGroupAccountType.Futures))
                                {
                                    ModelId = "SELLAFEN.GridTrade.GTStockMonitorItem",
                                    StrategyID = this.UnderlyingCode,
                                    TriggerId = "btnTOver_Click",
                                    TriggerInfo = "超时撤单"
                                });
                        }
                    }, null);
                }
            }

            //撤单后反转开仓
            if (entrust.EntrustStatus == EntrustStatus.EAS_Withdrawed || entrust.EntrustStatus == EntrustStatus.EAS_Outage)
            {
                // Re-entry happens only in NoWithdraw mode. It keeps the original side and open or
                // close direction, and is priced with the handicap of that side.
                if (TradePrepareSetting.WithdrawAction == WithdrawMode.NoWithdraw)
                {
                    // The snapshot is fetched before the remainder check, even when nothing is
                    // left to re-enter. With 5 contracts entrusted and 2 filled, 3 are re-entered.
                    QuoteSnapshot shot = QuoteHelper.GetSnapshot(this.UnderlyingCode, this.Market);

                    // Any unfilled remainder is re-entered as a whole contract count.
                    if (entrust.EntrustAmount - entrust.BusinessAmount > 0)
                    {
                        // This call is synchronous. The subscription below runs only when the
                        // response has no error.
                        var response1 = SELLAFENContext.EntrustData.FutuEntrust(new FutureEntrustRequest
                        {
                            ContractCode = this.OrderCode,
                            ExchangeType = this.Market,
                            EntrustPrice = ArbitrageHelper.GetEntrustPrice(shot, entrust.EntrustBS,
                                                   entrust.EntrustBS == EntrustBS.B ? TradePrepareSetting.BuyHandicap : TradePrepareSetting.SellHandicap,
                                                   entrust.EntrustBS == EntrustBS.B ? TradePrepareSetting.BuyHandicapOffset : TradePrepareSetting.SellHandicapOffset),
                            EntrustAmount = entrust.EntrustAmount - entrust.BusinessAmount,
                            EntrustBS = entrust.EntrustBS,
                            FuturesDirection = entrust.FuturesDirection,
                            ModelID = "SELLAFEN.GridTrade.GTStockMonitorItem"
                        }, new TriggerInfos(Container.GetAccount(OptionGroupAccountType.Futures))
                        {
                            ModelId = "SELLAFEN.GridTrade.GTStockMonitorItem",
                            StrategyID = this.UnderlyingCode,
                            TriggerId = "btnTOver_Click",
                            TriggerInfo = "交易撤单后反转交易"
                        }, true);

                        if (!response1.HasError)
                        {
                            SELLAFENContext.EntrustData.AddSubscriber(ArbitrageHelper.GetFutureKey(response1), this, EntrustKeyType.Future);
                        }
                        else
                        {
                            // A failed re-entry is only logged, and neither branch records deal
                            // info for a re-entry.
                            Container.LogRegion.AddLog(string.Format("[{0}]撤单后反转交易时发生错误:[{1}]", UnderlyingCode, response1.ErrorInfo), TORREBEX.Log.HSLogLevel.Error);
                        }
                    }
                }
            }
        }

        /// <summary> 
        /// 更新数据
        /// </summary>
        /// <param name="before"></param>
        /// <param name="after"></param>
        internal override void GTUpdateResponse(Response before, Response after)
        {
            // The base update runs first. The totals are then rebuilt from zero under a lock on
            // this item, so concurrent calls that also lock it do not interleave the reset and the
            // sums.
            base.GTUpdateResponse(before, after);

            lock (this)
            {
                this.RotationNumber = 0;
                this.RotaryProfitLoss = 0;

                foreach (GTTriggerItem item in this.TriggerList)
                {
                    this.RotationNumber += item.RotationNumber;
                    this.RotaryProfitLoss += item.RotationProfitLoss;
                }

                // The net change is cumulative bought minus sold contracts, so 7 bought and 3 sold
                // gives 4. It is not divided, unlike the stock version's share count.
                this.IncreaseDecreaseClairegoebel = (int)(this.CumulativeBuyAmount - this.CumulativeSellAmount);
            }
        }

        /// <summary>
        /// The four hold counters are zeroed before UpdateHold, so they stay at zero when the query
        /// returns null or no row for OrderCode.
        /// </summary>
        public override void Init()
        {
            base.Init();
            LastlongHold  = 0;
            NowLongHold   = 0;
            LastShortHold = 0;
            NoShortHold   = 0;

            UpdateHold();
        }

        /// <summary>
        /// Queries the futures account's holdings for OrderCode only, and a null result leaves
        /// every position field as it was.
        /// </summary>
        public override void UpdateHold()
        {
            var holdInfos = SELLAFENContext.EntrustData.GetFutuHoldInfos(Container.GetAccount(OptionGroupAccountType.Futures), 
                new HashSet<string>() { this.OrderCode });

            if (holdInfos != null)
            {
                ApplyHoldInfos(holdInfos);
            }
        }

        /// <summary>
        /// Rows for other contracts are skipped. A buy row fills the long fields and any other row
        /// fills the short fields: hold amount, enabled amount, and today's and old enabled
        /// amounts. If several rows share a side, the last one wins.
        /// </summary>
        private void ApplyHoldInfos(List<FutureHoldInfoQueryResponse> holdInfos)
        {
            foreach (FutureHoldInfoQueryResponse item in holdInfos)
            {
                if (item.ContractCode == this.OrderCode)
                {
                    if (item.EntrustBS == EntrustBS.B)
                    {
                        this.Position = item.HoldAmount;
                        this.AvailablePosition = item.EnableAmount;
                        this.NowLongHold = item.TodayEnableAmount;
                        this.LastlongHold = item.OldEnableAmount;                        
                    }
                    else
                    {
                        this.SellPosition = item.HoldAmount;
                        this.SellAvailablePosition = item.EnableAmount;
                        this.NoShortHold = item.TodayEnableAmount;
                        this.LastShortHold = item.OldEnableAmount;                          
                    }
                }
            }
        }

        /// <summary>
        /// Closing does nothing for a futures item.
        /// </summary>
        public override void Closed()
        {
        }
    }
}
