/*
 * Code-behind for a UserControl that relies entirely on its XAML definition.
 */
namespace Bribebex.PTrade.Margin.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// MarginOnlineVoteView.xaml 的交互逻辑
    /// </summary>
    public partial class MarginOnlineVoteView : UserControl
    {
        public MarginOnlineVoteView()
        {
            // Builds the visual tree declared in that XAML when the control is created.
            InitializeComponent();
        }
    }
}
