/*
 * Code-behind for a WPF user control whose content is all declared in XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// AlgoSchemeDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class AlgoSchemeDetailView : UserControl
    { 
        public AlgoSchemeDetailView()
        {
            // Loads that markup; without it the control stays empty.
            InitializeComponent();
        }
    }
}
