/*
 * Builds the resource dictionary of setting styles for the login views. It picks the XAML file
 * from the stored login mode and falls back to the HSNew style file when reading the setting or
 * loading the file throws.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PBOXFAST.Login
{
    public static class LoginSettingThemeHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ResourceDictionary GetLoginSettingTheme()
        {
            try
            {
                var theme = SettingService.Read<string>("ModeType_Login");
                // A stored value of New gives Login/Styles/HSNew_Setting.xaml, the same file the
                // fallback loads; a null value gives Login/Styles/HS_Setting.xaml.
                var path = string.Format("Login/Styles/HS{0}_Setting.xaml", theme);
                // Setting Source loads the file at once, so a missing style file throws here and
                // lands in the catch.
                return new ResourceDictionary { Source = new Uri(path, UriKind.RelativeOrAbsolute) };
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
                const string path = "Login/Styles/HSNew_Setting.xaml";
                return new ResourceDictionary { Source = new Uri(path, UriKind.RelativeOrAbsolute) };
            }
        }
    }
}
