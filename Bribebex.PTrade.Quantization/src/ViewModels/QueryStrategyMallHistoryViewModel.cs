/*
 * Backs a view that lists past strategy-mall spot trades and shows the profit of the one the user
 * picks. On opening it resolves two companion plugins from IoC and refreshes, which fetches the
 * trade list on a worker thread and swaps the rows in on the UI thread. Double-clicking a row
 * records its ID and name, starts a paged result query whose final overall-return value becomes
 * CurTradeProfit, and publishes a StrategyMallTradeMessage. The chart command opens a dialog for
 * the recorded trade ID. Result queries are serialized through tradeResultLock, IsIdle and
 * pendingTradeData, so at most one runs while the newest waiting pick is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PTrade.Quantization.HttpRequest;

using Bribebex.PBOXFAST.Infrastructure;

using System.Reflection;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported to MEF as an IPlugin under this contract name; NonShared gives each request its own
    /// instance, so the lock, pending pick and properties below belong to one view.
    /// </summary>
    [Export("QueryStrategyMallHistoryViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryStrategyMallHistoryViewModel : QueryPlugin
    {
        #region 字段属性

        /// <summary>
        /// Guards IsIdle together with pendingTradeData, so checking for a running query and
        /// remembering a new pick happen as one step.
        /// </summary>
        private readonly object tradeResultLock = new object();
        /// <summary>
        /// Holds only the newest pick made while a query runs: picking A, then B and C during A's
        /// query leaves only C to be queried afterwards.
        /// </summary>
        private QuantizationTradeData pendingTradeData;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public QueryStrategyMallHistoryViewModel()
        {
            // Created once here so the view stays bound to one collection that later refreshes
            // clear and refill rather than replace.
            this.QuantizationTradeInfos = new System.Collections.ObjectModel.ObservableCollection<QuantizationTradeData>();
        }

        public System.Collections.ObjectModel.ObservableCollection<QuantizationTradeData> QuantizationTradeInfos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<System.Collections.ObjectModel.ObservableCollection<QuantizationTradeData>>(() => this.QuantizationTradeInfos); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => this.QuantizationTradeInfos, value); }
        }

        public IQueryPlugin StrategyMallTradeEntrustPlugin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<IQueryPlugin>(() => this.StrategyMallTradeEntrustPlugin); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set{ SetValue(()=> this.StrategyMallTradeEntrustPlugin, value);}
        }

        public IQueryPlugin QueryStrategyMallLogPlugin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<IQueryPlugin>(() => this.QueryStrategyMallLogPlugin); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => this.QueryStrategyMallLogPlugin, value); }
        }
       
        /// <summary>
        /// Set by a double-click; while it is null or empty the chart command refuses to open.
        /// </summary>
        public string CurTradeID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => this.CurTradeID); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => this.CurTradeID, value); }
        }

        public string CurTradeName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => this.CurTradeName); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => this.CurTradeName, value); }
        }

        /// <summary>
        /// Two-decimal text or null, written from the result query's worker thread.
        /// </summary>
        public string CurTradeProfit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => this.CurTradeProfit); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => this.CurTradeProfit, value); }
        }

        #endregion

        #region Plugin

        /// <summary>
        /// 打开插件
        /// </summary>
        public override async void OnOpened()  
        {
            // Clearing the ID on every opening means the chart stays unavailable until a row is
            // double-clicked again.
            this.CurTradeID = "";
            this.StrategyMallTradeEntrustPlugin = IoC.Get<IQueryPlugin>(PluginNames.StrategyMallTradeEntrustPluginName);
            this.QueryStrategyMallLogPlugin = IoC.Get<IQueryPlugin>(PluginNames.QueryStrategyMallLogPluginName);
            // The companion plugins are resolved before the refresh is awaited.
            await this.OnRefresh();
        }

        protected override async Task Refresh()  
        {
            // This only schedules its work on the thread pool and returns, so the task completes
            // before the list is filled; the one-millisecond delay just gives the method something
            // to await.
            this.QueryStrategyMallTradeInfo();

            await Task.Delay(1);
        }

        #endregion

        #region Command

        /// <summary>
        /// Each read of the property builds a new command; a null row parameter does nothing.
        /// </summary>
        public ICommand DoubleClickCommand
        {
            get
            {
                return new DelegateCommand<QuantizationTradeData>((QuantizationTradeData data) =>
                {
                    if (data != null)
                    {
                        this.CurTradeName = data.QuantizationTradeName;
                        this.CurTradeID = data.QuantizationTradeID;

                        // Runs on a worker thread, so publishing the message below is not held up
                        // by the paged query.
                        this.StartQueryTradeResult(data);

                        IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<StrategyMallTradeMessage>>().Publish(new StrategyMallTradeMessage(data.QuantizationTradeID, true, Convert.ToDateTime(data.QuantizationTradeStartTime)));
                    }
                });
            }
        }

        public ICommand ChartCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Covers both the empty string set in OnOpened and a null ID.
                    if (string.IsNullOrEmpty(this.CurTradeID))
                    {
                        Bribebex.WPF.Core.MessageBox.Error("未选择实盘交易", "提示");
                        return;
                    }

                    StrategyMallHistoryChartViewModel viewModel = IoC.Get<StrategyMallHistoryChartViewModel>("StrategyMallHistoryChartViewModel");
                    viewModel.TradeID = this.CurTradeID;
                    this.WindowManager.ShowDialog(viewModel);
                });
            }
        }

        #endregion

        #region Private Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueryStrategyMallTradeInfo()
        {
            Task.Run(() =>
                {
                    try
                    {
                        // The extended query is tried first, and any nonzero ErrorNo falls back to
                        // QueryTradeInfos with the same type string; if both fail or trade_info is
                        // null, the displayed list is left as it was.
                        QuantizationApiResult<QuantizationTradeListInfo> apiRes = QuantizationStatic.GetApi().QueryTradeInfosEx(QuantizationStatic.StrategyMallType + "-SPOT");

                        if (apiRes.ErrorNo != 0)
                        {
                            apiRes = QuantizationStatic.GetApi().QueryTradeInfos(QuantizationStatic.StrategyMallType + "-SPOT");
                        }

                        if (apiRes.ErrorNo == 0 && apiRes.Result.trade_info != null)
                        {
                            List<QuantizationTradeData> rows = new List<QuantizationTradeData>();
                            List<QuantizationTradeInfo> list = apiRes.Result.trade_info;
                            // Walks backwards and skips status 0, so the rows come out in reverse
                            // API order: [A(1), B(0), C(2)] gives [C, A].
                            for (int var = list.Count - 1; var >= 0; var--)
                            {
                                QuantizationTradeInfo item = list[var];

                                QuantizationTradeData dataItem;
                                if (item.status == 0)
                                {
                                    continue;
                                }
                                else
                                {
                                    dataItem = new QuantizationTradeData();
                                    dataItem.IsChecked = false;
                                    dataItem.QuantizationTradeID = item.id;
                                    dataItem.QuantizationTradeName = item.name;
                                    dataItem.QuantizationTradeStartTime = item.startTime;
                                    dataItem.QuantizationTradeStatus = item.status;
                                }
                                rows.Add(dataItem);
                            }

                            // Rows are built off the UI thread and only the collection change is
                            // marshalled, because the bound ObservableCollection must change on
                            // the UI thread.
                            Execute.OnUIThread(() =>
                            {
                                QuantizationTradeInfos.Clear();
                                foreach (QuantizationTradeData row in rows)
                                {
                                    QuantizationTradeInfos.Add(row);
                                }
                            });
                        }
                    }
                    catch
                    {
                    }
                });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartQueryTradeResult(QuantizationTradeData data)
        {
            // Only one result query runs at a time. A double-click made while one is in flight is
            // remembered and queried once the running one ends, so the profit shown follows the
            // latest trade picked.
            lock (tradeResultLock)
            {
                if (IsIdle == false)
                {
                    pendingTradeData = data;
                    return;
                }
                IsIdle = false;
                pendingTradeData = null;
            }

            Task.Run(() =>
            {
                // from is the offset of the next page and grows by each page's count: pages of
                // 100, 100 and then 0 request offsets 0, 100 and 200 before stopping.
                int from = 0;
                double? lastEquit = null;
                try
                {
                    while (true)
                    {
                        var result = QuantizationStatic.GetApi().QueryTradeResult(data.QuantizationTradeID, from);
                        if (result.ErrorNo != 0 || result.Result.result == null)
                        {
                            break;
                        }

                        int count = result.Result.count;
                        if (count <= 0)
                        {
                            break;
                        }
                        from += count;

                        // Each page overwrites this value, so only the final element of the last
                        // non-empty page survives; in the example above, that is the second
                        // page's.
                        lastEquit = result.Result.result.overallReturn.value[result.Result.result.overallReturn.value.Length - 1];
                    }
                }
                catch
                {
                }

                // Shown with two decimals, so 0.1234 becomes "0.12". When no page gave a value,
                // the profit is set to null rather than keeping the previous trade's figure.
                // This is reached on every exit from the loop, including a failing call.
                QuantizationTradeData next;
                lock (tradeResultLock)
                {
                    // While a newer pick waits, this run's result is dropped without touching
                    // CurTradeProfit, so an older trade's figure never overwrites the display for
                    // a newer one.
                    next = pendingTradeData;
                    pendingTradeData = null;
                    if (next == null)
                    {
                        this.CurTradeProfit = lastEquit.HasValue ? lastEquit.Value.ToString("0.00") : null;
                    }
                    IsIdle = true;
                }
                if (next != null)
                {
                    // Called outside the lock after IsIdle is back to true, so the new call passes
                    // the idle check and starts its own worker task.
                    this.StartQueryTradeResult(next);
                }
            });
        }

        #endregion
    }
}
