/*
 * UserControl code-behind with no logic of its own; its layout is defined by the paired XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// MarginQuoteAdjustQryView.xaml 的交互逻辑
    /// </summary>
    public partial class MarginQuoteAdjustQryView : UserControl
    {
        /// <summary>
        /// 初始化<see cref="MarginQuoteAdjustQryView"/>类的新实例。
        /// </summary>
        public MarginQuoteAdjustQryView()
        {
            // Loads the XAML and connects named elements, so it must run before any of them are
            // touched.
            InitializeComponent();
        }
    }
}
