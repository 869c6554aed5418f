namespace Bribebex.PTrade.Quantization.Views
{
    using Bribebex.WPF.Controls;

    /// <summary>
    ///     开启量化交易 - 输入交易名称
    /// </summary>
    public partial class ReQuantizationTradeNameView : CWindow
    {
        /// <summary>
        /// 新建
        /// </summary>
        public ReQuantizationTradeNameView()
        {
            // Builds the trade-name dialog from XAML; the window has no state of its own beyond
            // what the markup binds.
            this.InitializeComponent();
        }
    }
}
