using System;
using System.Linq;
using System.Windows;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Saves and restores the shell window's placement through two setting keys; anything unusable
    /// on restore falls back to maximized.
    /// </summary>
    public class WindowPositionHelper
    {
        /// <summary>
        /// Call this before closing, while WindowState still reflects what the user left the window
        /// in.
        /// </summary>
        public static void SaveSize(Window window)
        {
            try
            {
                SettingService.Save("System/ShellWindowSetting/WindowState", window.WindowState.ToString());
                // Bounds are only meaningful in Normal state, since a maximized or minimized
                // window reports its restore size.
                if (window.WindowState == WindowState.Normal)
                {
                    SettingService.Save("System/ShellWindowSetting/WindowBounds", $"{window.Left},{window.Top},{window.Width},{window.Height}");
                }
                else
                {
                    // Clearing bounds makes the next SetSize maximize the window instead of
                    // reusing stale coordinates.
                    SettingService.Save("System/ShellWindowSetting/WindowBounds", string.Empty);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                // A failed save is overwritten with maximized and empty bounds, so the next start
                // never reads a half-written pair.
                SettingService.Save("System/ShellWindowSetting/WindowState", WindowState.Maximized.ToString());
                SettingService.Save("System/ShellWindowSetting/WindowBounds", string.Empty);
            }
        }

        public static void SetSize(Window window)
        {
            // Windows that size themselves to their content keep that behaviour; saved width and
            // height would override it.
            if (window.SizeToContent != SizeToContent.Manual)
            {
                return;
            }

            try
            {
                string windowState = SettingService.Read<string>("System/ShellWindowSetting/WindowState");
                string windowSize = SettingService.Read<string>("System/ShellWindowSetting/WindowBounds");
                // Both keys must agree: state Normal and non-empty bounds, otherwise the window
                // starts maximized.
                if (windowState == WindowState.Normal.ToString() && !string.IsNullOrEmpty(windowSize))
                {
                    // Format is "left,top,width,height", for example "100,50,1280,720".
                    string[] strArray = windowSize.Split(',');

                    if (strArray.Length == 4)
                    {
                        // Parsing every part first means one bad part maximizes the window without
                        // throwing.
                        if (strArray.All(x => double.TryParse(x, out _)))
                        {
                            double windowLeft = double.Parse(strArray[0]);
                            double windowTop = double.Parse(strArray[1]);
                            double windowWidth = double.Parse(strArray[2]);
                            double windowHeight = double.Parse(strArray[3]);

                            // Zero or negative sizes are rejected, since WPF throws on a negative
                            // Width or Height.
                            if (windowWidth > 0 && windowHeight > 0)
                            {
                                Rect activeRect = new Rect(windowLeft, windowTop, windowWidth, windowHeight);
                                // The virtual screen spans all monitors, so a window saved on a
                                // second monitor still restores there.
                                Rect outterRect = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop, SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);

                                // If a monitor was removed or the resolution shrank, the saved
                                // rect falls partly off-screen and the window is maximized
                                // instead.
                                if (outterRect.Contains(activeRect))
                                {
                                    window.Top = activeRect.Top;
                                    window.Left = activeRect.Left;
                                    window.Width = activeRect.Width;
                                    window.Height = activeRect.Height;
                                    window.WindowState = WindowState.Normal;
                                }
                                else
                                {
                                    window.WindowState = WindowState.Maximized;
                                }
                            }
                            else
                            {
                                window.WindowState = WindowState.Maximized;
                            }
                        }
                        else
                        {
                            window.WindowState = WindowState.Maximized;
                        }
                    }
                    else
                    {
                        window.WindowState = WindowState.Maximized;
                    }
                }
                else
                {
                    window.WindowState = WindowState.Maximized;
                }
            }
            catch (System.Exception ex)
            {
                // Any setting-read failure is logged and the window still opens maximized, never
                // left unsized.
                ex.LogException();
                window.WindowState = WindowState.Maximized;
            }
        }
    }
}
