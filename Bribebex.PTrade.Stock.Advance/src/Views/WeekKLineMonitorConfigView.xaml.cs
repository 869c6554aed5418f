/*
 * Code-behind for a CWindow-based window with all layout in XAML.
 */
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// WeekKLineMonitorConfigView.xaml 的交互逻辑
    /// </summary>
    public partial class WeekKLineMonitorConfigView : CWindow
    {
        public WeekKLineMonitorConfigView()
        {
            // Creates and wires the elements declared in the XAML.
            InitializeComponent();
        }
    }
}
