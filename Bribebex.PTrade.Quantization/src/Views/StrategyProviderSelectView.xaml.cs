/*
 * Code-behind that only loads the window's XAML-defined content through InitializeComponent; it
 * adds no behaviour of its own.
 */
namespace Bribebex.PTrade.Quantization.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using Bribebex.PTrade.Quantization.ViewModels;

    /// <summary>
    /// StrategyProviderSelectView.xaml 的交互逻辑
    /// </summary>
    public partial class StrategyProviderSelectView : Bribebex.WPF.Controls.CWindow
    {
        public StrategyProviderSelectView()
        {
            InitializeComponent();
        }


    }
}
