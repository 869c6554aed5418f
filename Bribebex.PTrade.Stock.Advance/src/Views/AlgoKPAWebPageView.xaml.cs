/*
 * Code-behind for a WPF user control whose content comes entirely from its paired XAML markup.
 */
using System.Windows.Controls;
namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// AlgoKPAWebPageView.xaml 的交互逻辑
    /// </summary>
    public partial class AlgoKPAWebPageView : UserControl
    {
        public AlgoKPAWebPageView()
        {
            InitializeComponent();
        }
    }
}
