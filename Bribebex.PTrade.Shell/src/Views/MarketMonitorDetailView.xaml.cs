/*
 * Code-behind for a CWindow; the constructor only calls InitializeComponent to build the
 * XAML-declared content, and no other members are defined.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Shell.Views
{
    /// <summary>
    /// MarketMonitorDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class MarketMonitorDetailView : CWindow
    {
        public MarketMonitorDetailView()
        {
            InitializeComponent();
        }
    }
}
