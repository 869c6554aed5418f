namespace Bribebex.PTrade.Quantization.Views
{
    using System.Windows.Controls;
    using DevExpress.Xpf.Grid;

    /// <summary>
    /// 策略池界面
    /// </summary>
    public partial class RSIStockPoolView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RSIStockPoolView" /> class.
        /// </summary>
        public RSIStockPoolView()
        {
            // Loads the stock pool grid from XAML; named elements exist only after this line.
            this.InitializeComponent();
        }
    }
}
