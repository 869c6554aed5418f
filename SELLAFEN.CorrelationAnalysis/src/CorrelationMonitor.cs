/*
 * Drives two stock-monitoring views: correlation and cointegration across monitored portfolios,
 * and tracking difference and tracking error of portfolios against one chosen stock. Commands open
 * editing dialogs or react to date, checkbox and selection changes, then run LoadData (correlation
 * path) or StockMonitor (tracking path) on background tasks, with EndBusyTask logging faults and
 * clearing the busy text set beforehand. LoadData fills the detail list, K-line map and group
 * series that the coefficient task, the cointegration task and CellSelectChangedTask later read.
 * The cointegration task also stores per-row series, which are charted when a grid cell is chosen.
 * Tables reach the UI as DataViews assigned through the dispatcher, and charts are updated through
 * the container.
 */
using SELLAFEN.CorrelationAnalysis.Properties;
using SELLAFEN.CorrelationAnalysis.Themes;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using OxyPlot;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace SELLAFEN.CorrelationAnalysis
{
    /// <summary>
    /// 组合管理器
    /// </summary>
    public class CorrelationMonitor : Region
    {
        /// <summary>
        /// Unique stock details gathered from Monitors; LoadData clears and refills the list on
        /// each run.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<CorrelationPortfolioDetail> monitorPortfolioDetails;
        /// <summary>
        /// Unique stock details gathered from TrackingErrorMonitors; StockMonitor clears and
        /// refills the list on each run.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<CorrelationPortfolioDetail> trackingErrorMonitorPortfolioDetails;
        /// <summary>
        /// K-lines for the correlation path, from GetMonitorKLine; CellSelectChangedTask takes its
        /// chart dates from the first entry.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<string, KLineContainer> monitorKLines;
        /// <summary>
        /// K-lines for the stocks in TrackingErrorMonitors; StockMonitor looks the tracked stock up
        /// here by stock code followed by market code.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<string, KLineContainer> trackingErrorMonitorKLines;
        /// <summary>
        /// K-lines of the single tracked stock; StockMonitor reads only its first entry as the
        /// benchmark.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<string, KLineContainer> trackingErrorKLines;
        /// <summary>
        /// One value array per key from ReCalcGroupPrice; its keys are the row names passed to
        /// FillDataTable, and its key count is used to map grid columns to cointegration entries.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<string, decimal[]> correlationGroupDatas;
        /// <summary>
        /// Date-indexed values per key from ReCalcTrackingGroupPrice; these are compared with the
        /// tracked stock's K-lines.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<string, Dictionary<DateTime, decimal>> trackingGroupStatisticsValues;

        /// <summary>
        /// Single helper used for every K-line fetch, statistic, table and plot built here.
        /// </summary>
        CorrelationHelper correlationHelper;

        /// <summary>
        /// Cointegration series per grid row, keyed by the row's first cell value, with one inner
        /// list per column entry; each cointegration task replaces the whole dictionary.
        /// </summary>
        private Dictionary<string, List<List<decimal>>> correlationIsCointegratedData;

        /// <summary>
        /// 相关性计算基础类型 true 涨跌幅 false 价格
        /// </summary>
        public bool CorrelationDataType
        {
            // Read by LoadData when it fetches K-lines, so a change takes effect only on the next
            // reload.
            get { return GetValue(() => CorrelationDataType); }
            set { SetValue(() => CorrelationDataType, value); }
        }

        /// <summary>
        /// 相关性分析起始时间
        /// </summary>
        public DateTime CorrelationStartTime
        {
            get { return GetValue(() => CorrelationStartTime); }
            set
            {
                // Only the calendar date is compared, so assigning the same day at another time is
                // ignored and the stored time of day is kept.
                if (value.Date == CorrelationStartTime.Date)
                    return;

                // MinValue counts as an end not yet set. A start later than the end shows a
                // warning and keeps the old start, without raising an error.
                if (this.CorrelationEndTime != DateTime.MinValue && this.CorrelationEndTime < value)
                {
                    // When the container is not a QCControl, the value is still refused, but no
                    // message is shown.
                    QCControl root = (this.Container as QCControl);
                    root?.MessageBox.Show(SELLAFEN.CorrelationAnalysis.Properties.Resources.correlation_setting_incorrect, SELLAFEN.CorrelationAnalysis.Properties.Resources.correlation_setting_incorrect_message, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                    SetValue(() => CorrelationStartTime, value);
            }
        }

        /// <summary>
        /// 相关性分析结束时间
        /// </summary>
        public DateTime CorrelationEndTime
        {
            get { return GetValue(() => CorrelationEndTime); }
            set
            {
                // Same-day assignments are ignored, as for the start.
                if (value.Date == CorrelationEndTime.Date)
                    return;

                // An end earlier than a set start is refused with the same warning, so the period
                // can only be moved one bound at a time in a valid order.
                if (this.CorrelationStartTime != DateTime.MinValue && value < this.CorrelationStartTime)
                {
                    QCControl root = (this.Container as QCControl);
                    root?.MessageBox.Show(SELLAFEN.CorrelationAnalysis.Properties.Resources.correlation_setting_incorrect, SELLAFEN.CorrelationAnalysis.Properties.Resources.correlation_setting_incorrect_message, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                    SetValue(() => CorrelationEndTime, value);
            }
        }

        /// <summary>
        /// 组合
        /// </summary>
        public ObservableCollection<CorrelationPortfolio> Portfolios
        {
            // Shared by both group dialogs; each confirmed dialog writes its edited copy back
            // here.
            get { return GetValue(() => Portfolios); }
            set { SetValue(() => Portfolios, value); }
        }

        /// <summary>
        /// 监控股票代码
        /// </summary>
        public ObservableCollection<CorrelationPortfolio> Monitors
        {
            // Portfolios whose details feed the correlation and cointegration path.
            get { return GetValue(() => Monitors); }
            set { SetValue(() => Monitors, value); }
        }

        /// <summary>
        /// 监控股票代码
        /// </summary>
        public ObservableCollection<CorrelationPortfolio> PreMonitors
        {
            // Handed to the group dialog as a copy and replaced with the dialog's copy on confirm.
            get { return GetValue(() => PreMonitors); }
            set { SetValue(() => PreMonitors, value); }
        }

        /// <summary>
        /// 筛选股票DataView
        /// </summary>
        [JsonIgnore]
        public DataView CorrelationDataView
        {
            get
            {
                // Assigned only through the dispatcher after the coefficient table is filled.
                return GetValue(() => CorrelationDataView);
            }
            set { SetValue(() => CorrelationDataView, value); }
        }

        /// <summary>
        /// Result table of the cointegration task, also assigned on the dispatcher.
        /// </summary>
        [JsonIgnore]
        public DataView CointegrationDataView
        {
            get
            {
                return GetValue(() => CointegrationDataView);
            }
            set { SetValue(() => CointegrationDataView, value); }
        }

        [JsonIgnore]
        public DataRowView SelectedCointegration
        {
            get { return GetValue(() => SelectedCointegration); }
            set { SetValue(() => SelectedCointegration, value); }
        }

        [JsonIgnore]
        public DataGridCellInfo GridCell
        {
            // Bound to the selected cell of the result grid.
            get { return GetValue(() => GridCell); }
            set
            {
                SetValue(() => GridCell, value);

                // A cell without a column, as when the selection is cleared, stores the value but
                // charts nothing.
                if (this.GridCell.Column == null)
                    return;

                CellSelectChangedTask();
            }
        }

        /// <summary>
        /// Passed to CalcGroupIsCointegrated when the cointegration task starts;
        /// LagOrderChangeCommand reloads so a new value takes effect.
        /// </summary>
        public int LagOrder
        {
            get { return GetValue(() => LagOrder); }
            set
            {
                SetValue(() => LagOrder, value);
            }
        }
        /// <summary>
        /// 跟踪误差监控股票代码
        /// </summary>
        public ObservableCollection<CorrelationPortfolio> TrackingErrorMonitors
        {
            // Portfolios whose tracking difference and error against the chosen stock are
            // computed.
            get { return GetValue(() => TrackingErrorMonitors); }
            set { SetValue(() => TrackingErrorMonitors, value); }
        }

        /// <summary>
        /// 跟踪误差监控股票代码
        /// </summary>
        public ObservableCollection<CorrelationPortfolio> TrackingErrorPreMonitors
        {
            // The tracking dialog's counterpart of PreMonitors.
            get { return GetValue(() => TrackingErrorPreMonitors); }
            set { SetValue(() => TrackingErrorPreMonitors, value); }
        }

        [JsonIgnore]
        public ObservableCollection<CorrelationStatisticsModel> TrackingDefferenceModel
        {
            // Replaced by CalcGroupTracking with statistics of the tracking difference.
            get { return GetValue(() => TrackingDefferenceModel); }
            set { SetValue(() => TrackingDefferenceModel, value); }
        }

        [JsonIgnore]
        public ObservableCollection<CorrelationStatisticsModel> TrackingErrorModel
        {
            // Replaced by CalcGroupTracking with statistics of the tracking-error increments.
            get { return GetValue(() => TrackingErrorModel); }
            set { SetValue(() => TrackingErrorModel, value); }
        }

        /// <summary>
        /// 跟踪误差起始时间
        /// </summary>
        public DateTime StartTime
        {
            get { return GetValue(() => StartTime); }
            set
            {
                // Follows the same rules as CorrelationStartTime, but bounds the tracking period
                // instead.
                if (value.Date == StartTime.Date)
                    return;

                if (this.EndTime != DateTime.MinValue && this.EndTime < value)
                {
                    QCControl root = (this.Container as QCControl);
                    root?.MessageBox.Show(SELLAFEN.CorrelationAnalysis.Properties.Resources.correlation_setting_incorrect, SELLAFEN.CorrelationAnalysis.Properties.Resources.correlation_setting_incorrect_message, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                    SetValue(() => StartTime, value);
            }
        }

        /// <summary>
        /// 跟踪误差结束时间
        /// </summary>
        public DateTime EndTime
        {
            get { return GetValue(() => EndTime); }
            set
            {
                // Same-day assignments are ignored; an end before a set start is refused with a
                // warning.
                if (value.Date == EndTime.Date)
                    return;

                if (this.StartTime != DateTime.MinValue && value < this.StartTime)
                {
                    QCControl root = (this.Container as QCControl);
                    root?.MessageBox.Show(SELLAFEN.CorrelationAnalysis.Properties.Resources.correlation_setting_incorrect, SELLAFEN.CorrelationAnalysis.Properties.Resources.correlation_setting_incorrect_message, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                    SetValue(() => EndTime, value);
            }
        }

        /// <summary>
        /// 跟踪误差计算基础类型 true 涨跌幅 false 价格
        /// </summary>
        public bool DataType
        {
            // Passed to GetMonitorKLine in StockMonitor for both the portfolio and the benchmark
            // K-lines.
            get { return GetValue(() => DataType); }
            set { SetValue(() => DataType, value); }
        }

        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            // Skipping an equal value avoids a needless change notification.
            set
            {
                if (StockCode != value)
                    SetValue(() => StockCode, value);
            }
        }

        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        public string MarketCode
        {
            // Copied from Snapshot by SelectionChangedCommand; StockMonitor returns early while it
            // is empty.
            get { return GetValue(() => MarketCode); }
            set { SetValue(() => MarketCode, value); }
        }

        public List<string> MarketTypeCodes
        {
            // Filled in the constructor with seven market-type resource strings.
            get { return GetValue(() => MarketTypeCodes); }
            set { SetValue(() => MarketTypeCodes, value); }
        }

        public QuoteSnapshot Snapshot
        {
            // Quote snapshot of the chosen stock; SelectionChangedCommand copies its name and
            // market from here.
            get { return GetValue(() => Snapshot); }
            set { SetValue(() => Snapshot, value); }
        }

        [JsonIgnore]
        public PlotModel HistogramChartModel
        {
            // Built by CreatePlotModel from the selected cell's cointegration series.
            get { return GetValue(() => HistogramChartModel); }
            set { SetValue(() => HistogramChartModel, value); }
        }

        /// <summary>
        /// JsonIgnore keeps the working details out of serialized state, so they are rebuilt from
        /// Monitors.
        /// </summary>
        [JsonIgnore]
        public List<CorrelationPortfolioDetail> MonitorPortfolioDetails
        {
            get { return monitorPortfolioDetails; }
            set { monitorPortfolioDetails = value; }
        }

        [JsonIgnore]
        public List<CorrelationPortfolioDetail> TrackingErrorMonitorPortfolioDetails
        {
            get { return trackingErrorMonitorPortfolioDetails; }
            set { trackingErrorMonitorPortfolioDetails = value; }
        }

        [JsonIgnore]
        private Dictionary<string, KLineContainer> MonitorKLines
        {
            get { return monitorKLines; }
            set { monitorKLines = value; }
        }

        [JsonIgnore]
        private Dictionary<string, KLineContainer> TrackingErrorMonitorKLines
        {
            get { return trackingErrorMonitorKLines; }
            set { trackingErrorMonitorKLines = value; }
        }

        [JsonIgnore]
        private Dictionary<string, KLineContainer> TrackingErrorKLines
        {
            get { return trackingErrorKLines; }
            set { trackingErrorKLines = value; }
        }

        [JsonIgnore]
        private Dictionary<string, decimal[]> CorrelationGroupDatas
        {
            get { return correlationGroupDatas; }
            set { correlationGroupDatas = value; }
        }

        [JsonIgnore]
        private Dictionary<string, Dictionary<DateTime, decimal>> TrackingGroupStatisticsValues
        {
            get { return trackingGroupStatisticsValues; }
            set { trackingGroupStatisticsValues = value; }
        }

        /// <summary>
        /// 监控组合&股票池命令
        /// </summary>
        [JsonIgnore]
        public ICommand MonitorGroupCommand
        {
            get
            {
                // Each read of the property returns a new RelayCommand. The dialog edits copies,
                // so cancelling leaves the current collections untouched.
                return new RelayCommand(() =>
                {
                    try
                    {
                        var windowSetting = CorrelationHelper.CreateExpandoObject(Properties.Resources.correlation_monitor_g_t);
                        var root = this.Container as CorrelationAnalysis;

                        CorrelationMonitorGroupManager dialog = new CorrelationMonitorGroupManager();
                        dialog.Monitors = CorrelationHelper.Clone(Monitors);
                        dialog.Portfolios = CorrelationHelper.Clone(Portfolios);
                        dialog.PreMonitors = CorrelationHelper.Clone(PreMonitors);
                        // Called after the copies are assigned, so the dialog prepares the
                        // pre-monitor list from them.
                        dialog.PreparePreMonitors();
                        dialog.SetContainer(root);

                        bool? result = WindowHelper.ShowDialog(root.WindowType, dialog, SELLAFEN.CorrelationAnalysis.Themes.CorrelationThemeKeys.CorrelationMonitorGroupManagerTemplateKey, windowSetting, root.Owner);
                        // A declined dialog returns before anything is replaced or recomputed.
                        if (!result.Value)
                            return;

                        // The new monitor list is whatever the dialog's own Clone returns, cast to
                        // the collection type.
                        this.Monitors = (ObservableCollection<CorrelationPortfolio>)dialog.Clone();
                        this.Portfolios = CorrelationHelper.Clone(dialog.Portfolios);
                        this.PreMonitors = CorrelationHelper.Clone(dialog.PreMonitors);
                        (this.Container as CorrelationAnalysis)?.SetBusyText(Properties.Resources.data_calculating);
                        // Only the correlation path is reloaded; tracking results are not
                        // recomputed by this command.
                        Task.Factory.StartNew(() => { this.LoadData(); }).ContinueWith(this.EndBusyTask);
                    }
                    catch (AggregateException ex)
                    {
                        // Each inner exception is logged separately before the busy text is
                        // cleared.
                        foreach (var item in ex.InnerExceptions)
                        {
                            SELLAFENUserContext.Logger.LogException(item);
                        }

                        (this.Container as CorrelationAnalysis)?.ClearBusyText();
                    }
                });
            }
        }

        /// <summary>
        /// 监控组合&股票池命令
        /// </summary>
        [JsonIgnore]
        public ICommand TrackingErrorMonitorGroupCommand
        {
            get
            {
                // Works like MonitorGroupCommand but edits TrackingErrorMonitors and
                // TrackingErrorPreMonitors.
                return new RelayCommand(() =>
                {
                    try
                    {
                        var windowSetting = CorrelationHelper.CreateExpandoObject(Properties.Resources.correlation_monitor_g_t);
                        var root = this.Container as CorrelationAnalysis;

                        CorrelationMonitorGroupManager dialog = new CorrelationMonitorGroupManager();
                        dialog.Monitors = CorrelationHelper.Clone(TrackingErrorMonitors);
                        dialog.Portfolios = CorrelationHelper.Clone(Portfolios);
                        dialog.PreMonitors = CorrelationHelper.Clone(TrackingErrorPreMonitors);
                        dialog.PreparePreMonitors();
                        dialog.SetContainer(root);

                        bool? result = WindowHelper.ShowDialog(root.WindowType, dialog, SELLAFEN.CorrelationAnalysis.Themes.CorrelationThemeKeys.CorrelationMonitorGroupManagerTemplateKey, windowSetting, root.Owner);
                        if (!result.Value)
                            return;

                        this.TrackingErrorMonitors = (ObservableCollection<CorrelationPortfolio>)dialog.Clone();
                        // Portfolios is shared, so edits made in this dialog also reach the
                        // correlation dialog.
                        this.Portfolios = CorrelationHelper.Clone(dialog.Portfolios);
                        this.TrackingErrorPreMonitors = CorrelationHelper.Clone(dialog.PreMonitors);
                        // Confirming recomputes only the tracking path, in the background.
                        this.DayThreeDifference();
                    }
                    catch (Exception ex)
                    {
                        SELLAFENUserContext.Logger.LogException(ex);
                    }
                });
            }
        }

        /// <summary>
        /// 筛选组合开始日期命令
        /// </summary>
        [JsonIgnore]
        public ICommand StartDateChangeCommand
        {
            get
            {
                // The DateTime argument is ignored; the tracking run reads StartTime and EndTime
                // directly.
                return new RelayCommand<DateTime>((b) =>
                {
                    this.DayThreeDifference();
                });
            }
        }

        /// <summary>
        /// 筛选组合结束日期命令
        /// </summary>
        [JsonIgnore]
        public ICommand EndDateChangeCommand
        {
            get
            {
                // The DateTime argument is ignored, as for the start date.
                return new RelayCommand<DateTime>((b) =>
                {
                    this.DayThreeDifference();
                });
            }
        }

        /// <summary>
        /// 相关性股票筛选改变命令
        /// </summary>
        [JsonIgnore]
        public ICommand SelectionChangedCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Without a usable snapshot, name and market are blanked and no recompute
                    // starts. StockCode keeps its value, but StockMonitor returns early while
                    // MarketCode is empty.
                    if (this.Snapshot == null || string.IsNullOrEmpty(this.Snapshot.Name) || string.IsNullOrEmpty(this.Snapshot.MarketCode))
                    {
                        this.StockName = string.Empty;
                        this.MarketCode = string.Empty;
                        return;
                    }

                    this.StockName = this.Snapshot.Name;
                    this.MarketCode = this.Snapshot.MarketCode;
                    // A new stock reruns the tracking computation against it.
                    this.DayThreeDifference();
                });
            }
        }

        [JsonIgnore]
        public ICommand CorrelationCheckChangedCommnd
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Reloads the whole correlation path, for example after CorrelationDataType
                    // changes.
                    this.CalcCorrelationValue();
                });
            }
        }

        /// <summary>
        /// 数据类型变换命令
        /// </summary>
        [JsonIgnore]
        public ICommand CheckChangedCommnd
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Reruns tracking after DataType changes.
                    this.DayThreeDifference();
                });
            }
        }

        /// <summary>
        /// 相关性参数设置命令
        /// </summary>
        [JsonIgnore]
        public ICommand SetCorrelationParamCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    try
                    {
                        var windowSetting = CorrelationHelper.CreateExpandoObject(Properties.Resources.correlation_setting_t);
                        var root = this.Container as CorrelationAnalysis;

                        CorrelationParamSetting dialog = new CorrelationParamSetting();
                        // The dialog starts from the current period; its values are copied back
                        // only on confirm.
                        dialog.CorrelationStartTime = this.CorrelationStartTime;
                        dialog.CorrelationEndTime = this.CorrelationEndTime;
                        dialog.SetContainer(root);

                        var result = WindowHelper.ShowDialog(root.WindowType, dialog, SELLAFEN.CorrelationAnalysis.Themes.CorrelationThemeKeys.CorrelationParamSettingTemplateKey, windowSetting, root.Owner);
                        if (result.Value)
                        {
                            // When the new start lies after the current end, the end is assigned
                            // first, so each date is checked against a bound of the new period.
                            if (dialog.CorrelationStartTime > this.CorrelationEndTime)
                            {
                                // Example: current period day 10 to 20 and new period day 30 to
                                // 40; setting start 30 first would be refused against end 20, so
                                // end 40 goes first.
                                this.CorrelationEndTime = dialog.CorrelationEndTime;
                                this.CorrelationStartTime = dialog.CorrelationStartTime;
                            }
                            else
                            {
                                // Example: current day 30 to 40 and new day 10 to 20; start 10
                                // passes against end 40, then end 20 passes against start 10.
                                this.CorrelationStartTime = dialog.CorrelationStartTime;
                                this.CorrelationEndTime = dialog.CorrelationEndTime;
                            }

                            (this.Container as CorrelationAnalysis)?.SetBusyText(Properties.Resources.data_calculating);
                            // Reloads with the new period in the background; EndBusyTask clears
                            // the busy text afterwards.
                            Task.Factory.StartNew(() => { this.LoadData(); }).ContinueWith(this.EndBusyTask);
                        }
                    }
                    catch (AggregateException ex)
                    {
                        foreach (var item in ex.InnerExceptions)
                        {
                            SELLAFENUserContext.Logger.LogException(item);
                        }

                        (this.Container as CorrelationAnalysis)?.ClearBusyText();
                    }
                });
            }
        }

        /// <summary>
        /// 相关性筛选日期命令
        /// </summary>
        [JsonIgnore]
        public ICommand CorrelationStartDateChangeCommand
        {
            get
            {
                // The argument is ignored; LoadData uses the bound CorrelationStartTime.
                return new RelayCommand<DateTime>((b) =>
                {
                    try
                    {
                        (this.Container as CorrelationAnalysis)?.SetBusyText(Properties.Resources.data_calculating);

                        Task.Factory.StartNew(() => { this.LoadData(); }).ContinueWith(this.EndBusyTask);
                    }
                    catch (AggregateException ex)
                    {
                        foreach (var item in ex.InnerExceptions)
                        {
                            SELLAFENUserContext.Logger.LogException(item);
                        }

                        (this.Container as CorrelationAnalysis)?.ClearBusyText();
                    }
                });
            }
        }

        /// <summary>
        /// 相关性筛选日期命令
        /// </summary>
        [JsonIgnore]
        public ICommand CorrelationEndDateChangeCommand
        {
            get
            {
                // The argument is ignored; LoadData uses the bound CorrelationEndTime.
                return new RelayCommand<DateTime>((b) =>
                {
                    try
                    {
                        (this.Container as CorrelationAnalysis)?.SetBusyText(Properties.Resources.data_calculating);

                        Task.Factory.StartNew(() => { this.LoadData(); }).ContinueWith(this.EndBusyTask);
                    }
                    catch (AggregateException ex)
                    {
                        foreach (var item in ex.InnerExceptions)
                        {
                            SELLAFENUserContext.Logger.LogException(item);
                        }

                        (this.Container as CorrelationAnalysis)?.ClearBusyText();
                    }
                });
            }
        }

        [JsonIgnore]
        public ICommand LagOrderChangeCommand
        {
            get
            {
                // A lag change reruns the whole LoadData, including K-line fetching and the
                // coefficient table.
                return new RelayCommand(() => this.CalcCorrelationValue());
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public CorrelationMonitor()
        {
            // Collections are created here so the commands and EachPortfolioDetail can iterate
            // without null checks.
            this.Portfolios = new ObservableCollection<CorrelationPortfolio>();
            this.Monitors = new ObservableCollection<CorrelationPortfolio>();
            // Capacity 20 is only an initial size hint; the lists grow as needed.
            this.MonitorPortfolioDetails = new List<CorrelationPortfolioDetail>(20);
            this.TrackingErrorMonitorPortfolioDetails = new List<CorrelationPortfolioDetail>(20);
            this.TrackingErrorMonitors = new ObservableCollection<CorrelationPortfolio>();
            this.PreMonitors = new ObservableCollection<CorrelationPortfolio>();
            this.TrackingErrorPreMonitors = new ObservableCollection<CorrelationPortfolio>();
            this.MonitorKLines = new Dictionary<string, KLineContainer>();
            this.CorrelationGroupDatas = new Dictionary<string, decimal[]>();
            this.TrackingDefferenceModel = new ObservableCollection<CorrelationStatisticsModel>();
            this.TrackingErrorModel = new ObservableCollection<CorrelationStatisticsModel>();
            this.correlationHelper = new CorrelationHelper();
            // Both periods default to the 50 days ending now, with StartTime set before EndTime.
            this.StartTime = DateTime.Now.AddDays(-50);
            this.EndTime = DateTime.Now;
            this.CorrelationStartTime = DateTime.Now.AddDays(-50);
            this.CorrelationEndTime = DateTime.Now;
            // Both computations start on the true setting of their data type.
            this.DataType = true;
            this.CorrelationDataType = true;
            this.MarketTypeCodes = new List<string>(7) { Properties.Resources.stock_markettype_SSHA, Properties.Resources.stock_markettype_SSHB, Properties.Resources.stock_markettype_SSE, Properties.Resources.stock_markettype_SEHA, Properties.Resources.stock_markettype_SEHB, Properties.Resources.stock_markettype_HK, Properties.Resources.stock_markettype_HKIX };
            // Lag order starts at 0 for the cointegration test.
            this.LagOrder = 0;
            this.correlationIsCointegratedData = new Dictionary<string, List<List<decimal>>>();
            // TrackingErrorMonitorKLines and TrackingGroupStatisticsValues are not created here;
            // StockMonitor handles their null state.
            this.TrackingErrorKLines = new Dictionary<string, KLineContainer>();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Init()
        {
            // With no monitored portfolios neither path runs, so tracking is not computed at
            // startup either.
            if (this.Monitors == null || this.Monitors.Count == 0)
                return;

            (this.Container as CorrelationAnalysis)?.SetBusyText(Properties.Resources.data_calculating);

            try
            {
                // LoadData and StockMonitor run one after the other in one task. LoadData only
                // starts its two calculation tasks, so their tables may appear after the busy text
                // is cleared.
                Task.Factory.StartNew(() => {
                    this.LoadData();
                    this.StockMonitor();
                }).ContinueWith(this.EndBusyTask);
            }
            catch (AggregateException ex)
            {
                foreach (var item in ex.InnerExceptions)
                {
                    SELLAFENUserContext.Logger.LogException(item);
                }

                (this.Container as CorrelationAnalysis)?.ClearBusyText();
            }
        }

        /// <summary>
        /// Logs what a background load or tracking task threw, then clears the busy text.
        /// </summary>
        private void EndBusyTask(Task t)
        {
            // ContinueWith runs whether the task succeeded or faulted; Exception is set only in
            // the faulted case.
            if (t.Exception != null)
            {
                foreach (var item in t.Exception.InnerExceptions)
                {
                    SELLAFENUserContext.Logger.LogException(item);
                }
            }

            (this.Container as CorrelationAnalysis)?.ClearBusyText();
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        private void LoadData()
        {
            // An empty or reversed period returns before anything is cleared, so earlier results
            // stay on screen.
            if (this.CorrelationStartTime >= this.CorrelationEndTime)
                return;

            // Old details, K-lines and group data are reset before reloading, so an early return
            // below leaves them empty.
            this.MonitorPortfolioDetails.Clear();
            // New dictionaries replace the old ones instead of clearing them, so calculation tasks
            // still holding the old references keep consistent data.
            this.MonitorKLines = new Dictionary<string, KLineContainer>();
            this.CorrelationGroupDatas = new Dictionary<string, decimal[]>();

            // Collects each stock once, even when several monitored portfolios hold it.
            this.EachPortfolioDetail(this.Monitors, this.MonitorPortfolioDetails);

            if (this.MonitorPortfolioDetails.Count == 0)
                return;

            // Any empty result below stops the load, leaving the freshly emptied state in place.
            this.MonitorKLines = correlationHelper.GetMonitorKLine(this.MonitorPortfolioDetails, this.CorrelationStartTime, this.CorrelationEndTime, CorrelationDataType);

            if (this.MonitorKLines.Count == 0)
                return;

            // Combines Monitors with the fetched K-lines into one value array per key for the
            // tables.
            this.CorrelationGroupDatas = correlationHelper.ReCalcGroupPrice(this.Monitors, this.MonitorKLines);

            if (this.CorrelationGroupDatas.Count == 0)
                return;

            // Both tasks start without waiting on each other and each captures the current group
            // data.
            this.CalcCorrelationGroupCoefficient();
            this.CalcCorrelationGroupIsCointegrated();
        }

        /// <summary>
        /// 相关系数Task
        /// </summary>
        private void CalcCorrelationGroupCoefficient()
        {
            // Captured before the task starts, so a later LoadData that replaces the field does
            // not change this task's input.
            var groupDatas = this.CorrelationGroupDatas;
            Task.Factory.StartNew(() =>
            {
                // Computes the coefficient text values that fill the table cells.
                var tostringGroupCorrelationCoefficientValues = correlationHelper.CalcGroupCorrelationCoefficient(groupDatas);

                // Rows and columns come from the group keys, so the table is square in the number
                // of keys.
                DataTable correlationDT = correlationHelper.CreateDataTableStructure(groupDatas);
                correlationHelper.FillDataTable(ref correlationDT, groupDatas.Keys.ToList(), tostringGroupCorrelationCoefficientValues);

                (this.Container as CorrelationAnalysis)?.InitCorrelationGrid(correlationDT);

                // The view is assigned on the UI thread because the grid binds to it.
                Application.Current.Dispatcher.Invoke(() => { this.CorrelationDataView = correlationDT.DefaultView; });
            });
        }

        /// <summary>
        /// 协整Task
        /// </summary>
        private void CalcCorrelationGroupIsCointegrated()
        {
            // Captured for the same reason as in the coefficient task.
            var groupDatas = this.CorrelationGroupDatas;
            Task.Factory.StartNew(() =>
            {
                // Item1 holds the cell text for the table; Item2 holds the series per row used for
                // charts.
                var isCointegratedDataStr = correlationHelper.CalcGroupIsCointegrated(groupDatas, this.LagOrder);

                DataTable corintegratedDT = correlationHelper.CreateDataTableStructure(groupDatas);
                correlationHelper.FillDataTable(ref corintegratedDT, groupDatas.Keys.ToList(), isCointegratedDataStr.Item1);
                // Replaced from the background thread; CellSelectChangedTask reads whichever
                // dictionary is current.
                this.correlationIsCointegratedData = isCointegratedDataStr.Item2;

                Application.Current.Dispatcher.Invoke(() => { this.CointegrationDataView = corintegratedDT.DefaultView; });
            });
        }

        /// <summary>
        /// 跟踪误差计算
        /// </summary>
        private void StockMonitor()
        {
            // Needs a stock, a market and a period that is not reversed; unlike LoadData, equal
            // start and end pass.
            if (string.IsNullOrEmpty(this.StockCode) || string.IsNullOrEmpty(this.MarketCode) || this.StartTime > this.EndTime)
                return;

            // The null-conditional clears cover the two dictionaries the constructor leaves null
            // until the first run.
            this.TrackingErrorMonitorKLines?.Clear();
            this.TrackingErrorKLines?.Clear();
            this.TrackingGroupStatisticsValues?.Clear();
            this.TrackingErrorMonitorPortfolioDetails?.Clear();

            // Collects unique stock details from the tracking portfolios.
            this.EachPortfolioDetail(this.TrackingErrorMonitors, this.TrackingErrorMonitorPortfolioDetails);

            this.TrackingErrorMonitorKLines = correlationHelper.GetMonitorKLine(this.TrackingErrorMonitorPortfolioDetails, this.StartTime, this.EndTime, this.DataType);

            // The key is stock code followed by market code, for example code A1 on market M gives
            // A1M. A stock already fetched with the portfolios is reused instead of fetched again.
            if (this.TrackingErrorMonitorKLines.ContainsKey(this.StockCode + this.MarketCode))
                this.TrackingErrorKLines.Add(this.StockCode + this.MarketCode, this.TrackingErrorMonitorKLines[this.StockCode + this.MarketCode]);
            else
            {
                // Otherwise the benchmark is fetched alone as a one-detail list with Amount 1, and
                // the dictionary is replaced.
                this.TrackingErrorKLines = correlationHelper.GetMonitorKLine(new List<CorrelationPortfolioDetail> {
                        new CorrelationPortfolioDetail
                        {
                            StockCode = this.StockCode,
                            MarketCode = this.MarketCode,
                            Amount = 1,
                        }}, this.StartTime, this.EndTime, this.DataType);
            }

            // Missing portfolio or benchmark data ends the run, leaving the previous tracking
            // models in place.
            if (this.TrackingErrorMonitorKLines.Count == 0 || this.TrackingErrorKLines.Count == 0)
                return;

            // Turns the tracking portfolios and their K-lines into date-indexed values per key.
            this.TrackingGroupStatisticsValues = correlationHelper.ReCalcTrackingGroupPrice(this.TrackingErrorMonitors, this.TrackingErrorMonitorKLines);

            // The benchmark's K-lines are the first and only entry of TrackingErrorKLines.
            var differenceValues = correlationHelper.CalcGroupTrackingDifference(this.TrackingGroupStatisticsValues, this.TrackingErrorKLines.First().Value.KLines);
            this.CalcGroupTracking(differenceValues, Properties.Resources.correlation_difference_c);

            // Error increments are derived from the difference values, so the difference must be
            // computed first.
            var errorValues = correlationHelper.CalcGroupTrackingErrorIncrement(differenceValues);
            this.CalcGroupTracking(errorValues, Properties.Resources.correlation_trackingerror_c);
        }

        private void CalcGroupTracking(Dictionary<string, Dictionary<DateTime, decimal>> _statisticsValues, string _type)
        {
            // Chart points are built from the same values that the statistics use.
            var sipList = correlationHelper.CreateTrackingPoints(_statisticsValues);

            // The resource string picks the target model; any other type string updates
            // TrackingErrorModel.
            if (_type == Properties.Resources.correlation_difference_c)
            {
                // Assigned from the background thread that runs StockMonitor.
                this.TrackingDefferenceModel = correlationHelper.CalcTrackingStatisticsValues(_statisticsValues);
            }
            else
                this.TrackingErrorModel = correlationHelper.CalcTrackingStatisticsValues(_statisticsValues);

            (this.Container as CorrelationAnalysis)?.UpdateChartSeries(sipList, this.TrackingErrorMonitors, _type);
        }

        /// <summary>
        /// 每一个组合明细
        /// </summary>
        /// <param name="_portfolios"></param>
        /// <param name="_res"></param>
        private void EachPortfolioDetail(ObservableCollection<CorrelationPortfolio> _portfolios, List<CorrelationPortfolioDetail> _res)
        {
            // The first portfolio holding a given stock and market wins; later duplicates, with
            // their amounts, are skipped. Example: two portfolios both holding X on market M add
            // one entry, from the first portfolio.
            foreach (var item in _portfolios)
            {
                foreach (var detail in item.Details)
                {
                    // Linear search of the result for each detail, so cost grows with the square
                    // of the detail count.
                    if (_res.Where(x => x.StockCode.Equals(detail.StockCode) && x.MarketCode.Equals(detail.MarketCode)).Count() > 0)
                        continue;

                    // Adds the detail's Clone() result rather than the portfolio's own detail
                    // object.
                    _res.Add((CorrelationPortfolioDetail)detail.Clone());
                }
            }
        }

        /// <summary>
        /// 跟踪误差计算Task
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DayThreeDifference()
        {
            // Recomputes only the tracking path; correlation results are left as they are.
            try
            {
                (this.Container as CorrelationAnalysis)?.SetBusyText(Properties.Resources.data_calculating);

                // Busy text is set before the task starts, and EndBusyTask clears it when
                // StockMonitor returns.
                Task.Factory.StartNew(() =>
                {
                    this.StockMonitor();
                }).ContinueWith(this.EndBusyTask);
            }
            catch (AggregateException ex)
            {
                foreach (var item in ex.InnerExceptions)
                {
                    SELLAFENUserContext.Logger.LogException(item);
                }

                (this.Container as CorrelationAnalysis)?.ClearBusyText();
            }
        }

        /// <summary>
        /// 相关性重新计算Task
        /// </summary>
        private void CalcCorrelationValue()
        {
            // Used by the checkbox and lag-order commands to rerun LoadData in the background.
            try
            {
                (this.Container as CorrelationAnalysis)?.SetBusyText(Properties.Resources.data_calculating);

                Task.Factory.StartNew(() => { this.LoadData(); }).ContinueWith(this.EndBusyTask);
            }
            catch (AggregateException ex)
            {
                foreach (var item in ex.InnerExceptions)
                {
                    SELLAFENUserContext.Logger.LogException(item);
                }

                (this.Container as CorrelationAnalysis)?.ClearBusyText();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CellSelectChangedTask()
        {
            // Checked again because the method can also be reached outside the GridCell setter.
            if (this.GridCell.Column == null)
                return;

            try
            {
                // Row name, display index and header are read on the UI thread before the task
                // starts.
                var stockName = ((DataRowView)this.GridCell.Item).Row.ItemArray[0];
                var columnIndex = this.GridCell.Column.DisplayIndex;
                var columnName = (string)this.GridCell.Column.Header;


                Task.Factory.StartNew(() =>
                {
                    // The chart title is the row name, a separator resource, then the column
                    // header.
                    string monitorCorrelationChartName = new StringBuilder(stockName.ToString()).Append(Properties.Resources.correlation_semicolon_s).Append(columnName).ToString();

                    // A row without cointegration data clears the chart and shows only the pair
                    // title.
                    if (!this.correlationIsCointegratedData.ContainsKey(stockName.ToString()))
                    {
                        List<CorrelationPortfolio> portfolios = new List<CorrelationPortfolio> {
                            new CorrelationPortfolio() { Name = monitorCorrelationChartName }
                        };

                        (this.Container as CorrelationAnalysis)?.UpdateChartSeries(new List<SpreadsInfo>(), portfolios, Properties.Resources.correlation_normal_c);
                        return;
                    }

                    List<SpreadsInfo> temp = new List<SpreadsInfo>();

                    var isCointegratedData = this.correlationIsCointegratedData[stockName.ToString()];
                    var correlationKeys = this.CorrelationGroupDatas.Keys.ToList();
                    // The grid's first column holds the row name, hence the extra minus one. The
                    // row's cointegration list may be shorter than the key count, and this offset
                    // assumes it covers the last columns. With 4 keys, 2 entries and display index
                    // 4, cointegratedIndex is 4 - (4 - 2) - 1 = 1.
                    int cointegratedIndex = columnIndex - (correlationKeys.Count - isCointegratedData.Count) - 1;

                    // Cells left of the cointegration results, such as the name column or the
                    // lower triangle, give an index outside the list. They get an empty chart under
                    // the pair name instead.
                    if (cointegratedIndex < 0 || cointegratedIndex >= isCointegratedData.Count)
                    {
                        List<CorrelationPortfolio> portfolios = new List<CorrelationPortfolio> {
                            new CorrelationPortfolio() { Name = monitorCorrelationChartName }
                        };

                        (this.Container as CorrelationAnalysis)?.UpdateChartSeries(new List<SpreadsInfo>(), portfolios, Properties.Resources.correlation_normal_c);
                        return;
                    }

                    // Dates come from the first monitored K-line container; the i-th value is
                    // paired with the i-th K-line date from its start.
                    var kList = this.MonitorKLines.First().Value.KLinesValue;
                    var isCointegratedItem = isCointegratedData[cointegratedIndex];
                    int i = 0;
                    foreach (var item in isCointegratedItem)
                    {
                        temp.Add(new SpreadsInfo { DateTime = kList[i].DateTime, Name = monitorCorrelationChartName, Value = Convert.ToDouble(item) });
                        i++;
                    }

                    List<CorrelationPortfolio> correlationPortfolios = new List<CorrelationPortfolio> {
                            new CorrelationPortfolio() { Name = monitorCorrelationChartName }
                        };

                    (this.Container as CorrelationAnalysis)?.UpdateChartSeries(temp, correlationPortfolios, Properties.Resources.correlation_normal_c);
                    // The histogram shows the distribution of the same series that was just
                    // charted.
                    this.HistogramChartModel = this.correlationHelper.CreatePlotModel(isCointegratedItem);
                });
            }
            catch (AggregateException ex)
            {
                // Logs each inner exception; the busy text is not touched because this path never
                // sets it.
                foreach (var item in ex.InnerExceptions)
                {
                    SELLAFENUserContext.Logger.LogException(item);
                }
            }
        }
    }
}
