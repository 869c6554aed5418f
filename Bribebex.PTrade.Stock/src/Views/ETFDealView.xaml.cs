using System.Windows;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// ETF成交查询视图
    /// </summary>
    public partial class QueryETFDealView
    {
        /// <summary>
        /// 初始化新实例 QueryETFDealView
        /// </summary>
        public QueryETFDealView()
        {
            // The base class comes from the XAML root UserControl, because this partial declares
            // none.
            this.InitializeComponent();
        }
    }
}
