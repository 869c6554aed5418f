namespace Bribebex.PTrade.Quantization.Views
{
    using Bribebex.WPF.Controls;

    /// <summary>
    /// 股票设置窗口
    /// </summary>
    public partial class RSIStockSettingWindowView : CWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RSIStockSettingWindowView" /> class.
        /// </summary>
        public RSIStockSettingWindowView()
        {
            // Creates the settings window content; call before showing the window so its controls
            // exist.
            this.InitializeComponent();
        }
    }
}
