/*
 * Shows the user's quantitative trading strategies in a list that refreshes itself, and lets the
 * user rename, stop, delete or select one. A one-shot thread-pool timer drives every refresh:
 * opening the view, the refresh command, a successful edit, stop or delete, and an incoming notice
 * all lead to UpdateInfo. UpdateInfo either starts a background query or, while one is running,
 * marks a refresh as pending. The background routine queries the trade API, turns frequency and
 * business-type codes into display names using maps loaded from system configuration in OnOpened,
 * replaces the list and re-arms the timer. Double-clicking a row passes its ID and name to the log
 * and stock-pool panels built in UpdateQuerys.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;
using Bribebex.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// NonShared creation gives each import its own instance, so every open view keeps its own
    /// timer, maps and refresh flag.
    /// </summary>
    [Export("WQuantTradeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class WQuantTradeViewModel : Plugin
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WQuantTradeViewModel()
        {
            // The list starts empty so bindings have a collection before the first query ends;
            // refreshes assign a new collection rather than filling this one.
            WQuantTradeSource = new ObservableCollection<QuantizationTradeData>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            EventAggregator.GetEvent<PubSubEvent<WQuantNoticeMessage>>().Subscribe(OnSubscribeAction);
            UpdateQuerys();

            if (m_timer == null)
            {
                // A due time of -1 creates the timer disabled, so nothing fires until StartTimer
                // is called; if OnOpened runs again, the existing timer is kept.
                m_timer = new System.Threading.Timer(TimerCallback, null, -1, -1);
            }

            // Maps each frequency item's Key to its display Name; Dictionary.Add throws on a
            // repeated key, which would end OnOpened before the first query is scheduled.
            m_dicFrequency = new Dictionary<string, string>();
            ConfigItem item = Global.SystemConfig.GetItem("COLUMN.PTRADE.FREQUENCY");
            if (item != null)
            {
                foreach (var i in item.Items)
                {
                    m_dicFrequency.Add(i.Key, i.Name);
                }
            }


            // Maps business-type codes to display names for the current account type, keyed by
            // each item's Value rather than its Key.
            m_dic = new Dictionary<string, string>();
            string strBusinessType = "COLUMN.PTRADE.ACCOUNTTYPE." + QuantizationStatic.AccountType;
            ConfigItem businessTypeItem = Global.SystemConfig.GetItem(strBusinessType);
            if (businessTypeItem != null)
            {
                foreach (var i in businessTypeItem.Items)
                {
                    m_dic.Add(i.Value, i.Name);
                }
            }

            // Runs last so both maps are filled before the first refresh reads them.
            QueryTradeInfo();
        }

        /// <summary>
        /// Runs on a thread-pool thread whenever the one-shot due time passes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void TimerCallback(object state)
        {
            UpdateInfo();
        }

        /// <summary>
        /// Although the parameter is named sec, Timer.Change takes the due time in milliseconds,
        /// and an Infinite period makes it fire once; each call replaces any due time already set,
        /// and the null check makes it a no-op before OnOpened creates the timer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void StartTimer(int sec = 30000)
        {
            m_timer?.Change(sec, Timeout.Infinite);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateInfo()
        {
            // A refresh is already running, so this request is remembered and retried one second
            // later instead of starting a second query.
            if (IsIdle == false)
            {
                m_bRefreshPending = true;
                StartTimer(1000);
                return;
            }

            IsIdle = false;
            // Clearing the flag here means only requests made during this run cause the quick
            // one-second retry at its end.
            m_bRefreshPending = false;
            // Clears any earlier error or "No quant strategy" text before the new result arrives.
            InfoPrompt = "";
            Task.Run(() => Routine_UpdateTradeInfo());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnSubscribeAction(WQuantNoticeMessage msg)
        {
            // Any other notice text is ignored; a match refreshes directly on the publisher's
            // thread without waiting for the timer.
            if (msg.Message == "UPDATE_QUANTIZATIONTRADEID")
            {
                UpdateInfo();
            }
        }

        /// <summary>
        /// Frequency code to display name, filled in OnOpened and read by the background refresh.
        /// </summary>
        Dictionary<string, string> m_dicFrequency;
        /// <summary>
        /// Business-type code to display name for the current account type.
        /// </summary>
        Dictionary<string, string> m_dic;
        /// <summary>
        /// One-shot timer that is re-armed after each refresh instead of ticking on a fixed period.
        /// </summary>
        Timer m_timer;
        /// <summary>
        /// Written by callers of UpdateInfo and read by the background routine on other threads,
        /// hence volatile.
        /// </summary>
        volatile bool m_bRefreshPending;



        #region Property

        public string InfoPrompt
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => InfoPrompt); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => InfoPrompt, value); }
        }

        public ObservableCollection<QuantizationTradeData> WQuantTradeSource
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => WQuantTradeSource); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => WQuantTradeSource, value); }
        }

        public IQueryGroupPanel QueryGroupPanel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => QueryGroupPanel); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => QueryGroupPanel, value); }
        }

        public IQueryPlugin LogQueryPlugin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => LogQueryPlugin); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => LogQueryPlugin, value); }
        }

        public IQueryPlugin StockPoolQueryPlugin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => StockPoolQueryPlugin); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => StockPoolQueryPlugin, value); }
        }

        public QuantizationTradeData CurTradeInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => CurTradeInfo); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => CurTradeInfo, value); }
        }

        public QuantizationTradeData OldSelectTradeInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => OldSelectTradeInfo); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => OldSelectTradeInfo, value); }
        }

        /// <summary>
        /// Each get returns a new DelegateCommand wrapping the handler.
        /// </summary>
        public ICommand DoubleClickCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new DelegateCommand<QuantizationTradeData>(OnClickDoubleCommand); }
        }

        public ICommand RefreshCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new DelegateCommand(QueryTradeInfo); }
        }

        public ICommand EditCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new DelegateCommand<QuantizationTradeData>(OnClickEditCommand); }

        }

        public ICommand StopCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new DelegateCommand<QuantizationTradeData>(OnClickStopCommand); }
        }

        public ICommand DeleteCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new DelegateCommand<QuantizationTradeData>(OnClickDeleteCommand); }
        }
        #endregion


        #region Command


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickDoubleCommand(QuantizationTradeData info)
        {
            if (info != null)
            {
                // Goes out on the WQuantMessage event, not the WQuantNoticeMessage event this view
                // listens to, so it does not refresh this list.
                WQuantMessage msg = new WQuantMessage()
                {
                    Type = "UPDATE_QUANTIZATIONTRADEID",
                    Id = info.QuantizationTradeID
                };
                EventAggregator.GetEvent<PubSubEvent<WQuantMessage>>().Publish(msg);

                // The parameter order is ID then name; both plugins are created in UpdateQuerys,
                // so this depends on OnOpened having run.
                var param = new string[] { info.QuantizationTradeID, info.QuantizationTradeName };
                LogQueryPlugin.UpdateParam(param);
                StockPoolQueryPlugin.UpdateParam(param);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueryTradeInfo()
        {
            // A zero due time fires the timer at once, so manual refreshes pass through the same
            // busy check in UpdateInfo as the timed ones.
            StartTimer(0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickEditCommand(QuantizationTradeData info)
        {
            if (info == null)
            {
                return;
            }

            var model = IoC.Get<ReQuantizationTradeNameViewModel>("ReQuantizationTradeNameViewModel");
            model.TradeID = info.QuantizationTradeID;
            model.OldName = info.QuantizationTradeName;
            var result = WindowManager.ShowDialog(model);
            // ShowDialog returns a nullable bool; only true refreshes the list, while false or
            // null leave it as is.
            if (result == true)
            {
                QueryTradeInfo();
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickStopCommand(QuantizationTradeData info)
        {
            try
            {
                if (info == null)
                {
                    return;
                }

                var ret = QuantizationStatic.GetApi().StopTrade(info.QuantizationTradeID);
                // Stop reports success as the status text "200", while delete reports it as
                // ErrorNo 0.
                if (ret.Status != "200")
                {
                    Bribebex.WPF.Core.MessageBox.Error(ret.Message, "");
                    return;
                }
                QueryTradeInfo();
            }
            catch (Exception ex)
            {
                Bribebex.WPF.Core.MessageBox.Error(ex.Message, "");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickDeleteCommand(QuantizationTradeData info)
        {
            try
            {
                if (info == null)
                {
                    return;
                }

                var yesNo = MessageBox.Confirm("Are you sure you want to delete the strategy?", "Confirm");
                // A No answer ends here without calling the API.
                if (yesNo == MessageBoxResult.No)
                {
                    return;
                }

                var ret = QuantizationStatic.GetApi().DeleteTrade(info.QuantizationTradeID);
                if (ret.ErrorNo != 0)
                {
                    MessageBox.Error(ret.ErrorInfo, "");
                    return;
                }

                QueryTradeInfo();
            }
            catch (Exception ex)
            {
                MessageBox.Error(ex.Message, "");
            }
        }

        #endregion

        #region Update

        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateQuerys()
        {
            // The panel and both query plugins are looked up by name in the container and cast to
            // the query interfaces.
            QueryGroupPanel = (IQueryGroupPanel)IoC.Get<IPlugin>("SearchUtilView");
            LogQueryPlugin = (IQueryPlugin)IoC.Get<IPlugin>("WQuantLog3ViewModel");
            LogQueryPlugin.Title = "LOG";
            LogQueryPlugin.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(LogQueryPlugin);

            StockPoolQueryPlugin = (IQueryPlugin)IoC.Get<IPlugin>("WQuantStockPoolViewModel");
            StockPoolQueryPlugin.Title = "STOCKPOOL";
            StockPoolQueryPlugin.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(StockPoolQueryPlugin);

            // Selecting is done after both plugins are added, so the panel already holds the one
            // it is asked to select.
            QueryGroupPanel.Select(StockPoolQueryPlugin);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Routine_UpdateTradeInfo()
        {
            try
            {
                // The extended query is tried first; on any non-zero ErrorNo the basic query is
                // used, and its result alone decides success.
                var info = QuantizationStatic.GetApi().QueryTradeInfosEx("true");
                if (info.ErrorNo != 0)
                {
                    info = QuantizationStatic.GetApi().QueryTradeInfos("true");
                }

                if (info.ErrorNo == 0 && info.Result.trade_info != null)
                {
                    ObservableCollection<QuantizationTradeData> l = new ObservableCollection<QuantizationTradeData>();

                    // Walks the server list from the end, so the view shows it reversed: A, B, C
                    // from the server are displayed as C, B, A.
                    for (int i = info.Result.trade_info.Count - 1; i >= 0; i--)
                    {
                        var item = info.Result.trade_info[i];
                        QuantizationTradeData data = new QuantizationTradeData();
                        data.IsChecked = false;
                        data.QuantizationTradeID = item.id;
                        // An unknown or missing frequency shows "-" and leaves the frequency value
                        // unset.
                        if (m_dicFrequency != null && item.frequency != null && m_dicFrequency.ContainsKey(item.frequency))
                        {
                            data.QuantizationTradeFrequency = m_dicFrequency[item.frequency];
                            data.QuantizationTradeFrequencyValue = item.frequency;
                        }
                        else
                        {
                            data.QuantizationTradeFrequency = "-";
                        }

                        string strBusinessType = item.business_type;
                        // When the trade has no business type of its own, the strategy's business
                        // type is used instead.
                        if (strBusinessType == null && item.strategy != null && item.strategy.business_type != null)
                        {
                            strBusinessType = item.strategy.business_type;
                        }
                        if (m_dic != null && strBusinessType != null && m_dic.ContainsKey(strBusinessType))
                        {
                            data.QuantizationTradeBusinessType = m_dic[strBusinessType];
                            data.QuantizationTradeBusinessTypeValue = strBusinessType;
                        }
                        else
                        {
                            // Codes missing from the map, or absent in both places, show as
                            // "Unknown" with the value "UNKNOWN".
                            data.QuantizationTradeBusinessType = "Unknown";
                            data.QuantizationTradeBusinessTypeValue = "UNKNOWN";
                        }

                        data.QuantizationTradeName = item.name;
                        data.QuantizationTradeStartTime = item.startTime;
                        data.QuantizationTradeStatus = item.status;
                        // The backtest content ID is the fallback strategy ID; it is overwritten
                        // below when the trade carries a strategy.
                        data.QuantizationStrategyID = item.backtestContentId;
                        if (item.strategy != null)
                        {
                            data.QuantizationStrategyID = item.strategy.id;
                            data.QuantizationStrategyName = item.strategy.name;
                            data.QuantizationStrategyContent = item.strategy.content;
                            data.QuantizationStrategyCodeExtend = item.strategy.code_extend;
                            data.QuantizationStrategyMode = item.strategy.business_mode;
                        }
                        l.Add(data);
                    }

                    // The prompt is set only for an empty list; otherwise it stays as cleared in
                    // UpdateInfo.
                    if (l.Count == 0)
                    {
                        InfoPrompt = "No quant strategy";
                    }

                    // The rows are new objects, so the earlier selection is found again by trade
                    // ID; it becomes null when that trade is no longer returned.
                    OldSelectTradeInfo = CurTradeInfo;
                    if (OldSelectTradeInfo != null)
                    {
                        OldSelectTradeInfo = l.Where(p => p.QuantizationTradeID == OldSelectTradeInfo.QuantizationTradeID).FirstOrDefault();
                    }

                    // The whole list is built on this worker thread and swapped in by one
                    // assignment instead of adding rows to the bound collection one by one.
                    WQuantTradeSource = l;
                }
                else
                {
                    // Also reached when ErrorNo is 0 but trade_info is null; in both cases the
                    // previous list stays on screen.
                    InfoPrompt = info.ErrorInfo;
                }
                // The view is marked idle before the timer is re-armed, so the next tick is not
                // turned away as busy.
                IsIdle = true;
            }
            catch (Exception ex)
            {
                InfoPrompt = ex.Message;
                // An exception still frees the view, so the refresh cycle keeps going after a
                // failed query.
                IsIdle = true;
            }

            // Re-arms the timer once per run, after the query finishes, so the 30-second interval
            // counts from the end of one refresh rather than from its start, and two refreshes
            // never overlap. A refresh requested while this one ran is retried after one second.
            StartTimer(m_bRefreshPending ? 1000 : 30000);
        }


        #endregion

    }



}
