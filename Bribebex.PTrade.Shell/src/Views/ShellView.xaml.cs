/*
 * Code-behind for the main custom window: it restores its size once loaded, saves its size while
 * closing, and passes menu activation through to the menu element declared in its markup.
 */
using Bribebex.PTrade.Core;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Bribebex.PTrade.Shell.Views
{
    /// <summary>
    /// ShellView.xaml 的交互逻辑
    /// </summary>
    public partial class ShellView : Bribebex.WPF.Controls.CWindow
    {
        public ShellView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes the id unchanged to the menu element; nothing is checked here.
        /// </summary>
        public void ActiveMenu(string id)
        {
            MenuControl.ActiveMenu(id);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowPositionHelper.SetSize(this);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
	        WindowPositionHelper.SaveSize(this);
        }
    }
}
