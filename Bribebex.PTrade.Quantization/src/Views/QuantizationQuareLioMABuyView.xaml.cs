/*
 * Code-behind for the model's buy-order user control; its constructor only loads the XAML layout
 * and holds no other logic.
 */
using System.Windows;
using System.Windows.Controls;


using DevExpress.Xpf.Editors;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// 模型的买入报单界面
    /// </summary>
    public partial class QuantizationQuareLioMABuyView : UserControl
    {
        /// <summary>
        /// 买入报单的视图对象
        /// </summary>
        public QuantizationQuareLioMABuyView()
        {
            // Builds the XAML-declared element tree; named elements are null before this call.
            this.InitializeComponent();
        }
    }
}
