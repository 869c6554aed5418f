/*
 * Defines a templated WPF control whose CorrelationMonitor is stored in a dependency property.
 * Both of its accessors are marshalled onto the control's dispatcher. OnApplyTemplate looks up two
 * grids and three trend charts by their template part names. It then wires the Loaded, chart-ready
 * and column-generation events to handlers in the other part of the class. The private lists cache
 * the last tracking series and points so that charts that become ready later can be drawn from
 * them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;


namespace SELLAFEN.CorrelationAnalysis
{
    /// <summary>
    /// 相关性类
    /// </summary>
    public partial class CorrelationAnalysis:QCControl
    {
        /// <summary>
        /// Registered in the static constructor. Each control creates its own CorrelationMonitor
        /// on first read when no value has been set.
        /// </summary>
        public static readonly DependencyProperty CorrelationMonitorProperty;

        /// <summary>
        /// Set in the Loaded handler and used to pick series colours.
        /// </summary>
        private CorrelationHelper correlationHelper;

        /// <summary>
        /// Null until UpdateChartSeries first targets the matching canvas; read by that chart's
        /// ChartInitComplete handler.
        /// </summary>
        private List<QUABERIX.Component.Quote.SpreadSeries> TrackingDifferenceSeries = null;
        private List<QUABERIX.Component.Quote.SpreadsInfo> TrackingDifferencePoints = null;

        private List<QUABERIX.Component.Quote.SpreadSeries> TrackingErrorSeries = null;
        private List<QUABERIX.Component.Quote.SpreadsInfo> TrackingErrorPoints = null;

        /// <summary>
        /// Registers the property with a null default. The default-style override makes WPF look up
        /// the style keyed by this type, which supplies the template searched in OnApplyTemplate.
        /// </summary>
        static CorrelationAnalysis()
        {
            CorrelationMonitorProperty = DependencyProperty.Register("CorrelationMonitor", typeof(CorrelationMonitor), typeof(CorrelationAnalysis), new PropertyMetadata(null));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CorrelationAnalysis), new FrameworkPropertyMetadata(typeof(CorrelationAnalysis)));
        }

        [System.ComponentModel.Description("")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.ComponentModel.Browsable(true)]
        public CorrelationMonitor CorrelationMonitor
        {
            // Reads through Dispatcher.Invoke, so it can be called from any thread. When no value
            // is set, it creates a monitor and stores it with SetCurrentValue, which keeps any
            // binding in place. Later reads then return that same instance.
            get
            {
                CorrelationMonitor result = null;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    result = ((CorrelationMonitor)this.GetValue(CorrelationMonitorProperty));
                    if (result == null)
                    {
                        result = new CorrelationMonitor();
                        this.SetCurrentValue(CorrelationMonitorProperty, result);
                    }
                }));
                return result;
            }
            // Uses SetValue, which stores a local value, unlike the getter's SetCurrentValue.
            set
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.SetValue(CorrelationMonitorProperty, value);
                }));
            }
        }

        /// <summary>
        /// 相关性表格
        /// </summary>
        public TORREBEX.WPF.Controls.HsDataGrid CorrelationGrid { get; set; }

        /// <summary>
        /// 协整性     
        /// </summary>
        public TORREBEX.WPF.Controls.HsDataGrid CointegrationGrid { get; set; }

        /// <summary>
        /// 差值趋势区域
        /// </summary>
        public QUABERIX.Component.Quote.QuaberixQuoteCustomChart TrackingDifferenceTrendChart { get; set; }

        /// <summary>
        /// 误差趋势区域
        /// </summary>
        public QUABERIX.Component.Quote.QuaberixQuoteCustomChart TrackingErrorTrendChart { get; set; }

        /// <summary>
        /// 协整均值趋势区域
        /// </summary>
        public QUABERIX.Component.Quote.QuaberixQuoteCustomChart CointegrationMiuTrendChart { get; set; }

        /// <summary>
        /// Every part must be present in the template. A missing name makes the cast return null,
        /// and subscribing to that part's events then throws.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.CorrelationGrid = this.Template.FindName("PART_CorrelationGrid", this) as TORREBEX.WPF.Controls.HsDataGrid;
            this.CointegrationGrid = this.Template.FindName("PART_CointegrationGrid", this) as TORREBEX.WPF.Controls.HsDataGrid;
            this.TrackingDifferenceTrendChart = this.Template.FindName("PART_TrackingDifferenceTrendChart", this) as QUABERIX.Component.Quote.QuaberixQuoteCustomChart;
            this.TrackingErrorTrendChart = this.Template.FindName("PART_TrackingErrorTrendChart", this) as QUABERIX.Component.Quote.QuaberixQuoteCustomChart;
            this.CointegrationMiuTrendChart = this.Template.FindName("PART_CointegrationMiuTrendChart", this) as QUABERIX.Component.Quote.QuaberixQuoteCustomChart;

            this.Loaded += CorrelationAnalysis_Loaded;
            this.TrackingDifferenceTrendChart.ChartInitComplete += TrackingDifferenceTrendChart_ChartInitComplete;
            this.TrackingErrorTrendChart.ChartInitComplete += TrackingErrorTrendChart_ChartInitComplete;
            // Both grids share one handler, so the blank-"Header" rule applies to each of them.
            this.CorrelationGrid.AutoGeneratingColumn += PART_CorrelationGrid_AutoGeneratingColumn;
            this.CointegrationGrid.AutoGeneratingColumn += PART_CorrelationGrid_AutoGeneratingColumn;
        }
    }
}
