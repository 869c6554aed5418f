/*
 * Code-behind for a CWindow; everything it shows is declared in the paired XAML markup.
 */
using Bribebex.WPF.Controls;
using System.Windows.Controls;

namespace Bribebex.PTrade.SystemSetting.Views
{
    /// <summary>
    /// QtDownloadLogView.xaml 的交互逻辑
    /// </summary>
    public partial class QtDownloadLogView : Bribebex.WPF.Controls.CWindow
    {
        public QtDownloadLogView()
        {
            // Builds the XAML-defined content of the window.
            InitializeComponent();
        }
    }
}
