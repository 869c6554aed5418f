using System.Collections.Generic;
using System.Configuration;
using Bribebex.Core;

namespace Bribebex.PTrade
{
    /// <summary>
    /// The splash screens' settings, read from the program's application settings (as ClientName is).
    /// </summary>
    internal static class SettingsManager
    {
        /// <summary>
        /// An absent or empty setting gives the default.
        /// </summary>
        public static T Get<T>(string key, T defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            return string.IsNullOrEmpty(value) ? defaultValue : value.CastTo(defaultValue);
        }

        /// <summary>
        /// Adds a splash tip that many times, so that it is drawn that much more often.
        /// </summary>
        public static void Add(this List<string> tips, string tip, int count)
        {
            for (int i = 0; i < count; i++)
            {
                tips.Add(tip);
            }
        }
    }
}
