/*
 * Code-behind for the message box window. Its constructor only loads the content defined in
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PBOXFAST.MessageBox.Views
{
    /// <summary>
    /// MessageBoxView.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBoxView : CWindow
    {
        public MessageBoxView()
        {
            InitializeComponent();
        }
    }
}
