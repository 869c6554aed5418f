/*
 * Code-behind for the browser window, a CWindow whose constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.CommonPlugin.Views
{
    /// <summary>
    /// UrlWebView.xaml 的交互逻辑
    /// </summary>
    public partial class UrlWebView : CWindow
    {
        public UrlWebView()
        {
            InitializeComponent();
        }
    }
}
