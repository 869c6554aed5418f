using System.Collections.Generic;
using System.Windows;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Saves and restores where a window stands: its position, size and state.
    /// </summary>
    public static class LayoutHelper
    {
        public static Dictionary<string, object> CreateViewSettings(Window view)
        {
            return new Dictionary<string, object>
            {
                { "Left", view.Left },
                { "Top", view.Top },
                { "Width", view.Width },
                { "Height", view.Height },
                { "WindowState", view.WindowState.ToString() }
            };
        }

        /// <summary>
        /// Settings missing from the dictionary leave the window as it is.
        /// </summary>
        public static void RestoreViewSettings(Window view, Dictionary<string, object> viewSettings)
        {
            if (viewSettings == null)
            {
                return;
            }
            object value;
            if (viewSettings.TryGetValue("Left", out value)) view.Left = System.Convert.ToDouble(value);
            if (viewSettings.TryGetValue("Top", out value)) view.Top = System.Convert.ToDouble(value);
            if (viewSettings.TryGetValue("Width", out value)) view.Width = System.Convert.ToDouble(value);
            if (viewSettings.TryGetValue("Height", out value)) view.Height = System.Convert.ToDouble(value);
            if (viewSettings.TryGetValue("WindowState", out value)) view.WindowState = (WindowState)System.Enum.Parse(typeof(WindowState), value.ToString());
        }
    }
}
