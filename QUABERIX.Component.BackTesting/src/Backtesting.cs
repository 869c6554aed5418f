using System;
using System.Windows;
using System.Windows.Controls;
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

    /// <summary>策略管理：配置按钮与回测是否可用，策略下载完成时发出 StrategyDownloadEvent。</summary>
    public class QuaberixBacktesting : ComponentBase
    {
        static QuaberixBacktesting()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixBacktesting), new FrameworkPropertyMetadata(typeof(QuaberixBacktesting)));
        }

        public bool DisplayConfigButton { get; set; } = true;
        public bool SupportBackTesting { get; set; } = true;

        public event EventHandler<StrategyDownloadResult> StrategyDownloadEvent;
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
