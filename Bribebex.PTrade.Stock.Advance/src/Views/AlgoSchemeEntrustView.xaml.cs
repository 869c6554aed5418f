/*
 * Code-behind for a WPF user control; its layout lives entirely in XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// AlgoSchemeEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class AlgoSchemeEntrustView : UserControl
    {
        public AlgoSchemeEntrustView()
        {
            // Builds the declared controls, so it must run first.
            InitializeComponent();
        }
    }
}
