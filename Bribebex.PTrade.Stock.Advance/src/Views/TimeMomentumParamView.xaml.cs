/*
 * Code-behind for a CWindow-based window defined in XAML. The constructor loads the markup and
 * adds no other logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// TimeMomentumParamView.xaml 的交互逻辑
    /// </summary>
    public partial class TimeMomentumParamView : Bribebex.WPF.Controls.CWindow
    {
        public TimeMomentumParamView()
        {
            InitializeComponent();
        }
    }
}
