/*
 * Derives from CWindow and, when constructed, loads the XAML layout declared for this window.
 */
using DevExpress.Xpf.Grid;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// ETFAutoArbitrageComponentView.xaml 的交互逻辑
    /// </summary>
    public partial class ETFAutoArbitrageComponentView : CWindow
    {
        public ETFAutoArbitrageComponentView()
        {
            // Later code may touch named elements only after this call.
            InitializeComponent();
        }
    }
}
