/*
 * Code-behind for a window deriving from CWindow; its constructor only loads the content declared
 * in its XAML.
 */
using System.Windows;
using Bribebex.PTrade.Account.ViewModels;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Account.Views
{
    /// <summary>
    /// OneKeyTransferView.xaml 的交互逻辑
    /// </summary>
    public partial class OneKeyTransferView : Bribebex.WPF.Controls.CWindow
    {

        public OneKeyTransferView()
        {
            // Without this call the window would show no content.
            InitializeComponent();
        }
    }
}
