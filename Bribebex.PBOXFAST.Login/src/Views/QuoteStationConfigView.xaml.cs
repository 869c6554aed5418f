/*
 * User control for quote station configuration; its Loaded handler merges the dictionary from
 * LoginSettingThemeHelper.GetLoginSettingTheme into the control's own resources.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PBOXFAST.Login.Views
{
    /// <summary>
    ///     QuoteStationConfigView.xaml 的交互逻辑
    /// </summary>
    public partial class QuoteStationConfigView : UserControl
    {
        #region Constructors and Destructors

        public QuoteStationConfigView()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        private void QuoteStationConfigView_OnLoaded(object sender, RoutedEventArgs e)
        {
            var resourceDictionary = LoginSettingThemeHelper.GetLoginSettingTheme();
            // Merging into this control's Resources scopes the theme to the control and its
            // children, not to the whole application.
            Resources.MergedDictionaries.Add(resourceDictionary);
        }

        #endregion
    }
}
