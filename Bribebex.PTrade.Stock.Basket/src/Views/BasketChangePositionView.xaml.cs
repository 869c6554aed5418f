/*
 * Code-behind for two windows: the basket rebalancing window and the window that changes bidding
 * type in bulk. Both constructors only load their XAML. The rebalancing window also has a
 * ValueChanged handler for its numeric spinners, which puts the old value back whenever a new
 * entry falls outside the control's Minimum and Maximum.
 */
using DevExpress.Xpf.Grid;
using TORREBEX.Plus;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Basket.Views
{
    /// <summary>
    /// 组合调仓界面
    /// </summary>
    public partial class BasketChangePositionView : CWindow
    {
        #region 构造函数
        public BasketChangePositionView()
        {
            InitializeComponent();
        }
        #endregion 构造函数

        #region 控件事件响应函数---解决系统控件 输入容错问题
        private void FNumericUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal?> e)
        {
            if (sender is FNumericUpDown)
            {
                var fn = sender as FNumericUpDown;
                // With Maximum 100, typing 150 restores the previous value and marks the event
                // handled; a null NewValue compares false to both bounds and is left as entered.
                if (e.NewValue > fn.Maximum)
                {
                    fn.Value = e.OldValue;
                    e.Handled = true;
                }
                if (e.NewValue < fn.Minimum)
                {
                    fn.Value = e.OldValue;
                    e.Handled = true;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// 批量修改竞价方式界面
    /// </summary>
    public partial class SetCompoTypeView : CWindow
    {
        #region 构造

        public SetCompoTypeView()
        {

            // Only loads the XAML; this window adds no handlers or state of its own.
            InitializeComponent();

        }
        #endregion
    }
}
