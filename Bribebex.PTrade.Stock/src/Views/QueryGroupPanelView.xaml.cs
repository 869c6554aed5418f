/*
 * Code-behind for a WPF user control, with all of its content coming from its XAML markup.
 */
using QUABERIX.Common.Models;
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// QueryGroupPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryGroupPanelView : UserControl
    {
        public QueryGroupPanelView()
        {
            // Named XAML elements stay null until this call returns.
            InitializeComponent();
        }

    }
}
