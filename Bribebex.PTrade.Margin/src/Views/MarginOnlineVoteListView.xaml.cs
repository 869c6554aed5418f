/*
 * Code-behind for a view that derives from CWindow rather than UserControl, and whose content
 * comes from XAML.
 */
namespace Bribebex.PTrade.Margin.Views
{
    using Bribebex.WPF.Controls;

    /// <summary>
    /// MarginOnlineVoteListView.xaml 的交互逻辑
    /// </summary>
    public partial class MarginOnlineVoteListView : CWindow
    {
        public MarginOnlineVoteListView()
        {
            // Loads the XAML so its elements exist once the constructor returns.
            InitializeComponent();
        }
    }
}
