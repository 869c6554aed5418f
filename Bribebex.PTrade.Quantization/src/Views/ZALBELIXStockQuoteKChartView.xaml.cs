/*
 * Shows a maximized K-line chart for one stock, optionally marking buy and sell points and
 * centering on a chosen day. The stock code is split into a code part and an exchange head. On
 * Loaded, SetStockCode loads quotes, padded six months around the marked dates if there are any.
 * When the chart reports init complete, SetCircle2PlotPoint draws the marks and scrolls to the
 * center date. Closing only hides the window unless bClose is set, so callers reuse it through
 * InitStockQuoteKChart, which swaps inputs and reloads at once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using Bribebex.WPF.Controls;
using QUABERIX.Component.Quote;
using QUABERIX.Common.Models;
using TORREBEX.Log;
using ModulusFE;
using QUABERIX.Engine.QFormula;

namespace Bribebex.PTrade.Quantization.Views
{
    public partial class ZALBELIXStockQuoteKChartView : CWindow
    {
        /// <summary>
        /// Part of the code before the dot, e.g. "600000" from "600000.SH".
        /// </summary>
        string stockPrefix ;
        /// <summary>
        /// "XSHG" for an "SH" suffix, "XSHE" for any other suffix; a code without exactly one dot
        /// leaves both fields unchanged.
        /// </summary>
        string stockHead;
        string centerDate;
        /// <summary>
        /// Keys are yyyyMMdd dates, values the mark type read by MarkPlotPoint.
        /// </summary>
        System.Collections.Generic.Dictionary<string, int> dictDrawCircle;
        /// <summary>
        /// While false, closing the window hides it instead.
        /// </summary>
        public bool bClose = false;

        public ZALBELIXStockQuoteKChartView(string stockCode, Dictionary<string, int> dict, string centerDate)
        {
            dictDrawCircle = dict;
            this.centerDate = centerDate;
            var arryCode = stockCode.Split('.');
            if (arryCode.Length == 2)
            {
                this.stockPrefix = arryCode[0];
                if (arryCode[1] == "SH")
                {
                    this.stockHead = "XSHG";
                }
                else
                {
                    this.stockHead = "XSHE";
                }
            }
            InitializeComponent(); 
            this.Closing += ZALBELIXStockQuoteKChartView_Closing;
            this.WindowState = WindowState.Maximized;  
            this.LocalNewsControl();
            // Quotes load on Loaded, and marks wait for ChartInitComplete, because the chart has
            // no records to index before then.
            this.Loaded += ZALBELIXStockQuoteKChartView_Loaded;
            this.QuaberixQuoteStockChart.ChartInitComplete += QuaberixQuoteStockChart_ChartInitComplete;
        }

        private void LocalNewsControl()
        {
            this.QuaberixQuoteChartTypeSelector.ChartTypeCollection = new System.Collections.ObjectModel.ObservableCollection<StockChartType>();
            this.QuaberixQuoteChartTypeSelector.ChartTypeCollection.Add(StockChartType.K);
        }

        void ZALBELIXStockQuoteKChartView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (bClose == false)
            {
                this.Hide();
                e.Cancel = true;
            }
        }

        private void SetCircle2PlotPoint()
        {
            // Without a center date, nothing is marked and nothing is scrolled.
            if (this.centerDate == null || this.centerDate == "")
                return;
            if (this.QuaberixQuoteStockChart.Chart == null || this.QuaberixQuoteStockChart.Chart.PanelsCount <= 0)
                return;

            if (dictDrawCircle != null)
            {
                foreach (var it in dictDrawCircle)
                {
                    // A key not in yyyyMMdd form throws FormatException out of this method, since
                    // only MarkPlotPoint's own body is guarded.
                    DateTime centerTime = DateTime.ParseExact(it.Key, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                    MarkPlotPoint(centerTime, it.Value);
                }

                    DateTime _centerTime = DateTime.ParseExact(this.centerDate, "yyyyMMdd",
                                    System.Globalization.CultureInfo.InvariantCulture);
                int index = this.QuaberixQuoteStockChart.Chart.GetTimeStampIndex(_centerTime);

                // Centers the date in the visible window: index 300 with 120 displayed records
                // makes 240 the first visible record.
                this.QuaberixQuoteStockChart.Chart.FirstVisibleRecord = index-this.QuaberixQuoteStockChart.Chart.DisplayRecordCount/2;                
            }

        }
        
        private void SetStockCode()
        {
            if (this.dictDrawCircle == null || this.dictDrawCircle.Count == 0)
            {
                // With no marks, the chart loads its default range.
                this.QuaberixQuoteStockChart.SetStockCodeKey(new QuoteCode(this.stockPrefix, this.stockHead));
            }
            else
            {
                DateTime startTime;
                // Start at the opposite extremes so the first parsed date sets both bounds; an
                // empty dictionary takes the default range above instead.
                DateTime endTime = DateTime.MinValue;
                DateTime beginTime = DateTime.MaxValue;
                foreach (var it in dictDrawCircle)
                {
                    startTime = DateTime.ParseExact(it.Key, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);

                    endTime = startTime > endTime ? startTime : endTime;
                    beginTime = startTime < beginTime ? startTime : beginTime;
                }

                //设置显示结尾时间为当前时间大于半年的的话按半年
                endTime = endTime.AddMonths(6) > DateTime.Now ? DateTime.Now : endTime.AddMonths(6);

                beginTime = beginTime.AddMonths(-6);

                this.QuaberixQuoteStockChart.SetStockCodeKey(new QuoteCode(this.stockPrefix, this.stockHead),beginTime,endTime);
            }
        }

        void QuaberixQuoteStockChart_ChartInitComplete(object sender, EventArgs e)
        {    
            this.SetCircle2PlotPoint();
        }

        /// <summary>
        /// 在图上标记买卖点
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="plotPointType">0代表买点，1代表卖点,2代表双向</param>
        private void MarkPlotPoint(DateTime dateTime, int plotPointType)
        {
            try
            {
                // Takes the nearest record, so a date without trading still maps to a bar; any
                // failure skips this mark silently.
                int index = this.QuaberixQuoteStockChart.Chart.GetTimeStampIndexNear(dateTime);

                // Type 0 marks a buy and type 1 a sell; type 2 draws both, and any other value
                // draws nothing.
                if (plotPointType == 0)//买入
                {
                    this.MarkStockBuyPoint(index);
                }
                else if (plotPointType == 1)//卖出
                {
                    this.MarkStockSellPoint(index);
                }
                else if (plotPointType == 2)//双向
                {
                    this.MarkStockBuyPoint(index);
                    this.MarkStockSellPoint(index);
                }
            }
            catch (Exception)
            {
            }
        }

        void ZALBELIXStockQuoteKChartView_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetStockCode();
        }

        /// <summary>
        /// 外部接口 打开选项卡时重新加载,包括是否需要画圈，将买卖点存储为字典
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="dict"></param>
        /// <param name="centerDate"></param>
        public void InitStockQuoteKChart(string stockCode, Dictionary<string, int> dict, string centerDate)
        {
            dictDrawCircle = dict;
            this.centerDate = centerDate;
            var arryCode = stockCode.Split('.');
            if (arryCode.Length == 2)
            {
                this.stockPrefix = arryCode[0];
                if (arryCode[1] == "SH")
                {
                    this.stockHead = "XSHG";
                }
                else
                {
                    this.stockHead = "XSHE";
                }
            }
            // Both steps run directly here, because Loaded and ChartInitComplete do not fire again
            // for a window that is only shown again.
            this.SetStockCode();
            this.SetCircle2PlotPoint();
        }
    }
}
