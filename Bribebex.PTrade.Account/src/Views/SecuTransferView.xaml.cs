/*
 * Window code-behind deriving from CWindow, adding nothing beyond its XAML.
 */
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Account.Views
{
    /// <summary>
    /// SecuTransferView.xaml 的交互逻辑
    /// </summary>
    public partial class SecuTransferView : CWindow
    {
        public SecuTransferView()
        {
            // Builds the window's XAML-declared content.
            InitializeComponent();
        }
    }
}
