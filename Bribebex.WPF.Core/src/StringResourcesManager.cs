using System.Windows;

namespace Bribebex.WPF.Core
{
    /// <summary>
    /// Looks up a display string by its resource key in the application's resources; a key that
    /// names no string resource is shown as it is.
    /// </summary>
    public sealed class StringResourcesManager
    {
        public static StringResourcesManager Instance { get; } = new StringResourcesManager();

        public string GetString(string key)
        {
            return Application.Current?.TryFindResource(key) as string ?? key;
        }
    }
}
