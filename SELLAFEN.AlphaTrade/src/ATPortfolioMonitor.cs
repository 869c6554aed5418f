/*
 * Keeps the list of watched portfolio items and the currently selected one, and drives their
 * charts, subscriptions and position data. Adding a portfolio builds an item from it, checks that
 * the index has a price, subscribes and builds trade monitors, starts both charts on background
 * tasks, then selects the item. Assigning the selection rebuilds the selected item's charts and
 * transfer data, and assigning null clears the charts. Removing an item first resets the transfer
 * targets of the other items, then unsubscribes it, disposes its hedging resources and moves the
 * selection to the first remaining item. A position dialog replaces an item's stock and hedging
 * positions, and the container is passed down to every item so they can reach the portfolio
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORREBEX.WPF.Core;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Dynamic;
using QUABERIX.Core;
using System.Threading.Tasks;
using QUABERIX.Common.Models;
using System.Windows;
using System.Windows.Media;
using QUABERIX.Component.Quote;
using System.Xml.Serialization;
using SELLAFEN.DataCenter;
using SELLAFEN.AlgoTrade;
using Newtonsoft.Json;
using SELLAFEN.AlphaTrade.Themes;
using TORREBEX.Log;

namespace SELLAFEN.AlphaTrade
{
    /// <summary>
    /// 监控
    /// </summary>
    public class ATPortfolioMonitor : Region
    {
        /// <summary>Module name under which the alpha-trade manager, monitor and status are saved.</summary>
        public const string _fileName = "AlphaTrade";

        /// <summary>
        /// Starts with an empty list so AddCommandExe and SetContainer can add to it and enumerate
        /// it before any saved state is assigned.
        /// </summary>
        public ATPortfolioMonitor()
        {
            MonitorItems = new ObservableCollection<ATPortfolioMonitorItem>();
        }

        /// <summary>
        /// This list carries no JsonIgnore, so it is serialized with the region, while the
        /// selection, the temporary list and the commands are not.
        /// </summary>
        public ObservableCollection<ATPortfolioMonitorItem> MonitorItems
        {
            get { return GetValue<ObservableCollection<ATPortfolioMonitorItem>>(() => MonitorItems); }
            set { SetValue(() => MonitorItems, value); }
        }

        [JsonIgnore]
        public ATPortfolioMonitorItem MonitorItem
        {
            get { return GetValue<ATPortfolioMonitorItem>(() => MonitorItem); }
            // Assigning null clears the previous item's deviation and time-sharing charts before
            // dropping it. Assigning an item stores it first, because the lines below read it back
            // through MonitorItem. The setter then rebuilds the item's charts and, when a
            // transferring monitor exists, its transfer data.
            set
            {
                if (value == null)
                {
                    if (MonitorItem != null)
                    {
                        MonitorItem.ClearDeviationCurveChart(MonitorItem);
                        MonitorItem.ClearTimeSharingWireChart(MonitorItem);
                        SetValue(() => MonitorItem, value);
                    }
                    else
                    {
                        SetValue(() => MonitorItem, value);
                    }
                }
                else
                {
                    SetValue(() => MonitorItem, value);

                    // The item's portfolio is found by Id in the manager; First throws
                    // InvalidOperationException when none matches, and that exception leaves the
                    // setter.
                    ATPortfolio portfolio = (MonitorItem.Container as AlphaTrade).PortfolioManager.Portfolios.First(a => a.Id == MonitorItem.Id);
                    MonitorItem.CreateDeviationCurveChart(portfolio);
                    if (MonitorItem.TransferringMonitor != null)
                    {
                        MonitorItem.TimeSharingWireChart(portfolio);
                        MonitorItem.TransferringMonitor.GetTargetCombinationCollection();

                        // With a target chosen, the steps run in this order: the transfer chart is
                        // initialised, sell and buy data are reloaded, and then the chart values
                        // are computed.
                        if (MonitorItem.TransferringMonitor.TargetPortfolio != null)
                        {

                            ATPortfolio targetPortfolio = (MonitorItem.Container as AlphaTrade).PortfolioManager.Portfolios.First(a => a.Id == MonitorItem.TransferringMonitor.TargetPortfolio.Id);
                            if (targetPortfolio != null)
                            {
                                MonitorItem.TransferringMonitor.InitTransfertChart(portfolio);
                                MonitorItem.TransferringMonitor.GetSellPortfolioData(portfolio);
                                MonitorItem.TransferringMonitor.GetBuyPortfolioData();
                                MonitorItem.TransferringMonitor.CalculateInitTransfertChart(portfolio);
                            }
                        }
                        else
                        {
                            // With no target, each sell row's amounts and progress are set to
                            // zero, and the target rows and transfer chart are cleared so no
                            // earlier transfer stays on screen.
                            foreach (var sellItem in MonitorItem.TransferringMonitor.SellMonitorItems)
                            {
                                sellItem.PlanAmount = 0;
                                sellItem.OverlapAmount = 0;
                                sellItem.OrderAmount = 0;
                                sellItem.BusinessAmount = 0;
                                sellItem.Progress = 0;
                            }
                            MonitorItem.TransferringMonitor.TargetMonitorItems = null;
                            MonitorItem.TransferringMonitor.ClearTransfertChart(portfolio);
                        }
                    }
                }

            }
        }

        [JsonIgnore]
        public ObservableCollection<ATPortfolioMonitorItem> TempMonitorItems
        {
            get { return GetValue<ObservableCollection<ATPortfolioMonitorItem>>(() => TempMonitorItems); }
            set { SetValue(() => TempMonitorItems, value); }
        }
        #region 命令
        /// <summary>
        /// Each read of these command properties returns a new RelayCommand that wraps the handler
        /// below.
        /// </summary>
        [JsonIgnore]
        public ICommand AddCommand
        {
            get { return new RelayCommand<ATPortfolio>(AddCommandExe); }
        }

        [JsonIgnore]
        public ICommand DeleteCommand
        {
            get { return new RelayCommand<ATPortfolio>(DeleteCommandExe); }
        }

        [JsonIgnore]
        public ICommand UpdatePositionCommand
        {
            get
            {
                // The can-execute check blocks the handler when no item is passed.
                return new RelayCommand<ATPortfolioMonitorItem>(UpdatePositionCommandExe, f => f != null);
            }
        }
        #endregion

        /// <summary>
        /// 添加
        /// </summary>
        private void AddCommandExe(ATPortfolio portfolio)
        {
            // The item is declared outside the try so the catch can tell whether it was created
            // and undo its addition.
            ATPortfolioMonitorItem monitorItem = null;
            try
            {
                monitorItem = new ATPortfolioMonitorItem();
                monitorItem.SetContainer(Container);

                monitorItem.Id = portfolio.Id;
                monitorItem.Name = portfolio.Name;
                monitorItem.Index = portfolio.Index;
                monitorItem.BaseDate = portfolio.BaseDate;
                monitorItem.IndexBasePrice = portfolio.IndexBasePrice;
                portfolio.IsTrading = false;
                // The index price is read from the quote helper using the index and market codes.
                monitorItem.IndexPrice = QuoteHelper.GetLastPrice(monitorItem.Index.IndexCode, monitorItem.Index.MarketCode);
                // A price of zero means no quote is available for the index. The add is abandoned
                // before the item joins the list, and IsMonitoring is reset so the portfolio shows
                // as not watched.
                if (monitorItem.IndexPrice == 0)
                {
                    ((AlphaTrade)Container).LogRegion.AddLog("未监控到当前指数价格，行情无法下达成交合约或恒生指数时间无效，请检查后重试！", HSLogLevel.DEBUG);
                    portfolio.IsMonitoring = false;
                    return;
                }
                monitorItem.WeightType = portfolio.WeightType;
                monitorItem.Amount = portfolio.Amount;
                // The item is added to the list before subscribing and building monitors, so on a
                // later failure the catch removes it again and releases its subscriptions.
                MonitorItems.Add(monitorItem);
                // Settings, subscription and trade monitor creation run in this order after the
                // item is added, and an exception in any of them goes to the catch.
                monitorItem.Setting();
                monitorItem.Subscribe(portfolio);

                monitorItem.CreateTradeMonitor(portfolio);

                // Both charts are built on thread-pool tasks that are not awaited. The add returns
                // before they finish, and exceptions inside them do not reach the catch below.
                Task.Factory.StartNew(() =>
                {
                    monitorItem.CreateDeviationCurveChart(portfolio);
                });
                Task.Factory.StartNew(() =>
                {
                    monitorItem.TimeSharingWireChart(portfolio);
                });

                monitorItem.IsTradeChangeStatus = true;
                //资源加载完毕，监控资源状态
                monitorItem.BuyingMonitor.BuyWithDrawIsShow = true;
                monitorItem.SellingMonitor.SellWithDrawIsShow = true;
                monitorItem.TransferringMonitor.TransferTimeIsShow = true;
                // The hedging item takes the index's contract type as its contract code and gets a
                // reference to this item.
                monitorItem.HedgingMonitorItem.ContractCode = monitorItem.Index.ContractType;
                monitorItem.HedgingMonitorItem.SetMonitorItem(monitorItem);

                // Selecting the new item goes through the MonitorItem setter, which builds the
                // deviation chart again. The buying monitor is then switched from Default to
                // Buying status.
                MonitorItem = monitorItem;
                MonitorItem.BuyingMonitor.TabItemSwitch(ATPortfolioTradeStatus.Default, ATPortfolioTradeStatus.Buying);
            }
            catch (Exception ex)
            {
                portfolio.IsMonitoring = false;
                SELLAFENUserContext.Logger.LogInfo(ex.Message);
                if (monitorItem != null && MonitorItems.Remove(monitorItem))
                {
                    try
                    {
                        monitorItem.Unsubscribe(portfolio);
                        monitorItem.HedgingMonitorItem.Dispose();
                        // If the failed item was selected, the selection moves to the first
                        // remaining item, or to null when the list is now empty.
                        if (MonitorItem == monitorItem) MonitorItem = MonitorItems.FirstOrDefault();
                    }
                    catch (Exception inner)
                    {
                        SELLAFENUserContext.Logger.LogInfo(inner.Message);
                    }
                }
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void DeleteCommandExe(ATPortfolio portfolio)
        {
            // The null guard lets the lookup below run even when the list was assigned null.
            if (MonitorItems == null) MonitorItems = new ObservableCollection<ATPortfolioMonitorItem>();
            // The item is found by portfolio Id. When none exists, the portfolio is only marked as
            // not monitored and the method returns.
            var monitorItem = MonitorItems.FirstOrDefault(m => m.Id == portfolio.Id);
            try
            {
                if (monitorItem != null)
                {
                    #region 调仓资源处理

                    // When the item has a transferring monitor, the matching spread chart is
                    // cleared and reset to one red series keyed by the portfolio Id.
                    if (monitorItem.TransferringMonitor != null)
                    {
                        ((AlphaTrade)Container).PortfolioMatchingSpreadChart.ClearChart();
                        ((AlphaTrade)Container).PortfolioMatchingSpreadChart.SetSymbol(new List<SpreadSeries>() { new SpreadSeries() { LineColor = Colors.Red, Name = AlphaTradeResource.ATPortfolioMonitorItem008 } }, portfolio.Id.ToString());
                    }

                    #endregion

                    // Every item, including the one being removed, reloads its target collection.
                    // Items whose target is not among the other watched items, and items with no
                    // target, get their target rows and counters set to zero.
                    foreach (var item in MonitorItems)
                    {
                        var targetPortfolio = item.TransferringMonitor.TargetPortfolio;
                        item.TransferringMonitor.GetTargetCombinationCollection();
                        if (targetPortfolio != null)
                        {
                            // This searches for the item's target among the watched items, not
                            // counting the one being removed, and the reset below runs when the
                            // target is missing.
                            var targetItem = MonitorItems.FirstOrDefault(m => m.Id == targetPortfolio.Id && m.Id != portfolio.Id);
                            if (targetItem == null)
                            {
                                item.TransferringMonitor.TargetPortfolio = null;
                                item.TransferringMonitor.TargetMonitorItems = null;
                                item.TransferringMonitor.DetailTotalNumber = 0;
                                item.TransferringMonitor.CrossCount = 0;
                                item.TransferringMonitor.TargetSuspendedCount = 0;
                                item.TransferringMonitor.TargetTradingCount = 0;
                                item.TransferringMonitor.UnTradeCount = 0;
                            }
                        }
                        else
                        {
                            item.TransferringMonitor.TargetMonitorItems = null;
                            item.TransferringMonitor.DetailTotalNumber = 0;
                            item.TransferringMonitor.CrossCount = 0;
                            item.TransferringMonitor.TargetSuspendedCount = 0;
                            item.TransferringMonitor.TargetTradingCount = 0;
                            item.TransferringMonitor.UnTradeCount = 0;
                        }
                    }

                    // Removal happens after the loop, because changing the collection while it is
                    // being enumerated would throw.
                    MonitorItems.Remove(monitorItem);

                }
                else
                {
                    portfolio.IsMonitoring = false;
                    return;
                }
                // Subscriptions and hedging resources are released only after removal. The
                // selection then moves to the first remaining item, and when the list is empty the
                // setter clears the old selection's charts.
                monitorItem.Unsubscribe(portfolio);
                monitorItem.HedgingMonitorItem.Dispose();
                monitorItem.HedgingMonitorItem.Unsubscribe(portfolio);
                portfolio.IsTrading = false;

                MonitorItem = MonitorItems.FirstOrDefault();
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogInfo(ex.Message);
                // On failure the item is still dropped from the list and marked not monitored, and
                // its subscriptions and hedging resources are released here.
                if (MonitorItems.Count != 0 && monitorItem != null)
                {
                    portfolio.IsMonitoring = false;
                    MonitorItems.Remove(monitorItem);
                }
                if (monitorItem != null)
                {
                    try
                    {
                        monitorItem.Unsubscribe(portfolio);
                        monitorItem.HedgingMonitorItem.Dispose();
                        monitorItem.HedgingMonitorItem.Unsubscribe(portfolio);
                    }
                    catch (Exception inner)
                    {
                        SELLAFENUserContext.Logger.LogInfo(inner.Message);
                    }
                }
                return;
            }
        }

        private void UpdatePositionCommandExe(ATPortfolioMonitorItem monitorItem)
        {
            // A position update needs contract codes on the container; without any, a message box
            // is shown and the positions stay unchanged.
            if (((AlphaTrade)Container).ContractCodes == null || ((AlphaTrade)Container).ContractCodes.Count == 0)
            {
                ((AlphaTrade)Container).MessageBox.Show(AlphaTradeResource.AlphaTrade042,AlphaTradeResource.MessageBox_Tips,MessageBoxButton.OK,MessageBoxImage.Hand );
                return;
            }
            // Window options are passed as an ExpandoObject: fixed size, centred on screen, and
            // titled with the same resource text as the warning.
            dynamic settings = new ExpandoObject();
            settings.ResizeMode = ResizeMode.NoResize;
            settings.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            settings.Title = AlphaTradeResource.AlphaTrade042;

            AlphaTrade container = (AlphaTrade)Container;
            ATPortfolioPositionEditor view = new ATPortfolioPositionEditor();
            view.SetContainer(container);
            view.SetImportPortfolio(monitorItem);
            // The dialog result is cast to bool?, and only true replaces the positions; false and
            // null keep the current ones.
            bool? result = (bool?)WindowHelper.ShowDialog(container.WindowType, view, AlphaTradeThemeKeys.ATHoldImportRegionTemplateKey, settings, container.Owner);
            if (result == true)
            {
                // Both lists are rebuilt from scratch: stock positions are cleared in place, while
                // hedging positions get a new collection.
                monitorItem.PortfolioPositions.Clear();
                monitorItem.HedgingPositions = new ObservableCollection<ATPortfolioHedgingPosition>();
                // This looks up the portfolio by the monitorItem argument, so the details used
                // below belong to the item being updated.
                var portfolio = ((AlphaTrade)Container).PortfolioManager.Portfolios.FirstOrDefault(t => t.Id == monitorItem.Id);
                // Holdings of the secondary account supply the available amount for each stock.
                var r = SELLAFEN.DataCenter.SELLAFENContext.EntrustData.GetStockHoldInfos(((QCControl)Container).GetAccount(OptionGroupAccountType.Secondary));
                foreach (ATPortfolioPositionImportItem position in view.ImportPostions)
                {
                    // Each imported code must appear in the portfolio's details, because First
                    // throws when it does not.
                    var d = portfolio.Details.First(m => m.StockCode == position.Code);
                    // The available amount stays 0 for codes the account does not hold. For
                    // example, an imported stock with 1000 shares and no holding gets HoldAmount
                    // 1000 and EnableAmount 0.
                    Int32 enableAmount = 0;
                    var q = r.Where(t => t.StockCode == position.Code);
                    var h = q.FirstOrDefault(p => p.StockCode == position.Code);
                    if (h != null)
                    {
                        enableAmount = r.Where(t => t.StockCode == position.Code).FirstOrDefault(p => p.StockCode == position.Code).EnableAmount;
                    }
                    // Name, market and base price come from the portfolio detail, and the held
                    // amount comes from the import.
                    ATPortfolioPosition p1 = new ATPortfolioPosition() { StockCode = d.StockCode, StockName = d.StockName, MarketCode = d.MarketCode, HoldAmount = position.ImportAmount, EnableAmount = enableAmount, BasePrice = d.BasePrice };

                    monitorItem.PortfolioPositions.Add(p1);
                }
                foreach (FutureATPortfolioPositionImportItem hedgingPosition in view.HedgingImportPositions)
                {
                    // Hedging rows take their code and amount from the import, with a fixed string
                    // as the market code.
                    ATPortfolioHedgingPosition p2 = new ATPortfolioHedgingPosition() { ContractCode = hedgingPosition.Code, MarketCode = "FUTURE_MARKET_CODE", HoldAmount = hedgingPosition.ImportAmount };

                    monitorItem.HedgingPositions.Add(p2);
                }
            }
            // This runs whether or not the dialog was confirmed, so the item's after-update step
            // also runs after a cancel.
            monitorItem.UpdateAfterUpdatePosition();
        }

        /// <summary>
        /// The result is false when the item's transfer buy portfolio is among the region's watched
        /// items. It is true when that portfolio is not watched, when no buy portfolio is set, or
        /// when the list is empty and the loop never runs.
        /// </summary>
        private bool IsBuyPortfolioUnmonitored(ATPortfolioMonitorItem monitorItem)
        {
            foreach (var item in ((AlphaTrade)Container).PortfolioMonitorRegion.MonitorItems)
            {
                if (monitorItem.TransferringMonitor.BuyPortfolio != null)
                {
                    var buyItem = ((AlphaTrade)Container).PortfolioMonitorRegion.MonitorItems.Where(a => a.Id == monitorItem.TransferringMonitor.BuyPortfolio.Id).FirstOrDefault();
                    if (buyItem != null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 指定资源容器
        /// </summary>
        /// <param name="container"></param>
        public override void SetContainer(IContainer container)
        {
            // The container is passed down to every watched item after the base call, because
            // items reach the portfolio manager through their own Container, as the MonitorItem
            // setter does.
            base.SetContainer(container);

            foreach (var item in MonitorItems)
            {
                item.SetContainer(container);
            }
        }
    }


}
