/*
 * Window code-behind built on CWindow that adds no logic of its own; its content comes entirely
 * from the paired XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// MarginQuotaAdjustConfirmView.xaml 的交互逻辑
    /// </summary>
    public partial class MarginQuotaAdjustConfirmView : WPF.Controls.CWindow
    {
        /// <summary>
        /// 初始化<see cref="MarginQuotaAdjustConfirmView"/>类的新实例。
        /// </summary>
        public MarginQuotaAdjustConfirmView()
        {
            // Builds the element tree from the XAML; named elements stay unset until this call
            // finishes.
            InitializeComponent();
        }
    }
}
