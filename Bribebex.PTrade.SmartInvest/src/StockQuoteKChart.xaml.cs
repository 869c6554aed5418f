/*
 * Shows a maximized K-line chart for one stock and marks buy and sell points on it. A code such as
 * "600000.XSHG" is split into a key and a market, and the chart's date range is set around the
 * marked dates. Once the chart has panels, each date is drawn as a buy or sell symbol and the view
 * is centered on CenterDate. Closing only hides the window unless bClose is set, so one instance
 * can be reloaded through InitStockQuoteKChart.
 */
namespace Bribebex.PTrade.SmartInvest
{
    using QUABERIX.Common.Models;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows;
    using Bribebex.WPF.Controls;

    public partial class StockQuoteKChart : CWindow
    {
        private string oStockIDKey;

        private string StockMarket;

        private string CenterDate;

        /// <summary>
        /// Keyed by date text in AIRobotStatic.DateFormat. Each value says whether to mark a buy, a
        /// sell or both on that day.
        /// </summary>
        private Dictionary<string, EntrustDirection> EntrustInfos;

        /// <summary>
        /// Must be true before Close for the window to really close instead of hiding.
        /// </summary>
        public bool bClose;

        public StockQuoteKChart(string stockCode, Dictionary<string, EntrustDirection> dict, string centerDate)
        {
            this.EntrustInfos = dict;
            this.CenterDate = centerDate;

            // An "XSHG" suffix maps to "SHA" and every other suffix to "SZA". A code without
            // exactly one dot leaves both fields unset.
            string[] code = stockCode.Split('.');
            if (code.Length == 2)
            {
                this.oStockIDKey = code[0];
                if (code[1] == "XSHG")
                {
                    this.StockMarket = "SHA";
                }
                else
                {
                    this.StockMarket = "SZA";
                }
            }

            InitializeComponent();
            this.Closing += new CancelEventHandler(this.WindowsClosing);

            // 设置单支股票详细数据显示窗体最大化
            this.WindowState = WindowState.Maximized;

            this.InitQuoteGrid();

            // 强制窗口加载完成后重新设置K线图股票代码
            this.Loaded += this.StockQuoteKChart_Loaded;
            // Marks are drawn again when the chart finishes initializing, since ResetEntrust does
            // nothing until the chart has panels.
            this.QuaberixQuoteStockChart.ChartInitComplete += this.QuaberixQuoteStockChart_ChartInitComplete1;
        }

        public void InitQuoteGrid()
        {
            this.QuaberixQuoteChartTypeSelector.ChartTypeCollection = new System.Collections.ObjectModel.ObservableCollection<QUABERIX.Component.Quote.StockChartType>();

            this.QuaberixQuoteChartTypeSelector.ChartTypeCollection.Add(QUABERIX.Component.Quote.StockChartType.K线图);
        }

        private void WindowsClosing(object sender, CancelEventArgs e)
        {
            if (!this.bClose)
            {
                // Cancelling the close keeps the window and its chart alive for reuse.
                this.Hide();
                e.Cancel = true;
            }
        }

        public void InitStockQuoteKChart(string stockCode, Dictionary<string, EntrustDirection> dict, string centerDate)
        {
            this.EntrustInfos = dict;
            this.CenterDate = centerDate;

            // Without exactly one dot, the previous stock key and market stay in place.
            string[] code = stockCode.Split('.');
            if (code.Length == 2)
            {
                this.oStockIDKey = code[0];
                if (code[1] == "XSHG")
                {
                    this.StockMarket = "SHA";
                }
                else
                {
                    this.StockMarket = "SZA";
                }
            }

            // 设置K线图股票代码
            this.ResetChartStockCode();

            // 添加买卖点水平线
            this.ResetEntrust();
        }

        // 设置K线图股票代码
        private void ResetChartStockCode()
        {
            // With no marked dates, the chart loads with its default range.
            if (this.EntrustInfos == null || this.EntrustInfos.Count == 0)
            {
                this.QuaberixQuoteStockChart.SetStockCodeKey(new QuoteCode(this.oStockIDKey, this.StockMarket));
                return;
            }

            DateTime minDate, maxDate = DateTime.MinValue;
            DateTime tempTime;
            DateTime minTime = DateTime.MaxValue;
            foreach (var elem in this.EntrustInfos)
            {
                tempTime = DateTime.ParseExact(elem.Key, AIRobotStatic.DateFormat, CultureInfo.InvariantCulture);
                maxDate = tempTime > maxDate ? tempTime : maxDate;
                minTime = tempTime < minTime ? tempTime : minTime;
            }

            // The range pads six months on each side of the marked dates and never ends after now.
            // For example, marks from March to May of one year give September of the year before
            // through November, or through today if that is earlier.
            minDate = minTime.AddMonths(-6);
            maxDate = maxDate.AddMonths(6) > DateTime.Now ? DateTime.Now : maxDate.AddMonths(6);

            this.QuaberixQuoteStockChart.SetStockCodeKey(new QuoteCode(this.oStockIDKey, this.StockMarket), minDate, maxDate);
        }

        private void QuaberixQuoteStockChart_ChartInitComplete1(object sender, EventArgs e)
        {
            this.ResetEntrust();
        }

        private void ResetEntrust()
        {
            // Needs both a CenterDate and a chart with at least one panel. Otherwise the call is
            // skipped and runs again from ChartInitComplete or the next InitStockQuoteKChart.
            if (this.CenterDate == null || this.CenterDate == string.Empty)
            {
                return;
            }

            if (this.QuaberixQuoteStockChart.Chart == null || this.QuaberixQuoteStockChart.Chart.PanelsCount <= 0)
            {
                return;
            }

            if (this.EntrustInfos != null)
            {
                DateTime dt;
                foreach (var elem in this.EntrustInfos)
                {
                    dt = DateTime.ParseExact(elem.Key, AIRobotStatic.DateFormat, CultureInfo.InvariantCulture);
                    this.AddHorizonLine(dt, elem.Value);
                }

                DateTime centerDate = DateTime.ParseExact(this.CenterDate, AIRobotStatic.DateFormat, CultureInfo.InvariantCulture);
                var index = this.QuaberixQuoteStockChart.Chart.GetTimeStampIndex(centerDate);
                // Puts the bar for CenterDate in the middle of the visible window. For example,
                // index 300 with 120 bars displayed makes bar 240 the first visible one.
                this.QuaberixQuoteStockChart.Chart.FirstVisibleRecord = index - (this.QuaberixQuoteStockChart.Chart.DisplayRecordCount / 2);
            }
        }

        private void AddHorizonLine(DateTime dt, EntrustDirection direction)
        {
            // Any failure locating the bar or drawing the symbol is swallowed. That date simply
            // gets no mark, and the remaining dates still draw.
            try
            {
                var index = this.QuaberixQuoteStockChart.Chart.GetTimeStampIndexNear(dt);
                if (direction == EntrustDirection.Buy)
                {
                    this.AddBuyPoint(index);
                }
                else if (direction == EntrustDirection.Sell)
                {
                    this.AddSellPoint(index);
                }
                else if (direction == EntrustDirection.Both)
                {
                    // Both draws two symbols on the same bar. Their keys differ by prefix, so
                    // neither replaces the other.
                    this.AddBuyPoint(index);
                    this.AddSellPoint(index);
                }
            }
            catch
            {

            }
        }

        private void StockQuoteKChart_Loaded(object sender, RoutedEventArgs e)
        {
            // 设置K线图股票代码
            this.ResetChartStockCode();
        }
        /// <summary>在第 index 根 K 线处标出买点。</summary>
        private void AddBuyPoint(int index)
        {
            this.AddTradePoint(ModulusFE.LineStudies.SymbolType.Buy, "Buy" + index, index, System.Windows.Media.Brushes.Red);
        }

        /// <summary>在第 index 根 K 线处标出卖点。</summary>
        private void AddSellPoint(int index)
        {
            this.AddTradePoint(ModulusFE.LineStudies.SymbolType.Sell, "Sell" + index, index, System.Windows.Media.Brushes.Green);
        }

        private void AddTradePoint(ModulusFE.LineStudies.SymbolType type, string key, int index, System.Windows.Media.Brush brush)
        {
            var chart = this.QuaberixQuoteStockChart.Chart;
            // Removing by key first keeps repeated redraws from stacking duplicate symbols on the
            // same bar.
            chart.RemoveObject(key);
            // The symbol is placed at the given bar index with a Y value of 0 at both ends.
            chart.CreateSymbolObject(type, key, 0, new Size(10, 10), brush).SetXYValues(index, 0, index, 0);
            chart.Update();
        }
    }
}
