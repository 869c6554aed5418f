/*
 * WPF user-control code-behind whose constructor only loads the layout declared in its paired
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// 查询信用账户交易委托
    /// </summary>
    public partial class QueryMarginEntrustView:UserControl
    {
        public QueryMarginEntrustView()
        {
            // Named XAML elements stay null until this call builds them.
            InitializeComponent();
        }

    }
}
