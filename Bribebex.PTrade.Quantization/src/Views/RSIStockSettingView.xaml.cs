namespace Bribebex.PTrade.Quantization.Views
{
    using System.Windows.Controls;
    using DevExpress.Xpf.Grid;

    /// <summary>
    /// 股票设置界面
    /// </summary>
    public partial class RSIStockSettingView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RSIStockSettingView" /> class.
        /// </summary>
        public RSIStockSettingView()
        {
            // Builds the settings grid from XAML; the view adds no behaviour beyond its markup.
            this.InitializeComponent();
        }
    }
}
