/*
 * Code-behind for a XAML view; the constructor's one step builds the controls its markup declares.
 */
namespace Bribebex.PTrade.Refinancing.Views
{
    /// <summary>
    /// 融资申请委托明细
    /// </summary>
    public partial class QueryRefApplyEntrustView
    {
        public QueryRefApplyEntrustView()
        {
            InitializeComponent();
        }
    }
}
