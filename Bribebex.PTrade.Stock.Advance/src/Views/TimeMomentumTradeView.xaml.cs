/*
 * Code-behind for a user control defined in XAML. Construction only loads the markup, and no logic
 * is added here.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// TimeMomentumTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class TimeMomentumTradeView : UserControl
    {
        public TimeMomentumTradeView()
        {
            InitializeComponent();
        }
    }
}
