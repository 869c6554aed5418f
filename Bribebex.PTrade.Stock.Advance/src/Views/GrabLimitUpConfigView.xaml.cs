/*
 * Code-behind for GrabLimitUpConfigView, with no logic of its own beyond building its XAML
 * content.
 */
using Bribebex.WPF.Controls;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// GrabLimitUpConfigView.xaml 的交互逻辑
    /// </summary>
    public partial class GrabLimitUpConfigView
    {
        public GrabLimitUpConfigView()
        {
            InitializeComponent();
        }
    }
}
