/*
 * Code-behind for a CWindow; construction builds the visual tree described in the matching XAML
 * file.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// GridStrategyParameterView.xaml 的交互逻辑
    /// </summary>
    public partial class GridStrategyParameterView : CWindow
    {
        public GridStrategyParameterView()
        {
            // Creates the elements declared in the markup.
            InitializeComponent();
        }
    }
}
