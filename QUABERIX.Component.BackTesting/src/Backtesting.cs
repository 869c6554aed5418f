using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using QUABERIX.Core;
using QUABERIX.Engine.BackTesting;

namespace QUABERIX.Component.BackTesting
{
    /// <summary>策略从何处下载：本地服务或线上服务。</summary>
    public enum DownloadStrategyMode
    {
        Local,
        Online
    }

    /// <summary>新建策略窗口的用途。</summary>
    public enum StrategyOperateType
    {
        Functional
    }

    /// <summary>策略消息的种类：新建，或打开详情。</summary>
    public enum StrategyMessageType
    {
        Create,
        Detail
    }

    /// <summary>策略管理发出的消息：新建或打开某个策略。</summary>
    public class StrategyMessage
    {
        public StrategyMessage(StrategyMessageType type, StrategyInfo strategy, int source)
        {
            Type = type;
            Strategy = strategy;
            Source = source;
        }

        public StrategyMessageType Type { get; private set; }
        public StrategyInfo Strategy { get; private set; }
        public int Source { get; private set; }
    }

    /// <summary>一次策略下载的结果。</summary>
    public class StrategyDownloadResult : EventArgs
    {
        public bool Success { get; set; }
        public string StrategyName { get; set; }
        public string Path { get; set; }
        public string ErrorMsg { get; set; }
    }

    /// <summary>策略的附加属性：是否可调试。</summary>
    public static class StrategyProperty
    {
        public static readonly DependencyProperty SupportDebugProperty = DependencyProperty.RegisterAttached("SupportDebug", typeof(bool), typeof(StrategyProperty), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));

        public static bool GetSupportDebug(DependencyObject element)
        {
            return (bool)element.GetValue(SupportDebugProperty);
        }

        public static void SetSupportDebug(DependencyObject element, bool value)
        {
            element.SetValue(SupportDebugProperty, value);
        }
    }

    /// <summary>
    /// 策略管理：列出设置所选引擎（StrategyEngineManager 的默认引擎）的策略，在该引擎上回测所选策略，
    /// 回测日志显示在日志部件（PART_Log），结果（Result）显示在明细部件；下载把所选策略的代码存到用户所选的文件，
    /// 完成时发出 StrategyDownloadEvent。配置按钮与回测是否可用由宿主设定。
    /// </summary>
    public class QuaberixBacktesting : ComponentBase
    {
        private QuaberixStrategyLog log;

        static QuaberixBacktesting()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixBacktesting), new FrameworkPropertyMetadata(typeof(QuaberixBacktesting)));
        }

        public bool DisplayConfigButton { get; set; } = true;
        public bool SupportBackTesting { get; set; } = true;

        public event EventHandler<StrategyDownloadResult> StrategyDownloadEvent;

        /// <summary>引擎的策略</summary>
        public ObservableCollection<StrategyInfo> Strategies { get; } = new ObservableCollection<StrategyInfo>();

        public StrategyInfo SelectedStrategy
        {
            get { return GetValue(() => SelectedStrategy); }
            set { SetValue(() => SelectedStrategy, value); }
        }

        /// <summary>最近一次回测的结果</summary>
        public ResultMessage Result
        {
            get { return GetValue(() => Result); }
            set { SetValue(() => Result, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            log = GetTemplateChild("PART_Log") as QuaberixStrategyLog;
            var start = GetTemplateChild("PART_Start") as Button;
            if (start != null) start.Click += (s, e) => StartBacktest();
            var download = GetTemplateChild("PART_Download") as Button;
            if (download != null) download.Click += (s, e) => DownloadStrategy();
            Strategies.Clear();
            foreach (var strategy in StrategyEngineManager.GetDefaultManager()?.GetStrategies() ?? Enumerable.Empty<StrategyInfo>())
            {
                Strategies.Add(strategy);
            }
        }

        private void StartBacktest()
        {
            var engine = StrategyEngineManager.GetDefaultEngine();
            if (engine == null || engine.IsRunning || SelectedStrategy == null || !SupportBackTesting) return;
            engine.MessageEvent -= OnMessages;
            engine.MessageEvent += OnMessages;
            engine.ResultEvent -= OnResult;
            engine.ResultEvent += OnResult;
            engine.StartBacktest(SelectedStrategy);
        }

        private void OnMessages(object sender, List<IMessage> messages)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var line in messages.OfType<LogMessage>())
                {
                    log?.LoadAddedLogDetail(line.Time.ToString("HH:mm:ss") + " " + line.Message);
                }
            }));
        }

        private void OnResult(object sender, ResultMessage result)
        {
            Dispatcher.BeginInvoke(new Action(() => Result = result));
        }

        private void DownloadStrategy()
        {
            var strategy = SelectedStrategy;
            if (strategy == null) return;
            var dialog = new SaveFileDialog { FileName = strategy.StrategyName + ".py", Filter = "Python|*.py" };
            if (dialog.ShowDialog() != true) return;
            var result = new StrategyDownloadResult { StrategyName = strategy.StrategyName, Path = dialog.FileName };
            try
            {
                File.WriteAllText(dialog.FileName, strategy.StrategyContent ?? string.Empty);
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.ErrorMsg = ex.Message;
            }
            StrategyDownloadEvent?.Invoke(this, result);
        }
    }

    /// <summary>新建策略窗口：输入策略名，确定后 DialogResult 为 true。</summary>
    public class AddStrategyWindow : Window
    {
        private readonly TextBox nameBox = new TextBox();

        public AddStrategyWindow(string strategyName, StrategyOperateType operateType)
        {
            OperateType = operateType;
            nameBox.Text = strategyName;
            var ok = new Button { Content = "确定", IsDefault = true };
            ok.Click += (s, e) => DialogResult = !string.IsNullOrWhiteSpace(nameBox.Text);
            var panel = new StackPanel();
            panel.Children.Add(nameBox);
            panel.Children.Add(ok);
            Content = panel;
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        public StrategyOperateType OperateType { get; private set; }

        public string StrategyName
        {
            get { return nameBox.Text; }
        }
    }
}
