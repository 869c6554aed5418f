/*
 * Code-behind for a custom window whose constructor only loads the content declared in its paired
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Shell.Views
{
    /// <summary>
    /// AppVersionView.xaml 的交互逻辑
    /// </summary>
    public partial class AppVersionView : Bribebex.WPF.Controls.CWindow
    {
        public AppVersionView()
        {
            InitializeComponent();
        }
    }
}
