/*
 * WPF code-behind whose constructor only loads the markup, with no other state.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.DayTrade.Views
{
    /// <summary>
    /// PT-InComeSummaryView.xaml 的交互逻辑
    /// </summary>
    public partial class DayTradeInComeSummaryView
    {
        public DayTradeInComeSummaryView()
        {
            // Creates the markup-declared elements; they are unavailable until this returns.
            InitializeComponent();
        }
    }
}
