/*
 * Code-behind for the agreement dialog, a CWindow whose constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Controls;


namespace Bribebex.PTrade.CommonPlugin.Views
{
    /// <summary>
    /// UrlNoticeView.xaml 的交互逻辑
    /// </summary>
    public partial class UrlNoticeView : CWindow
    {
        public UrlNoticeView()
        {
            InitializeComponent();
        }
    }
}
