/*
 * Gives the code-behind for the basket trade view. Its only logic keeps each FNumericUpDown inside
 * its Minimum and Maximum by undoing any out-of-range change.
 */
using DevExpress.Xpf.Grid;
using TORREBEX.Plus;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Bribebex.PTrade.Stock.Basket.Views
{
    /// <summary>
    /// BasketTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class BasketTradeView : UserControl
    {
        public BasketTradeView()
        {
            InitializeComponent();
        }

        private void FNumericUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Decimal?> e)
        {
            if (sender is FNumericUpDown)
            {
                var me = sender as FNumericUpDown;
                // Example: with Maximum 100, a new value of 150 resets Value to the old value and
                // marks the event handled. A null NewValue compares false, so it is kept.
                if (e.NewValue > me.Maximum) // 大于最大
                {
                    me.Value = e.OldValue;
                    e.Handled = true;
                }

                if (e.NewValue < me.Minimum) // 小于最小
                {
                    me.Value = e.OldValue;
                    e.Handled = true;
                }
            }
        }
    }
}
