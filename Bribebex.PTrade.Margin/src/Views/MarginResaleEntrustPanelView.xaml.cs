/*
 * UserControl code-behind that adds no members beyond its constructor; its layout and bindings
 * come from the XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// MarginResaleEntrustPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class MarginResaleEntrustPanelView : UserControl
    {
        /// <summary>
        /// 初始化<see cref="MarginResaleEntrustPanelView"/>类的新实例。
        /// </summary>
        public MarginResaleEntrustPanelView()
        {
            // Must stay first in the constructor, because the control's elements only exist after
            // it runs.
            InitializeComponent();
        }
    }
}
