/*
 * WPF user control code-behind; content and layout come from the matching XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// StrategySignalView.xaml 的交互逻辑
    /// </summary>
    public partial class StrategySignalView : UserControl
    {
        public StrategySignalView()
        {
            // Loads the markup and connects its named elements.
            InitializeComponent();
        }
    }
}
