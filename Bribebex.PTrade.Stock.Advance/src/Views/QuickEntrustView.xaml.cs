/*
 * Code-behind for a user control laid out in XAML. The constructor only loads that markup and adds
 * no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// QuickEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class QuickEntrustView : UserControl
    {
        public QuickEntrustView()
        {
            InitializeComponent();
        }
    }
}
