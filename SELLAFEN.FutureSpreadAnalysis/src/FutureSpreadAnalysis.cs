/*
 * Hosts a WPF templated control for futures basis monitoring, built around a FutureSpreadMonitor
 * object and three charts taken from the template. The constructor gives the control a default
 * monitor. On Loaded, the control replaces that monitor with one read from a JSON config file,
 * attaches it to itself and initializes it. Each chart's ChartInitComplete handler builds one
 * bottom panel and a fixed set of named series, once per chart. The daily and volatility charts
 * are then filled from lists held in GlobalParamsQT. On close, the monitor is unsubscribed and
 * saved back to the same config path.
 */
using SELLAFEN;
using TORREBEX.Log;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using ModulusFE;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;

namespace SELLAFEN.FutureSpreadAnalysis
{
    /// <summary>
    /// 期货基差分析控件
    /// </summary>
    public class FutureSpreadAnalysis : QCControl
    {
        /// <summary>
        /// 表处理参数
        /// </summary>
        public static readonly DependencyProperty FutureSpreadMonitorProperty =
               DependencyProperty.Register("FutureSpreadMonitor", typeof(FutureSpreadMonitor), typeof(FutureSpreadAnalysis)
                   , new PropertyMetadata(null));

        #region 属性
        /// <summary>
        /// 基差监控
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.ComponentModel.Description("")]
        public FutureSpreadMonitor FutureSpreadMonitor
        {
            // Reads the value through Dispatcher.Invoke so it can be called from any thread,
            // because GetValue on a DependencyObject throws when called off its owning thread.
            // Invoke blocks until the delegate has run, so futureMonitor is assigned before it is
            // returned.
            get
            {
                FutureSpreadMonitor futureMonitor = null;
                Dispatcher.Invoke(new Action(() =>
                {
                    futureMonitor = (FutureSpreadMonitor)GetValue(FutureSpreadMonitorProperty);

                }));
                return futureMonitor;
            }
            // Like the getter, the setter marshals onto the control's dispatcher, because SetValue
            // has the same thread restriction.
            set
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.SetValue(FutureSpreadMonitorProperty, value);
                }));
            }
        }


        /// <summary>
        /// 分时图
        /// </summary>
        public QuaberixQuoteCustomChart TimeSharingWireChart { get; set; }
        /// <summary>
        /// 日线波动图
        /// </summary>
        public QuaberixQuoteCustomChart DateSharingWireChart { get; set; }
        /// <summary>
        /// 滚动条
        /// </summary>
        public ScrollViewer Scrolls_Panel { get; set; }
        /// <summary>
        /// 品种基差走势面板
        /// </summary>
        public StackPanel DetailTrendChartPanel { get; set; }
        /// <summary>
        /// 全部品种波动面板
        /// </summary>
        public QuaberixQuoteCustomChart DateVolatilityChart { get; set; }

        #endregion
        static FutureSpreadAnalysis()
        {
            // Points the default style key at this type, so the theme style, and the template with
            // the PART_ elements looked up in OnApplyTemplate, is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FutureSpreadAnalysis), new FrameworkPropertyMetadata(typeof(FutureSpreadAnalysis)));
        }

        public FutureSpreadAnalysis()
        {
            // Gives the property a non-null monitor from the start, so the UnSubscribe call in the
            // Loaded handler has an instance to act on.
            SetValue(FutureSpreadMonitorProperty, new FutureSpreadMonitor());
        }

        #region 初始化代码


        /// <summary>
        /// 模板应用 动态子控件加载完成后，代码初始化
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
           
            // A missing part leaves its property null. The template must contain all three chart
            // parts, because their events are subscribed below without a null check.
            DetailTrendChartPanel = Template.FindName("PART_DetailTrendChartPanel", this) as StackPanel;
            TimeSharingWireChart = Template.FindName("PART_TimeSharingWireChart", this) as QuaberixQuoteCustomChart;

            DateSharingWireChart = Template.FindName("PART_DateSharingWireChart", this) as QuaberixQuoteCustomChart;
            Scrolls_Panel = Template.FindName("Scrolls_Panel", this) as ScrollViewer;
            DateVolatilityChart = Template.FindName("PART_DateVolatilityChart", this) as QuaberixQuoteCustomChart;

            TimeSharingWireChart.ChartInitComplete += TimeSharingWireChart_ChartInitComplete;
            DateSharingWireChart.ChartInitComplete += DateSharingWireChart_ChartInitComplete;
            DateVolatilityChart.ChartInitComplete += DateVolatilityChart_ChartInitComplete;

            // Removing the handler before adding it keeps Loaded attached only once, even if the
            // template is applied again. The handler still runs on every Loaded and reloads the
            // config each time.
            Loaded -= FutureSpreadAnalysis_Loaded;
            Loaded += FutureSpreadAnalysis_Loaded;
        }

        private void FutureSpreadAnalysis_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Resolves to the application base directory plus
                // Config/FutureConfig/FutureSpreadMonitor.cfg, the same path OnClosed writes to.
                string Path_Future = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config/FutureConfig", "FutureSpreadMonitor.cfg");

                // Stops the current monitor before it is replaced, so the default or previously
                // loaded instance does not stay subscribed.
                this.FutureSpreadMonitor?.UnSubscribe();

                /// 品种列表
                this.FutureSpreadMonitor = JsonHelper.Read<FutureSpreadMonitor>(Path_Future);

                // If the read returns null, a fresh monitor is used, so the code below always has
                // an instance.
                if (FutureSpreadMonitor == null)
                    FutureSpreadMonitor = new FutureSpreadMonitor();
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
            finally
            {
                // Runs in finally so a monitor is attached even when reading fails. In that case
                // the previous monitor, already unsubscribed above, is the one attached and
                // initialized.
                FutureSpreadMonitor.SetContainer(this);
            }

            // Init runs only after SetContainer, so the monitor already has its container when it
            // initializes.
            FutureSpreadMonitor?.Init();

            ClearBusyText();
        }

        // 日线图表初始化完成
        private void DateSharingWireChart_ChartInitComplete(object sender, EventArgs e)
        {
            // The event can arrive before the underlying chart exists, so nothing is built until
            // Chart is set.
            if (DateSharingWireChart.Chart == null)
                return;


            // The same re-init guard as on the other two charts, so a repeated init event does not
            // add this handler and the series again.
            if (DateSharingWireChart.Chart.SeriesCollection?.Count() > 0)
                return;

            // Subscribing after the re-init guard means the date-formatting handler is added only
            // once.
            this.DateSharingWireChart.InfoPanelUpdated += OnInfoPanelUpdated;
            
            /// 日线动态
            DateSharingWireChart.SetSymbol(ChartType.日线.ToString());

            // The same name string is passed as the symbol, the panel name, the series key and the
            // points key, tying these calls together.
            var pane2 = DateSharingWireChart.CreateChartPanel(ChartType.日线.ToString(), ChartPanel.PositionType.BOTTOM);
            // Gives the panel a near-black background of RGB(28, 28, 30) and shows Y-axis values
            // with four decimal places.
            pane2.Background = new SolidColorBrush(Color.FromRgb(28, 28, 30));
            pane2.YAxisScalePrecision = 4;

            DateSharingWireChart.Chart.ScaleAlignment = 0;
            // The daily chart carries one white series, the closing price.
            var seriesCheckBoxSelectList = new List<SpreadSeries>()
            {
                   new SpreadSeries() { LineColor = Colors.White, Name="收盘价"},
            };

            DateSharingWireChart.CreateSeries(pane2, seriesCheckBoxSelectList, ChartType.日线.ToString());

            // Points are added only when the global daily list exists and has items. A null list
            // makes the comparison false.
            if (GlobalParamsQT.DayKlineInfoList?.Count > 0)
            {
                DateSharingWireChart.AddPoint(GlobalParamsQT.DayKlineInfoList, ChartType.日线.ToString());
            }



        }

        // 品种波动初始化完成
        private void DateVolatilityChart_ChartInitComplete(object sender, EventArgs e)
        {
            if (DateVolatilityChart.Chart == null)
                return;

            // Guards against building a second set of series when the chart re-initializes.
            if (DateVolatilityChart.Chart.SeriesCollection?.Count() > 0)
                return;

            ///分时动态
            DateVolatilityChart.SetSymbol("波动");
            var pane_VolatilityChart = DateVolatilityChart.CreateChartPanel("波动", ChartPanel.PositionType.BOTTOM);

            DateVolatilityChart.Chart.ScaleAlignment = 0;

            // Creates four series for the volatility chart, each with a visibility checkbox.
            var seriesCheckBoxSelectList_VolatilityChart = new List<SpreadSeries>()
            {
                   new SpreadSeries() { LineColor = System.Windows.Media.Colors.White,Name="基差1",  CheckBoxVisible=true},
                   new SpreadSeries() { LineColor = System.Windows.Media.Colors.Green, Name="振幅",  CheckBoxVisible=true},
                   new SpreadSeries() { LineColor = System.Windows.Media.Colors.Red, Name="BID",  CheckBoxVisible=true},
                   new SpreadSeries() { LineColor = System.Windows.Media.Colors.Yellow, Name="ASK",  CheckBoxVisible=true},
            };

            DateVolatilityChart.CreateSeries(pane_VolatilityChart, seriesCheckBoxSelectList_VolatilityChart, "波动");

            pane_VolatilityChart.YAxisScalePrecision = 4;
            // Clearing both color sources leaves the Y axis without per-value or per-series
            // coloring.
            pane_VolatilityChart.YAxisColorsBaseOnValue = null;
            pane_VolatilityChart.YAxisColorsBaseOnSeries = null;

            // Loads the four global point lists one after another under the same "波动" key: the
            // plain list first, then the 5-, 10- and 15-minute lists.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
               DateVolatilityChart?.AddPoint(GlobalParamsQT.volatilityMinutePoints, "波动");

               DateVolatilityChart?.AddPoint(GlobalParamsQT.volatilityMinute5Points, "波动");

               DateVolatilityChart?.AddPoint(GlobalParamsQT.volatilityMinute10Points, "波动");

               DateVolatilityChart?.AddPoint(GlobalParamsQT.volatilityMinute15Points, "波动");
            }));

        }

        // 分时初始化完成
        private void TimeSharingWireChart_ChartInitComplete(object sender, EventArgs e)
        {
            if (TimeSharingWireChart.Chart == null)
                return;


            // Same guard as the other charts: once series exist, a repeated init event changes
            // nothing.
            if (TimeSharingWireChart.Chart.SeriesCollection?.Count() > 0)
                return;

            ///分时动态
            TimeSharingWireChart.SetSymbol(ChartType.分时基差.ToString());
            var pane_TimeSharingWireChart = TimeSharingWireChart.CreateChartPanel(ChartType.分时基差.ToString(), ChartPanel.PositionType.BOTTOM);

            TimeSharingWireChart.Chart.ScaleAlignment = 0;

            // Eight series, each with a checkbox: basis, BID, ASK, duration, margin factor, carry
            // cost, IRR and annualized yield.
            var seriesCheckBoxSelectList_TimeSharingWireChart = new List<SpreadSeries>()
            {
                   new SpreadSeries() { LineColor = System.Windows.Media.Colors.White,Name="基差",  CheckBoxVisible=true},
                   new SpreadSeries() { LineColor = System.Windows.Media.Colors.Red,Name="BID",  CheckBoxVisible=true},
                   new SpreadSeries() { LineColor = System.Windows.Media.Colors.Green,Name="ASK",  CheckBoxVisible=true},
                   new SpreadSeries() { LineColor = System.Windows.Media.Colors.Yellow,Name="久期",  CheckBoxVisible=true},
                   new SpreadSeries() { LineColor = System.Windows.Media.Colors.Cyan,Name="边际因子",  CheckBoxVisible=true},
                   new SpreadSeries() { LineColor = System.Windows.Media.Colors.Blue,Name="持仓费",  CheckBoxVisible=true},
                   new SpreadSeries() { LineColor = System.Windows.Media.Colors.Brown,Name="IRR",  CheckBoxVisible=true},
                   new SpreadSeries() { LineColor = System.Windows.Media.Colors.BurlyWood,Name="年化收益",  CheckBoxVisible=true},
            };

            TimeSharingWireChart.CreateSeries(pane_TimeSharingWireChart, seriesCheckBoxSelectList_TimeSharingWireChart, ChartType.分时基差.ToString());

            // Uses the same four-decimal, uncolored Y-axis setup as the volatility chart.
            pane_TimeSharingWireChart.YAxisScalePrecision = 4;
            pane_TimeSharingWireChart.YAxisColorsBaseOnValue = null;
            pane_TimeSharingWireChart.YAxisColorsBaseOnSeries = null;
        }



        private void OnInfoPanelUpdated(object sender, InfoPanelUpdatedEventArgs e)
        {
            // Looks for the calendar entry in the info panel list the daily chart is about to
            // show.
            var calendarInfoPanelItem = e.Items.FirstOrDefault(i => i is CalendarInfoPanelItem) as CalendarInfoPanelItem;

            if (calendarInfoPanelItem != null)
            {
                IList<InfoPanelItem> infoPanelItems = e.Items;

                // Inserts a date-only caption at the top. The yyyy-MM-dd format drops the time
                // part that the calendar entry carries.
                infoPanelItems.Insert(0, new DateTimeUserInfoPanelItem
                {
                    Value = calendarInfoPanelItem.DateTime.ToString("yyyy-MM-dd"),
                    Caption = "日期"
                });

                // Removes the original calendar entry by reference. The insert at index 0
                // therefore does not affect which item is removed, and the date is shown only
                // once.
                e.Items.Remove(calendarInfoPanelItem);
            }
        }

        #endregion

        #region  保存相关参数
        /// <summary>
        /// 触发Closed事件，窗口关闭
        /// </summary>
        protected override void OnClosed()
        {
            // Any exception during unsubscribe or save is logged and not rethrown, so closing goes
            // ahead.
            try
            {
                // Same path as the one read in the Loaded handler, so the saved state is picked up
                // on the next load.
                string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config/FutureConfig", "FutureSpreadMonitor.cfg");

                //取消订阅
                this.FutureSpreadMonitor.UnSubscribe();

                // Saves only after unsubscribing, so the monitor is stopped before its state is
                // written.
                JsonHelper.Save<FutureSpreadMonitor>(this.FutureSpreadMonitor, path);
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        }

        #endregion
        #region 获取 底部提示信息



        /// <summary>
        /// 设置请求数据提示
        /// </summary>
        public void SetBusyText()
        {
            // Sets the text for the busy indicator shown while data is requested. ClearBusyText
            // resets it to an empty string.
            this.BusyText = "正在请求数据...";
        }

        public void ClearBusyText()
        {
            // Called at the end of the Loaded handler, once the monitor has been initialized.
            this.BusyText = string.Empty;
        }

        #endregion
    }

    /// <summary>
    /// Holds four string values, each serialized by XmlSerializer as an XML attribute named the
    /// same as its property.
    /// </summary>
    public class TradeInfo
    {
        [XmlAttribute(AttributeName = "open")]
        public string open { get; set; }

        [XmlAttribute(AttributeName = "openMinutes")]
        public string openMinutes { get; set; }

        [XmlAttribute(AttributeName = "close")]
        public string close { get; set; }

        [XmlAttribute(AttributeName = "closeMinutes")]
        public string closeMinutes { get; set; }
    }


}
