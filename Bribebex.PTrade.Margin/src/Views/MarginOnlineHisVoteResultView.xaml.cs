/*
 * Code-behind for a UserControl that adds no logic, so everything it shows comes from its paired
 * XAML.
 */
namespace Bribebex.PTrade.Margin.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// MarginOnlineHisVoteResultView.xaml 的交互逻辑
    /// </summary>
    public partial class MarginOnlineHisVoteResultView : UserControl
    {
        public MarginOnlineHisVoteResultView()
        {
            // Loads that XAML markup, and its named elements stay null until this call has run.
            InitializeComponent();
        }
    }
}
