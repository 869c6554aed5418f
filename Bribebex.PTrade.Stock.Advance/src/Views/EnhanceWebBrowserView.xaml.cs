/*
 * Code-behind for the EnhanceWebBrowserView user control; its content is declared in XAML and is
 * loaded when the control is constructed.
 */
using TORREBEX.WPF.WebBrowser;
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// EnhanceWebBrowserView.xaml 的交互逻辑
    /// </summary>
    public partial class EnhanceWebBrowserView : UserControl
    {
        /// <summary>
        /// .ctor
        /// </summary>
        public EnhanceWebBrowserView()
        {
            // Loads the XAML content, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
