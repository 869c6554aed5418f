/*
 * Code-behind for a UserControl that adds nothing beyond its XAML markup.
 */
namespace Bribebex.PTrade.Margin.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// MarginQueryView.xaml 的交互逻辑
    /// </summary>
    public partial class MarginQueryView : UserControl
    {
        public MarginQueryView()
        {
            // Loads the markup, so named elements are ready to use after this call.
            InitializeComponent();
        }
    }
}
