/*
 * Code-behind for a custom window; the constructor only calls InitializeComponent to build the
 * content declared in markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Shell.Views
{
    /// <summary>
    /// MultiAccountManageView.xaml 的交互逻辑
    /// </summary>
    public partial class MultiAccountManageView : Bribebex.WPF.Controls.CWindow
    {
        public MultiAccountManageView()
        {
            InitializeComponent();
        }

    }
}
