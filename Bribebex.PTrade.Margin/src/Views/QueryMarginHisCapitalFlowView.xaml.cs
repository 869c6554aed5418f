// 
//  ==============================================
//  功能描述 : 融资融券历史资金流水页面
//  ==============================================
// 

using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// QueryMarginHisCapitalFlowView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryMarginHisCapitalFlowView : UserControl {

        /// <summary>
        /// Creates the margin historical capital flow view from its XAML layout.
        /// </summary>
        public QueryMarginHisCapitalFlowView() {
                // Named controls from the XAML exist only after InitializeComponent runs.
                InitializeComponent();
        }
    }
}
