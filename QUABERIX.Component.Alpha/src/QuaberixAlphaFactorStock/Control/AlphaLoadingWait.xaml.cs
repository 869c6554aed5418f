/*
 * Progress overlay for a running backtest, driven from outside through SetProgressInfo. Each call
 * records the current result, then acts on the progress. On a timeout it asks the user whether to
 * keep waiting and writes the answer into the progress object's Cancel flag. Otherwise it updates
 * the percentage shown through Value. Progress outside 0 to below 1 hides the cancel button and
 * duration label and resets Value to 0, as ClearData also does. AlphaContext must be set before a
 * timeout arrives or the cancel button is used, since both go through it.
 */
using TORREBEX.WPF.Controls;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Control
{
    /// <summary>
    /// AlphaLoadingWait.xaml 的交互逻辑
    /// </summary>
    public partial class AlphaLoadingWait : UserControl
    {
        /// <summary>
        /// Bindable progress percentage, defaulting to 0.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(AlphaLoadingWait), new PropertyMetadata(0D));

        public AlphaLoadingWait()
        {
            InitializeComponent();
        }

        //此变量不能朝外外露，回测结果数据对象
        BackTestResult _currentBacktestResult = null; 
        public AlphaContext AlphaContext { get; set; }

        public double Value
        {
            get { return (double)GetValue(AlphaLoadingWait.ValueProperty); }
            set { SetValue(AlphaLoadingWait.ValueProperty, value); }
        }

        public void SetProgressInfo(Object backtestResult,BackTestProgress backTestProgress)
        {
            // A null argument leaves everything unchanged. A result of another type clears the
            // stored result and returns.
            if (backTestProgress == null || backtestResult == null) return;
            _currentBacktestResult = backtestResult as BackTestResult;
            if (_currentBacktestResult == null) return;
            if (backTestProgress.IsTimeOut)
            {
                //服务器超时，询问用户是否继续等待
                var r = this.AlphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Warn, "提示", "服务器正忙，是否继续等待？", Window.GetWindow(this), MessageBoxButton.OKCancel);
                // Only a false answer sets Cancel; any other result lets the backtest keep
                // waiting.
                if (r == false)
                {
                    backTestProgress.Cancel = true;
                }
                else
                {
                    backTestProgress.Cancel = false;
                }
            }
            else
            {
                if (backTestProgress.SpeedOfProgress >= 1 || backTestProgress.SpeedOfProgress < 0)
                {
                    EndUpdate();
                }
                else
                {
                    StartUpdate();
                    // Rounds to four places, then scales and truncates to a whole percent: 0.56789
                    // becomes 0.5679, then 56.79, then 56. Only values in [0, 1) get here, so
                    // Value stays between 0 and 99.
                    Value = (int)(Math.Round(backTestProgress.SpeedOfProgress, 4) * 100);
                }
            }
        }

        /// <summary>
        /// 清空加载数据
        /// </summary>
        public void ClearData()
        {
            EndUpdate();
        }
        /// <summary>
        /// 取消回测
        /// </summary>
        private async void CancelBacktest(QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity.BackTestResult result)
        {
            if (_currentBacktestResult == null) return;
            // The overlay is hidden only when Stop reports success; otherwise it stays visible.
            bool isSucess = await this.AlphaContext.BackTestService.Stop(result);
            if (isSucess) EndUpdate();
        }

        private void StartUpdate()
        {
            this.btnCancel.Visibility = Visibility.Visible; //取消回测按钮
            this.lab.Visibility = Visibility.Visible; //回测时长
        }
        private void EndUpdate()
        {
            this.btnCancel.Visibility = Visibility.Collapsed; //取消回测按钮
            this.lab.Visibility = Visibility.Collapsed; //回测时长
            // Resetting Value lets the next run start its display from 0.
            Value = 0;
        }

        private void HsButton_Click(object sender, RoutedEventArgs e)
        {
            CancelBacktest(_currentBacktestResult); //取消回测
        }
    }
}
