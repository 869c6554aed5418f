/*
 * Fills a seven-series chart in a maximized window from ZALBELIXBacktestChartMessage events
 * published through the event aggregator resolved from IoC. The constructor subscribes
 * UpdateZALBELIXBacktestChart, which drops messages from other groups and moves the rest onto the
 * UI thread. A message with no chart object empties every series. Otherwise its BackTestData rows
 * are split into seven point collections, one per series, and appended in bulk. Points from
 * earlier messages are kept, so the chart only starts over after a clearing message.
 */
using Bribebex.PTrade;
using Bribebex.WPF.Controls;
using System.Windows;
using System;
using Bribebex.PTrade.Core;
using System.Collections.Generic;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using System.Windows.Controls;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PBOXFAST.Infrastructure;
using DevExpress.Xpf.Charts;
using System.Windows.Controls.Primitives;

namespace Bribebex.PTrade.Quantization.Views
{
    public partial class NewStrategyDetailView : CWindow
    {
        /// <summary>
        /// Backtest detail window. The chart series are filled from ZALBELIXBacktestChartMessage events
        /// rather than through bindings.
        /// </summary>
        public NewStrategyDetailView()
        {
                InitializeComponent();
                WindowState = System.Windows.WindowState.Maximized;
                // The subscription is made here, so only messages published after the window is
                // constructed reach the chart.
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ZALBELIXBacktestChartMessage>>().Subscribe(UpdateZALBELIXBacktestChart);
        }

        /// <summary>
        /// Writes straight into chartControl's series by index, so the XAML chart must define at
        /// least seven series in this order: benchmark return, strategy return, excess return,
        /// non-negative daily income, negative daily income, buy amount, sell amount.
        /// </summary>
        private void UpdateZALBELIXBacktestChart(ZALBELIXBacktestChartMessage msg)
        {
            // Only messages tagged with GroupId 168 are handled; all others return before touching
            // the chart or the UI thread.
            if (msg.GroupId != 168) return;
            // The chart is updated inside Execute.OnUIThread because WPF controls may only be
            // changed from their dispatcher thread, and the event may be published from another
            // thread.
            Execute.OnUIThread(() => {
                // A null ChartObject acts as a reset: all seven series are emptied and nothing is
                // added.
                if (msg.ChartObject == null)
                {
                    this.chartControl.Diagram.Series[0].Points.Clear();
                    this.chartControl.Diagram.Series[1].Points.Clear();
                    this.chartControl.Diagram.Series[2].Points.Clear();
                    this.chartControl.Diagram.Series[3].Points.Clear();
                    this.chartControl.Diagram.Series[4].Points.Clear();
                    this.chartControl.Diagram.Series[5].Points.Clear();
                    this.chartControl.Diagram.Series[6].Points.Clear();
                }
                else
                {
                    // ChartObject must be a List<BackTestData>; any other type throws
                    // InvalidCastException inside the UI-thread callback. An empty list leaves
                    // every series unchanged.
                    var list = ((List<BackTestData>)msg.ChartObject);
                    SeriesPointCollection pointCollection1 = new SeriesPointCollection();
                    SeriesPointCollection pointCollection2 = new SeriesPointCollection();
                    SeriesPointCollection pointCollection3 = new SeriesPointCollection();
                    SeriesPointCollection pointCollection4 = new SeriesPointCollection();
                    SeriesPointCollection pointCollection5 = new SeriesPointCollection();
                    SeriesPointCollection pointCollection6 = new SeriesPointCollection();
                    SeriesPointCollection pointCollection7 = new SeriesPointCollection();

                    // Every point uses PublishDate as its argument. Each row adds one point to
                    // each series, except daily income, which goes to exactly one of the two
                    // income series.
                    foreach (var tmp in list)
                    {


                        pointCollection1.Add(new SeriesPoint(tmp.PublishDate, tmp.BenchmarkReturn));
                        pointCollection2.Add(new SeriesPoint(tmp.PublishDate, tmp.StragegyReturn));
                        pointCollection3.Add(new SeriesPoint(tmp.PublishDate, tmp.ExcessReturn));
                        // DayIncome is split by sign: -120 goes to pointCollection5 (series 4),
                        // while 0 or 35 go to pointCollection4 (series 3), so no date appears in
                        // both income series.
                        if (tmp.DayIncome < 0)
                        {
                            pointCollection5.Add(new SeriesPoint(tmp.PublishDate, tmp.DayIncome));
                        }
                        else
                        {
                            pointCollection4.Add(new SeriesPoint(tmp.PublishDate, tmp.DayIncome));
                        }
                        pointCollection6.Add(new SeriesPoint(tmp.PublishDate, tmp.BuyAmount));
                        pointCollection7.Add(new SeriesPoint(tmp.PublishDate, tmp.SellAmount));
                    }
                    // Each batch is added between BeginInit and EndInit so the series takes the
                    // whole range as one change. AddRange appends, so points from earlier messages
                    // stay in place.
                    this.chartControl.Diagram.Series[0].Points.BeginInit();
                    this.chartControl.Diagram.Series[0].Points.AddRange(pointCollection1);
                    this.chartControl.Diagram.Series[0].Points.EndInit();

                    this.chartControl.Diagram.Series[1].Points.BeginInit();
                    this.chartControl.Diagram.Series[1].Points.AddRange(pointCollection2);
                    this.chartControl.Diagram.Series[1].Points.EndInit();

                    this.chartControl.Diagram.Series[2].Points.BeginInit();
                    this.chartControl.Diagram.Series[2].Points.AddRange(pointCollection3);
                    this.chartControl.Diagram.Series[2].Points.EndInit();

                    this.chartControl.Diagram.Series[3].Points.BeginInit();
                    this.chartControl.Diagram.Series[3].Points.AddRange(pointCollection4);
                    this.chartControl.Diagram.Series[3].Points.EndInit();

                    this.chartControl.Diagram.Series[4].Points.BeginInit();
                    this.chartControl.Diagram.Series[4].Points.AddRange(pointCollection5);
                    this.chartControl.Diagram.Series[4].Points.EndInit();

                    this.chartControl.Diagram.Series[5].Points.BeginInit();
                    this.chartControl.Diagram.Series[5].Points.AddRange(pointCollection6);
                    this.chartControl.Diagram.Series[5].Points.EndInit();

                    this.chartControl.Diagram.Series[6].Points.BeginInit();
                    this.chartControl.Diagram.Series[6].Points.AddRange(pointCollection7);
                    this.chartControl.Diagram.Series[6].Points.EndInit();

                }
            });
        }
    }
}
