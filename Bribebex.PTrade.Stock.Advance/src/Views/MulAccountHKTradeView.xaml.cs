/*
 * Code-behind for the MulAccountHKTradeView user control; its content is declared in XAML and
 * loaded on construction.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// MulAccountHKTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class MulAccountHKTradeView : UserControl
    {
        /// <summary>
        /// .ctor
        /// </summary>
        public MulAccountHKTradeView()
        {
            // Loads the XAML content; without it the control renders nothing.
            InitializeComponent();
        }
    }
}
