/*
 * Code-behind for a window built on CWindow and laid out in XAML. Construction only loads the
 * markup, with no further behaviour here.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// ReverseRepoDetialView.xaml 的交互逻辑
    /// </summary>
    public partial class ReverseRepoDetialView : Bribebex.WPF.Controls.CWindow
    {
        public ReverseRepoDetialView()
        {
            InitializeComponent();
        }
    }
}
