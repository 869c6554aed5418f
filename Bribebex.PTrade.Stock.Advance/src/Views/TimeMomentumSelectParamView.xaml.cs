/*
 * Code-behind for a window derived from CWindow. All its content comes from XAML, which the
 * constructor loads, and nothing more.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// TimeMomentumSelectParamView.xaml 的交互逻辑
    /// </summary>
    public partial class TimeMomentumSelectParamView : Bribebex.WPF.Controls.CWindow
    {
        public TimeMomentumSelectParamView()
        {
            InitializeComponent();
        }
    }
}
