/*
 * Code-behind for a user control whose layout lives in XAML. The constructor only loads that
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// SwerveTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class SwerveTradeView : UserControl
    {
        public SwerveTradeView()
        {
            InitializeComponent();
        }
    }
}
