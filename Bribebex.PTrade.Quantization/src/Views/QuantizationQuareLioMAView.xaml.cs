/*
 * Code-behind for the model panel user control; building it only loads the layout declared in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;


using DevExpress.Xpf.Editors;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// 模型界面
    /// </summary>
    public partial class QuantizationQuareLioMAView : UserControl
    {
        /// <summary>
        /// 模型界面的视图对象
        /// </summary>
        public QuantizationQuareLioMAView()
        {
            // Creates the XAML-declared child elements.
            this.InitializeComponent();
        }
    }
}
