using System.Windows;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// 基金历史成交查询视图
    /// </summary>
    public partial class QueryFundHisDealView 
    {
        /// <summary>
        /// 初始化新实例 QueryFundHisDealView
        /// </summary>
        public QueryFundHisDealView()
        {
            // The base class comes from the XAML root UserControl. Named fields exist only after
            // this call.
            this.InitializeComponent();
        }
    }
}
