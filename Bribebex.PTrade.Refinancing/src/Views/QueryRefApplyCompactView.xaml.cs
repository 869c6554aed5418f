/*
 * Code-behind for a XAML view whose constructor only builds the controls declared in its markup.
 */
namespace Bribebex.PTrade.Refinancing.Views
{
    /// <summary>
    /// 融资申请合约明细
    /// </summary>
    public partial class QueryRefApplyCompactView
    {
        public QueryRefApplyCompactView()
        {
            InitializeComponent();
        }
    }
}
