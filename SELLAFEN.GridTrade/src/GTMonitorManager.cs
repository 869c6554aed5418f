/*
 * Manages the list of grid-trading monitor items and the item currently selected, and exposes the
 * WPF commands the view binds to: edit, delete, import deals, cancel orders, and run or stop.
 * SetContainer has to be called before anything that reads GridTrade or Container. That call
 * attaches each item to this manager and to the container, starts a periodic holding refresh, and
 * hooks the chart-drag and quote-connect events. OnClosed undoes that wiring. MonitorItems is
 * serialized with Json.NET, while the selection, the container and the commands are marked
 * JsonIgnore. Clone copies the items and keeps the same selection, matching it by UnderlyingCode.
 */
using Amib.Threading;
using SELLAFEN;
using SELLAFEN.DataCenter;
using SELLAFEN.GridTrade.Themes;
using TORREBEX.WPF.Core;
using ModulusFE;
using QUABERIX.Adapter.Quote;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.CSharp.RuntimeBinder;
using System.Dynamic;
using System.Windows;
using System.Windows.Input;

namespace SELLAFEN.GridTrade
{
    /// <summary>
    /// 网格交易监控管理器
    /// </summary>
    public class GTMonitorManager : Editor, ICloneable
    {
        /// <summary>
        /// Not marked JsonIgnore, so Json.NET writes it out and reads it back along with
        /// MonitorItems.
        /// </summary>
        public DateTime? SaveTime { get; set; }
        public GTMonitorManager()
        {
            MonitorItems = new ObservableCollection<GTMonitorItem>();
        }

        /// <summary>
        /// Returned by the timer in SetContainer and expired in OnClosed, which stops the 30-second
        /// UpdateHold pass.
        /// </summary>
        private IntervalTask holdUpdateTask;

        /// <summary>
        /// Set only in SetContainer, so it stays null until that call; the commands and the drag
        /// handler dereference it.
        /// </summary>
        [JsonIgnore]
        protected GridTrade GridTrade { get; private set; }

        /// <summary>
        /// 未删除之前的交易准备
        /// </summary>
        [JsonIgnore]
        public GTTradePrepareSetting TradePrepareSetting { get; set; }

        /// <summary>
        /// 监控标的项目
        /// </summary>
        public ObservableCollection<GTMonitorItem> MonitorItems
        {
            // Goes through the Editor GetValue/SetValue store, so replacing the collection raises
            // change notification; the constructor creates it empty so that deserialization and
            // Clone can add to it.
            get { return GetValue(() => MonitorItems); }
            set { SetValue(() => MonitorItems, value); }
        }

        /// <summary>
        /// The row the view has selected. It is not serialized, and Clone restores it by matching
        /// UnderlyingCode.
        /// </summary>
        [JsonIgnore]
        public GTMonitorItem MonitorItem
        {
            get { return GetValue(() => MonitorItem); }
            set { SetValue(() => MonitorItem, value); }
        }

        /// <summary>
        /// 修改监控对象,模板
        /// </summary>
        [JsonIgnore]
        public ICommand ModifyMonitorItemCommand
        {
            get
            {
                // The dialog edits a clone of the item's TradePrepareSetting, so Cancel leaves the
                // live setting untouched; only OK copies the clone back, as a second clone.
                return new RelayCommand<GTMonitorItem>(c => 
                {
                    // Guards an empty region list; First below still expects an item whose
                    // UnderlyingCode equals the parameter's.
                    if (GridTrade.MonitorManagerRegion.MonitorItems.Count == 0)
                    {
                        return;
                    }
                    MonitorItem = GridTrade.MonitorManagerRegion.MonitorItems.First(p => p.UnderlyingCode == c.UnderlyingCode);
                    if (MonitorItem.TradePrepareSetting.UnderlyingCodeType == UnderlyingTypeEnum.StockCode ||
                        MonitorItem.TradePrepareSetting.UnderlyingCodeType == UnderlyingTypeEnum.ETFOfStock ||
                        MonitorItem.TradePrepareSetting.UnderlyingCodeType == UnderlyingTypeEnum.Other)
                    {
                        MonitorItem = (GTStockMonitorItem)MonitorItem;
                    }
                    else
                    {
                        MonitorItem = (GTFuturesMonitorItem)MonitorItem;
                    }
                    SELLAFENUserContext.Logger.LogInfo("监控项-" + MonitorItem.UnderlyingCode + "-修改监控对象，模板。");
                    dynamic setting = new ExpandoObject();
                    setting.ResizeMode = ResizeMode.NoResize;
                    setting.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    setting.Title = "交易准备";
                    GridTrade container = (GridTrade)Container;
                    GTTradePrepareSetting tempTP = ArbitrageHelper.Clone<GTTradePrepareSetting>(MonitorItem.TradePrepareSetting);

                    tempTP.SetContainer(container);
                    tempTP.StockIsModify = false;
                    // ShowPramFlag is true for any status other than Wait.
                    if (c.RunStatus != RunOpertor.Wait) 
                    {
                        tempTP.ShowPramFlag = true;
                    }
                    else
                    {
                        tempTP.ShowPramFlag = false;
                    }
                    var sWindow = WindowHelper.ShowDialog(
                        container.WindowType,
                        tempTP,
                        GridTradeThemeKeys.GTTradePrepareSettingTemplateKey,
                        setting,
                        container.Owner);
                    if (sWindow == true)
                    {
                        // Cloning again keeps the dialog's object separate from the stored
                        // setting, so SetContainer has to be reapplied to the new copy.
                        MonitorItem.TradePrepareSetting = ArbitrageHelper.Clone<GTTradePrepareSetting>(tempTP);
                        MonitorItem.TradePrepareSetting.SetContainer(container);
                        // Only a started setting rebuilds its triggers and refreshes the item's
                        // identity and deal-import fields from the edited setting.
                        if (MonitorItem.TradePrepareSetting.isStart)
                        {
                            MonitorItem.InitTriggerList();
                            foreach (var item in MonitorItem.TriggerList)
                            {
                                // Direction comes from where the trigger sits against the initial
                                // grid price: with InitGridValue 10, a trigger at 10.5 sells, one
                                // at 9.5 buys, and one at exactly 10 gets no direction.
                                if (item.TriggerValue > item.InitGridValue)
                                    item.BSDirection = EntrustBS.Sell;
                                else if (item.TriggerValue == item.InitGridValue)
                                    item.BSDirection = null;
                                else
                                    item.BSDirection = EntrustBS.Buy;
                                item.HandicapIsModify = true;
                            }
                            MonitorItem.UnderlyingCode = MonitorItem.TradePrepareSetting.MonitorCode;
                            MonitorItem.UnderlyingName = MonitorItem.TradePrepareSetting.StockName;
                            // Keeps only the text before the first '.' of MarketCode; a code
                            // without a '.' is kept whole.
                            MonitorItem.Market = MonitorItem.TradePrepareSetting.MarketCode.Split(new char[] { '.' })[0];
                            MonitorItem.LastPrice = MonitorItem.TradePrepareSetting.LastPrice;
                            // Takes the trigger list from the region's selected item, which at
                            // this point was set from the same region's list above.
                            MonitorItem.TriggerList = container.MonitorManagerRegion.MonitorItem.TriggerList;
                            MonitorItem.DealImportSetting.StockCode = MonitorItem.TradePrepareSetting.MonitorCode;
                            MonitorItem.DealImportSetting.StockName = MonitorItem.TradePrepareSetting.StockName;
                            MonitorItem.DealImportSetting.MarketCode = MonitorItem.TradePrepareSetting.MarketCode;
                            MonitorItem.DealImportSetting.SetContainer(container);
                        }
                        // Subscribing, redrawing the chart and re-parenting every trigger happen
                        // after any OK, even when isStart is false.
                        MonitorItem.Subscribe();
                        ((GridTrade)Container).TLineChart.SetMonitorItem(MonitorItem);
                        foreach (var item in MonitorItem.TriggerList)
                        {
                            item.SetContainer(MonitorItem);
                        }
                    }
                }, c => c != null);
            }
        }


        /// <summary>
        /// 删除监控对象
        /// </summary>
        [JsonIgnore]
        public ICommand DeleteMonitorItemCommand
        {
            get
            {
                return new RelayCommand<GTMonitorItem>(c =>
                {
                    // FirstOrDefault searches this manager's own list, so a parameter that is not
                    // in MonitorItems leaves MonitorItem null before the log line.
                    MonitorItem = MonitorItems.FirstOrDefault(p => p.UnderlyingCode == c.UnderlyingCode);
                    SELLAFENUserContext.Logger.LogInfo("监控项-" + MonitorItem.UnderlyingCode + "-删除监控对象。");
                    c.UnSubscribe();
                    c.Closed();
                    // The removal is marshalled to the UI dispatcher because MonitorItems is an
                    // ObservableCollection bound to the view.
                    Application.Current.Dispatcher.Invoke(() => {
                        MonitorItems.Remove(c);
                    });
                    // Points the chart at the first remaining item, or passes null once the list
                    // is empty.
                    this.GridTrade.TLineChart.SetMonitorItem(MonitorItems.FirstOrDefault());
                }, c => c != null && c.RunStatus != RunOpertor.Wait);
            }
        }

        /// <summary>
        /// 导入成交信息
        /// </summary>
        [JsonIgnore]
        public ICommand DealImportCommand
        {
            get
            {
                return new RelayCommand<GTMonitorItem>(c =>
                {
                    if (GridTrade.MonitorManagerRegion.MonitorItems.Count == 0)
                    {
                        return;
                    }
                    MonitorItem = GridTrade.MonitorManagerRegion.MonitorItems.First(portfolio => portfolio.UnderlyingCode == c.UnderlyingCode);
                    dynamic setting = new ExpandoObject();
                    setting.ResizeMode = ResizeMode.NoResize;
                    setting.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    setting.Title = "成交信息导入";
                    GridTrade container = (GridTrade)Container;
                    // Reuses the DealImportSetting object of the region's selected item rather
                    // than creating a new one, so the dialog edits that shared instance.
                    GTDealImportSetting tempDealImport = container.MonitorManagerRegion.MonitorItem.DealImportSetting;
                    // Dropping the first and last triggers and then the first Init trigger leaves
                    // the inner grid levels. For example, [a, b, Init, d, e] becomes [b, d]; a
                    // list with fewer than two entries cannot survive both RemoveAt calls.
                    tempDealImport.ImportGridValue = new ObservableCollection<GTTriggerItem>(MonitorItem.TriggerList.ToList());
                    tempDealImport.ImportGridValue.RemoveAt(0);
                    tempDealImport.ImportGridValue.RemoveAt(tempDealImport.ImportGridValue.Count - 1);

                    var targetTriggerValue = tempDealImport.ImportGridValue.FirstOrDefault(e => e.TriggerType == TriggersType.Init);
                    if (targetTriggerValue != null)
                        tempDealImport.ImportGridValue.Remove(targetTriggerValue);

                    MonitorItem.DealImportSetting = tempDealImport;
                    MonitorItem.DealImportSetting.StockCode = MonitorItem.OrderCode;
                    MonitorItem.DealImportSetting.GridValue = tempDealImport.ImportGridValue.FirstOrDefault();
                    MonitorItem.DealImportSetting.UnderlyingCodeType = MonitorItem.TradePrepareSetting.UnderlyingCodeType;
                    MonitorItem.DealImportSetting.MonitorItem = MonitorItem;
                    // The count is checked only after the setting has been wired to the item, so
                    // an empty grid still leaves those assignments in place and just logs a
                    // warning.
                    if (tempDealImport.ImportGridValue.Count == 0)
                    {
                        ((QCControl)Container).LogRegion.AddLog("无法导入成交信息!", TORREBEX.Log.HSLogLevel.Warning);
                        return;
                    }
                    else
                    {
                        // GridValue is the first entry, so on this path index is 0. With [b, d],
                        // the max bound is b's value and the min bound is d's; with a single
                        // level, both bounds are that level.
                        int index = MonitorItem.DealImportSetting.ImportGridValue.IndexOf(MonitorItem.DealImportSetting.GridValue);
                        if (index != -1)
                        {
                            if (index == 0)
                            {
                                MonitorItem.DealImportSetting.DealPriceMaxInterval = MonitorItem.DealImportSetting.ImportGridValue[index].TriggerValue;
                            }
                            else
                            {
                                MonitorItem.DealImportSetting.DealPriceMaxInterval = MonitorItem.DealImportSetting.ImportGridValue[index - 1].TriggerValue;
                            }
                            if (index == MonitorItem.DealImportSetting.ImportGridValue.Count - 1)
                            {
                                MonitorItem.DealImportSetting.DealPriceMinInterval = MonitorItem.DealImportSetting.ImportGridValue[index].TriggerValue;
                            }
                            else
                            {
                                MonitorItem.DealImportSetting.DealPriceMinInterval = MonitorItem.DealImportSetting.ImportGridValue[index + 1].TriggerValue;
                            }
                        }
                        WindowHelper.ShowDialog(container.WindowType, tempDealImport, GridTradeThemeKeys.GTDealImportSettingTemplateKey, setting, container.Owner);
                    }
                }, c => c != null && c.RunStatus != RunOpertor.Wait);
            }
        }


        /// <summary>
        /// 撤销
        /// </summary>
        [JsonIgnore]
        public ICommand UndoCommand
        {
            get
            {
                return new RelayCommand<GTMonitorItem>(c =>
                {
                    // Uses a WinForms message box; choosing Cancel leaves the item unchanged.
                    System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show("是否确定要撤销该笔挂单?", "提示", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        // This acts on the command parameter, the item on the clicked row.
                        SELLAFENUserContext.Logger.LogInfo("监控项-" + c.UnderlyingCode + "-撤销挂单。");
                        // Status is set to LeaveOff before Cancel and ChangeShow run, so both see
                        // the stopped state.
                        c.RunStatus = RunOpertor.LeaveOff;
                        c.Opertor = "手动";
                        c.Cancel();
                        c.ChangeShow(c.RunStatus);
                    }
                }, c => c != null);
            }
        }


        /// <summary>
        /// 运行或者暂停
        /// </summary>
        [JsonIgnore]
        public ICommand RunOpertorCommand
        {
            get
            {
                return new RelayCommand<GTMonitorItem>(c =>
                {
                    // Branches on and updates the selected MonitorItem, not the command parameter
                    // c, which only gates CanExecute.
                    if (MonitorItem.RunStatus == RunOpertor.Wait)
                    {
                        MonitorItem.Opertor = "手动";
                        MonitorItem.RunStatus = RunOpertor.Running;
                        SELLAFENUserContext.Logger.LogInfo("监控项-" + MonitorItem.UnderlyingCode + "-运行监控交易。");
                        MonitorItem.ChangeShow(MonitorItem.RunStatus);
                    }
                    else if (MonitorItem.RunStatus == RunOpertor.Running || MonitorItem.RunStatus == RunOpertor.LeaveOff)
                    {
                        MonitorItem.Opertor = "系统";
                        MonitorItem.ChangeShow(MonitorItem.RunStatus);
                        MonitorItem.Start();
                        SELLAFENUserContext.Logger.LogInfo("监控项-" + MonitorItem.UnderlyingCode + "-停止监控交易。");
                        ((GridTrade)Container).TLineChart.SetMonitorItem(((GridTrade)Container).MonitorManagerRegion.MonitorItem);
                    }
                }, c => c != null);
            }
        }

        [JsonIgnore]
        public ICommand SelectedChangedCommand
        {
            get
            {
                // Redraws the chart for whatever MonitorItem now holds after the view changes the
                // selection.
                return new RelayCommand(() =>
                {
                    ((GridTrade)Container).TLineChart.SetMonitorItem(MonitorItem);
                });
            }
        }

        public object Clone()
        {
            // The new manager gets item clones, each re-parented to it and attached to this
            // container; it shares the container but has not had SetContainer called, so it has no
            // timer or event hooks.
            var entity = new GTMonitorManager();
            foreach (var item in MonitorItems)
            {
                GTMonitorItem temp = (GTMonitorItem)item.Clone();
                temp.SetContainer(Container);
                temp.Owner = entity;
                entity.MonitorItems.Add(temp);
            }

            // With no selection, the clone selects its first item. Otherwise it looks up the same
            // UnderlyingCode and gets null if no clone matches.
            if (MonitorItem == null)
            {
                entity.MonitorItem = entity.MonitorItems.FirstOrDefault();
            }
            else
            {
                entity.MonitorItem = entity.MonitorItems.FirstOrDefault(p => p.UnderlyingCode == MonitorItem.UnderlyingCode);
            }
            entity.Container = Container;
            return entity;
        }

        public override void SetContainer(IContainer container)
        {
            // The base call must run first because the lines below read Container.
            base.SetContainer(container);
            // Every 0.5 minutes, each item refreshes its holdings. An exception ends that pass
            // silently, so the items after the throwing one wait for the next tick.
            holdUpdateTask = SELLAFENContext.Timer.AddIntervalAction(TimeSpan.FromMinutes(0.5), () =>
            {
                try
                {
                    foreach (var item in MonitorItems)
                    {
                        item.UpdateHold();
                    }
                }
                catch { }
            });
            GridTrade = (GridTrade)container;
            foreach (GTMonitorItem item in MonitorItems)
            {
                item.Owner = this;
                item.SetContainer(container);
            }
            ((GridTrade)Container).TimeSharingWireChart.LineStudyMovingComplete -= OnLineStudyMovingComplete;
            ((GridTrade)Container).TimeSharingWireChart.LineStudyMovingComplete += OnLineStudyMovingComplete;

            QuoteHelper.OnQuoteConnectedCall -= QuoteHelper_OnQuoteConnectedCall;
            QuoteHelper.OnQuoteConnectedCall += QuoteHelper_OnQuoteConnectedCall;
        }

        /// <summary>
        /// 修改位置计算触发点
        /// </summary>
        private void OnLineStudyMovingComplete(object sender, LineStudyMovingCompleteEventArgs e)
        {
            if (MonitorItem != null)
            {
                // A chart line is tied to its trigger through the trigger's hash code, used as the
                // line-study key; a line with no matching trigger is ignored.
                var item = MonitorItem.TriggerList.FirstOrDefault(e1 => e1.GetHashCode().ToString() == e.LineStudy.Key);
                if (item == null)
                    return;
                var minoffset = MonitorItem.TradePrepareSetting.ChangedUnit;
                var value = Utility.RoundPrice(e.Value, minoffset);
                // The tolerance is a tenth of ChangedUnit; with a unit of 0.01, any trigger within
                // 0.001 of the new value, including the dragged one, counts as a clash.
                var itemOnly = MonitorItem.TriggerList.FirstOrDefault(c => Math.Abs(c.TriggerValue - value) <= minoffset / 10);

                // On a clash, the chart is redrawn from the unchanged list, which snaps the
                // dragged line back.
                if (itemOnly != null)
                {
                    this.GridTrade.TLineChart.SetMonitorItem(MonitorItem);
                }
                else
                {
                    item.TriggerValue = value;//避免值一致，不刷新界面
                    // Otherwise the dragged trigger takes the rounded value and the item rebuilds
                    // its trigger list.
                    MonitorItem.ModifTriggerList(true);
                }
            }
        }

        private void QuoteHelper_OnQuoteConnectedCall(bool e)
        {
            // Only a connect (true) resubscribes every item, so quotes resume after a reconnect; a
            // disconnect does nothing here.
            if (e)
            {
                foreach (GTMonitorItem item in MonitorItems)
                {
                    item.Subscribe();
                }
            }
        }

        public override void OnClosed()
        {
            // Stops the periodic UpdateHold pass and removes the quote hook, so a closed manager
            // no longer touches its items.
            holdUpdateTask.Expired();
            QuoteHelper.OnQuoteConnectedCall -= QuoteHelper_OnQuoteConnectedCall;
            // The chart is null-checked here before its drag handler is removed.
            if (((GridTrade)Container).TimeSharingWireChart != null)
            {
                ((GridTrade)Container).TimeSharingWireChart.LineStudyMovingComplete -= OnLineStudyMovingComplete;
            }

            // Each item drops its quote subscription; the items stay in the list.
            foreach (GTMonitorItem item in MonitorItems)
            {
                item.UnSubscribe();
            }
        }
    }
}
