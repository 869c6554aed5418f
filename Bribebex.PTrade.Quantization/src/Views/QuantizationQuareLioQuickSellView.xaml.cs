/*
 * Code-behind for the quick-sell window; it derives from CWindow rather than UserControl, and its
 * constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

using Bribebex.WPF.Controls;

using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;


namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// 量化快速卖出界面
    /// </summary>
    public partial class QuantizationQuareLioQuickSellView : CWindow
    {
        /// <summary>
        /// 快速卖出窗口
        /// </summary>
        public QuantizationQuareLioQuickSellView()
        {
            // Must run before any named XAML element is used.
            this.InitializeComponent();
        }
    }
}
