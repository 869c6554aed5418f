/*
 * Window code-behind whose only work here is building its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Basket.Views
{
    /// <summary>
    /// AddAlgorithmicView.xaml 的交互逻辑
    /// </summary>
    public partial class AddAlgorithmicView : CWindow
    {
        public AddAlgorithmicView()
        {
            // Loads the XAML markup and creates its named elements.
            InitializeComponent();
        }
    }
}
