/*
 * Code-behind for a CWindow-based window that only builds its XAML-declared content.
 */
using QUABERIX.Core;
using Bribebex.WPF.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// AddQuantizationTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class AddQuantizationTradeView : CWindow
    {
        public AddQuantizationTradeView()
        {
            // Loads the paired XAML markup into this window instance.
            InitializeComponent();
        }
    }
}
