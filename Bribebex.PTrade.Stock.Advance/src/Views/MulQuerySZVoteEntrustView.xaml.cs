/*
 * Code-behind for a WPF user control with no logic beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// MulQuerySZVoteEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class MulQuerySZVoteEntrustView : UserControl
    {
        public MulQuerySZVoteEntrustView()
        {
            // Loads the markup and connects its named elements.
            InitializeComponent();
        }
    }
}
