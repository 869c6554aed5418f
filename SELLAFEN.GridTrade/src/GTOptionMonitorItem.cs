/*
 * Places and tracks opening orders for one grid-trading monitor item, taking either a stock-option
 * path or a futures path based on IsStockOption. ConfirmIsStockOption sets that flag from a market
 * string, and InitTriggerList, UpdateHold, ReverseTrendTrade and UpdateResponse all branch on it,
 * so it should be set before they run. ReverseTrendTrade prices an opening order, sends it through
 * the private Entrust, records the deal and subscribes this item to updates for the entrust key.
 * Those updates come back through UpdateResponse, which schedules timed withdrawals or re-enters
 * unfilled quantity for stock options, and leaves futures updates to the base class. UpdateHold
 * copies the current long and short holdings from the data center into the inherited position
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using QUABERIX.Common.Models;
using SELLAFEN.DataCenter;
using System.Collections.ObjectModel;
using QUABERIX.Adapter.Quote;

namespace SELLAFEN.GridTrade
{
    /// <summary>
    /// 期权监控项
    /// </summary>
    public class GTOptionMonitorItem : GTFuturesMonitorItem
    {
        /// <summary>
        /// 是否是股指期权
        /// </summary>
        public bool IsStockOption
        {
            // Selects the stock-option branch in every method here that branches on it.
            // ConfirmIsStockOption sets it.
            get;
            set;
        }

        /// <summary>
        /// 下单交易所
        /// </summary>
        public string OrderMarket
        {
            // Sent as ExchangeType on both the option request and the futures request that Entrust
            // builds.
            get;
            set;
        }

        public GTOptionMonitorItem()
            : base()
        {

        }
        /// <summary>
        /// 委托
        /// </summary>
        /// <param name="count">委托数量</param>
        /// <param name="entrustPrice">委托价格</param>
        /// <param name="entrust">开平方向</param>
        /// <param name="BS">买卖方向</param>
        /// <returns>委托结果</returns>
        private QueryResponse Entrust(int count, double entrustPrice, FuturesDirection entrust, EntrustBS BS)
        {
           
            // Both branches send an order for OrderCode with the caller's amount, price,
            // open/close and buy/sell, tagged with UnderlyingCode as strategy and trigger id. The
            // result is either the converted query item or a bare response with only HasError and
            // ErrorInfo, so callers must check HasError before using GetEntrustKey.
            if (IsStockOption)
            {
                // OrderCode fills both ContractCode and OptionCode, and the cash CoveredFlag is
                // always set on this path.
                StockOptionEntrustRequest request = new StockOptionEntrustRequest
                {
                    ContractCode = OrderCode,
                    EntrustAmount = count,
                    EntrustBS =BS,
                    EntrustPrice = entrustPrice,
                    ExchangeType = OrderMarket,
                    EntrustOC = entrust,
                    ModelID = Consts.ClientID,
                    CoveredFlag = CoveredFlag.Cash,
                    OptionCode = OrderCode,
                };
                // Option orders are charged to the OPTION account of the container.
                StockOptionEntrustResponse response = SELLAFENContext.EntrustData.StockOptionEntrust(request,
                    new TriggerInfos(Container.GetAccount(OptionGroupAccountType.OPTION))
                    {
                        ModelId = Consts.ClientID,
                        StrategyID = UnderlyingCode, // 这个写这 在其他地方要再取得到
                        TriggerId = UnderlyingCode,
                        TriggerInfo = string.Format("{0}挂单下单", UnderlyingCode)
                    }, true);

                // Conversion runs before the error check. On error the converted item is dropped
                // and only the error text is passed back.
                OptionEntrustItem query = ArbitrageHelper.ConvertStockOptionResponse(response, request);
                if (response.HasError)
                {
                    // 下单失败
                    return new QueryResponse { HasError = true, ErrorInfo = response.ErrorInfo };
                }
                else
                {
                    return query;
                }
            }
            else
            {

                FutureEntrustRequest request = new FutureEntrustRequest
                {
                    ContractCode = OrderCode,
                    EntrustAmount = count,
                    EntrustBS = BS,
                    EntrustPrice = entrustPrice,
                    ExchangeType = OrderMarket,
                    FuturesDirection = entrust,
                    ModelID = Consts.ClientID
                };

                // Futures orders use the Future account of the container instead.
                FutureEntrustResponse response = SELLAFENContext.EntrustData.FutuEntrust(request,
                    new TriggerInfos(Container.GetAccount(OptionGroupAccountType.Future))
                    {
                        ModelId = Consts.ClientID,
                        StrategyID = UnderlyingCode, // 这个写这 在其他地方要再取得到
                        TriggerId = UnderlyingCode.ToString(),
                        TriggerInfo = string.Format("{0}挂单下单", UnderlyingCode)
                    }, true);

                FutureEntrustQueryResponse query = ArbitrageHelper.ConvertFutureResponse(response, request);
                if (response.HasError)
                {
                    // 下单失败
                    return new QueryResponse { HasError = true, ErrorInfo = response.ErrorInfo };
                }
                else
                {
                    return query;
                }
            }

        }
        /// <summary>
        /// 反趋势交易
        /// </summary>
        public override void ReverseTrendTrade(QuoteSnapshot shot, bool isUpper)
        {
            // isUpper true chooses the buy side with BuyHandicap and BuyHandicapOffset for
            // pricing; false chooses the sell side with the sell settings. The order is always an
            // open.
            EntrustBS Bs = isUpper ? EntrustBS.Buy : EntrustBS.Sell;
            FuturesDirection OC = FuturesDirection.Open;
            double price = ArbitrageHelper.GetEntrustPrice(shot, Bs, isUpper ? TradePrepareSetting.BuyHandicap : TradePrepareSetting.SellHandicap,
                    isUpper ? TradePrepareSetting.BuyHandicapOffset : TradePrepareSetting.SellHandicapOffset);
            // The quantity is always TradePrepareSetting.OverTargetAmount.
            QueryResponse response = Entrust(TradePrepareSetting.OverTargetAmount, price, OC,EntrustBS.Buy);

            if (!response.HasError)
            {
                // The time is stored as an HHmmss integer, so 14:05:09 becomes 140509. The deal is
                // tagged TOver and booked to the account that matches the order kind.
                AddDealInfo(int.Parse(DateTime.Now.ToString("HHmmss")),
                    Bs, OC, TradePrepareSetting.OverTargetAmount,
                    price, response.GetEntrustKey(), 0, 0, GridTradeOrderType.TOver, IsStockOption? Container.GetAccount(OptionGroupAccountType.OPTION):Container.GetAccount(OptionGroupAccountType.Future) );

                // The subscription routes later status changes of this entrust key to
                // UpdateResponse on this item.
                SELLAFENContext.EntrustData.AddSubscriber(response.GetEntrustKey(), this,
                    IsStockOption ? EntrustKeyType.Option : EntrustKeyType.Futures);
            }
            else
            {
                // A failed order is only logged and is not retried.
                Container.LogRegion.AddLog(string.Format("标的{0}失败：{1}", UnderlyingCode, response.ErrorInfo), TORREBEX.Log.HSLogLevel.Error);
            }

        }
        /// <summary>
        /// 初始化触发列表
        /// </summary>
        public override void InitTriggerList()
        {
            // One GTOptionsTriggerItem is built per GridValueList entry, and entry i is paired
            // with OrderHander[i]. OrderHander therefore needs at least as many entries as
            // GridValueList.
            if (TriggerList == null)
            {
                TriggerList = new ObservableCollection<GTTriggerItem>();
            }
            else
            {
                // On an existing list, the base initialisation runs first and the list is then
                // cleared, so anything the base adds is removed before the rebuild.
                base.InitTriggerList();
                TriggerList.Clear();
            }
            for (int i = 0; i < TradePrepareSetting.GridValueList.Count; i++)
            {
                GTTriggerItem temp = new GTOptionsTriggerItem();
                (temp as GTOptionsTriggerItem).IsStockOption = IsStockOption;
                temp.TriggerValue = TradePrepareSetting.GridValueList[i];
                temp.PlanAmount = TradePrepareSetting.OrderHander[i];
                temp.ValueStatus = ValueStatusMode.NotTrigger;
                temp.OrderStatus = OrderStatusMode.Default;
                // A zero planned amount marks a trigger as Init. Otherwise it is High when its
                // value is above PriceOffset and Low when it is at or below it. With PriceOffset
                // 10 and amount 5, a value of 12 gives High and a value of 10 gives Low.
                if (temp.PlanAmount == 0)
                {
                    temp.TriggerType = TriggersType.Init;
                }
                else
                {
                    if (temp.TriggerValue > TradePrepareSetting.PriceOffset)
                    {
                        temp.TriggerType = TriggersType.High;
                    }
                    else
                    {
                        temp.TriggerType = TriggersType.Low;
                    }
                }
                TriggerList.Add(temp);
                // The container is set only after the item is added to the list.
                temp.SetContainer(this);
            }
        }

        /// <summary>
        /// 订阅逻辑
        /// </summary>
        public override void UpdateResponse(QueryResponse response)
        {
            if(IsStockOption)
            {
                 // The cast assumes stock-option updates arrive as OptionEntrustItem. Each entrust
                 // number is registered once in EntrustManager with isWithdrawed false, and later
                 // updates for the same number keep that entry.
                 OptionEntrustItem entrust = (OptionEntrustItem)response;

                if (!EntrustManager.ContainsKey(entrust.EntrustNo.ToString()))
                {
                    EntrustManager.TryAdd(entrust.EntrustNo.ToString(), new GTEntrustInfo
                        {
                            EntrsutKey = entrust.EntrustNo.ToString(),
                            isWithdrawed = false
                        });
                }

                // The earlier response with the same key, or null if there is none, is passed to
                // GTUpdateResponse together with the new update.
                QueryResponse exists = MonitorResponses.FirstOrDefault(e => e.GetEntrustKey() == entrust.GetEntrustKey());

                GTUpdateResponse(exists, entrust);
               
               // While the order is still on trading and a withdraw action is configured, a timer
               // is set. WithdrawTime is divided by 1000 before the trade-seconds are added, so
               // 3000 gives 3.
               if (ArbitrageHelper.IsStockOnTrading(entrust.EntrustStatus))
               {
                    if (TradePrepareSetting.WithdrawAction != WithdrawMode.None)
                    { 
                        SELLAFENContext.Timer.AddAction(Utility.AddTradeSeconds(DateTime.Now, TradePrepareSetting.WithdrawTime / 1000), delegate(object o)
                        {
                            // The callback reads the status of the captured entrust object when it
                            // fires. It withdraws only if the order is still trading and is not
                            // already marked as withdrawn.
                            if (ArbitrageHelper.IsStockOnTrading(entrust.EntrustStatus))
                            {
                                // The indexer relies on the entry that TryAdd created above for
                                // the same entrust number.
                                if (!EntrustManager[entrust.EntrustNo.ToString()].isWithdrawed)
                                {
                                    StockOptionWithdrawRequest Wid=new StockOptionWithdrawRequest
                                    {
                                         EntrustNo=entrust.EntrustNo,
                                         ExchangeType = entrust.ExchangeType,
                                         ModelID =Consts.ClientID,
                                         Account = (Container as GridTrade).GetAccount(OptionGroupAccountType.OPTION).AccountID,
                                    };

                                    // The withdraw response is not inspected, and isWithdrawed is
                                    // not changed here.
                                    StockOptionWithDrawResponse widrawResponse = SELLAFENContext.EntrustData.StockOptionWithDraw(Wid,
                                        new TriggerInfos(Container.GetAccount(OptionGroupAccountType.OPTION))
                                        {
                                            ModelId = Consts.ClientID,
                                            StrategyID = UnderlyingCode, // 这个写这 在其他地方要再取得到
                                            TriggerId = "追单重挂",
                                            TriggerInfo = string.Format("{0}期权撤单", UnderlyingCode)
                                        });
                                }
                            }

                        }, null);

                    }

                }
                // The remaining quantity is re-entered only when the status is EntrustStatus.部撤 or
                // EntrustStatus.全部成交 and WithdrawAction is None.
                if (entrust.EntrustStatus == EntrustStatus.部撤 || entrust.EntrustStatus == EntrustStatus.全部成交)
                {
                     if (TradePrepareSetting.WithdrawAction == WithdrawMode.None)
                     {
                        QuoteSnapshot shot = QuoteHelper.GetSnapshot(UnderlyingCode, Market);

                            // The unfilled part is EntrustAmount minus BusinessAmount, and a new
                            // order is placed only when it is more than 50. For example, 120 left
                            // over is placed again, while 40 is not. The quantity is passed
                            // through Utility.Round with RoundType.Ceil and 100.
                            if (entrust.EntrustAmount - entrust.BusinessAmount > 50)
                            {

                                // The new price comes from a snapshot of UnderlyingCode using the
                                // buy handicap settings. The side and open/close are copied from
                                // the old entrust.
                                StockOptionEntrustRequest request = new StockOptionEntrustRequest
                                {

                                    ContractCode = OrderCode,
                                    EntrustAmount = Utility.Round(entrust.EntrustAmount - entrust.BusinessAmount, RoundType.Ceil, 100),
                                    EntrustBS = entrust.EntrustBS,
                                    EntrustPrice = ArbitrageHelper.GetEntrustPrice(shot, EntrustBS.Buy, TradePrepareSetting.BuyHandicap,
                                        TradePrepareSetting.BuyHandicapOffset),
                                    ExchangeType = Market,
                                    EntrustOC = entrust.EntrustOC,
                                    ModelID = Consts.ClientID,
                                    CoveredFlag = CoveredFlag.Cash,
                                    OptionCode = OrderCode,
                                };
                                StockOptionEntrustResponse entrustResponse = SELLAFENContext.EntrustData.StockOptionEntrust(request,
                                    new TriggerInfos(Container.GetAccount(OptionGroupAccountType.OPTION))
                                    {
                                        ModelId = Consts.ClientID,
                                        StrategyID = UnderlyingCode, // 这个写这 在其他地方要再取得到
                                        TriggerId = "追单重挂",
                                        TriggerInfo = "期权撤单后的追单挂单"
                                    }, true);

                                // The new entrust is subscribed so that its own updates return to
                                // this method.
                                OptionEntrustItem newEntrust = ArbitrageHelper.ConvertStockOptionResponse(entrustResponse, request);
                                SELLAFENContext.EntrustData.AddSubscriber(newEntrust.GetEntrustKey(), this,
                                    IsStockOption ? EntrustKeyType.Option : EntrustKeyType.Futures);
                            }

                    }
                }
            }
            else
          # region 期货相关
            {
                // Futures updates are handled entirely by the base class.
                base.UpdateResponse(response);

            }
           #endregion   
        }

        /// <summary>
        /// 确定是否是股指期权
        /// </summary>
        /// <param name="market">市场</param>
        public void ConfirmIsStockOption(string market)
        {
            // IsStockOption becomes true when the market string contains any entry of
            // StockOptionFilterParam as a substring; otherwise it becomes false.
            if (QuoteHelper.StockOptionFilterParam.Exists(e => market.Contains(e)))
            {
                IsStockOption = true;
            }
            else
            {
                IsStockOption = false;
            }
        }

        /// <summary>
        /// 网格交易监控项初始化
        /// </summary>
        public override void Init()
        {
            // After base initialisation the four hold counters are reset to zero. UpdateHold then
            // refills them, so they stay zero when no matching holding is returned.
            base.Init();
            LastlongHold = 0;
            NowLongHold = 0;
            LastShortHold = 0;
            NoShortHold = 0;
            UpdateHold();
            // CloseTodayFirst is always switched off for this item.
            TradePrepareSetting.CloseTodayFirst = false;
        }


        /// <summary>
        /// 更新持仓增仓
        /// </summary>
        public override void UpdateHold()
        {
            if (IsStockOption)
          #region 
            {
                List<OptionHoldItem> holdInfo = null;

                // Holdings are queried for UnderlyingCode only. A null result leaves every
                // position field unchanged.
                holdInfo = SELLAFENContext.EntrustData.GetOptionHoldInfos(Container.GetAccount(OptionGroupAccountType.OPTION), new HashSet<string> { UnderlyingCode });
                if (holdInfo != null)
                {
                    //持仓情况
                    UpdataOptionHoldInfo(holdInfo);
                }
           #endregion
            }
             else
          #region
            {
                List<FutureHoldInfoQueryResponse> holdInfo = null;
                // The futures branch reads from the Future account and otherwise matches the
                // option branch.
                holdInfo = SELLAFENContext.EntrustData.GetFutuHoldInfos(Container.GetAccount(OptionGroupAccountType.Future), new HashSet<string> { UnderlyingCode });
                if (holdInfo != null)
                {
                    //持仓情况
                    UpdataFutureHoldInfo(holdInfo);
                }

            }
           #endregion
        }

        /// <summary>
        /// 更新期货的昨仓和增仓
        /// </summary>
        /// <param name="Hold">期货持仓</param>
        private void UpdataFutureHoldInfo(List<FutureHoldInfoQueryResponse> Hold)
        {
            // Only rows whose ContractCode equals OrderCode count. Buy rows fill the long fields
            // and every other side fills the short fields, and a later matching row for the same
            // side overwrites an earlier one.
            foreach (FutureHoldInfoQueryResponse item in Hold)
            {
                if (item.ContractCode == OrderCode)
                {
                    if (item.EntrustBS == EntrustBS.Buy)
                    {
                        Position = item.HoldAmount;
                        AvailablePosition = item.EnableAmount;
                        // The futures split is kept: the today-enabled amount goes to the current
                        // holding and the old-enabled amount goes to the previous-day holding.
                        NowLongHold = item.TodayEnableAmount;
                        LastlongHold = item.OldEnableAmount;

                    }
                    else
                    {
                        SellPosition = item.HoldAmount;
                        SellAvailablePosition = item.EnableAmount;
                        NoShortHold = item.TodayEnableAmount;
                        LastShortHold = item.OldEnableAmount;
                    }

                }

            }
        }

        /// <summary>
        /// 更新期权的昨仓和增仓
        /// </summary>
        /// <param name="Hold">期权持仓</param>
        private void UpdataOptionHoldInfo(List<OptionHoldItem> Hold)
        {
            foreach (OptionHoldItem item in Hold)
            {
                if (item.ContractCode == OrderCode)
                {
                    // Any hold type other than Long counts as short. The today fields are set to 0
                    // and the whole enabled amount is treated as a previous-day holding.
                    if (item.HoldType == OptionHoldDirection.Long)
                    {
                        Position = item.HoldAmount;
                        AvailablePosition = item.EnableAmount;
                        NowLongHold = 0;
                        LastlongHold = item.EnableAmount;
                    }
                    else
                    {
                        SellPosition = item.HoldAmount;
                        SellAvailablePosition = item.EnableAmount;
                        NoShortHold = 0;
                        LastShortHold = item.EnableAmount;
                    }

                }
            }

        }

        /// <summary>
        /// 关闭
        /// </summary>
        public override void Closed()
        {
        }
    }
}
