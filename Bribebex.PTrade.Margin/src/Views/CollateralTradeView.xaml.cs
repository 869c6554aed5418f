/*
 * Partial XAML view; its only code is the constructor calling InitializeComponent to build
 * controls.
 */
namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// 担保品交易
    /// </summary>
    public partial class CollateralTradeView
    {
        #region 构造函数
        public CollateralTradeView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
