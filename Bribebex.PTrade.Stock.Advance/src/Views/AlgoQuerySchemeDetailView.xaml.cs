/*
 * WPF user control code-behind for the algo scheme detail query view; the constructor turns its
 * XAML markup into controls.
 */
using Bribebex.PTrade.Stock.Advance.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// AlgoQuerySchemeDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class AlgoQuerySchemeDetailView : UserControl
    {
        public AlgoQuerySchemeDetailView()
        {
            // Loads the generated markup for this control, so any later constructor code should
            // follow this call rather than precede it.
            InitializeComponent();
        }
    }
}
