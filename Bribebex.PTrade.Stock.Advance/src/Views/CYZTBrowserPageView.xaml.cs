/*
 * User control code-behind; its visible content is declared in the matching XAML file.
 */
using System.Windows;
using System.Windows.Controls;


namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// CYZTBrowserPageView.xaml 的交互逻辑
    /// </summary>
    public partial class CYZTBrowserPageView : UserControl
    {
        public CYZTBrowserPageView()
        {
            // Without this call the control shows nothing.
            InitializeComponent();
        }
    }
}
