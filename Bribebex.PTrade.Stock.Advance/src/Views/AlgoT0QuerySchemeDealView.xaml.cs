/*
 * WPF user control code-behind whose only logic is loading its layout from the paired XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// AlgoT0QuerySchemeDealView.xaml 的交互逻辑
    /// </summary>
    public partial class AlgoT0QuerySchemeDealView : UserControl
    {
        public AlgoT0QuerySchemeDealView()
        {
            // Builds the element tree from the markup.
            InitializeComponent();
        }
    }
}
