/*
 * Shows backtest output in a maximized window: log text goes into two editors and result records
 * become points on a seven-series chart. The constructor loads the XAML layout and optional syntax
 * highlighting for NormalLog, then subscribes two handlers to the event aggregator. Each handler
 * moves its work onto the UI thread before touching any control. Log messages append, or clear
 * both editors. Chart messages either clear every series or add new points to them.
 */
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Bribebex.PBOXFAST.Infrastructure;
using System.IO;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using ICSharpCode.AvalonEdit.Highlighting;
using System.Xml;
using Bribebex.PTrade.Quantization.Models;
using DevExpress.Xpf.Charts;
using System.Windows.Threading;

namespace Bribebex.PTrade.Quantization.Views
{
  public partial class KSAIV1BackTestView : CWindow
  {
    #region 事件
    public KSAIV1BackTestView()
    {
      this.InitializeComponent();
      this.WindowState = WindowState.Maximized;
      // The highlighting definition is an embedded resource. If the lookup returns null, NormalLog
      // keeps its default highlighting and construction still completes.
      using (Stream s_style_variable = this.GetType().Assembly.GetManifestResourceStream("Bribebex.PTrade.Quantization.Resources.LogHighLight.xshd"))
      {
        if (s_style_variable != null)
          using (XmlTextReader s_style_reader = new XmlTextReader(s_style_variable))
            NormalLog.SyntaxHighlighting = HighlightingLoader.Load(s_style_reader, HighlightingManager.Instance);
      }
      // Subscribing after InitializeComponent means the controls the handlers use, NormalLog,
      // ErrorLog and chartControl, already exist when a message arrives.
      IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ZALBELIXBackTestLogMessage>>().Subscribe(this.OnBackTestLog);
      IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ZALBELIXBacktestChartMessage>>().Subscribe(this.OnBackTestChart);
    }
    #endregion

    #region 方法
    private void OnBackTestLog(ZALBELIXBackTestLogMessage msg)
    {
      // WPF controls may only be changed on their own thread, so the body runs on the UI thread
      // whatever thread published the message.
      Execute.OnUIThread((() =>
      {
        // Messages with any other GroupId are ignored completely.
        if (msg.GroupId == 168)
        {
          if (msg.LogType == "NormalBackTest")
          {
            NormalLog.AppendText(msg.LogContent);
            NormalLog.ScrollToEnd();
          }
          else if (msg.LogType == "ErrorBackTest")
          {
            ErrorLog.AppendText(msg.LogContent);
            ErrorLog.ScrollToEnd();
          }
          else
          {
            // Any LogType other than the two above, null included, empties both editors instead of
            // appending.
            NormalLog.Clear();
            ErrorLog.Clear();
          }
        }
      }));
    }


    private void OnBackTestChart(ZALBELIXBacktestChartMessage msg)
    {
      Execute.OnUIThread((() =>
      {
        // A null ChartObject empties all seven series and adds no points.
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

        // This is a direct cast, so a ChartObject of any other type throws InvalidCastException
        // inside the UI-thread callback.
        List<BackTestData> klist = (List<BackTestData>)msg.ChartObject;
        SeriesPointCollection p1 = new SeriesPointCollection();
        SeriesPointCollection p2 = new SeriesPointCollection();
        SeriesPointCollection p3 = new SeriesPointCollection();
        SeriesPointCollection p4 = new SeriesPointCollection();
        SeriesPointCollection p5 = new SeriesPointCollection();
        SeriesPointCollection p6 = new SeriesPointCollection();
        SeriesPointCollection p7 = new SeriesPointCollection();
        // Each record adds one point to each of series 0, 1, 2, 5 and 6, and one point to either
        // series 3 or series 4. Every point uses PublishDate as its X value.
        foreach (BackTestData k in klist)
        {
          p1.Add(new SeriesPoint((double)k.PublishDate, (double)k.BenchmarkReturn));
          p2.Add(new SeriesPoint((double)k.PublishDate, (double)k.StragegyReturn));
          p3.Add(new SeriesPoint((double)k.PublishDate, (double)k.ExcessReturn));
          // The sign decides the series: a DayIncome of -1.5 goes to p5 (Series[4]), while 0 or
          // 2.0 goes to p4 (Series[3]).
          if (k.DayIncome < 0)
            p5.Add(new SeriesPoint((double)k.PublishDate, (double)k.DayIncome));
          else
            p4.Add(new SeriesPoint((double)k.PublishDate, (double)k.DayIncome));
          p6.Add(new SeriesPoint((double)k.PublishDate, k.BuyAmount));
          p7.Add(new SeriesPoint((double)k.PublishDate, k.SellAmount));
        }

        // BeginInit/EndInit wrap each AddRange so a series takes its new points in one batch.
        // AddRange appends, so old points are removed only by a null-ChartObject message.
        chartControl.Diagram.Series[0].Points.BeginInit();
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
      }));
    }
    #endregion
  }
}
