/*
 * Sets up a maximized back-test window and loads syntax highlighting for its normal log from an
 * embedded XSHD resource. It then subscribes to two aggregator events. Log messages append text to
 * the normal or error log, or clear both. Chart messages either empty seven chart series or refill
 * them from a list of back-test records. Both handlers drop messages whose GroupId is not 199 and
 * dispatch every control change to the UI thread.
 */
#region
using System.Collections.Generic;
using System.Windows;
using System.Xml;
using DevExpress.Xpf.Charts;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;
using Execute = Bribebex.WPF.Core.Execute;

#endregion

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// WQuantBackTestView.xaml 的交互逻辑
    /// </summary>
    public partial class WQuantBackTestView
    {
        #region Constructors

        public WQuantBackTestView()
        {
            InitializeComponent();

            //窗头
            WindowState = WindowState.Maximized;

            //代码块颜色代码
            var stream = GetType().Assembly.GetManifestResourceStream("Bribebex.PTrade.Quantization.ZALBELIXMain.ZALBELIXMainFormat.xshd");

            // If the embedded resource name is not found, the stream is null and NormalLog keeps
            // its default highlighting; construction does not fail.
            if (stream != null)
            {
                using (XmlReader reader = new XmlTextReader(stream))
                {
                    // Only NormalLog gets this highlighting definition, so ErrorLog shows plain
                    // text. The using block disposes the reader once the definition is loaded.
                    NormalLog.SyntaxHighlighting = HighlightingLoader.Load(reader, HighlightingManager.Instance);
                }
            }


            //回测日志监听
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ZALBELIXBackTestLogMessage>>()
                .Subscribe(evt =>
                {
                    // Messages for any other GroupId are ignored, so this window shows only output
                    // published under group 199.
                    if (evt.GroupId != 199) return;

                    // Editor controls must be touched on the UI thread, so the update is
                    // dispatched there whatever thread published the event.
                    Execute.OnUIThread(() =>
                    {
                        switch (evt.LogType)
                        {
                            // Each append is followed by a scroll so the newest output stays
                            // visible. Text is appended as-is, so any line breaks must already be
                            // in LogContent.
                            case "normal":
                                NormalLog.AppendText(evt.LogContent);
                                NormalLog.ScrollToEnd();
                                break;


                            case "error":
                                ErrorLog.AppendText(evt.LogContent);
                                ErrorLog.ScrollToEnd();
                                break;

                            case "clear":
                                NormalLog.Clear();
                                ErrorLog.Clear();
                                break;

                            // Any unrecognized LogType, null included, clears both logs exactly as
                            // "clear" does.
                            default:
                                NormalLog.Clear();
                                ErrorLog.Clear();
                                break;

                        }
                    });
                });


            //回测图表监听
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ZALBELIXBacktestChartMessage>>()
                .Subscribe(evt =>
                {
                    // The same group filter as the log handler applies, so chart data from other
                    // groups never reaches this window.
                    if (evt.GroupId != 199) return;

                    Execute.OnUIThread(() =>
                    {
                        // A null ChartObject is the reset signal, and all seven series are
                        // emptied. The diagram must define at least seven series, since they are
                        // addressed by index 0 to 6.
                        if (evt.ChartObject == null)
                        {
                            chartControl.Diagram.Series[0].Points.Clear();
                            chartControl.Diagram.Series[1].Points.Clear();
                            chartControl.Diagram.Series[2].Points.Clear();
                            chartControl.Diagram.Series[3].Points.Clear();
                            chartControl.Diagram.Series[4].Points.Clear();
                            chartControl.Diagram.Series[5].Points.Clear();
                            chartControl.Diagram.Series[6].Points.Clear();
                        }
                        else
                        {
                            var transfer = evt.ChartObject as List<BackTestData>;

                            var series1 = new SeriesPointCollection();
                            var series2 = new SeriesPointCollection();
                            var series3 = new SeriesPointCollection();
                            var series4 = new SeriesPointCollection();
                            var series5 = new SeriesPointCollection();
                            var series6 = new SeriesPointCollection();
                            var series7 = new SeriesPointCollection();


                            // Each record adds one point, keyed by PublishDate, to each of the
                            // benchmark, strategy, excess, buy and sell series. Its day income
                            // goes to exactly one of two series, chosen by sign.
                            foreach (BackTestData t in transfer)
                            {
                                series1.Add(new SeriesPoint(t.PublishDate, t.BenchmarkReturn));
                                series2.Add(new SeriesPoint(t.PublishDate, t.StragegyReturn));
                                series3.Add(new SeriesPoint(t.PublishDate, t.ExcessReturn));

                                // Zero counts as non-negative. A DayIncome of -120 lands in
                                // Series[4], while 0 or 80 lands in Series[3].
                                if (t.DayIncome < 0)
                                {
                                    series5.Add(new SeriesPoint(t.PublishDate, t.DayIncome));
                                }
                                else
                                {
                                    series4.Add(new SeriesPoint(t.PublishDate, t.DayIncome));
                                }

                                series6.Add(new SeriesPoint(t.PublishDate, t.BuyAmount));
                                series7.Add(new SeriesPoint(t.PublishDate, t.SellAmount));
                            }

                            // New points are appended after any existing ones, so a run is shown
                            // alone only if a null-ChartObject message cleared the series first.
                            // BeginInit and EndInit bracket each AddRange so the series takes the
                            // batch as one update.
                            chartControl.Diagram.Series[0].Points.BeginInit();
                            chartControl.Diagram.Series[0].Points.AddRange(series1);
                            chartControl.Diagram.Series[0].Points.EndInit();

                            chartControl.Diagram.Series[1].Points.BeginInit();
                            chartControl.Diagram.Series[1].Points.AddRange(series2);
                            chartControl.Diagram.Series[1].Points.EndInit();

                            chartControl.Diagram.Series[2].Points.BeginInit();
                            chartControl.Diagram.Series[2].Points.AddRange(series3);
                            chartControl.Diagram.Series[2].Points.EndInit();

                            chartControl.Diagram.Series[3].Points.BeginInit();
                            chartControl.Diagram.Series[3].Points.AddRange(series4);
                            chartControl.Diagram.Series[3].Points.EndInit();

                            chartControl.Diagram.Series[4].Points.BeginInit();
                            chartControl.Diagram.Series[4].Points.AddRange(series5);
                            chartControl.Diagram.Series[4].Points.EndInit();

                            chartControl.Diagram.Series[5].Points.BeginInit();
                            chartControl.Diagram.Series[5].Points.AddRange(series6);
                            chartControl.Diagram.Series[5].Points.EndInit();

                            chartControl.Diagram.Series[6].Points.BeginInit();
                            chartControl.Diagram.Series[6].Points.AddRange(series7);
                            chartControl.Diagram.Series[6].Points.EndInit();
                        }
                    });
                });
        }

        #endregion
    }
}
