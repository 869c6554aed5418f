namespace Bribebex.PTrade.Quantization.Views
{
    using System.Windows.Controls;
    using DevExpress.Xpf.Grid;

    /// <summary>
    /// 自选股界面
    /// </summary>
    public partial class RSIOptionalStockView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RSIOptionalStockView" /> class.
        /// </summary>
        public RSIOptionalStockView()
        {
            // Builds the watchlist grid from XAML; any grid handlers declared in markup are
            // attached here.
            this.InitializeComponent();
        }
    }
}
