/*
 * User control for basket parameters. Its code-behind rejects out-of-range values in
 * FNumericUpDown editors by restoring the previous value.
 */
using System.Windows;
using System.Windows.Controls;

using TORREBEX.WPF;

namespace Bribebex.PTrade.Stock.Basket.Views
{
    /// <summary>
    /// BasketParmSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class BasketParmSettingView : UserControl
    {
        #region Constructors

        public BasketParmSettingView()
        {
            InitializeComponent();
        }
        #endregion
        
        /// <summary>
        /// Handles a decimal? value change. Only FNumericUpDown senders are checked; other senders
        /// are ignored.
        /// </summary>
        void numericUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal?> e)
        {
            if (sender is TORREBEX.Plus.FNumericUpDown)
            {
                TORREBEX.Plus.FNumericUpDown numericUpDown = sender as TORREBEX.Plus.FNumericUpDown;

                // Example: with Maximum 100, entering 150 sets Value back to the old value, say
                // 80, and marks the event handled. A null NewValue compares false here and below,
                // so it is kept.
                if (e.NewValue > numericUpDown.Maximum)
                {
                    numericUpDown.Value = e.OldValue;
                    e.Handled = true;
                }

                if (e.NewValue < numericUpDown.Minimum)
                {
                    numericUpDown.Value = e.OldValue;
                    e.Handled = true;
                }
            }
        }
    }
}
