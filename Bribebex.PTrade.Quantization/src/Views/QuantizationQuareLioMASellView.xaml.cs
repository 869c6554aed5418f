/*
 * Code-behind for the model's sell-order user control: it loads the XAML layout and passes
 * settings-button clicks to the sell view model.
 */
using System.Windows;
using System.Windows.Controls;

using QUABERIX.Common.Models;
using DevExpress.Xpf.Editors;


using Bribebex.PTrade.Quantization.ViewModels;

using DevExpress.Xpf.Grid;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// 模型的卖出界面
    /// </summary>
    public partial class QuantizationQuareLioMASellView : UserControl
    {
        /// <summary>
        /// 卖出界面的视图对象
        /// </summary>
        public QuantizationQuareLioMASellView()
        {
            this.InitializeComponent();
        }

        private void SettingButton_Click(object sender, RoutedEventArgs e) {
            // A hard cast throws InvalidCastException if DataContext holds another type; a null
            // DataContext makes the next call throw instead.
            var viewModel = (QuantizationQuareLioMASellViewModel)this.DataContext;
            viewModel.OnSettingCommand();
        }

    }
}
