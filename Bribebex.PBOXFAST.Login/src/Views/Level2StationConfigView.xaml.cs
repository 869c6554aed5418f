/*
 * Code-behind for a user control that merges the login setting theme into its resources when the
 * control loads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace Bribebex.PBOXFAST.Login.Views
{
    /// <summary>
    /// Level2StationConfigView.xaml 的交互逻辑
    /// </summary>
    public partial class Level2StationConfigView : UserControl
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Level2StationConfigView()
        {
            InitializeComponent();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The dictionary file follows the stored login mode, or the HSNew file if that cannot
            // be read.
            ResourceDictionary rs = LoginSettingThemeHelper.GetLoginSettingTheme();
            this.Resources.MergedDictionaries.Add(rs);
        }
    }
}
