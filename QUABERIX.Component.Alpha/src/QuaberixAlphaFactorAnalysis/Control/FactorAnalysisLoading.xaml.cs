/*
 * A progress overlay for a running factor analysis. Once a non-null Context is assigned, it
 * subscribes to the analysis service's start, progress, complete, cancel and error events. Start
 * makes the overlay visible. Complete, cancel and error hide it and reset it. Progress events
 * reach SetProgressInfo on the UI thread, which either asks the user whether to keep waiting after
 * a timeout or turns the fraction into a percentage in Value. The cancel button asks the service
 * to stop the last test model seen in a progress event.
 */
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using System;
using System.Windows;
using System.Windows.Controls;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control
{
    /// <summary>
    /// 因子分析Loading
    /// </summary>
    public partial class FactorAnalysisLoading : UserControl
    {
        /// <summary>
        /// Last model received by SetProgressInfo; the cancel button stops this model, and
        /// EndUpdate does not clear it.
        /// </summary>
        private FactorAnalysisTestModel _currentTestModel = null;
        public FactorAnalysisLoading()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 配置文件与默认样式存储
        /// </summary>
        public FactorAnalysisContext Context
        {
            get { return (FactorAnalysisContext)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }

        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.Register("Context",
                         typeof(FactorAnalysisContext),
                         typeof(FactorAnalysisLoading),
                         new PropertyMetadata(null,
                             new PropertyChangedCallback(OnContextChanged)));
        private static void OnContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null new Context is skipped, so subscriptions made for an earlier Context stay
            // attached; each non-null assignment adds a further set of handlers because
            // RegisterContext only adds.
            if (!(d is FactorAnalysisLoading hs)) return;

            if (e.NewValue == null) return;

            hs.RegisterContext();
        }

        #region Prop
        /// <summary>
        /// 当前值
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value",
                         typeof(double),
                         typeof(FactorAnalysisLoading),
                         new PropertyMetadata(0.0));

        #endregion

        private void RegisterContext()
        {

            // Complete, cancel and error handlers post their work with BeginInvoke, so the raising
            // code does not wait; only completion hides the control before resetting, though
            // EndUpdate collapses it anyway.
            Context.FactorAnalysisService.FactorAnalysisCompleteEventHandler += (s, e) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Visibility = Visibility.Collapsed;
                    EndUpdate();
                }));

            };
            Context.FactorAnalysisService.FactorAnalysisCancleEventHandler += (s, e) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    EndUpdate();
                }));
            };
            Context.FactorAnalysisService.FactorAnalysisErrorEventHandler += (s, e) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    EndUpdate();
                }));
            };
            Context.FactorAnalysisService.FactorAnalysisStartEventHandler += (s, e) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Visibility = Visibility.Visible;
                }));
            };
            Context.FactorAnalysisService.StockProgressUpdateEventHandler += (s, e) =>
            {
                // Progress uses the synchronous Invoke, so the raising code waits until
                // SetProgressInfo returns, including any timeout dialog, and sees the Cancel flag
                // it wrote.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    SetProgressInfo(s, e);
                }));
            };
        }

        #region Function
        /// <summary>
        /// 设置进度条
        /// </summary>
        /// <param name="backTestProgress"></param>
        public void SetProgressInfo(object testModel, BackTestProgress backTestProgress)
        {
            // A null model or progress is ignored; a sender of another type also leaves
            // _currentTestModel null, which disables the cancel button's stop call.
            if (backTestProgress == null || testModel == null)
                return;
            _currentTestModel = testModel as FactorAnalysisTestModel;
            if (_currentTestModel == null)
                return;
            if (backTestProgress.IsTimeOut)
            {
                // Show returns a nullable bool; only an explicit false requests cancellation,
                // while true or null keeps waiting.
                bool? rest = Context.MessageBox.Show(Common.MessageBox.AlphaMessageType.Warn, "提示", "服务器正忙，是否继续等待？", Window.GetWindow(this), MessageBoxButton.OKCancel);
                if (rest == false)
                    backTestProgress.Cancel = true;
                else
                    backTestProgress.Cancel = false;
            }
            else
            {
                // Only fractions in [0, 1) count as running; 1 or more, or a negative value, ends
                // the display and resets Value.
                if (backTestProgress.SpeedOfProgress >= 1 || backTestProgress.SpeedOfProgress < 0)
                {
                    EndUpdate();
                }
                else
                {
                    StartUpdate();
                    // For example, 0.123456 rounds to 0.1235, times 100 gives 12.35, and the int
                    // cast stores 12, so Value holds whole percentages.
                    Value = (int)(Math.Round(backTestProgress.SpeedOfProgress, 4) * 100);
                }
            }
        }

        public void ClearData()
        {
            EndUpdate();
        }

        /// <summary>
        /// 取消回测
        /// </summary>
        private async void CancelBacktest(FactorAnalysisTestModel result)
        {
            if (_currentTestModel == null)
                return;

            // The overlay hides only when the stop succeeds; on failure it stays visible and the
            // error text is shown.
            var isSucess = await Context.FactorAnalysisService.Stop(result);
            if (!isSucess.HasError)
                EndUpdate();
            else
                Context.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", isSucess.ErrorInfo);
        }
        /// <summary>
        /// 开始进度更新
        /// </summary>
        private void StartUpdate()
        {
            this.Visibility = Visibility.Visible;
            btnCancel.Visibility = Visibility.Visible;
            lab.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 结束进度更新
        /// </summary>
        private void EndUpdate()
        {
            this.Visibility = Visibility.Collapsed;
            btnCancel.Visibility = Visibility.Collapsed;
            lab.Visibility = Visibility.Collapsed;
            // Resetting Value to 0 makes the next run start from an empty bar.
            Value = 0;
        }

        #endregion

        private void HsButton_Click(object sender, RoutedEventArgs e)
        {
            CancelBacktest(_currentTestModel);
        }
    }
}
