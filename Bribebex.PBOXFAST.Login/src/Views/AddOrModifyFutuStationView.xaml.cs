/*
 * Code-behind for a CWindow that merges the login setting theme into its resources when the window
 * finishes loading.
 */
using System.Windows;
using Bribebex.WPF.Controls;
using System.Runtime.CompilerServices;

namespace Bribebex.PBOXFAST.Login.Views
{
    public partial class AddOrModifyFutuStationView : CWindow
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AddOrModifyFutuStationView()
        {
            InitializeComponent();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The styles reach the window only from this point, so lookups made earlier do not
            // find them.
            ResourceDictionary rs = LoginSettingThemeHelper.GetLoginSettingTheme();
            Resources.MergedDictionaries.Add(rs);
        }
    }
}
