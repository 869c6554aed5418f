/*
 * WPF code-behind that only loads its markup and holds no fields or handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Bribebex.PTrade.DayTrade.Views
{
    /// <summary>
    /// PT-EntrustQryView.xaml 的交互逻辑
    /// </summary>
    public partial class DayTradeEntrustQryView
    {
        public DayTradeEntrustQryView()
        {
            // Loads the XAML that defines the view's content.
            InitializeComponent();
        }
    }
}
