/*
 * Code-behind for the quantization research panel; it adds no logic beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// 量化研究面板
    /// </summary>
    public partial class QuantizationResearchView : UserControl
    {
        /// <summary>
        /// 初始化对象
        /// </summary>
        public QuantizationResearchView()
        {
            // Creates the panel's XAML-declared children.
            this.InitializeComponent();
        }
    }
}
