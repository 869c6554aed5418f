/*
 * Code-behind for the MulAccountSecuptTradeView user control; its content is declared in XAML and
 * loaded when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// MulAccountSecuptTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class MulAccountSecuptTradeView : UserControl
    {
        /// <summary>
        /// .ctor
        /// </summary>
        public MulAccountSecuptTradeView()
        {
            // Loads the XAML content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
