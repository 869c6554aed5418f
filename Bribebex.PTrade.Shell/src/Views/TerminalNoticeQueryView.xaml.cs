/*
 * Code-behind for a custom window; the constructor only calls InitializeComponent to build its
 * content from the paired markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Shell.Views
{
    /// <summary>
    /// TerminalNoticeQueryView.xaml 的交互逻辑
    /// </summary>
    public partial class TerminalNoticeQueryView : Bribebex.WPF.Controls.CWindow
    {
        public TerminalNoticeQueryView()
        {
            InitializeComponent();
        }
    }
}
