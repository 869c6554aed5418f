/*
 * Code-behind for a window deriving from CWindow; the constructor only loads the content declared
 * in its XAML.
 */
using System.Windows;
using Bribebex.PTrade.Account.ViewModels;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Account.Views
{
    /// <summary>
    ///银证 分离 窗口
    /// </summary>
    public partial class BankTransferView : Bribebex.WPF.Controls.CWindow
    {


        public BankTransferView()
        {
            // Without this call the window would open with no content.
            InitializeComponent();
        }
    }
}
