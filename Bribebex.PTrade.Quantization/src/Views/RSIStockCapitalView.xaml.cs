namespace Bribebex.PTrade.Quantization.Views
{
    using System.Windows.Controls;
    using DevExpress.Xpf.Grid;

    /// <summary>
    /// 股票资金界面
    /// </summary>
    public partial class RSIStockCapitalView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RSIStockCapitalView" /> class.
        /// </summary>
        public RSIStockCapitalView()
        {
            // Loads the capital grid layout; the view keeps no state, so data comes through
            // bindings only.
            this.InitializeComponent();
        }
    }
}
