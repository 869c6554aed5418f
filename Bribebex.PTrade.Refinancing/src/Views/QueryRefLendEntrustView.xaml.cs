/*
 * Code-behind for a WPF user control with no logic beyond the constructor building the controls
 * its paired XAML declares.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Refinancing.Views
{
    /// <summary>
    /// 融出委托明细
    /// </summary>
    public partial class QueryRefLendEntrustView : UserControl
    {
        public QueryRefLendEntrustView()
        {
            InitializeComponent();
        }
    }
}
