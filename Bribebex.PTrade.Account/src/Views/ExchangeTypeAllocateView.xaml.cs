/*
 * Code-behind for a window deriving from CWindow; construction only loads its XAML, so the layout
 * comes from that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Account.Views
{
    /// <summary>
    /// ExchangeTypeAllocateView.xaml 的交互逻辑
    /// </summary>
    public partial class ExchangeTypeAllocateView : Bribebex.WPF.Controls.CWindow
    {
        public ExchangeTypeAllocateView()
        {
            InitializeComponent();
        }
    }
}
