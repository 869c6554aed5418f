/*
 * Window code-behind that only builds its content from the paired XAML.
 */
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// AlgoBasketAddView.xaml 的交互逻辑
    /// </summary>
    public partial class AlgoBasketAddView : CWindow
    {
        public AlgoBasketAddView()
        {
            // Loads the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
