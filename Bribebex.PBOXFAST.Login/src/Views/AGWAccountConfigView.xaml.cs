/*
 * Code-behind for a user control that merges the login setting theme into its own resources once
 * the control is loaded.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PBOXFAST.Login.Views
{
    /// <summary>
    /// AGWAccountConfigView.xaml 的交互逻辑
    /// </summary>
    public partial class AGWAccountConfigView : UserControl
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AGWAccountConfigView()
        {
            InitializeComponent();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The merge runs on the Loaded event, so resource lookups made before loading do not
            // see these styles.
            ResourceDictionary rs = LoginSettingThemeHelper.GetLoginSettingTheme();
            this.Resources.MergedDictionaries.Add(rs);
        }
    }
}
