using System.Windows;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// ETF委托查询视图
    /// </summary>
    public partial class QueryETFEntrustView 
    {
        /// <summary>
        /// 初始化新实例 QueryETFEntrustView
        /// </summary>
        public QueryETFEntrustView()
        {
            // Builds all three grids declared in the XAML. They share one cell, and each is
            // created here whichever one is shown.
            this.InitializeComponent();
        }
    }
}
