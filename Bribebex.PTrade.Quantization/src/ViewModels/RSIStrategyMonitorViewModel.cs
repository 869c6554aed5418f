/*
 * Drives a WPF monitor panel that lists RSI conditional orders read from a quantization API,
 * grouped by shared parameters into master rows with detail rows. A one-shot
 * System.Threading.Timer started in OnOpened polls the trade status and then the order list, and
 * Refresh reschedules it, every 30 seconds by default. Commands that change orders suspend the
 * timer with Refresh(-1), make their API calls on a Task.Run thread and finish with Refresh(0) for
 * an immediate reread. tradeId, filled by the status read, decides how rows are shown and whether
 * the server trade is stopped and deleted once no order is active. The check-box commands keep the
 * select-all flag, each group flag and each order flag in step.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using DevExpress.Xpf.Grid;
using System.Windows.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.WPF.Controls;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Registered for MEF under the contract name RSIStrategyMonitorViewModel as an IPlugin.
    /// CreationPolicy.NonShared gives every import its own instance, so the timer, maps and grid
    /// state below belong to one panel.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared), Export("RSIStrategyMonitorViewModel", typeof(IPlugin))]
    public class RSIStrategyMonitorViewModel : Plugin
    {
        /// <summary>
        /// One-shot timer created in OnOpened with a period of -1. It fires once per due time, so
        /// each tick, command or message must call Refresh to schedule the next run.
        /// </summary>
        Timer timer;
        /// <summary>
        /// Id of the running trade, set by ReadTradeStatus when the status is RUN and cleared when
        /// a status query succeeds with another status. While it is null, ReadInfo shows every
        /// order as PAUSE, and Delete and Stop skip their stop-and-delete step.
        /// </summary>
        string tradeId;
        /// <summary>
        /// Code-to-label maps. ReadInfo uses them to format server values, and DisplayInfo turns
        /// labels back into codes with a reverse First lookup, which needs every label in a map to
        /// be distinct, as the entries InitDicParams adds are.
        /// </summary>
        public Dictionary<string, string> dicRSIPeriod;
        public Dictionary<string, string> dicUPDown1;
        public Dictionary<string, string> dicUPDown2;
        public Dictionary<string, string> dicEntrustPrice;
        /// <summary>
        /// Holds the RSIIndex of each master row the user has collapsed. MasterRowCollapsedCommand
        /// adds to it, MasterRowExpandedCommand removes from it, and ItemsSourceChangedCommand
        /// reapplies it when the grid gets a new source. ReadInfo renumbers groups from 1 on every
        /// read, so an id refers to a position in the grouping order rather than to a fixed group.
        /// </summary>
        List<int> expandedIdList;
        /// <summary>
        /// Creates the maps empty and the grid source as an empty collection, so the check in
        /// OnOpened and the loops in the commands see non-null collections before the first read.
        /// </summary>
        public RSIStrategyMonitorViewModel()
        {
            dicRSIPeriod = new Dictionary<string, string>();
            dicUPDown1 = new Dictionary<string, string>();
            dicUPDown2 = new Dictionary<string, string>();
            dicEntrustPrice = new Dictionary<string, string>();
            expandedIdList = new List<int>();
            SumStrategyMonitorSource = new ObservableCollection<SumRSIStrategyMonitorData>();
        }
        
        /// <summary>
        /// Runs each time the panel opens. It fetches the child settings view model, resets the
        /// status texts and shows the settings area, then starts polling. The timer is built only
        /// once per instance, so reopening the panel keeps the existing schedule.
        /// </summary>
        public override void OnOpened()
        {
            //Init Child Plugin
            TradeSettingPlugin = IoC.Get<RSITradeSettingViewModel>("RSITradeSettingViewModel");
            TradeSettingPlugin.UpdateGroup(168);

            // The texts are reset so the panel shows STOP with no prompts until the first tick's
            // ReadTradeStatus replaces them.
            MonitorState = "STOP";
            MonitorPrompt = "";
            InfoPrompt = "";
            IsShowModel = true;

            if (timer == null)
            {
                // A due time of 0 makes the first tick run at once on a thread-pool thread. A
                // period of -1 means it does not repeat by itself.
                timer = new Timer(x =>
                {
                    // While a read is still running, the tick does not start a second read; it
                    // tries again in 1 second instead.
                    if (!IsIdle)
                    {
                        Refresh(1000);
                    }
                    else
                    {
                        // IsIdle is cleared around the two reads so that any tick arriving
                        // meanwhile takes the retry branch. The status is read first because
                        // ReadInfo uses the tradeId that ReadTradeStatus sets.
                        IsIdle = false;
                        ReadTradeStatus();
                        ReadInfo();
                        IsIdle = true;

                        // With no argument Refresh waits its default 30000 ms, so an idle panel
                        // rereads every 30 seconds.
                        Refresh();
                    }
                }, null, 0, -1);
            }

            // Subscribe and InitDicParams run only on the first OnOpened, while the dictionaries
            // are still empty, so reopening the panel adds no further handler.
            if (dicRSIPeriod.Count == 0)
            {
                EventAggregator.GetEvent<PubSubEvent<RSIStrategyMessage>>().Subscribe(res => { GetTradeConfig(res); });
                InitDicParams();
            }
        }

        /// <summary>
        /// Shows the settings area. HideCommand clears it, and AddCommand and a CLICK_TRADE_CONFIG
        /// message set it.
        /// </summary>
        public bool IsShowModel
        {
            get { return GetValue(() => IsShowModel); }
            set { SetValue(() => IsShowModel, value); }
        }

        /// <summary>
        /// Holds STOP, RUN or whatever trade_status the server reports. The Delete, Start, Stop and
        /// Reset commands also set it to STOP before their work, and the next ReadTradeStatus
        /// replaces it.
        /// </summary>
        public string MonitorState
        {
            get { return GetValue(() => MonitorState); }
            set { SetValue(() => MonitorState, value); }
        }

        public string MonitorPrompt
        {
            get { return GetValue(() => MonitorPrompt); }
            set { SetValue(() => MonitorPrompt, value); }
        }

        public string InfoPrompt
        {
            get { return GetValue(() => InfoPrompt); }
            set { SetValue(() => InfoPrompt, value); }
        }

        /// <summary>
        /// ReadInfo replaces this collection as a whole rather than editing it in place. The
        /// commands copy it before going to a background thread; the copy holds the same group
        /// objects.
        /// </summary>
        public ObservableCollection<SumRSIStrategyMonitorData> SumStrategyMonitorSource
        {
            get { return GetValue(() => SumStrategyMonitorSource); }
            set { SetValue(() => SumStrategyMonitorSource, value); }
        }

        /// <summary>
        /// 全选操作
        /// </summary>
        public bool IsSumSelectedAll
        {
            get { return GetValue(() => IsSumSelectedAll); }
            set { SetValue(() => IsSumSelectedAll, value); }
        }

        /// <summary>
        /// Bound to the grid's current master row. After each read ReadInfo maps it into
        /// MyOldSelectInfo by RSIIndex.
        /// </summary>
        public SumRSIStrategyMonitorData CurSumStrategyMonitor
        {
            get { return GetValue(() => CurSumStrategyMonitor); }
            set { SetValue(() => CurSumStrategyMonitor, value); }
        }

        /// <summary>
        /// 记录刷新Group操作之前SumStrategyMonitor选中的数据
        /// </summary>
        public SumRSIStrategyMonitorData MyOldSelectInfo
        {
            get { return GetValue(() => MyOldSelectInfo); }
            set { SetValue(() => MyOldSelectInfo, value); }
        }

        /// <summary>
        /// When the event carries a non-null new source, it expands every visible master row and
        /// then collapses again the rows whose RSIIndex the user had collapsed. Any exception,
        /// including one from a missing view, is swallowed.
        /// </summary>
        public ICommand ItemsSourceChangedCommand
        {
            get
            {
                return new DelegateCommand<ItemsSourceChangedEventArgs>((o) =>
                {
                    try
                    {
                        if (o.NewItemsSource != null)
                        {
                            // A copy is taken and the list emptied before the grid is touched. The
                            // ids saved from the old source drive the collapse loop, while the
                            // list itself starts empty for the new source.
                            var tempIdList = expandedIdList.ToList();
                            expandedIdList.Clear();

                            // The grid is looked up by the name MasterGridControl under this.View.
                            // If it is not found, nothing is expanded and the saved ids are
                            // dropped.
                            var gird = VisualHelper.FindVisualChild<GridControl>(this.View, "MasterGridControl");
                            if (gird != null)
                            {
                                //把新数据源的Group全部展开
                                for (int i = 0; i < gird.VisibleRowCount; i++)
                                {
                                    // i runs over visible row indexes 0 to VisibleRowCount-1 and
                                    // is passed as the row handle.
                                    gird.ExpandMasterRow(i);
                                }

                                //把新数据源中，原本已经关闭的Group关闭
                                foreach (var id in tempIdList)
                                {
                                    // Finds the new row whose RSIIndex equals a saved id. Groups
                                    // are renumbered on each read, so an id collapses whichever
                                    // group now sits at that position.
                                    int index = gird.FindRowByValue("RSIIndex", id);
                                    gird.CollapseMasterRow(index);
                                }
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        
                    }
                });
            }
        }

        /// <summary>
        /// Expanding a master row removes its RSIIndex from the collapsed list. A row that was not
        /// in the list leaves the list unchanged.
        /// </summary>
        public ICommand MasterRowExpandedCommand
        {
            get
            {
                return new DelegateCommand<RowEventArgs>((o) =>
                {
                    try
                    {
                        SumRSIStrategyMonitorData info = o.Row as SumRSIStrategyMonitorData;
                        if (info != null)
                        {
                            expandedIdList.Remove(info.RSIIndex);
                        }
                    }
                    catch(Exception ex)
                    {

                    }
                });
            }
        }

        /// <summary>
        /// Collapsing a master row records its RSIIndex once. The Contains check keeps duplicates
        /// out when the same row is collapsed again.
        /// </summary>
        public ICommand MasterRowCollapsedCommand
        {
            get
            {
                return new DelegateCommand<RowEventArgs>((o) =>
                {
                    try
                    {
                        SumRSIStrategyMonitorData info = o.Row as SumRSIStrategyMonitorData;
                        if (info != null && !expandedIdList.Contains(info.RSIIndex))
                        {
                            expandedIdList.Add(info.RSIIndex);
                        }
                    }
                    catch(Exception ex)
                    {

                    }
                });
            }
        }

        /// <summary>
        /// Refresh(0) fires the timer at once, so the next tick rereads status and orders. If a
        /// read is already running, the tick retries after 1 second instead.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    Refresh(0);
                });
            }
        }

        public ICommand HideCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    IsShowModel = false;
                });
            }
        }

        /// <summary>
        /// Shows the settings area and clears MonitorItemID and MonitorBatchItem on the settings
        /// view model. GetTradeConfig does the same reset for a clicked stock.
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    IsShowModel = true;
                    TradeSettingPlugin.MonitorItemID = "";
                    TradeSettingPlugin.MonitorBatchItem = "";
                });
            }
        }

        /// <summary>
        /// Deletes every checked order on a background thread. It then stops and deletes the server
        /// trade if no active order remains, and it rereads the list whatever happens.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    try
                    {
                        if (MonitorState == "STOP")
                        {
                            Bribebex.WPF.Core.MessageBox.Error("Trading is in progress, please stop it before deleting!", "Prompt");
                            return;
                        }

                        bool anyChecked = false;
                        // Snapshot of the group list taken on the UI thread. Both the scan below
                        // and the background task use it, so a poll that replaces
                        // SumStrategyMonitorSource meanwhile does not change which orders are
                        // deleted.
                        ObservableCollection<SumRSIStrategyMonitorData> tempSource = new ObservableCollection<SumRSIStrategyMonitorData>(SumStrategyMonitorSource);
                        foreach (var s in tempSource)
                        {
                            // break leaves only the inner loop. The outer loop still runs over the
                            // remaining groups, which cannot change the result once anyChecked is
                            // true.
                            foreach (var t in s.Details)
                            {
                                if (t.IsChecked == true)
                                {
                                    anyChecked = true;
                                    break;
                                }
                            }
                        }

                        if (!anyChecked)
                        {
                            Bribebex.WPF.Core.MessageBox.Error("Please select the data to delete!", "Prompt");
                            return;
                        }

                        // Refresh(-1) stops the timer so no poll runs while the deletes are in
                        // flight. The finally block in the task restarts it with Refresh(0).
                        Refresh(-1);
                        MonitorState = "STOP";
                        MonitorPrompt = "Conditional Order deleting, please wait...";

                        // The try inside the task has no catch. An exception from an API call ends
                        // the task without a message, but the finally still restarts polling.
                        Task.Run(() =>
                        {
                            try
                            {
                            foreach (var s in tempSource)
                            {
                                foreach (var t in s.Details)
                                {
                                    if (t.IsChecked == true)
                                    {
                                        IList<KeyValuePair<String, String>> list = new List<KeyValuePair<string, string>>
                                {
                                    new KeyValuePair<string, string>("config_id", t.CreateTime),
                                };
                                        // Each order is addressed by its config_id, which is the
                                        // CreateTime that ReadInfo copied from the server's
                                        // create_time.
                                        QuantizationStatic.GetApi().TradeTemplateParamsDel("lib_data", "config_data", list);
                                    }
                                }
                            }

                            // The list is queried again after the deletes. The trade is stopped
                            // only when no ACTIVE order remains and a trade id is known, and it is
                            // deleted only after StopTrade reports SUCCESS.
                            var result = QuantizationStatic.GetApi().TradeTemplateParamsQuery("lib_data", "config_data");
                            if (result.ErrorNo == 0 && result.Result.rsi_trade_params != null)
                            {
                                //如果没有活动单据且trade_id不为空
                                if (result.Result.rsi_trade_params.Find(s => s.ob_status == "ACTIVE") == null
                                    && this.tradeId != null)
                                {
                                    var result1 = QuantizationStatic.GetApi().StopTrade(tradeId);
                                    if (result1.Status == "SUCCESS")
                                    {
                                        QuantizationStatic.GetApi().DeleteTrade(tradeId);
                                    }
                                    else
                                    {
                                        Bribebex.WPF.Core.MessageBox.Error("Parameter update failed!" + result1.Message, "Prompt");
                                    }
                                }
                            }

                            }
                            finally
                            {
                                Refresh(0);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        // This catch covers only the code that runs before Task.Run returns, not
                        // the background work.
                        Bribebex.WPF.Core.MessageBox.Error(ex.Message, "Prompt");
                    }
                });
            }
        }

        /// <summary>
        /// Activates checked orders that are in PAUSE. When the server trade is not running, it
        /// first adds a strategy and a trade, and it activates orders only if the trade was already
        /// running or was just created.
        /// </summary>
        public ICommand StartCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (MonitorState == "STOP")
                    {
                        Bribebex.WPF.Core.MessageBox.Error("Trading has started!", "Prompt");
                        return;
                    }

                    bool anyChecked = false;
                    // Same kind of snapshot as in DeleteCommand. Only orders that are both checked
                    // and in PAUSE count, here and in the background loop.
                    ObservableCollection<SumRSIStrategyMonitorData> tempSource = new ObservableCollection<SumRSIStrategyMonitorData>(SumStrategyMonitorSource);
                    foreach (var s in tempSource)
                    {
                        foreach (var t in s.Details)
                        {
                            if (t.IsChecked == true && t.ObStatus == "PAUSE")
                            {
                                anyChecked = true;
                                break;
                            }
                        }
                    }

                    if (!anyChecked)
                    {
                        Bribebex.WPF.Core.MessageBox.Error("Please select PAUSE status data to START!", "Prompt");
                        return;
                    }

                    // Polling is suspended for the whole start sequence and resumed by the finally
                    // block with Refresh(0).
                    Refresh(-1);
                    MonitorState = "STOP";
                    MonitorPrompt = "Conditional Order STARTING, please wait...";

                    Task.Run(() =>
                    {
                        try
                        {
                        bool isStarted = false;
                        // A failed status query shows its ErrorInfo and leaves every order
                        // unchanged.
                        var statusResult = QuantizationStatic.GetApi().TradeTemplateStatusQuery("lib_data");
                        if (statusResult.ErrorNo == 0 && statusResult.Result != null)
                        {
                            //交易未运行时先创建策略和交易
                            if (statusResult.Result.trade_status != "RUN")
                            {
                                var strategyResult = QuantizationStatic.GetApi().TradeTemplateStrategyAdd("lib_data");
                                if (strategyResult.ErrorNo == 0 && strategyResult.Result != null)
                                {
                                    string strategyId = strategyResult.Result.strategy_id;
                                    // A null or empty strategy id leaves isStarted false with no
                                    // message, so no order is activated.
                                    if (strategyId != null && strategyId != "")
                                    {
                                        // The trade name carries the current local time from
                                        // DateTime.Now.ToString(). A non-SUCCESS status shows the
                                        // returned Message and skips activation.
                                        var tradeResult = QuantizationStatic.GetApi().AddTrade("RSI Strategy " + DateTime.Now.ToString(), "lib_data", strategyId, "stock_name", "1d", null, null, "TRADE", null, "RUN", "RUN", null);
                                        if (tradeResult.Status == "SUCCESS")
                                        {
                                            isStarted = true;
                                        }
                                        else
                                        {
                                            Bribebex.WPF.Core.MessageBox.Error("Trade creation failed!" + tradeResult.Message, "Prompt");
                                        }
                                    }
                                }
                                else
                                {
                                    Bribebex.WPF.Core.MessageBox.Error("Strategy creation failed!" + strategyResult.ErrorInfo, "Prompt");
                                }
                            }
                            else
                            {
                                isStarted = true;
                            }

                            if (isStarted)
                            {
                                string errorInfo = null;
                                foreach (var s in tempSource)
                                {
                                    foreach (var t in s.Details)
                                    {
                                        if (t.IsChecked == true && t.ObStatus == "PAUSE")
                                        {
                                            IList<KeyValuePair<String, String>> list = new List<KeyValuePair<string, string>>()
                                            {
                                                new KeyValuePair<string, string>("config_id", t.CreateTime),
                                                new KeyValuePair<string, string>("ob_status", "ACTIVE")
                                            };
                                            // Activation writes ob_status ACTIVE through
                                            // TradeTemplateParamsAdd, keyed by config_id. The
                                            // local ObStatus is not changed, so a row shows ACTIVE
                                            // only after the reread.
                                            var result = QuantizationStatic.GetApi().TradeTemplateParamsAdd("lib_data", "config_data", list);
                                            if (result.ErrorNo != 0)
                                            {
                                                // Each failure overwrites errorInfo, so only the
                                                // last failed order's message is shown, after all
                                                // orders have been tried.
                                                errorInfo = result.ErrorInfo;
                                            }
                                        }
                                    }
                                }

                                if (errorInfo != null)
                                {
                                    Bribebex.WPF.Core.MessageBox.Error(errorInfo, "Prompt");
                                }
                            }
                        }
                        else
                        {
                            Bribebex.WPF.Core.MessageBox.Error(statusResult.ErrorInfo, "Prompt");
                        }
                        }
                        finally
                        {
                            Refresh(0);
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Pauses checked ACTIVE orders one by one. It then stops and deletes the server trade when
        /// the server reports no ACTIVE order and a trade id is known.
        /// </summary>
        public ICommand StopCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (MonitorState == "STOP")
                    {
                        Bribebex.WPF.Core.MessageBox.Error("Trading has started!", "Prompt");
                        return;
                    }

                    bool anyChecked = false;
                    // Snapshot taken on the UI thread. Only orders that are both checked and
                    // ACTIVE count, here and in the background loop.
                    ObservableCollection<SumRSIStrategyMonitorData> tempSource = new ObservableCollection<SumRSIStrategyMonitorData>(SumStrategyMonitorSource);
                    foreach (var s in tempSource)
                    {
                        foreach (var t in s.Details)
                        {
                            if (t.IsChecked == true && t.ObStatus == "ACTIVE")
                            {
                                anyChecked = true;
                                break;
                            }
                        }
                    }

                    if (!anyChecked)
                    {
                        Bribebex.WPF.Core.MessageBox.Error("Please select ACTIVE status data to PAUSE!", "Prompt");
                        return;
                    }

                    // Polling is suspended until the finally block calls Refresh(0).
                    Refresh(-1);
                    MonitorState = "STOP";
                    MonitorPrompt = "Conditional Order PAUSING, please wait...";

                    Task.Run(() =>
                    {
                        try
                        {
                        string errorInfo = null;
                        foreach (var s in tempSource)
                        {
                            foreach (var t in s.Details)
                            {
                                if (t.IsChecked == true && t.ObStatus == "ACTIVE")
                                {
                                    IList<KeyValuePair<String, String>> list = new List<KeyValuePair<string, string>>()
                                    {
                                        new KeyValuePair<string, string>("config_id", t.CreateTime),
                                        new KeyValuePair<string, string>("ob_status", "PAUSE")
                                    };
                                    // The pause is written as ob_status PAUSE for the order's
                                    // config_id through the same Add call that StartCommand uses.
                                    var result = QuantizationStatic.GetApi().TradeTemplateParamsAdd("lib_data", "config_data", list);
                                    if (result.ErrorNo != 0)
                                    {
                                        errorInfo = result.ErrorInfo;
                                    }
                                    else
                                    {
                                        // On success the local row shows PAUSE at once; the reread
                                        // in finally replaces it anyway.
                                        t.ObStatus = "PAUSE";
                                    }
                                }
                            }
                        }

                        // The trade is checked for stopping only when every pause call succeeded.
                        // A single failure shows its message and skips the check.
                        if (errorInfo != null)
                        {
                            Bribebex.WPF.Core.MessageBox.Error(errorInfo, "Prompt");
                        }
                        else
                        {
                            // Same check as in DeleteCommand: StopTrade first, DeleteTrade only on
                            // SUCCESS, and StopTrade's message otherwise.
                            var queryResult = QuantizationStatic.GetApi().TradeTemplateParamsQuery("lib_data", "config_data");
                            if (queryResult.ErrorNo == 0 && queryResult.Result.rsi_trade_params != null)
                            {
                                //如果没有活动单据且trade_id不为空
                                if (queryResult.Result.rsi_trade_params.Find(s => s.ob_status == "ACTIVE") == null
                                    && this.tradeId != null)
                                {
                                    var result1 = QuantizationStatic.GetApi().StopTrade(tradeId);
                                    if (result1.Status == "SUCCESS")
                                    {
                                        QuantizationStatic.GetApi().DeleteTrade(tradeId);
                                    }
                                    else
                                    {
                                        Bribebex.WPF.Core.MessageBox.Error("Parameter update failed!" + result1.Message, "Prompt");
                                    }
                                }
                            }
                        }
                        }
                        finally
                        {
                            Refresh(0);
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Writes each checked order back through DisplayInfo on a background thread. Unlike the
        /// other commands it does not stop the timer first; DisplayInfo restarts it at the end.
        /// </summary>
        public ICommand ResetComand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    MonitorState = "STOP";
                    MonitorPrompt = "Reset Conditionall, please wait...";
                    Task.Run(() =>
                    {
                        DisplayInfo();
                    });
                });
            }
        }

        /// <summary>
        /// Handles a click on a group's check box. The group's new state is pushed down to all its
        /// orders. The select-all flag is cleared when a group is unchecked and set only when every
        /// group is checked.
        /// </summary>
        public ICommand IsSumCheckedCommand
        {
            get
            {
                return new DelegateCommand<SumRSIStrategyMonitorData>((o) =>
                {
                    try
                    {
                        if (o.IsSumChecked == false)//全选 数据 中 只要By Size里面取消一个Check，那么 最上面的 全选必然 false
                        {
                            if (IsSumSelectedAll != o.IsSumChecked)
                            {
                                IsSumSelectedAll = o.IsSumChecked;
                            }

                            foreach (var t in o.Details)
                            {
                                if (t.IsChecked == true)
                                {
                                    t.IsChecked = false;
                                }
                            }
                        }
                        else if (o.IsSumChecked == true)//只有By Size里面的Check项全部选中后，全选才能存在
                        {
                            // The scan over all groups runs only when select-all differs from the
                            // new state. For example, with group A checked and B unchecked,
                            // checking B finds every group checked and sets the flag.
                            if (IsSumSelectedAll != o.IsSumChecked)
                            {
                                bool allChecked = true;
                                foreach (var temp in SumStrategyMonitorSource)
                                {
                                    if (temp.IsSumChecked == false)
                                    {
                                        allChecked = false;
                                        break;
                                    }
                                }

                                if (allChecked == true)
                                {
                                    IsSumSelectedAll = o.IsSumChecked;
                                }
                            }

                            // Every order in the group is checked. Orders that are already checked
                            // are left alone so no needless change is raised.
                            foreach (var t in o.Details)
                            {
                                if (t.IsChecked == false)
                                {
                                    t.IsChecked = true;
                                }
                            }
                        }
                    }
                    catch(Exception ex)
                    {

                    }
                });
            }
        }

        /// <summary>
        /// Handles a click on an order's check box, given its group. It recomputes the group flag
        /// from the group's orders and updates select-all to match.
        /// </summary>
        public ICommand IsCheckedCommand
        {
            get
            {
                return new DelegateCommand<SumRSIStrategyMonitorData>((o) =>
                {
                    if (o == null)
                        return;

                    try
                    {
                        //处理子项
                        bool allChecked = true;
                        // The scan stops at the first unchecked order.
                        foreach (var t in o.Details)
                        {
                            if (t.IsChecked == false)
                            {
                                allChecked = false;
                                break;
                            }
                        }

                        // When all orders are checked and the group was not, the group is checked
                        // and allChecked is reused to test every group. For example, with groups A
                        // and B where A is fully checked, checking B's last order sets both B and
                        // select-all.
                        if (allChecked == true)
                        {
                            if (o.IsSumChecked == false)
                            {
                                o.IsSumChecked = true;

                                //当此父项为true后，要检查是否所有父项都是true，如果是，更新ALL父项
                                foreach (var temp in SumStrategyMonitorSource)
                                {
                                    if (temp.IsSumChecked == false)
                                    {
                                        allChecked = false;
                                        break;
                                    }
                                }

                                if (allChecked == true && IsSumSelectedAll == false)
                                {
                                    IsSumSelectedAll = true;
                                }
                            }
                        }
                        else if (o.IsSumChecked == true)
                        {
                            // When an order is unchecked in a group that was checked, both the
                            // group and select-all are cleared. A group that was already unchecked
                            // is left as it is.
                            o.IsSumChecked = false;

                            if (IsSumSelectedAll == true)
                            {
                                IsSumSelectedAll = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                });
            }
        }

        /// <summary>
        /// Handles the select-all check box. The bool parameter is copied into every group flag and
        /// every order flag.
        /// </summary>
        public ICommand IsSumAllCheckedCommand
        {
            get
            {
                return new DelegateCommand<bool>((o) =>
                {
                    try
                    {
                        foreach (var s in SumStrategyMonitorSource)
                        {
                            // Each group flag is set before its orders, so the group and its
                            // orders agree after each iteration.
                            s.IsSumChecked = o;

                            if (o == true)
                            {
                                foreach (var t in s.Details)
                                {
                                    if (t.IsChecked == false)
                                    {
                                        t.IsChecked = true;
                                    }
                                }
                            }
                            else
                            {
                                foreach (var t in s.Details)
                                {
                                    if (t.IsChecked == true)
                                    {
                                        t.IsChecked = false;
                                    }
                                }
                            }
                        }
                    }
                    catch(Exception ex)
                    {

                    }
                });
            }
        }

        /// <summary>
        /// Child settings view model resolved from the IoC container in OnOpened. GetTradeConfig
        /// and AddCommand write the stock and item fields into it.
        /// </summary>
        public RSITradeSettingViewModel TradeSettingPlugin
        {
            get { return GetValue(() => TradeSettingPlugin); }
            set { SetValue(() => TradeSettingPlugin, value); }
        }

        /// <summary>
        /// 功能 :　获取交易监控状态
        /// </summary>
        private void ReadTradeStatus()
        {
            // Updates MonitorState, MonitorPrompt and tradeId from the server's trade status. It
            // runs on the timer thread just before ReadInfo.
            var result = QuantizationStatic.GetApi().TradeTemplateStatusQuery("lib_data");
            if (result.ErrorNo == 0 && result.Result != null)
            {
                MonitorState = result.Result.trade_status;
                if (MonitorState == "RUN")
                {
                    // The trade id is kept only while the status is RUN.
                    tradeId = result.Result.trade_id;
                    MonitorPrompt = "Trading is in progress...";
                }
                else
                {
                    MonitorPrompt = "";
                    tradeId = null;
                }
            }
            else
            {
                // On a failed query the state falls back to STOP and the error is shown, but
                // tradeId keeps its last value. ReadInfo and the commands then still use the
                // previous trade id.
                MonitorState = "STOP";
                MonitorPrompt = "GetTradeStatus " + result.ErrorInfo;
            }
        }

        /// <summary>
        /// Rebuilds the grid source from the server's config_data. Each order becomes a detail row
        /// of display strings, and rows with the same seven display parameters share one group. The
        /// user's checks and current group are carried over from the old source before the new
        /// collection replaces it. Any exception, such as a key missing from dicUPDown1 or
        /// dicUPDown2 or a number that fails to parse, empties the grid and shows the message.
        /// </summary>
        private void ReadInfo()
        {
            try
            {
                var tempResult = QuantizationStatic.GetApi().TradeTemplateParamsQuery("lib_data", "config_data");

                // The new list is built off to the side and assigned only at the end, so the grid
                // never sees a half-built list.
                var tempTotalInoList = new ObservableCollection<SumRSIStrategyMonitorData>();

                if (tempResult.ErrorNo == 0 && tempResult.Result.rsi_trade_params != null)
                {
                    string[] tempArr = null;
                    // Group numbers start at 1 on every read and follow the order in which each
                    // distinct parameter set first appears in the server list.
                    int index = 1;
                    foreach (var s in tempResult.Result.rsi_trade_params)
                    {
                        // Anonymous wrapper typed by its null value so it can be reassigned. A
                        // null entry in the server list is skipped.
                        var item = new { data = (RSIStrategyMonitorData)null };
                        if (s != null)
                        {
                            item = new { data = new RSIStrategyMonitorData() };
                            item.data.IsChecked = false;
                            item.data.CreateTime = s.create_time;
                            item.data.StockName = s.stock_name;
                            //000001.SZ ==> 000001 SZ
                            item.data.StockCodeEx = s.stock;
                            if (item.data.StockCodeEx != null)
                            {
                                // Only a code with exactly one dot is split. Any other shape
                                // leaves StockCode and StockMic unset.
                                tempArr = item.data.StockCodeEx.Split('.');
                                if (tempArr.Length == 2)
                                {
                                    item.data.StockCode = tempArr[0];
                                    if (tempArr[1] == "SZ")
                                    {
                                        item.data.StockMic = "XSHE";
                                    }
                                    else
                                    {
                                        item.data.StockMic = "XSHG";
                                    }
                                }
                            }
                            // RSI_params is comma separated. The first part must parse as a
                            // decimal and the second becomes KLineAmount. The third becomes
                            // ResetTime only when there are exactly three parts; for example,
                            // 30,9999,null gives 30, 9999 and null.
                            var arr = s.RSI_params.Split(',');
                            item.data.RSIParams = Convert.ToDecimal(arr[0]);
                            if (arr.Length >= 2)
                            {
                                item.data.KLineAmount = arr[1];
                            }
                            if (arr.Length == 3)
                            {
                                item.data.ResetTime = arr[2];
                            }
                            // A permission time of - is shown as 9:30.
                            item.data.PermissionTime = s.permission_time == "-" ? "9:30" : s.permission_time;
                            // An RSI period code with no entry in dicRSIPeriod is shown as the raw
                            // code.
                            item.data.RSIPeriod = dicRSIPeriod.ContainsKey(s.RSI_period) ? dicRSIPeriod[s.RSI_period] : s.RSI_period;
                            // The rate is stored as a fraction and shown as a percent with one
                            // decimal: 0.015 becomes 1.5%.
                            item.data.CancelDeviateRate = (s.cancel_deviate_rate * 100).ToString("f1") + "%";
                            // Without a running trade every order is shown as PAUSE, whatever
                            // ob_status the server holds.
                            if (tradeId == null)
                            {
                                item.data.ObStatus = "PAUSE";
                            }
                            else
                            {
                                item.data.ObStatus = s.ob_status;
                            }

                            // Only one plan is shown: planA when it is not the string null,
                            // otherwise planB. Each needs exactly three comma parts, or RSIChange
                            // stays unset.
                            if (s.planA != "null")
                            {
                                arr = s.planA.Split(',');
                                if (arr.Length == 3)
                                {
                                    // The three parts are joined around the dicUPDown1 label with
                                    // no separator; for example, 70,UP,5 gives 70At/Over5.
                                    item.data.RSIChange = arr[0] + dicUPDown1[arr[1]] + arr[2];
                                }
                            }
                            else if (s.planB != "null")
                            {
                                arr = s.planB.Split(',');
                                if (arr.Length == 3)
                                {
                                    // A first part of TRUE is dropped from the display:
                                    // TRUE,UP,0.05 gives Up5.0%, while FALSE,UP,0.05 gives
                                    // FALSEUp5.0%.
                                    if (arr[0] == "TRUE")
                                    {
                                        arr[0] = "";
                                    }
                                    item.data.RSIChange = arr[0] + dicUPDown2[arr[1]] + (decimal.Parse(arr[2]) * 100).ToString("f1") + "%";
                                }
                            }
                            item.data.EntrustBS = s.entrust_bs == "BUY" ? "Buy" : "Sell";
                            item.data.EntrustAmount = s.amount;
                            // price_direction must be UP or DOWN, or the lookup throws. For
                            // example, price_range 0.02 with UP gives Up2.0%.
                            item.data.PriceChange = dicUPDown2[s.price_direction] + (s.price_range * 100).ToString("f1") + "%";
                            // An unknown price type is shown as the raw code.
                            item.data.EntrustPrice = dicEntrustPrice.ContainsKey(s.price_type) ? dicEntrustPrice[s.price_type] : s.price_type;
                            item.data.ExecuteTime = s.ob_limit_time;
                            item.data.OverTime = s.over_time;

                            // Groups are matched on seven display values only, so orders that
                            // differ in stock, amount, price type or times can still share a
                            // group.
                            var containSumInfo = tempTotalInoList.FirstOrDefault(t => t.SumCancelDeviateRate == item.data.CancelDeviateRate
                                                                    && t.SumEntrustBS == item.data.EntrustBS
                                                                    && t.SumPriceChange == item.data.PriceChange
                                                                    && t.SumRSIChange == item.data.RSIChange
                                                                    && t.SumRSIParams == item.data.RSIParams
                                                                    && t.SumRSIPeriod == item.data.RSIPeriod
                                                                    && t.SumKLineAmount == item.data.KLineAmount);
                            if (containSumInfo == null)//不存在
                            {
                                var sumInfo = new SumRSIStrategyMonitorData();
                                sumInfo.IsSumChecked = false;
                                sumInfo.SumCancelDeviateRate = item.data.CancelDeviateRate;
                                sumInfo.SumEntrustBS = item.data.EntrustBS;
                                sumInfo.SumPriceChange = item.data.PriceChange;
                                sumInfo.SumRSIChange = item.data.RSIChange;
                                sumInfo.SumRSIParams = item.data.RSIParams;
                                sumInfo.SumRSIPeriod = item.data.RSIPeriod;
                                sumInfo.SumKLineAmount = item.data.KLineAmount;

                                // A number is assigned only when a new group is made, so numbers
                                // stay consecutive.
                                sumInfo.RSIIndex = index; index++;

                                sumInfo.Details.Add(item.data);

                                tempTotalInoList.Add(sumInfo);
                            }
                            else
                            {
                                containSumInfo.Details.Add(item.data);
                            }
                        }
                    }

                    InfoPrompt = "";
                }
                else
                {
                    InfoPrompt = tempResult.ErrorInfo;
                }

                //刷新前后数量一致时，恢复之前选中的数据
                if (tempTotalInoList.Count == SumStrategyMonitorSource.Count)
                {
                    // The selection is carried over only when the group count is unchanged. It
                    // becomes the new group with the same RSIIndex, or null if there is none. With
                    // a different count, MyOldSelectInfo keeps its previous value.
                    MyOldSelectInfo = CurSumStrategyMonitor;
                    if (MyOldSelectInfo != null)
                    {
                        MyOldSelectInfo = tempTotalInoList.FirstOrDefault(x => x.RSIIndex == MyOldSelectInfo.RSIIndex);
                    }
                }

                //如果之前的全选是Check的，
                if (IsSumSelectedAll)
                {
                    //那么直接全部Check
                    foreach (var item in tempTotalInoList)
                    {
                        // With select-all on, every new group and order is checked, including
                        // orders added since the last read.
                        item.IsSumChecked = true;
                        foreach (var sub in item.Details)
                        {
                            sub.IsChecked = true;
                        }
                    }
                }
                else
                {
                    // Checked orders are identified by CreateTime, so a check follows its order
                    // even if the order moved to another group.
                    List<string> checkArr = new List<string>();
                    foreach (var item in SumStrategyMonitorSource)
                    {
                        foreach (var sub in item.Details)
                        {
                            if (sub.IsChecked == true)
                            {
                                checkArr.Add(sub.CreateTime);
                            }
                        }
                    }

                    if (checkArr.Count > 0)
                    {
                        foreach (var str in checkArr)
                        {
                            foreach (var info in tempTotalInoList)
                            {
                                // The first group that holds that CreateTime gets the check, and
                                // the search for it stops there.
                                var containInfo = info.Details.FirstOrDefault(i => i.CreateTime == str);
                                if (containInfo != null)
                                {
                                    containInfo.IsChecked = true;
                                    break;
                                }
                            }
                        }

                        // A group is checked only when every one of its orders is. Groups are
                        // always built with at least one order, so none is checked just for being
                        // empty.
                        foreach (var info in tempTotalInoList)
                        {
                            bool allChecked = true;
                            foreach (var sub in info.Details)
                            {
                                if (sub.IsChecked == false)
                                {
                                    allChecked = false;
                                    break;
                                }
                            }

                            if (allChecked == true)
                            {
                                info.IsSumChecked = true;
                            }
                        }
                    }
                }


                // Assigned from the timer thread. The setter replaces the whole collection in one
                // step.
                SumStrategyMonitorSource = tempTotalInoList;
            }
            catch(Exception ex)
            {
                // On any exception the grid is cleared instead of keeping partial data.
                SumStrategyMonitorSource = new ObservableCollection<SumRSIStrategyMonitorData>();
                InfoPrompt = ex.Message;
            }
        }

        /// <summary>
        /// Reschedules the one-shot timer. 0 runs a tick now, -1 stops it until the next Refresh,
        /// and the default waits 30 seconds. Before OnOpened creates the timer, the call does
        /// nothing.
        /// </summary>
        private void Refresh(int time = 30000)
        {
            timer?.Change(time, -1);
        }

        void InitDicParams()
        {
            // Dictionary.Add throws on a duplicate key, so OnOpened calls this only while the
            // dictionaries are still empty.
            dicRSIPeriod.Add("--", "1D");
            dicRSIPeriod.Add("7:5M", "5M");
            dicRSIPeriod.Add("8:10M", "10M");
            dicRSIPeriod.Add("9:15M", "15M");
            dicRSIPeriod.Add("10:30M", "30M");
            dicRSIPeriod.Add("11:45M", "45M");
            dicRSIPeriod.Add("12:60M", "1H");
            dicRSIPeriod.Add("13:120M", "2H");
            dicRSIPeriod.Add("14:240M", "4H");
            dicRSIPeriod.Add("16:1W", "1W");
            dicRSIPeriod.Add("17:1Mon", "1Mon");

            dicUPDown1.Add("DOWN", "At/Below");
            dicUPDown1.Add("UP", "At/Over");

            dicUPDown2.Add("DOWN", "Down");
            dicUPDown2.Add("UP", "Up");

            dicEntrustPrice.Add("BJA1", "Sell1");
            dicEntrustPrice.Add("BJB1", "Buy1");
            dicEntrustPrice.Add("BCA1", "Sell1 +1%");
            dicEntrustPrice.Add("BBB1", "Buy1 -1%");
            dicEntrustPrice.Add("BPIU", "Modify1 +0.01%");
            dicEntrustPrice.Add("BPID", "Modify1 -0.01%");
            dicEntrustPrice.Add("BPXU", "Modify1 +0.05%");
            dicEntrustPrice.Add("BPXD", "Modify1 -0.05%");
            dicEntrustPrice.Add("BPTU", "Modify1 +0.1%");
            dicEntrustPrice.Add("BPTD", "Modify1 -0.1%");
            dicEntrustPrice.Add("BOXD", "Modify1 -0.5%");
            dicEntrustPrice.Add("BIXD", "Modify1 -1%");
            dicEntrustPrice.Add("MID", "Market Neutral");
            dicEntrustPrice.Add("LAST", "Price");
        }

        /// <summary>
        /// Handles RSIStrategyMessage events subscribed in OnOpened. A click action fills the
        /// settings view model with the clicked stock and shows the settings area, and
        /// UPDATE_TRADE_CONFIG triggers an immediate reread.
        /// </summary>
        void GetTradeConfig(RSIStrategyMessage msg)
        {
            if (msg.Action.Contains("CLICK_TRADE_CONFIG"))
            {
                if (msg.Message != null)
                {
                    // The message is split on dots and needs at least three parts; fewer parts are
                    // ignored. For example, 600000.SH.Name gives StockCode 600000, StockCodeEx
                    // 600000.SH and StockName Name, so a name that itself contains a dot is cut at
                    // that dot.
                    string[] arr = msg.Message.Split('.');
                    if (arr.Length >= 3)
                    {
                        TradeSettingPlugin.StockCode = arr[0];
                        TradeSettingPlugin.StockCodeEx = arr[0] + "." + arr[1];
                        TradeSettingPlugin.StockName = arr[2];
                        TradeSettingPlugin.MonitorItemID = "";
                        TradeSettingPlugin.MonitorBatchItem = "";

                        if (msg.Action == "PY006" && arr.Length == 4)
                        {
                            // int.Parse throws on a fourth part that is not a whole number.
                            TradeSettingPlugin.EnableAmount = int.Parse(arr[3]);
                        }
                        else
                        {
                            TradeSettingPlugin.EnableAmount = 0;
                        }

                        if (IsShowModel == false)
                        {
                            IsShowModel = true;
                        }
                    }
                }
            }
            else if (msg.Action == "UPDATE_TRADE_CONFIG")
            {
                // Action is compared exactly here, while the first branch accepts any action that
                // contains CLICK_TRADE_CONFIG.
                Refresh(0);
            }
        }

        /// <summary>
        /// Despite its name, this rebuilds each checked order from its display strings and writes
        /// it back with ob_status PAUSE, reversing the formatting done in ReadInfo. A display value
        /// with no matching dictionary entry makes First throw; that order is skipped and the error is shown.
        /// </summary>
        void DisplayInfo()
        {
            // Runs on a background thread from ResetComand and reads the live
            // SumStrategyMonitorSource rather than a snapshot.
            string errorInfo = null;
            foreach (var item in SumStrategyMonitorSource)
            {
                foreach (var sub in item.Details)
                {
                    if (sub.IsChecked == true)
                    {
                        try
                        {
                        // Labels are turned back into codes. Buy and Sell become BUY and SELL,
                        // price and period labels go through a reverse lookup, and percents become
                        // fractions; for example, Up1.5% gives price_direction UP and price_range
                        // 0.015. An empty KLineAmount or ResetTime is written as 9999 or null, so
                        // RSIParams 30 with neither gives 30,9999,null.
                        var dic = new List<KeyValuePair<String, String>>
                        {
                            new KeyValuePair<string, string>("stock_name", sub.StockName),
                            new KeyValuePair<string, string>("stock", sub.StockCodeEx),
                            new KeyValuePair<string, string>("permission_time", sub.PermissionTime),
                            new KeyValuePair<string, string>("entrust_bs", sub.EntrustBS.Contains("Buy") ? "BUY" : "SELL"),
                            new KeyValuePair<string, string>("price_type", dicEntrustPrice.First(s=>s.Value == sub.EntrustPrice).Key),
                            new KeyValuePair<string, string>("amount", sub.EntrustAmount.ToString()),
                            new KeyValuePair<string, string>("ob_limit_time", sub.ExecuteTime.ToString()),
                            new KeyValuePair<string, string>("ob_status", "PAUSE"),
                            new KeyValuePair<string, string>("RSI_period", dicRSIPeriod.First(s=>s.Value == sub.RSIPeriod).Key),
                            new KeyValuePair<string, string>("RSI_params", String.Format("{0},{1},{2}", sub.RSIParams,
                            string.IsNullOrEmpty(sub.KLineAmount)?"9999":sub.KLineAmount,string.IsNullOrEmpty(sub.ResetTime)?"null":sub.ResetTime)),
                            new KeyValuePair<string, string>("price_direction", sub.PriceChange.Contains("Up") ? "UP" : "DOWN"),
                            new KeyValuePair<string, string>("price_range", (decimal.Parse(sub.PriceChange.Replace("Up", "").Replace("Down", "").TrimEnd('%'))*0.01m).ToString()),
                        };
                        // Drops the trailing % and divides by 100, so 1.5% gives 0.015. An empty
                        // string makes Substring throw, and the catch below records that.
                        String s1 = sub.CancelDeviateRate.Substring(0, sub.CancelDeviateRate.Length - 1);
                        dic.Add(new KeyValuePair<string, string>("cancel_deviate_rate", (decimal.Parse(s1) * 0.01m).ToString()));
                        dic.Add(new KeyValuePair<string, string>("config_id", sub.CreateTime));
                        // A display value that contains At/ is written as planA, with planB set to
                        // null, after At/Below and At/Over become AtBelow and AtOver.
                        if (sub.RSIChange.Contains("At/"))
                        {
                            s1 = sub.RSIChange.Replace("At/Below", "AtBelow");
                            s1 = s1.Replace("At/Over", "AtOver");

                            dic.Add(new KeyValuePair<string, string>("planA", s1));
                            dic.Add(new KeyValuePair<string, string>("planB", "null"));
                        }
                        else
                        {
                            // Otherwise the value is written as planB after Down and Up become
                            // AtBelow and AtOver. The last part is turned from a percent into a
                            // fraction only when the string splits into exactly three comma parts;
                            // if not, the replaced string is written as is.
                            s1 = sub.RSIChange.Replace("Down", "AtBelow");
                            s1 = s1.Replace("Up", "AtOver");
                            string[] arr = s1.Split(',');
                            if (arr.Length == 3)
                            {
                                s1 = arr[2].Substring(0, arr[2].Length - 1);
                                s1 = (decimal.Parse(s1) * 0.01m).ToString();

                                s1 = arr[0] + "," + arr[1] + "," + s1;
                            }

                            dic.Add(new KeyValuePair<string, string>("planA", "null"));
                            dic.Add(new KeyValuePair<string, string>("planB", s1));
                        }

                        // Each checked order is modified separately. A failed call or an exception
                        // only records its message, and the loop goes on to the next order.
                        var result = QuantizationStatic.GetApi().TradeTemplateParamsModify("lib_data", "config_data", dic);
                        if (result.ErrorNo != 0)
                        {
                            errorInfo = result.ErrorInfo;
                        }
                        }
                        catch (Exception ex)
                        {
                            errorInfo = ex.Message;
                        }
                    }
                }
            }

            // Only the last error is shown, once all checked orders have been tried.
            if (errorInfo != null)
            {
                Bribebex.WPF.Core.MessageBox.Error(errorInfo, "Prompt");
            }

            // The grid is re-read from the server after all the modifications.
            Refresh(0);
        }
    }
}
