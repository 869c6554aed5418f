/*
 * Code-behind for a window built on the CWindow base type, with its content declared in XAML.
 */
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// AlgoSchemeOrderView.xaml 的交互逻辑
    /// </summary>
    public partial class AlgoSchemeOrderView : CWindow
    {
        public AlgoSchemeOrderView()
        {
            // Loads the window's markup before it is shown.
            InitializeComponent();
        }
    }
}
