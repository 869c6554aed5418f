namespace Bribebex.PTrade.Quantization.Views
{
    using DevExpress.Xpf.Grid;
    using System.Windows.Controls;
    
    using Bribebex.WPF.Controls;

    /// <summary>
    ///     查询策略超市-输入策略名 用户控件
    /// </summary>
    public partial class QueryStrategyMallHistoryView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryStrategyMallHistoryView" /> class.
        /// </summary>
        public QueryStrategyMallHistoryView()
        {
            // InitializeComponent loads the XAML layout; named elements are null until it runs, so
            // nothing may touch them before this line.
            this.InitializeComponent();
        }
    }
}
