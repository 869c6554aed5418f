/*
 * Code-behind for a WPF user control that only loads its XAML-defined content when it is
 * constructed.
 */
using System.Windows.Controls;
namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// AlgoT0QuerySchemeDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class AlgoT0QuerySchemeDetailView : UserControl
    {
        public AlgoT0QuerySchemeDetailView()
        {
            InitializeComponent();
        }
    }
}
