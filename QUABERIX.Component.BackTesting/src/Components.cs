using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using QUABERIX.Engine.BackTesting;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace QUABERIX.Component.BackTesting
{
    /// <summary>
    /// 策略运行日志：LogInfo 是全部日志，LoadAddedLogDetail 追加一行并滚到末尾。
    /// </summary>
    public class QuaberixStrategyLog : ComponentBase
    {
        public static readonly DependencyProperty LogInfoProperty = DependencyProperty.Register("LogInfo", typeof(string), typeof(QuaberixStrategyLog), new PropertyMetadata(string.Empty));

        static QuaberixStrategyLog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixStrategyLog), new FrameworkPropertyMetadata(typeof(QuaberixStrategyLog)));
        }

        public string LogInfo
        {
            get { return (string)GetValue(LogInfoProperty); }
            set { SetValue(LogInfoProperty, value); }
        }

        public void LoadAddedLogDetail(string logDetail)
        {
            LogInfo = string.IsNullOrEmpty(LogInfo) ? logDetail : LogInfo + "\n" + logDetail;
            (GetTemplateChild("PART_Log") as TextBox)?.ScrollToEnd();
        }
    }

    /// <summary>
    /// 策略与基准的收益曲线图；调用者可另加面板与序列（如每日阿尔法）。
    /// </summary>
    public class QuaberixStrategyBenchmarkChart : QuaberixQuoteChart
    {
        static QuaberixStrategyBenchmarkChart()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixStrategyBenchmarkChart), new FrameworkPropertyMetadata(typeof(QuaberixStrategyBenchmarkChart)));
        }

        public bool DisplayDailyOrder { get; set; } = true;
        public bool DisplayDailyProfit { get; set; } = true;
        public bool DisplayPopup { get; set; } = true;

        /// <summary>所显示的回测结果</summary>
        public ResultMessage Result { get; private set; }

        /// <summary>换上一次回测结果：清掉图上原有的面板与序列。</summary>
        public void SetResult(ResultMessage result)
        {
            Result = result;
            if (Chart == null) return;
            Chart.ClearAll();
            Chart.Update();
        }

        /// <summary>加一个面板，返回其序号。</summary>
        public int AddChartPanel()
        {
            return Chart == null ? -1 : Chart.AddChartPanel().Index;
        }

        public void AddSeries(int panelIndex, string name, System.Windows.Media.Color color)
        {
            AddPercentLineSeries(panelIndex, name, color);
        }
    }

    /// <summary>几次回测结果的对比：列出各结果的策略与明细条数。</summary>
    public class QuaberixStrategyCompare : ComponentBase
    {
        private readonly ObservableCollection<ResultMessage> _results = new ObservableCollection<ResultMessage>();

        static QuaberixStrategyCompare()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixStrategyCompare), new FrameworkPropertyMetadata(typeof(QuaberixStrategyCompare)));
        }

        public ObservableCollection<ResultMessage> Results { get { return _results; } }
    }

    /// <summary>一次回测的每日明细。</summary>
    public class QuaberixSingleBacktestingDetail : ComponentBase
    {
        public static readonly DependencyProperty ResultProperty = DependencyProperty.Register("Result", typeof(ResultMessage), typeof(QuaberixSingleBacktestingDetail), new PropertyMetadata(null));

        static QuaberixSingleBacktestingDetail()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixSingleBacktestingDetail), new FrameworkPropertyMetadata(typeof(QuaberixSingleBacktestingDetail)));
        }

        public ResultMessage Result
        {
            get { return (ResultMessage)GetValue(ResultProperty); }
            set { SetValue(ResultProperty, value); }
        }
    }
}
