/*
 * Code-behind whose constructor only loads the view's markup-defined layout.
 */
namespace Bribebex.PBOXFAST.MarketDetail.Views
{
   /// <summary>
    /// 综合排名
    /// </summary>
    public partial class ComprehensiveRankView
    {
        public ComprehensiveRankView()
        {
            InitializeComponent();
        }
    }
}
