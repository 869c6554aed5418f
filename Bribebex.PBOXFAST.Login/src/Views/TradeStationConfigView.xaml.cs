/*
 * User control for trade station configuration; its Loaded handler merges the dictionary from
 * LoginSettingThemeHelper.GetLoginSettingTheme into the control's own resources.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PBOXFAST.Login.Views
{
    /// <summary>
    ///     TradeStationConfigView.xaml 的交互逻辑
    /// </summary>
    public partial class TradeStationConfigView : UserControl
    {
        #region Constructors and Destructors

        public TradeStationConfigView()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        private void TradeStationConfigView_OnLoaded(object sender, RoutedEventArgs e)
        {
            var resourceDictionary = LoginSettingThemeHelper.GetLoginSettingTheme();
            // Merging into this control's Resources scopes the theme to the control and its
            // children, not to the whole application.
            Resources.MergedDictionaries.Add(resourceDictionary);
        }

        #endregion
    }
}
