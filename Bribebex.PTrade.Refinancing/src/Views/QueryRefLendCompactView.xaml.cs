/*
 * Code-behind for a WPF user control; construction only calls InitializeComponent to build the
 * controls declared in the paired XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Refinancing.Views
{
    /// <summary>
    /// 融出合约
    /// </summary>
    public partial class QueryRefLendCompactView : UserControl
    {
        public QueryRefLendCompactView()
        {
            InitializeComponent();
        }
    }
}
