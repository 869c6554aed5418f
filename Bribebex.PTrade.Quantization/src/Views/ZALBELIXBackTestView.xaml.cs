/*
 * A maximized backtest window that shows log text and result charts pushed to it through the event
 * aggregator. The constructor first loads syntax highlighting for the normal log from an embedded
 * resource, then subscribes to two message types. Only messages with GroupId 168 are handled, and
 * all control updates run through Execute.OnUIThread. Log messages append to the normal or error
 * log, or clear both. Chart messages either clear all seven chart series or append one point per
 * backtest day to each of them.
 */
using DevExpress.Xpf.Charts;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// Interaction logic for ZALBELIXBackTestView.xaml
    /// </summary>
    public partial class ZALBELIXBackTestView : CWindow
    {
        public ZALBELIXBackTestView()
        {
            InitializeComponent();
            this.WindowState = System.Windows.WindowState.Maximized;

         
            // The resource name must match the embedded resource exactly; if it does not, the
            // stream is null and the normal log keeps its default highlighting.
            Stream normalLogStream = this.GetType().Assembly.GetManifestResourceStream("Bribebex.PTrade.Quantization.Scripts.NormalLog.xshd");
            if (normalLogStream != null)
                using (XmlTextReader normalLogReader = new XmlTextReader(normalLogStream))
                    NormalLog.SyntaxHighlighting = HighlightingLoader.Load(normalLogReader, HighlightingManager.Instance);

            //策略日志
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ZALBELIXBackTestLogMessage>>().Subscribe(msg =>
            {
                // Messages whose GroupId is anything but 168 are dropped here, before any UI work
                // is queued.
                if (msg.GroupId != 168)
                    return;

                // The text editors are only touched inside this delegate, so every change runs on
                // the UI thread.
                Execute.OnUIThread(() =>
                {
                    // The comparison is exact and case-sensitive, so "Normal", null or any other
                    // value falls through to the branch that clears both logs.
                    if (msg.LogType == "normal")
                    {
                        NormalLog.AppendText(msg.LogContent);
                        // Scrolling after each append keeps the newest text in view.
                        NormalLog.ScrollToEnd();
                    }
                    else if (msg.LogType == "error")
                    {
                        ErrorLog.AppendText(msg.LogContent);
                        ErrorLog.ScrollToEnd();
                    }
                    else
                    {
                        // Any log type other than "normal" or "error" resets both logs instead of
                        // writing text.
                        NormalLog.Clear();
                        ErrorLog.Clear();
                    }
                });
            });

            //策略图表
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ZALBELIXBacktestChartMessage>>().Subscribe(msg =>
            {
                if (msg.GroupId != 168)
                    return;

                Execute.OnUIThread(() =>
                {
                    // A null chart object clears all seven series, so the chart in the XAML must
                    // define at least seven series for these indexes to exist.
                    if (msg.ChartObject == null)
                    {
                        chartControl.Diagram.Series[0].Points.Clear();
                        chartControl.Diagram.Series[1].Points.Clear();
                        chartControl.Diagram.Series[2].Points.Clear();
                        chartControl.Diagram.Series[3].Points.Clear();
                        chartControl.Diagram.Series[4].Points.Clear();

                        chartControl.Diagram.Series[5].Points.Clear();
                        chartControl.Diagram.Series[6].Points.Clear();
                     
                        return;
                    }

                    // The cast is direct, so a non-null object of any other type throws
                    // InvalidCastException inside the UI-thread delegate.
                    var data = (List<BackTestData>)msg.ChartObject;

                    // p1 to p7 fill series 0 to 6 in order: benchmark, strategy and excess return,
                    // non-negative and negative daily income, then buy and sell amounts.
                    var p1 = new SeriesPointCollection();
                    var p2 = new SeriesPointCollection();
                    var p3 = new SeriesPointCollection();
                    var p4 = new SeriesPointCollection();
                    var p5 = new SeriesPointCollection();
                    var p6 = new SeriesPointCollection();
                    var p7 = new SeriesPointCollection();

                    //组装数据
                    foreach (var item in data)
                    {
                        p1.Add(new SeriesPoint(item.PublishDate, item.BenchmarkReturn));
                        p2.Add(new SeriesPoint(item.PublishDate, item.StragegyReturn));
                        p3.Add(new SeriesPoint(item.PublishDate, item.ExcessReturn));

                        // Each day's income goes into exactly one of two series. For example, -20
                        // goes to p5 (series 4), while 0 or 35 goes to p4 (series 3).
                        if (item.DayIncome < 0)
                        {
                            p5.Add(new SeriesPoint(item.PublishDate, item.DayIncome));
                        }
                        else
                        {
                            p4.Add(new SeriesPoint(item.PublishDate, item.DayIncome));
                        }

                        p6.Add(new SeriesPoint(item.PublishDate, item.BuyAmount));
                        p7.Add(new SeriesPoint(item.PublishDate, item.SellAmount));
                    }

                    //渲染数据
                    chartControl.Diagram.Series[0].Points.BeginInit();
                    // AddRange appends to the points already in the series and nothing is cleared
                    // first, so a second data message without a null one in between adds to the
                    // earlier points. BeginInit and EndInit wrap each append as one batch.
                    chartControl.Diagram.Series[0].Points.AddRange(p1);
                    chartControl.Diagram.Series[0].Points.EndInit();

                    chartControl.Diagram.Series[1].Points.BeginInit();
                    chartControl.Diagram.Series[1].Points.AddRange(p2);
                    chartControl.Diagram.Series[1].Points.EndInit();

                    chartControl.Diagram.Series[2].Points.BeginInit();
                    chartControl.Diagram.Series[2].Points.AddRange(p3);
                    chartControl.Diagram.Series[2].Points.EndInit();

                    chartControl.Diagram.Series[3].Points.BeginInit();
                    chartControl.Diagram.Series[3].Points.AddRange(p4);
                    chartControl.Diagram.Series[3].Points.EndInit();

                    chartControl.Diagram.Series[4].Points.BeginInit();
                    chartControl.Diagram.Series[4].Points.AddRange(p5);
                    chartControl.Diagram.Series[4].Points.EndInit();

                    chartControl.Diagram.Series[5].Points.BeginInit();
                    chartControl.Diagram.Series[5].Points.AddRange(p6);
                    chartControl.Diagram.Series[5].Points.EndInit();

                    chartControl.Diagram.Series[6].Points.BeginInit();
                    chartControl.Diagram.Series[6].Points.AddRange(p7);
                    chartControl.Diagram.Series[6].Points.EndInit();

                });
            });
        }
    }
}
