/*
 * Runs one stock inside a grid strategy with amounts in shares. Grid and reversal amounts from the
 * settings are multiplied by 100 when triggers and orders are built, and the net bought-minus-sold
 * total is divided by 100. Status updates are tracked in EntrustManager and merged through
 * GTUpdateResponse. They may then schedule a timed withdrawal or, after a withdrawal, an
 * asynchronous re-entry of the remainder. Orders are subscribed under the stock code joined with
 * the order number, and holdings come from the stock account for UnderlyingCode, using only the
 * first returned row.
 */
using SELLAFEN.DataCenter;
using QUABERIX.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SELLAFEN.GridTrade
{
    public class GTStockMonitorItem : GTMonitorItem
    {
        /// <summary>
        /// Opens a position on the broken side like the futures item, but with OverTargetAmount *
        /// 100 shares (5 becomes 500) and a batch number from the entrust service. The send returns
        /// synchronously.
        /// </summary>
        public override void ReverseTrendTrade(QuoteSnapshot shot, bool isUpper)
        {
            StockEntrustRequest entrustRequest = new StockEntrustRequest
            {
                StockCode = this.UnderlyingCode,
                ExchangeType = this.Market,
                BatchNo = SELLAFENContext.EntrustData.GetBatchNo(88, 9),
                EntrustAmount = TradePrepareSetting.OverTargetAmount * 100,
                EntrustBS = isUpper ? EntrustBS.B : EntrustBS.S,
                ModelID = "SELLAFEN.GridTrade.GTStockMonitorItem"
            };

            entrustRequest.EntrustPrice = ArbitrageHelper.GetEntrustPrice(shot, entrustRequest.EntrustBS,
                                      isUpper ? TradePrepareSetting.BuyHandicap : TradePrepareSetting.SellHandicap,
                                      isUpper ? TradePrepareSetting.BuyHandicapOffset : TradePrepareSetting.SellHandicapOffset);

            var response = SELLAFENContext.EntrustData.StockEntrust(entrustRequest, new TriggerInfos(Container.GetAccount(OptionGroupAccountType.Stock))
            {
                ModelId = "SELLAFEN.GridTrade.GTStockMonitorItem",
                StrategyID = this.UnderlyingCode,
                TriggerId = "btnTOver_Click",
                TriggerInfo = "参数调整,反转开仓"
            }, true);

            if (!response.HasError)
            {
                // Here the subscription is registered before the deal record. The deal uses the
                // response's side and order number as its key, with a null futures direction.
                SELLAFENContext.EntrustData.AddSubscriber(response.StockCode + response.EntrustNo, this, EntrustKeyType.StockKey);
                this.AddDealInfo(int.Parse(DateTime.Now.ToString("MMdd")), response.EntrustBS, null, entrustRequest.EntrustAmount,
                                 entrustRequest.EntrustPrice, response.EntrustNo.ToString(), 0, 0, GridTradeOrderType.TOver, Container.GetAccount(OptionGroupAccountType.Stock));
            }
            else
            {
                Container.LogRegion.AddLog(string.Format("[{0}]创建反转开仓交易时发生错误:[{1}]", UnderlyingCode, response.ErrorInfo), TORREBEX.Log.HSLogLevel.Error);
            }
        }

        /// <summary>
        /// Handles one stock order status update. The order number is registered in EntrustManager
        /// with isWithdrawed false, so the timer action's indexer finds it. The earlier update with
        /// the same entrust key, or null, is merged through GTUpdateResponse before deciding on
        /// withdrawal or re-entry.
        /// </summary>
        public override void UpdateResponse(WithdrawInfo withdrawInfo, QueryResponse response)
        {
            StockEntrustQueryResponse entrust = (StockEntrustQueryResponse)response;

            if (!EntrustManager.ContainsKey(entrust.EntrustNo.ToString()))
            {
                EntrustManager.TryAdd(entrust.EntrustNo.ToString(), new GTEntrustInfo { EntrsutKey = entrust.EntrustNo.ToString(), isWithdrawed = false });
            }

            QueryResponse before = this.MonitorResponses.FirstOrDefault(e => e.GetEntrustKey() == entrust.GetEntrustKey());
            GTUpdateResponse(before, entrust);

            if (ArbitrageHelper.IsStockOnTrading(entrust))
            {
                if (TradePrepareSetting.WithdrawAction != WithdrawMode.NoWithdraw)
                {
                    // The delay is WithdrawTime/1000 trading seconds, and every still-trading
                    // update schedules another action. The withdrawal itself is sent
                    // asynchronously with no callback.
                    SELLAFENContext.Timer.AddAction((Utility.AddTradeSeconds(DateTime.Now, TradePrepareSetting.WithdrawTime / 1000)), e =>
                    {
                        // The check is made again when the timer fires because the captured
                        // response may have changed by then. The withdrawal is sent only if the
                        // tracking entry is not yet marked withdrawn.
                        if (ArbitrageHelper.IsStockOnTrading(entrust))
                        {
                            if (!this.EntrustManager[entrust.EntrustNo.ToString()].isWithdrawed)
                                SELLAFENContext.EntrustData.StockWithdrawAsyc(
                                     new StockWithdrawEntrustRequest
                                     {
                                         EntrustNo = entrust.EntrustNo,
                                         Code = this.UnderlyingCode,
                                         ModelID = "SELLAFEN.GridTrade.GTStockMonitorItem"
                                     }, new TriggerInfos(Container.GetAccount(OptionGroupAccountType.Stock))
                                     {
                                         ModelId = "SELLAFEN.GridTrade.GTStockMonitorItem",
                                         StrategyID = this.UnderlyingCode,
                                         TriggerId = "btnTOver_Click",
                                         TriggerInfo = "超时撤单"
                                     }, null);
                        }
                    }, null);
                }
            }

            //撤单后反转开仓
            if (entrust.EntrustStatus == EntrustStatus.EAS_Withdrawed || entrust.EntrustStatus == EntrustStatus.EAS_Outage)
            {
                // Re-entry happens only in NoWithdraw mode, through the asynchronous send.
                if (TradePrepareSetting.WithdrawAction == WithdrawMode.NoWithdraw)
                {
                    QuoteSnapshot shot = QuoteHelper.GetSnapshot(this.UnderlyingCode, this.Market);

                    // Only a remainder above 50 shares is re-entered, so 1000 entrusted with 950
                    // filled leaves 50 and sends nothing. The amount sent is the remainder run
                    // through Utility.Round with a unit of 100.
                    if (entrust.EntrustAmount - entrust.BusinessAmount > 50)
                    {
                        SELLAFENContext.EntrustData.StockEntrustAsyc(new StockEntrustRequest
                        {
                            StockCode = this.UnderlyingCode,
                            ExchangeType = this.Market,
                            EntrustPrice = ArbitrageHelper.GetEntrustPrice(shot, EntrustBS.B,
                                                   TradePrepareSetting.BuyHandicap,
                                                   TradePrepareSetting.BuyHandicapOffset),
                            BatchNo = SELLAFENContext.EntrustData.GetBatchNo(84, 9),
                            EntrustAmount = Utility.Round(entrust.EntrustAmount - entrust.BusinessAmount, RoundType.Normal, 100),
                            EntrustBS = entrust.EntrustBS,
                            ModelID = "SELLAFEN.GridTrade.GTStockMonitorItem"
                        }, new TriggerInfos(Container.GetAccount(OptionGroupAccountType.Stock))
                        {
                            ModelId = "SELLAFEN.GridTrade.GTStockMonitorItem",
                            StrategyID = this.UnderlyingCode,
                            TriggerId = "btnTOver_Click",
                            TriggerInfo = "交易撤单后反转交易"
                        }, true, response2 =>
                        {
                            // The subscription is made in the callback once the response arrives,
                            // and an error response there is dropped without a log.
                            if (!response2.HasError)
                            {
                                SELLAFENContext.EntrustData.AddSubscriber(response2.StockCode + response2.EntrustNo, this, EntrustKeyType.StockKey);
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Builds one trigger per grid value, and OrderHander is read by the same index, so it
        /// needs at least GridValueList.Count entries. PlanAmount is the OrderHander entry times
        /// 100, so 3 becomes 300, and each item records PriceOffset as its initial grid value. A
        /// zero amount gives Init, a value above PriceOffset gives High, and anything else,
        /// equality included, gives Low.
        /// </summary>
        public override void InitTriggerList()
        {
            if(this.TriggerList == null)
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
                GTTriggerItem item  = new GTStockTriggerItem();
                item.TriggerValue   = TradePrepareSetting.GridValueList[i];
                item.PlanAmount     = TradePrepareSetting.OrderHander[i] * 100;
                item.ValueStatus    = ValueStatusMode.NoPurchase;
                item.OrderStatus    = OrderStatusMode.Filled;
                item.InitGridValue  = TradePrepareSetting.PriceOffset;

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
        /// 更新数据
        /// </summary>
        /// <param name="before"></param>
        /// <param name="after"></param>
        internal override void GTUpdateResponse(Response before, Response after)
        {
            // After the base update, the rotation count and rotation profit are summed from zero
            // over all triggers under a lock on this item.
            base.GTUpdateResponse(before, after);

            lock (this) {
                this.RotationNumber = 0;
                this.RotaryProfitLoss = 0;

                foreach (GTTriggerItem item in this.TriggerList) {
                    this.RotationNumber += item.RotationNumber;
                    this.RotaryProfitLoss += item.RotationProfitLoss;
                }

                // The cast applies to the difference before the division, so the net is truncated
                // by integer division: 1250 bought and 0 sold gives 12.
                this.IncreaseDecreaseClairegoebel = (int)(this.CumulativeBuyAmount - this.CumulativeSellAmount) / 100;
            }
        }

        /// <summary>
        /// There are no per-side hold counters to reset here; only the position fields set by
        /// UpdateHold are refreshed.
        /// </summary>
        public override void Init()
        {
            base.Init();
            UpdateHold();
        }

        public override void UpdateHold()
        {
            List<StockHoldInfoQueryResponse> holdInfos = SELLAFENContext.EntrustData.GetStockHoldInfos(
                Container.GetAccount(OptionGroupAccountType.Stock),
                new HashSet<string>() { this.UnderlyingCode });

            // A null or empty result leaves Position and AvailablePosition unchanged. With several
            // rows only the first is used, and the sell-side position fields are never set here.
            if (holdInfos != null && holdInfos.Count > 0)
            {
                StockHoldInfoQueryResponse holdInfo = holdInfos[0];
                this.Position = holdInfo.HoldAmount;
                this.AvailablePosition = holdInfo.EnableAmount;
            }
        }

        /// <summary>
        /// Closing does nothing for a stock item.
        /// </summary>
        public override void Closed()
        {
        }
    }
}
