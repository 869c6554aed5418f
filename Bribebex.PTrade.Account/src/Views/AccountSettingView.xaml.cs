/*
 * Code-behind for a user control whose constructor only builds the content declared in its XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Bribebex.PTrade.Account.Views
{
    /// <summary>
    /// AccountSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class AccountSettingView : UserControl
    {
        public AccountSettingView()
        {
            InitializeComponent();
        }

        
    }
}
