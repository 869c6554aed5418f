namespace Bribebex.PTrade.Quantization.Views
{
    using System.Windows.Controls;
    using DevExpress.Xpf.Grid;

    /// <summary>
    ///     查询策略超市 - 策略参数
    /// </summary>
    public partial class QueryStrategyMallParamsView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryStrategyMallParamsView" /> class.
        /// </summary>
        public QueryStrategyMallParamsView()
        {
            // Loads the parameter grid defined in XAML; no code-behind logic exists, so all
            // behaviour comes from bindings.
            this.InitializeComponent();
        }
    }
}
