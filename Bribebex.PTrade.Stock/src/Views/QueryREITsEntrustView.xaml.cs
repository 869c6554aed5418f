/*
 * Code-behind for a WPF user control whose only work is loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;


namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// REITs委托查询
    /// </summary>
    public partial class QueryREITsEntrustView : UserControl
    {
        public QueryREITsEntrustView()
        {
            // Builds the visual tree from the matching XAML markup.
            InitializeComponent();
        }
    }
}
