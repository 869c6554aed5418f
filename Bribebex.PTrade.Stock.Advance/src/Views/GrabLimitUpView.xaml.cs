/*
 * Code-behind for GrabLimitUpView, whose constructor only loads the content declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// GrabLimitUpView.xaml 的交互逻辑
    /// </summary>
    public partial class GrabLimitUpView
    {
        public GrabLimitUpView()
        {
            InitializeComponent();
        }
    }
}
