/*
 * A WPF view model for manual ETF arbitrage trading. It keeps the list of ETF codes, two fixed
 * monitor entries keyed "PressurveTest" and "DeductibleTest", and any manual trade items created
 * when orders are sent. Choosing a code or key rebuilds the manual monitor item through Init,
 * which keeps that item at index 0 of MonitorManagerRegion.ETFMonitorItems. The trade commands
 * pass a key string to BasketTrade, which sets an item's direction and statuses and starts the
 * order on a background task. LoadKey recomputes every button flag from the selected TradeKey and
 * runs after each selection, each trade and each status event. SetContainer must run before any
 * command, because it fills ETFList and MonitorItems and every command casts Container to
 * ETFArbitrage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using SELLAFEN.Common;
using QUABERIX.Common.Models;

namespace SELLAFEN.ETFArbitrage
{
    public class ETFManualTrade : Region
    {
        /// <summary>
        /// 实体集合
        /// </summary>
        public ObservableCollection<ETFTradeMonitorItem> MonitorItems
        {
            // Every property here goes through GetValue/SetValue, keyed by a lambda that names the
            // property itself. A new property must name itself in both of its accessors.
            get { return GetValue(() => MonitorItems); }
            set { SetValue(() => MonitorItems, value); }
        }
        /// <summary>
        /// 实体实体
        /// </summary>
        public ETFTradeDetails TradeItem
        {
            get { return GetValue(() => TradeItem); }
            set { SetValue(() => TradeItem, value); }
        }
        /// <summary>
        /// ETF列表
        /// </summary>
        public ObservableCollection<ETFCodeQueryResponse> ETFList
        {
            get { return GetValue(() => ETFList); }
            set { SetValue(() => ETFList, value); }
        }
        /// <summary>
        /// 选择的代码
        /// </summary>
        public ETFCodeQueryResponse SelectedCode
        {
            get { return GetValue(() => SelectedCode); }
            set { SetValue(()=> SelectedCode,value); }
        }
        /// <summary>
        /// 申购内容
        /// </summary>
        public string PurchaseAndBuyBasketContent
        {
            get { return GetValue(() => PurchaseAndBuyBasketContent); }
            set { SetValue(()=> PurchaseAndBuyBasketContent,value); }
        }
        /// <summary>
        /// 买入ETF内容
        /// </summary>
        public string BuyETFAndRedeemContent
        {
            get { return GetValue(() => BuyETFAndRedeemContent); }
            set { SetValue(()=> BuyETFAndRedeemContent,value); }
        }
        /// <summary>
        /// 是否启用下拉框
        /// </summary>
        public bool IsEnabledComboBox
        {
            get { return GetValue(() => IsEnabledComboBox); }
            set { SetValue(()=>IsEnabledComboBox ,value); }
        }
        /// <summary>
        /// 查看持仓按钮
        /// </summary>
        public bool IsPositionEnabled
        {
            get { return GetValue(() => IsPositionEnabled); }
            set { SetValue(()=>IsPositionEnabled,value); }
        }
        /// <summary>
        /// 申购、买入成分股按钮
        /// </summary>
        public bool IsPurchaseAndBuyBasketEnabled
        {
            get { return GetValue(() => IsPurchaseAndBuyBasketEnabled); }
            set { SetValue(()=> IsPurchaseAndBuyBasketEnabled,value); }
        }
        /// <summary>
        /// 卖出ETF按钮
        /// </summary>
        public bool IsSellETFEnabled
        {
            get { return GetValue(() => IsSellETFEnabled); }
            set { SetValue(()=> IsSellETFEnabled,value); }
        }
        /// <summary>
        /// 买入成分股按钮
        /// </summary>
        public bool IsBuyBasketEnabled
        {
            get { return GetValue(() => IsBuyBasketEnabled); }
            set { SetValue(()=> IsBuyBasketEnabled,value); }
        }
        /// <summary>
        /// 申购按钮
        /// </summary>
        public bool IsPurchaseEnabled
        {
            get { return GetValue(() => IsPurchaseEnabled); }
            set { SetValue(()=> IsPurchaseEnabled,value); }
        }
        /// <summary>
        /// 买入ETF，赎回按钮
        /// </summary>
        public bool IsBuyETFAndRedeemEnabled
        {
            get { return GetValue(() => IsBuyETFAndRedeemEnabled); }
            set { SetValue(()=> IsBuyETFAndRedeemEnabled,value); }
        }
        /// <summary>
        /// 买入ETF按钮
        /// </summary>
        public bool IsBuyETFEnabled
        {
            get { return GetValue(() => IsBuyETFEnabled); }
            set { SetValue(()=> IsBuyETFEnabled,value); }
        }
        /// <summary>
        /// 卖出成分股按钮
        /// </summary>
        public bool IsSellBasketEnabled
        {
            get { return GetValue(() => IsSellBasketEnabled); }
            set { SetValue(()=> IsSellBasketEnabled,value); }
        }
        /// <summary>
        /// 赎回按钮
        /// </summary>
        public bool IsRedeemEnabled
        {
            get { return GetValue(() => IsRedeemEnabled); }
            set { SetValue(()=> IsRedeemEnabled,value); }
        }
        /// <summary>
        /// 是否加载完成
        /// </summary>
        public bool IsLoadComplete
        {
            get { return GetValue(() => IsLoadComplete); }
            set { SetValue(() => IsLoadComplete, value); }
        }
        /// <summary>
        /// 实体Key
        /// </summary>
        public ETFTradeMonitorItem TradeKey
        {
            get { return GetValue(() => TradeKey); }
            set 
            { 
                // The handler is removed from the incoming item before it is added, so assigning
                // the same item again leaves one subscription, not two. The incoming value is
                // dereferenced before any check, so assigning null throws. The old item is
                // unsubscribed so that only the selected item drives StatusChanged.
                value.StatusChanged -= StatusChanged;
                if (TradeKey != null)
                    TradeKey.StatusChanged -= StatusChanged;
                value.StatusChanged += StatusChanged;
                SetValue(() => TradeKey, value); 
            }
        }

        /// <summary>
        /// Fires only for the item currently held in TradeKey, because the setter moves the
        /// subscription. It refreshes the button flags for that item's key. Items built by
        /// CreateItem also carry OnStatusChanged, so a selected manual item triggers LoadKey
        /// through both handlers.
        /// </summary>
        void StatusChanged(object e, ETFTradeStatus i)
        {
            ETFTradeMonitorItem item = (ETFTradeMonitorItem)e;
            LoadKey(item.TradeKey);
        }
        /// <summary>
        /// 代码选择改变
        /// </summary>
        public ICommand CodeSelectionedChanged
        {
            get
            {
                // The getter builds a new RelayCommand on each read, and the command argument is
                // ignored in favour of SelectedCode. The work is queued on the container's
                // EventQueue rather than run immediately, so TradeItem changes only when the queue
                // processes the event.
                return new RelayCommand<ETFCodeQueryResponse>(e =>
                {
                    ((ETFArbitrage)Container).General.EventQueue.AddEvent(8000, null, e2 =>
                    {
                        // Falls back to the first ETF when nothing is selected. If the list is
                        // empty, or Init fails, Init returns null and TradeItem becomes null.
                        TradeItem = Init(SelectedCode == null ? ETFList.FirstOrDefault() : SelectedCode);
                        // Only the two fixed keys push the rebuilt item to the component details
                        // region. For a real trade key, that region keeps showing whatever
                        // BasketTrade last selected.
                        if (TradeKey.TradeKey == "PressurveTest" || TradeKey.TradeKey == "DeductibleTest")
                        {
                            ((ETFArbitrage)Container).ComponentDetailsMonitorRegion.SetSelectItem(TradeItem);
                        }
                    });                    
                });
            }
        }
        /// <summary>
        /// 刷新
        /// </summary>
        public ICommand RefreshDataCommand
        {
            get
            {
                return new RelayCommand(Refresh);
            }
        }
        /// <summary>
        /// 实体Key改变
        /// </summary>
        public ICommand TradeKeySelectionedChanged
        {
            get
            {
                // The string parameter is not read; the branch is chosen from TradeKey, which the
                // binding is expected to have updated before this command runs.
                return new RelayCommand<string>(key =>
                {
                    // Any exception, such as no matching trade item, ends the command silently,
                    // and LoadKey is then not reached for that key.
                    try
                    {
                        string tradeKey = TradeKey.TradeKey;

                        // The two fixed-key branches are identical: both rebuild the manual
                        // monitor item and reenable the code combo box. Only LoadKey treats the
                        // two keys differently.
                        if (tradeKey == "PressurveTest")
                        {
                            // 实体项更改
                            Init(SelectedCode == null ? ETFList.FirstOrDefault() : SelectedCode);

                            // SelectedCode is defaulted after Init, so the Init call above and
                            // this assignment both resolve to the same first ETF when nothing was
                            // chosen.
                            SelectedCode = SelectedCode == null ? ETFList.FirstOrDefault() : SelectedCode;
                            PurchaseAndBuyBasketContent = "申购并买入成分股";
                            BuyETFAndRedeemContent = "买入ETF并赎回";
                            // Index 0 is the ETFMonitorItem that Init has just inserted. Reading
                            // it from there picks up the new item even though the Init return
                            // value above is discarded.
                            TradeItem = ((ETFArbitrage)Container).MonitorManagerRegion.ETFMonitorItems[0].TradeItem;
                            IsEnabledComboBox = true;

                        }
                        else if (tradeKey == "DeductibleTest")
                        {

                            // 实体项更改
                            Init(SelectedCode == null ? ETFList.FirstOrDefault() : SelectedCode);

                            SelectedCode = SelectedCode == null ? ETFList.FirstOrDefault() : SelectedCode;
                            PurchaseAndBuyBasketContent = "申购并买入成分股";
                            BuyETFAndRedeemContent = "买入ETF并赎回";
                            TradeItem = ((ETFArbitrage)Container).MonitorManagerRegion.ETFMonitorItems[0].TradeItem;
                            IsEnabledComboBox = true;
                        }
                        else
                        {
                            // 实体项更改
                            IsEnabledComboBox = false;
                            // A real trade key shows the existing item's own details, so the combo
                            // box is locked to that item's ETF. If no item matches the key,
                            // FirstOrDefault returns null, the .TradeItem access throws, and the
                            // catch below ends the command.
                            TradeItem = ((ETFArbitrage)Container).HandicapMonitorRegion.TradeItems.FirstOrDefault(e => e.TradeKey == tradeKey).TradeItem;

                            // Matches FundCode against the item's StockCode. If nothing matches,
                            // SelectedCode is null and Init returns null without touching the
                            // monitor list.
                            SelectedCode = ETFList.FirstOrDefault(e => e.FundCode == TradeItem.ETFDetails.StockCode);
                            Init(SelectedCode);
                        }

                        ((ETFArbitrage)Container).General.EventQueue.AddEvent(8000, null, e =>
                        {
                            if (tradeKey != "PressurveTest" && tradeKey != "DeductibleTest")
                                return;
                            Init(SelectedCode == null ? ETFList.FirstOrDefault() : SelectedCode);

                            // Refreshes TradeItem from the item that the deferred Init placed at
                            // index 0.
                            TradeItem = ((ETFArbitrage)Container).MonitorManagerRegion.ETFMonitorItems[0].TradeItem;
                        });

                        LoadKey(tradeKey);
                    }
                    catch
                    {

                    }
                });
            }
        }
        /// <summary>
        /// 实体买入
        /// </summary>
        public ICommand BasketTradeCommand
        {
            get
            {
                // The string argument names a case in BasketTrade; an unknown string sends no
                // order.
                return new RelayCommand<string>(type =>
                {
                    IsEnabledComboBox = false;
                    ETFTradeMonitorItem item = null;
                    // A selected real trade continues on its existing item. A fixed key always
                    // creates a new item, so each order placed from a fixed key becomes a separate
                    // monitor entry.
                    if (TradeKey.TradeKey != "PressurveTest" && TradeKey.TradeKey != "DeductibleTest")
                    {
                        item = ((ETFArbitrage)Container).HandicapMonitorRegion.TradeItems.FirstOrDefault(e => e.TradeKey == TradeKey.TradeKey);
                    }
                    else
                    {
                        // CreateItem reads TradeItem and ETFMonitorItems[0], so a code must
                        // already have been initialised through Init.
                        item = CreateItem();
                        item.TradeTriggerType = ArbitrageTradeCategoriesEnum.ManualTrade;
                        ((ETFArbitrage)Container).HandicapMonitorRegion.Add(item);
                        // The new item is registered with the handicap region and with this view's
                        // MonitorItems. OnStatusChanged later removes it from MonitorItems only.
                        MonitorItems.Add(item);
                    }


                    // Reached when a real key is selected but the handicap region no longer holds
                    // that key.
                    if (item == null)
                        throw new Exception("发送订单异常！");

                    BasketTrade(item, type);

                    // Assigning TradeKey after BasketTrade selects the item that carries the order
                    // and subscribes StatusChanged. LoadKey then reads the direction and statuses
                    // that BasketTrade has just set.
                    TradeKey = item;
                    LoadKey(item.TradeKey);

                    // Blocks the thread that runs the command for one second, on top of the second
                    // already spent in BasketTrade.
                    System.Threading.Thread.Sleep(1000);
                });
            }
        }
        /// <summary>
        /// 交易委托
        /// </summary>
        public ICommand ETFTradeCommand
        {
            get
            {
                // Same flow as BasketTradeCommand. Both commands route their key to BasketTrade,
                // and the key string alone decides whether ETF units or component stocks are
                // traded.
                return new RelayCommand<string>(type =>
                {
                    IsEnabledComboBox = false;
                    ETFTradeMonitorItem item = null;
                    if (TradeKey.TradeKey != "PressurveTest" && TradeKey.TradeKey != "DeductibleTest")
                    {
                        item = ((ETFArbitrage)Container).HandicapMonitorRegion.TradeItems.FirstOrDefault(e => e.TradeKey == TradeKey.TradeKey);
                    }
                    else
                    {
                        item = CreateItem();
                        item.TradeTriggerType = ArbitrageTradeCategoriesEnum.ManualTrade;
                        ((ETFArbitrage)Container).HandicapMonitorRegion.Add(item);
                        MonitorItems.Add(item);
                    }


                    if (item == null)
                        throw new Exception("发送订单异常！");

                    BasketTrade(item, type);

                    TradeKey = item;
                    LoadKey(item.TradeKey);

                    System.Threading.Thread.Sleep(1000);
                });
            }
        }
        /// <summary>
        /// 篮子价差改变
        /// </summary>
        public ICommand BasketValueChanged
        {
            get
            {
                // The int argument is the basket spread value from the view.
                return new RelayCommand<int>(e =>
                {
                    try
                    {
                        // The trigger amount is written only when index 0 holds a manual monitor
                        // item. With an empty list or an automatic item at index 0, only the trade
                        // amount below is re-applied.
                        if (((ETFArbitrage)Container).MonitorManagerRegion.ETFMonitorItems.Count > 0 && ((ETFArbitrage)Container).MonitorManagerRegion.ETFMonitorItems[0].TradeType == ArbitrageTradeCategoriesEnum.ManualTrade)
                        {
                            ((ETFArbitrage)Container).MonitorManagerRegion.ETFMonitorItems[0].TriggerAmount = e;
                        }
                        // Re-applies the current trade amount so that TradeItem recomputes with
                        // its own setting. If TradeItem is null this throws, and the catch ignores
                        // it.
                        TradeItem.SetTradeAmount(TradeItem.TradeSetting.TradeAmount);
                    }
                    catch
                    {

                    }
                });
            }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="Code"></param>
        /// <returns></returns>
        public ETFTradeDetails Init(ETFCodeQueryResponse Code)
        {
            // Returns null both for a null code and for any exception inside the dispatcher call.
            // Callers cannot tell the two cases apart.
            try
            {
                if (Code == null)
                    return null;

                ETFMonitorItem manualItem = new ETFMonitorItem();
                // The detail query, the item setup and the change to the bound collection all run
                // synchronously on the UI thread. Because Invoke blocks, manualItem is fully
                // initialised before its TradeItem is returned.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ETFDetailInfoResponse response = ((ETFArbitrage)Container).General.GetETFDetail(Code.FundCode);
                    // A freshly constructed setting object is passed, so the manual item starts
                    // from that object's defaults rather than from any saved preparation values.
                    ETFArbitragerepareSetting para = new ETFArbitragerepareSetting();

                    manualItem.SetContainer(Container);
                    manualItem.Init(response, para, ArbitrageTradeCategoriesEnum.ManualTrade);
                    // Keeps at most one manual item at index 0. For example, [manual A, automatic
                    // B] becomes [new, B] after A is disposed, and [automatic B] becomes [new, B]
                    // with nothing disposed.
                    if (((ETFArbitrage)Container).MonitorManagerRegion.ETFMonitorItems.Count > 0 && ((ETFArbitrage)Container).MonitorManagerRegion.ETFMonitorItems[0].TradeType == ArbitrageTradeCategoriesEnum.ManualTrade)
                    {
                        ((ETFArbitrage)Container).MonitorManagerRegion.ETFMonitorItems[0].Dispose();
                        ((ETFArbitrage)Container).MonitorManagerRegion.ETFMonitorItems.RemoveAt(0);
                    }
                    ((ETFArbitrage)Container).MonitorManagerRegion.ETFMonitorItems.Insert(0, manualItem);

                });

                return manualItem.TradeItem;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 设置容器
        /// </summary>
        /// <param name="container"></param>
        public override void SetContainer(IContainer container)
        {
            // The base call runs first so that Container is set before anything below uses it.
            base.SetContainer(container);
            // The region is assumed to be hosted in a QCControl. ETFList is replaced with the full
            // code list from its DataApi on every SetContainer call.
            ETFList = new ObservableCollection<ETFCodeQueryResponse>(((QCControl)container).DataApi.QueryETFCode());

            ETFTradeMonitorItem applyItem = new ETFTradeMonitorItem();
            applyItem.TradeKey = "PressurveTest";
            ETFTradeMonitorItem redeemItem = new ETFTradeMonitorItem();
            redeemItem.TradeKey = "DeductibleTest";
            // Each call resets MonitorItems to just the two fixed entries. These entries have only
            // a key, so LoadKey's fixed-key branches never read their direction or status.
            MonitorItems = new ObservableCollection<ETFTradeMonitorItem>() { applyItem, redeemItem };
        }
        /// <summary>
        /// 交易项
        /// </summary>
        /// <param name="item"></param>
        /// <param name="key"></param>
        void BasketTrade(ETFTradeMonitorItem item, string key)
        {
            // Each case sets Direction, ETFTradeStatus and TargetTradeStatus synchronously before
            // starting the order task. This lets LoadKey, called right after, see the new state
            // even while the order is still in flight. An unknown key sets nothing and sends
            // nothing, but still sleeps and reselects item.TradeItem.
            switch (key)
            {
                case "RigidTest":
                    item.Direction = ETFTtradeDirection.Premium;
                    item.ETFTradeStatus = ETFTradeStatus.BuyStock;
                    item.TargetTradeStatus = ETFTradeStatus.BuyStock;
                    Task.Factory.StartNew(() =>
                    {
                        item.StockTrade(EntrustBS.Buy, false);
                    });
                    break;
                // Combined case: it buys the stocks, then applies. TargetTradeStatus is Apply in
                // both paths, which LoadKey uses to lock the separate buy-stock and apply buttons
                // while stocks are still being bought.
                case "ButteTest":
                    item.Direction = ETFTtradeDirection.Premium;

                    bool isAllStockFinished = true;
                    foreach (var stockItem in item.TradeItem.DetailsList)
                    {
                        if (stockItem.IsNeedTrade)
                        {
                            // A stock counts as finished when its filled amount is within 49 of
                            // its target. For example, target 1000 with 960 filled (difference 40)
                            // is finished, while 940 filled (difference 60) is not. Stocks with
                            // IsNeedTrade false are ignored, so a basket with none to trade goes
                            // straight to the apply step.
                            if (Math.Abs(stockItem.Responses.BusinessAmount - stockItem.TargetAmount) < 50)
                                continue;
                            else
                                isAllStockFinished = false;
                        }
                    }

                    item.TargetTradeStatus = ETFTradeStatus.Apply;

                    // Skips straight to the apply step when every required stock is already
                    // filled. Otherwise it starts the stock buy and leaves the apply step for
                    // later.
                    if (isAllStockFinished)
                    {
                        item.ETFTradeStatus = ETFTradeStatus.Apply;

                        Task.Factory.StartNew(() =>
                        {
                            item.ETFApplyRedeem(EntrustBS.Buy);
                        });
                    }
                    else
                    {
                        item.ETFTradeStatus = ETFTradeStatus.BuyStock;

                        // 买入股票
                        Task.Factory.StartNew(() =>
                        {
                            item.StockTrade(EntrustBS.Buy, false);
                        });
                    }
                    break;
                case "RetardTest":
                    item.Direction = ETFTtradeDirection.Discount;
                    item.ETFTradeStatus = ETFTradeStatus.SellStock;
                    item.TargetTradeStatus = ETFTradeStatus.SellStock;
                    // 卖成分股
                    Task.Factory.StartNew(() =>
                    {
                        item.StockTrade(EntrustBS.Sell, false);
                    });
                    break;
                case "LightTest":
                    item.Direction = ETFTtradeDirection.Premium;
                    item.ETFTradeStatus = ETFTradeStatus.Apply;
                    item.TargetTradeStatus = ETFTradeStatus.Apply;
                    // 申购
                    Task.Factory.StartNew(() =>
                    {
                        item.ETFApplyRedeem(EntrustBS.Buy);
                    });
                    break;
                case "ShowNoCashTest":
                    item.Direction = ETFTtradeDirection.Discount;
                    item.ETFTradeStatus = ETFTradeStatus.Redeem;
                    item.TargetTradeStatus = ETFTradeStatus.Redeem;
                    // 赎回
                    Task.Factory.StartNew(() =>
                    {
                        item.ETFApplyRedeem(EntrustBS.Sell);
                    });
                    break;
                case "GuaranteeTest":
                    item.Direction = ETFTtradeDirection.Discount;
                    item.ETFTradeStatus = ETFTradeStatus.BuyETF;
                    item.TargetTradeStatus = ETFTradeStatus.BuyETF;
                    // 竞价买入
                    Task.Factory.StartNew(() =>
                    {
                        item.ETFTrade(EntrustBS.Buy, false);
                    });
                    break;
                case "BottleTest":
                    item.Direction = ETFTtradeDirection.Premium;
                    item.ETFTradeStatus = ETFTradeStatus.SellETF;
                    item.TargetTradeStatus = ETFTradeStatus.SellETF;
                    // 竞价卖出
                    Task.Factory.StartNew(() =>
                    {
                        item.ETFTrade(EntrustBS.Sell, false);
                    });
                    break;
                // Combined case: it buys ETF units, then redeems, with TargetTradeStatus set to
                // Redeem in both paths. This is the discount-side counterpart of "ButteTest".
                case "SuspectTest":
                    item.Direction = ETFTtradeDirection.Discount;

                    bool isAllETFeFinished = true;
                    // Unlike the stock check above, which uses < 50, this counts a gap of exactly
                    // 50 as finished. For example, target 1000 with 950 filled is finished here,
                    // while 949 filled is not.
                    if (Math.Abs(item.TradeItem.ETFDetails.TargetAmount - item.TradeItem.ETFDetails.Responses.BusinessAmount) > 50)
                    {
                        isAllETFeFinished = false;
                    }

                    item.TargetTradeStatus = ETFTradeStatus.Redeem;
                    if (isAllETFeFinished)
                    {
                        item.ETFTradeStatus = ETFTradeStatus.Redeem;
                        Task.Factory.StartNew(() =>
                        {
                            item.ETFApplyRedeem(EntrustBS.Sell);
                        });
                    }
                    else
                    {
                        // While ETF units are still being bought, the status is set to BuyETF.
                        item.ETFTradeStatus = ETFTradeStatus.BuyETF;
                        // 竞价买入
                        Task.Factory.StartNew(() =>
                        {
                            item.ETFTrade(EntrustBS.Buy, false);
                        });
                    }

                    break;
            }

            // Waits one second on the calling thread before publishing the item. The background
            // order call started above may still be running at this point.
            System.Threading.Thread.Sleep(1000);

            // TradeItem and the component details region both switch to the traded item. For a
            // fixed key, that item is the clone made in CreateItem.
            TradeItem = item.TradeItem;

            ((ETFArbitrage)Container).ComponentDetailsMonitorRegion.SetSelectItem(item.TradeItem);
        }

        /// <summary>
        /// Only the fixed-key branches leave IsEnabledComboBox untouched. The branch for a real
        /// trade key reads TradeKey, so TradeKey must be set before this is called with such a key.
        /// </summary>
        void LoadKey(string key)
        {
            // Allows every entry action from this key, both premium-side and discount-side. The
            // two sell-side actions, SellETF and SellBasket, stay off.
            if (key == "PressurveTest")
            {
                IsPositionEnabled = true;
                IsPurchaseAndBuyBasketEnabled = true;
                IsSellETFEnabled = false;
                IsBuyBasketEnabled = true;
                IsPurchaseEnabled = true;
                IsBuyETFAndRedeemEnabled = true;
                IsBuyETFEnabled = true;
                IsSellBasketEnabled = false;
                IsRedeemEnabled = true;
            }
            else if (key == "DeductibleTest")
            {
                IsPositionEnabled = false;
                IsPurchaseAndBuyBasketEnabled = false;
                IsSellETFEnabled = false;
                IsBuyBasketEnabled = false;
                IsPurchaseEnabled = false;
                IsBuyETFAndRedeemEnabled = false;
                IsBuyETFEnabled = false;
                IsSellBasketEnabled = true;
                IsRedeemEnabled = false;
            }
            else
            {
                // For a real trade, every flag starts enabled. The direction branch then switches
                // off the other side's buttons, and the status switch narrows this side's buttons.
                // Any status not listed in a switch keeps these defaults.
                IsPositionEnabled = false;
                IsEnabledComboBox = false;
                IsPurchaseAndBuyBasketEnabled = true;
                IsSellETFEnabled = true;
                IsBuyBasketEnabled = true;
                IsPurchaseEnabled = true;
                IsBuyETFAndRedeemEnabled = true;
                IsBuyETFEnabled = true;
                IsSellBasketEnabled = true;
                IsRedeemEnabled = true;

                // Example: Premium with status BuyStock and target Apply leaves only the combined
                // apply-and-buy-basket button enabled on this side. With target BuyStock instead,
                // buy-basket and apply are enabled as well.
                if (TradeKey.Direction == ETFTtradeDirection.Premium)
                {
                    IsBuyETFEnabled = false;
                    IsBuyETFAndRedeemEnabled = false;
                    IsSellBasketEnabled = false;
                    IsRedeemEnabled = false;
                    switch (TradeKey.ETFTradeStatus)
                    {
                        case ETFTradeStatus.BuyStock:
                            if (TradeKey.TargetTradeStatus == ETFTradeStatus.Apply ||
                                TradeKey.TargetTradeStatus == ETFTradeStatus.SellETF||
                                TradeKey.TargetTradeStatus == ETFTradeStatus.BuyStockAndApply)
                            {
                                IsBuyBasketEnabled = false;
                                IsPurchaseEnabled = false;
                                IsSellETFEnabled = false;
                                IsPurchaseAndBuyBasketEnabled = true;
                            }
                            else
                            {
                                IsBuyBasketEnabled = true;
                                IsPurchaseEnabled = true;
                                IsSellETFEnabled = false;
                                IsPurchaseAndBuyBasketEnabled = true;
                            }
                            break;
                        case ETFTradeStatus.BuyStockFinished:
                            IsBuyBasketEnabled = false;
                            IsPurchaseEnabled = true;
                            IsSellETFEnabled = false;
                            IsPurchaseAndBuyBasketEnabled = true;
                            break;
                        case ETFTradeStatus.Apply:
                            IsBuyBasketEnabled = false;
                            IsPurchaseEnabled = false;
                            IsSellETFEnabled = false;
                            IsPurchaseAndBuyBasketEnabled = false;
                            break;
                        case ETFTradeStatus.ApplyFinished:
                            IsBuyBasketEnabled = false;
                            IsPurchaseEnabled = false;
                            IsSellETFEnabled = true;
                            IsPurchaseAndBuyBasketEnabled = false;
                            break;
                        case ETFTradeStatus.SellETF:
                        case ETFTradeStatus.SellETFFinished:
                            IsBuyBasketEnabled = false;
                            IsPurchaseEnabled = false;
                            IsSellETFEnabled = false;
                            IsPurchaseAndBuyBasketEnabled = false;
                            break;
                    }
                }
                else
                {
                    IsBuyBasketEnabled = false;
                    IsPurchaseEnabled = false;
                    IsSellETFEnabled = false;
                    IsPurchaseAndBuyBasketEnabled = false;
                    switch (TradeKey.ETFTradeStatus)
                    {
                        case ETFTradeStatus.BuyETF:
                            // Example: status BuyETF with target Redeem enables the combined
                            // button and redeem, but not a second plain ETF buy. With target
                            // BuyETF, the plain buy stays enabled too.
                            if (TradeKey.TargetTradeStatus == ETFTradeStatus.Redeem ||
                                TradeKey.TargetTradeStatus == ETFTradeStatus.SellStock||
                                TradeKey.TargetTradeStatus == ETFTradeStatus.BuyETFAndRedeem)
                            {
                                IsBuyETFEnabled = false;
                                IsBuyETFAndRedeemEnabled = true;
                                IsSellBasketEnabled = false;
                                IsRedeemEnabled = true;
                            }
                            else
                            {
                                IsBuyETFEnabled = true;
                                IsBuyETFAndRedeemEnabled = true;
                                IsSellBasketEnabled = false;
                                IsRedeemEnabled = true;
                            }
                            break;
                        case ETFTradeStatus.BuyETFFinished:
                            IsBuyETFEnabled = false;
                            IsBuyETFAndRedeemEnabled = true;
                            IsSellBasketEnabled = false;
                            IsRedeemEnabled = true;
                            break;
                        case ETFTradeStatus.Redeem:
                            IsBuyETFEnabled = false;
                            IsBuyETFAndRedeemEnabled = false;
                            IsSellBasketEnabled = false;
                            IsRedeemEnabled = false;
                            break;
                        case ETFTradeStatus.RedeemFinished:
                            IsBuyETFEnabled = false;
                            IsBuyETFAndRedeemEnabled = false;
                            IsSellBasketEnabled = true;
                            IsRedeemEnabled = false;
                            break;
                        case ETFTradeStatus.SellETFFinished:
                        case ETFTradeStatus.SellStock:
                        case ETFTradeStatus.SellStockFinished:
                            IsBuyETFEnabled = false;
                            IsBuyETFAndRedeemEnabled = false;
                            IsSellBasketEnabled = false;
                            IsRedeemEnabled = false;
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// 刷新
        /// </summary>
        public void Refresh()
        {
            MessageBox.Show("没啥用啊");
        }
        /// <summary>
        /// 创建实体
        /// </summary>
        /// <returns></returns>
        ETFTradeMonitorItem CreateItem()
        {
            // The new key comes from the container's batch number source. It is converted to a
            // string so that it can be matched against keys in the handicap region.
            ETFTradeMonitorItem item = new ETFTradeMonitorItem();
            item.TradeKey = ((ETFArbitrage)Container).General.QuerResponses.GetBatchNo(91, 6).ToString();
            // Reads the index-0 monitor item, so Init must have inserted one, or this throws.
            item.TriggSpreadPrice = ((ETFArbitrage)Container).MonitorManagerRegion.ETFMonitorItems[0].PriceSpread;
            item.TriggerTime = DateTime.Now;
            item.ETFCode = TradeItem.ETFDetails.StockCode;
            item.Market = TradeItem.ETFDetails.Market;
            item.StartTime = DateTime.Now;
            item.TradeAmount = TradeItem.TradeSetting.TradeAmount;
            // Both the item and its TradeItem copy get the container, and the order calls in
            // BasketTrade run through this item.
            item.TradeItem = TradeItem.Clone();
            item.SetContainer(Container);
            item.TradeItem.SetContainer(Container);
            // Subscribed at creation, so the item keeps reporting to OnStatusChanged after another
            // item is selected. This is how finished items that are no longer selected are
            // removed.
            item.StatusChanged += OnStatusChanged;


            return item;
        }

        void OnStatusChanged(object sender, ETFTradeStatus status)
        {
            try
            {
                ETFTradeMonitorItem item = (ETFTradeMonitorItem)sender;
                // Removes an item only when it is no longer selected and has reached
                // SellStockFinished or SellETFFinished. The selected item stays listed even when
                // finished, and its other status changes refresh the buttons.
                if (TradeKey != item && (status == ETFTradeStatus.SellStockFinished || status == ETFTradeStatus.SellETFFinished))
                {
                    MonitorItems.Remove(item);
                    return;
                }
                else if (TradeKey == item)
                {
                    LoadKey(TradeKey.TradeKey);
                }
            }
            catch
            {

            }
        }
    }
}
