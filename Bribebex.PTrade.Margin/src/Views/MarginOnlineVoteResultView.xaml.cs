/*
 * Code-behind for a UserControl with no code beyond loading its XAML layout.
 */
namespace Bribebex.PTrade.Margin.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// MarginOnlineVoteResultView.xaml 的交互逻辑
    /// </summary>
    public partial class MarginOnlineVoteResultView : UserControl
    {
        public MarginOnlineVoteResultView()
        {
            // Named elements in the markup can only be used after this call has run.
            InitializeComponent();
        }
    }
}
