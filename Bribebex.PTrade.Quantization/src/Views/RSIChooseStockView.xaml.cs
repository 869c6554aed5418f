namespace Bribebex.PTrade.Quantization.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// 设置选股界面
    /// </summary>
    public partial class RSIChooseStockView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RSIChooseStockView" /> class.
        /// </summary>
        public RSIChooseStockView()
        {
            // Creates the stock-picking settings layout; everything the view does is declared in
            // its XAML.
            this.InitializeComponent();
        }
    }
}
