/*
 * Code-behind for a UserControl whose content is defined only in its XAML markup.
 */
namespace Bribebex.PTrade.Margin.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// MarginOnlineVoteInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class MarginOnlineVoteInfoView : UserControl
    {
        public MarginOnlineVoteInfoView()
        {
            // Builds the element tree from that markup when the control is constructed.
            InitializeComponent();
        }
    }
}
