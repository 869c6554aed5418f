/*
 * WPF user control code-behind; its constructor only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// 融资融券资金流水查询
    /// </summary>
    public partial class QueryMarginCapitalFlowView : UserControl
    {
        public QueryMarginCapitalFlowView()
        {
            // Named XAML elements stay null until this call builds them.
            InitializeComponent();
        }
    }
}
