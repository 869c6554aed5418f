/*
 * Code-behind for the model settings user control; it adds no logic beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// 模型的设置界面
    /// </summary>
    public partial class QuantizationSettingView : UserControl
    {
        /// <summary>
        /// 设置界面的视图对象
        /// </summary>
        public QuantizationSettingView()
        {
            // Creates the settings panel's XAML-declared children.
            this.InitializeComponent();
        }
    }
}
