/*
 * Shows a maximised K-line chart for one stock and places marks on given dates. The code string is
 * split into a plain code and a market. LoadQuote requests data when the window loads, and
 * ShowMarks runs once the chart reports that its setup is complete, marking each date and
 * scrolling to a center date. InitStockQuoteKChart repeats these steps for a new stock on an
 * existing window. Closing the window only hides it unless bClose is set.
 */
namespace Bribebex.PTrade.Quantization.Views
{
    using QUABERIX.Component.Quote;
    using Bribebex.WPF.Controls;
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Markup;

    public partial class KSAIV1StockQuoteKChartView : CWindow, IComponentConnector
    {
        private string _stockCode;
        private string _market;
        private string _centerDate;
        /// <summary>
        /// Keys are timestamps in yyyyMMddHHmmss form, and each value selects the mark kind that
        /// MarkDate handles: 0, 1 or 2.
        /// </summary>
        private Dictionary<string, int> _markDates;
        /// <summary>
        /// While this is false, closing hides the window instead; set it to true before Close for a
        /// real close.
        /// </summary>
        public bool bClose;
        internal QuaberixQuoteChartTypeSelector QuaberixQuoteChartTypeSelector;
        internal QuaberixQuoteKLineChart QuaberixQuoteStockChart;
        private bool _contentLoaded;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public KSAIV1StockQuoteKChartView(string stockCode, Dictionary<string, int> dict, string centerDate)
        {
            this._markDates = dict;
            this._centerDate = centerDate;
            // "600000.SH" gives code 600000 and market SH, while any other suffix, such as
            // "000001.SZ", gives SZ. A string without exactly one dot leaves both fields
            // unchanged.
            string[] strArray = stockCode.Split(new char[] { '.' });
            if (strArray.Length == 2)
            {
                this._stockCode = strArray[0];
                if (strArray[1] == "SH")
                {
                    this._market = "SH";
                }
                else
                {
                    this._market = "SZ";
                }
            }
            // The chart and selector fields exist only after this call, so every line below
            // depends on it.
            this.InitializeComponent();
            this.Closing += new CancelEventHandler(this.OnClosing);
            this.WindowState = WindowState.Maximized;
            this.InitChartTypes();
            this.Loaded += new RoutedEventHandler(this.OnLoaded);
            // Data is requested on Loaded, but marks are drawn only after the chart signals that
            // it has finished initialising.
            this.QuaberixQuoteStockChart.ChartInitComplete += new EventHandler(this.OnChartInitComplete);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitChartTypes()
        {
            this.QuaberixQuoteChartTypeSelector.ChartTypeCollection = new System.Collections.ObjectModel.ObservableCollection<StockChartType>();
            this.QuaberixQuoteChartTypeSelector.ChartTypeCollection.Add(StockChartType.KLine);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (!this.bClose)
            {
                // Cancelling the close keeps this instance alive so it can be shown again.
                base.Hide();
                e.Cancel = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMarks()
        {
            // Nothing is marked or scrolled without a center date, a chart with at least one
            // panel, and a mark dictionary. An empty dictionary still scrolls to the center date.
            if ((this._centerDate != null) && (this._centerDate != ""))
            {
                if ((this.QuaberixQuoteStockChart.Chart != null) && (this.QuaberixQuoteStockChart.Chart.PanelsCount > 0))
                {
                    if (this._markDates != null)
                    {
                        foreach (KeyValuePair<string, int> pair in this._markDates)
                        {
                            // ParseExact throws on any key not in exactly this format, and nothing
                            // here catches that exception.
                            DateTime dt = DateTime.ParseExact(pair.Key, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
                            this.MarkDate(dt, pair.Value);
                        }
                        DateTime time2 = DateTime.ParseExact(this._centerDate, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
                        int timeStampIndex = this.QuaberixQuoteStockChart.Chart.GetTimeStampIndex(time2);
                        // Centers the date in the visible range: at index 300 with 120 records
                        // shown, the first visible record becomes 240.
                        this.QuaberixQuoteStockChart.Chart.FirstVisibleRecord = timeStampIndex - (this.QuaberixQuoteStockChart.Chart.DisplayRecordCount / 2);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadQuote()
        {
            if ((this._markDates == null) || (this._markDates.Count == 0))
            {
                // Without marks, the chart is given the code alone, with no date range.
                this.QuaberixQuoteStockChart.SetStockCodeKey(new QUABERIX.Common.Models.QuoteCode(this._stockCode, this._market));
            }
            else
            {
                // These start at the opposite extremes so the first parsed date replaces both;
                // the dictionary is non-empty here, so both are always replaced.
                DateTime time = DateTime.MinValue;
                DateTime time2 = DateTime.MaxValue;
                foreach (KeyValuePair<string, int> pair in this._markDates)
                {
                    DateTime time3 = DateTime.ParseExact(pair.Key, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
                    time = (time3 > time) ? time3 : time;
                    time2 = (time3 < time2) ? time3 : time2;
                }
                // Pads the range by six months on each side of the marks, never ending later than
                // now. For example, marks in March and May load from the previous September to
                // November, or only up to now if November has not yet arrived.
                time = (time.AddMonths(6) > DateTime.Now) ? DateTime.Now : time.AddMonths(6);
                time2 = time2.AddMonths(-6);
                this.QuaberixQuoteStockChart.SetStockCodeKey(new QUABERIX.Common.Models.QuoteCode(this._stockCode, this._market), time2, time);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnChartInitComplete(object sender, EventArgs e)
        {
            this.ShowMarks();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MarkDate(DateTime date, int markType)
        {
            // Any exception from the lookup or the marking is discarded, so one bad date does not
            // stop ShowMarks from marking the rest.
            try
            {
                // Takes the nearest bar, so a mark date need not match a record exactly.
                int index = this.QuaberixQuoteStockChart.Chart.GetTimeStampIndexNear(date);
                if (markType == 0)
                {
                    this.MarkStockBuyPoint(index);
                }
                else if (markType == 1)
                {
                    this.MarkStockSellPoint(index);
                }
                else if (markType == 2)
                {
                    this.MarkStockBuyPoint(index);
                    this.MarkStockSellPoint(index);
                }
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.LoadQuote();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitStockQuoteKChart(string stockCode, Dictionary<string, int> dict, string centerDate)
        {
            this._markDates = dict;
            this._centerDate = centerDate;
            string[] strArray = stockCode.Split(new char[] { '.' });
            if (strArray.Length == 2)
            {
                this._stockCode = strArray[0];
                if (strArray[1] == "SH")
                {
                    this._market = "SH";
                }
                else
                {
                    this._market = "SZ";
                }
            }
            // Reloads data and marks straight away instead of waiting for events. If the chart has
            // no panels yet, ShowMarks returns without marking.
            this.LoadQuote();
            this.ShowMarks();
        }

        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            Uri resourceLocator = new Uri("/Bribebex.PTrade.Quantization;component/views/ksaiv1stockquotekchartview.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [DebuggerNonUserCode, MethodImpl(MethodImplOptions.NoInlining), EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            // Id 1 is the chart type selector and id 2 is the K-line chart; any other id only sets
            // the loaded flag.
            switch (connectionId)
            {
                case 1:
                    this.QuaberixQuoteChartTypeSelector = (QuaberixQuoteChartTypeSelector) target;
                    return;

                case 2:
                    this.QuaberixQuoteStockChart = (QuaberixQuoteKLineChart) target;
                    return;
            }
            this._contentLoaded = true;
        }
    }
}
