/*
 * Code-behind for a UserControl whose sole work is loading its XAML in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// MenuQueryView.xaml 的交互逻辑
    /// </summary>
    public partial class MenuQueryView : UserControl
    {
        public MenuQueryView()
        {
            this.InitializeComponent();
        }
    }
}
