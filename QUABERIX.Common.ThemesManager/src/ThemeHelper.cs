using System;
using System.Windows;

namespace QUABERIX.Common.ThemesManager.Common
{
    /// <summary>
    /// Puts a theme's resource dictionary into the application's resources, in place of the theme
    /// applied before it.
    /// </summary>
    public static class ThemeHelper
    {
        private static ResourceDictionary _current;

        public static void ApplyTheme(Uri source)
        {
            var app = Application.Current;
            if (app == null)
                return;
            var dictionary = new ResourceDictionary { Source = source };
            var merged = app.Resources.MergedDictionaries;
            if (_current != null)
                merged.Remove(_current);
            merged.Add(dictionary);
            _current = dictionary;
        }
    }

    /// <summary>
    /// The common styles follow the applied theme through dynamic resources, so reloading them after
    /// a theme switch has nothing left to refresh here.
    /// </summary>
    public static class SystemCommomStyle
    {
        public static void Reload()
        {
        }
    }
}
