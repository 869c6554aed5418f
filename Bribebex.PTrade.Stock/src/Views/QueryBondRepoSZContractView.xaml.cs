/*
 * WPF code-behind whose only job is to build the control declared in its XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// QueryBondRepoSZContractView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryBondRepoSZContractView : UserControl
    {
        public QueryBondRepoSZContractView()
        {
            // Parses and connects the XAML markup; later constructor code could use named
            // elements.
            InitializeComponent();
        }
    }
}
