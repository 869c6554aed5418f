/*
 * Code-behind for a UserControl, defined entirely by its XAML, for embedding in a parent.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// WeekKLineMonitorView.xaml 的交互逻辑
    /// </summary>
    public partial class WeekKLineMonitorView : UserControl
    {
        public WeekKLineMonitorView()
        {
            // Loads the markup.
            InitializeComponent();
        }
    }
}
