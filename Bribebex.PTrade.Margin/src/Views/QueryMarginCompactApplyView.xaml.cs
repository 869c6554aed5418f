/*
 * Code-behind for a WPF user control whose content comes from its XAML.
 */
using System.Windows.Controls;
using DevExpress.Xpf.Grid;

namespace Bribebex.PTrade.Margin.Views
{
    public partial class QueryMarginCompactApplyView : UserControl
    {
        public QueryMarginCompactApplyView()
        {
            // Builds the XAML-defined visual tree before use.
            this.InitializeComponent();
        }
    }
}
