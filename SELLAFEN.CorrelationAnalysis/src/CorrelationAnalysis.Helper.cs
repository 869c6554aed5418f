/*
 * Keeps the control's monitor settings in a JSON file under the user's application-data folder:
 * Loaded reads it and OnClosed writes it back to the same path. It also builds chart series for
 * three trend charts and draws them through the UI dispatcher. The tracking-difference and
 * tracking-error data are cached so the ChartInitComplete handlers can redraw a chart that was not
 * ready when the data arrived. It also rebuilds the correlation grid's columns from a DataTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELLAFEN.CorrelationAnalysis
{
    /// <summary>
    /// 相关性类
    /// </summary>
    public partial class CorrelationAnalysis
    {
        #region 加载相关性界面
        /// <summary>
        /// Subscribed in OnApplyTemplate. If JsonHelper.Read returns null, a fresh default monitor
        /// is used instead.
        /// </summary>
        private void CorrelationAnalysis_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Must match the path in OnClosed, or saved settings will not be read back on the
                // next load.
                string json = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SELLAFEN", "CorrelationMonitor.json");
                this.CorrelationMonitor = JsonHelper.Read<CorrelationMonitor>(json);
                if (this.CorrelationMonitor == null)
                    this.CorrelationMonitor = new CorrelationMonitor();

                // Created inside the try, so if reading the file throws, this line is skipped and
                // correlationHelper keeps its earlier value.
                correlationHelper = new CorrelationHelper();
            }
            catch (Exception ex) { SELLAFENUserContext.Logger.LogException(ex); }
            finally
            {
                // Runs even after an exception. If reading threw, the property getter creates this
                // control's own monitor, so this call has an object to work on.
                this.CorrelationMonitor.SetContainer(this);
                // The monitor is attached to this control before Init is called on it.
                this.CorrelationMonitor.Init();

                // Runs whether or not loading succeeded, so the busy indicator never stays on
                // after load.
                ClearBusyText();
            }
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// Builds one SpreadSeries per portfolio, in input order, named after the portfolio. Series
        /// on CointegrationMiuCanvas are white; the others get colours from correlationHelper,
        /// which must already exist from Loaded.
        /// </summary>
        internal void UpdateChartSeries(List<QUABERIX.Component.Quote.SpreadsInfo> points, IList<CorrelationPortfolio> series, string canvasName)
        {
            List<QUABERIX.Component.Quote.SpreadSeries> result = new List<QUABERIX.Component.Quote.SpreadSeries>(series.Count);
            foreach (var item in series)
            {
                var lineColor = canvasName.Equals("CointegrationMiuCanvas") ? System.Windows.Media.Colors.White : correlationHelper.GetRandomColor();
                // Blocks the calling thread for one millisecond per portfolio, so ten portfolios
                // add about ten milliseconds before drawing.
                System.Threading.Thread.Sleep(1);

                QUABERIX.Component.Quote.SpreadSeries cdSeries = new QUABERIX.Component.Quote.SpreadSeries
                {
                    LineColor = lineColor,
                    Name = item.Name,
                    CheckBoxVisible = true
                };
                result.Add(cdSeries);
            }

            // Only these two canvas names are cached. Data for any other name, including
            // CointegrationMiuCanvas, is drawn but kept nowhere for a later redraw.
            if (canvasName == "TrackingErrorCanvas")
            {
                TrackingErrorSeries = result;
                TrackingErrorPoints = points;
            }
            if (canvasName == "TrackingDifferenceCanvas")
            {
                TrackingDifferenceSeries = result;
                TrackingDifferencePoints = points;
            }
            this.CreateSeries(canvasName, result, points);
        }

        /// <summary>
        /// Queued with BeginInvoke, so it returns before anything is drawn. The chart is picked by
        /// canvas name, and any unrecognised name falls through to the tracking-error chart. If the
        /// chart is not ready, the call does nothing; the ChartInitComplete handlers redraw from
        /// the cached lists.
        /// </summary>
        private void CreateSeries(string canvasName, List<QUABERIX.Component.Quote.SpreadSeries> series, List<QUABERIX.Component.Quote.SpreadsInfo> points)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var chart = canvasName == "TrackingDifferenceCanvas" ? this.TrackingDifferenceTrendChart :
                            canvasName == "CointegrationMiuCanvas" ? this.CointegrationMiuTrendChart : this.TrackingErrorTrendChart;

                if (chart == null || chart.Chart == null) return;
                // Clears old data first, so a redraw replaces the chart contents rather than
                // adding to them.
                chart?.ClearData();

                chart.SetSymbol(canvasName);
                var panel = chart.CreateChartPanel(canvasName, ModulusFE.ChartPanel.PositionType.OverChart);
                chart.Chart.ScaleAlignment = ModulusFE.ScaleAlignmentTypeEnum.Right;
                chart.CreateSeries(panel, series, canvasName);

                // The mean chart shows two decimals on its axis; the tracking charts show four.
                panel.YAxisScalePrecision = canvasName == "CointegrationMiuCanvas" ? 2 : 4;
                panel.YAxisColorsBaseOnValue = null;
                panel.YAxisColorsBaseOnSeries = null;

                chart?.AddPoint(points, canvasName);
                chart.ShowInfoPanel = false;
                chart.ShowInfoPanel = true;
            }));
        }
        #endregion

        #region 控件事件
        private void PART_CorrelationGrid_AutoGeneratingColumn(object sender, System.Windows.Controls.DataGridAutoGeneratingColumnEventArgs e)
        {
            try
            {
                if (e.PropertyName.ToUpper() == "HEADER")
                    e.Column.Header = string.Empty;
            }
            catch (Exception ex) { SELLAFENUserContext.Logger.LogException(ex, null, TORREBEX.Log.HSLogLevel.Error); }
        }

        /// <summary>
        /// Fires once the chart control is ready. It draws from the cache only if the chart has no
        /// series yet, so a chart that UpdateChartSeries already filled is not drawn twice.
        /// </summary>
        private void TrackingDifferenceTrendChart_ChartInitComplete(object o, EventArgs e)
        {
            if (this.TrackingDifferenceTrendChart == null || this.TrackingDifferenceTrendChart.Chart == null) return;
            if (this.TrackingDifferenceTrendChart.Chart.SeriesCollection != null && this.TrackingDifferenceTrendChart.Chart.SeriesCollection.Count() > 0) return;

            // Nothing is drawn until UpdateChartSeries has stored data for this canvas.
            if (TrackingDifferenceSeries == null || TrackingDifferencePoints == null) return;
            CreateSeries("TrackingDifferenceCanvas", TrackingDifferenceSeries, TrackingDifferencePoints);
        }

        private void TrackingErrorTrendChart_ChartInitComplete(object sender, EventArgs e)
        {
            if (this.TrackingErrorTrendChart == null || this.TrackingErrorTrendChart.Chart == null) return;
            if (this.TrackingErrorTrendChart.Chart.SeriesCollection != null && this.TrackingErrorTrendChart.Chart.SeriesCollection.Count() > 0) return;

            if (TrackingErrorSeries == null || TrackingErrorPoints == null) return;
            CreateSeries("TrackingErrorCanvas", TrackingErrorSeries, TrackingErrorPoints);
        }
        #endregion

        #region 辅助方法
        /// <summary>
        /// Saves to the same file that Loaded reads. Errors are logged and not rethrown, so closing
        /// still goes ahead.
        /// </summary>
        protected override void OnClosed()
        {
            try
            {
                string json = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SELLAFEN", "CorrelationMonitor.json");
                JsonHelper.Save(this.CorrelationMonitor, json);
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        }

        public void SetBusyText(string text = "正在加载...")
        {
            this.BusyText = text;
        }

        public void ClearBusyText()
        {
            this.BusyText = string.Empty;
        }

        /// <summary>
        /// Uses the same name-to-chart mapping as CreateSeries, but runs on the caller's thread and
        /// is not dispatched.
        /// </summary>
        public void ClearChartData(string canvasName)
        {
            var chart = canvasName == "TrackingDifferenceCanvas" ? this.TrackingDifferenceTrendChart :
                            canvasName == "CointegrationMiuCanvas" ? this.CointegrationMiuTrendChart : this.TrackingErrorTrendChart;
            if (chart == null || chart.Chart == null) return;
            chart?.ClearData();
        }

        /// <summary>
        /// Replaces every grid column with one template column per DataTable column. Each cell is a
        /// centred Label whose content and background are both bound to that column's name. The
        /// background goes through CorrelationValueConvert. Returns without touching the grid if
        /// the grid or table is missing or the table has no columns.
        /// </summary>
        public void InitCorrelationGrid(System.Data.DataTable correlationDT)
        {
            if (this.CorrelationGrid == null || correlationDT == null || correlationDT.Columns == null || correlationDT.Columns.Count == 0) return;
            var grid = this.CorrelationGrid;
            // Invoke is synchronous, so the clear finishes before the loop adds columns, and
            // columns are added in table order.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                grid.Columns.Clear();
            }));
            for (int i = 0; i < correlationDT.Columns.Count; i++)
            {
                // Copied into a local inside the loop so each queued lambda captures its own
                // column name.
                var colName = correlationDT.Columns[i].ToString();
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    System.Windows.Controls.DataGridTemplateColumn column = new System.Windows.Controls.DataGridTemplateColumn();
                    // The exact name "Header" gets an empty header, the same as the
                    // case-insensitive rule in the AutoGeneratingColumn handler.
                    column.Header = colName.Equals("Header") ? string.Empty : colName;
                    System.Windows.DataTemplate template = new System.Windows.DataTemplate();
                    System.Windows.FrameworkElementFactory label = new System.Windows.FrameworkElementFactory(typeof(System.Windows.Controls.Label));
                    label.SetValue(System.Windows.Controls.ContentControl.ContentProperty, new System.Windows.Data.Binding(colName));
                    System.Windows.Data.Binding b = new System.Windows.Data.Binding(colName);
                    b.Converter = new SELLAFEN.Common.CorrelationValueConvert();
                    label.SetValue(System.Windows.Controls.Control.BackgroundProperty, b);
                    label.SetValue(System.Windows.Controls.Control.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Center);
                    label.SetValue(System.Windows.Controls.Control.VerticalContentAlignmentProperty, System.Windows.VerticalAlignment.Center);
                    template.VisualTree = label;
                    column.CellTemplate = template;
                    grid.Columns.Add(column);
                }));
            }
        }
        #endregion
    }
}
