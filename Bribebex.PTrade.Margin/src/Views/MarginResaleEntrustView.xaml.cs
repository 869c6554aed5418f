/*
 * UserControl code-behind with only a constructor; everything the control shows is declared in the
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// MarginResaleEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class MarginResaleEntrustView : UserControl
    {
        /// <summary>
        /// 初始化<see cref="MarginResaleEntrustView"/>类的新实例。
        /// </summary>
        public MarginResaleEntrustView()
        {
            // Creates the child elements declared in the XAML; without it the control renders
            // empty.
            InitializeComponent();
        }
    }
}
