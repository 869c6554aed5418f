/*
 * Code-behind for a CWindow that merges the login setting theme into its resources when the window
 * finishes loading.
 */
using System.Windows;
using Bribebex.WPF.Controls;
using System.Runtime.CompilerServices;

namespace Bribebex.PBOXFAST.Login.Views
{
    /// <summary>
    /// LoginConfigView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginConfigView : CWindow
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LoginConfigView()
        {
            InitializeComponent();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The merge runs on Loaded, so lookups made before that event do not see the theme's
            // styles.
            ResourceDictionary rs = LoginSettingThemeHelper.GetLoginSettingTheme();
            base.Resources.MergedDictionaries.Add(rs);
        }
    }
}
