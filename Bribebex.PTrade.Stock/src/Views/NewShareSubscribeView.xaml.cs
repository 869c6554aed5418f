/*
 * Code-behind for a WPF user control whose visible content comes from its XAML markup.
 */
namespace Bribebex.PTrade.Stock.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// NewShareSubscribeView.xaml 的交互逻辑
    /// </summary>
    public partial class NewShareSubscribeView : UserControl
    {
        public NewShareSubscribeView()
        {
            // Builds the visual tree defined in XAML; without this call the control renders empty.
            InitializeComponent();
        }
    }
}
