/*
 * WPF UserControl code-behind with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Account.Views
{
    /// <summary>
    /// QueryHisBankTransferFlowView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryHisBankTransferFlowView : UserControl
    {
        public QueryHisBankTransferFlowView()
        {
            // Creates the XAML-declared elements and assigns their named fields.
            InitializeComponent();
        }
    }
}
