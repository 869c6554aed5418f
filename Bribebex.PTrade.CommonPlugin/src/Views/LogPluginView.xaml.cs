/*
 * Code-behind for the log list control; its constructor only loads the layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.CommonPlugin.Views
{
    /// <summary>
    /// LogPluginView.xaml 的交互逻辑
    /// </summary>
    public partial class LogPluginView : UserControl
    {
        public LogPluginView()
        {
            InitializeComponent();
        }
    }
}
