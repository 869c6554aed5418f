/*
 * Code-behind for a UserControl whose whole behavior lives in the XAML it loads.
 */
using QUABERIX.Core;
using Bribebex.PTrade.Quantization.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// QuantizationTradeInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class QuantizationTradeInfoView : UserControl
    {
        public QuantizationTradeInfoView()
        {
            // Builds the markup's elements and applies any bindings declared there.
            InitializeComponent();
        }
    }
}
