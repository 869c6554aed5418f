/*
 * Extension methods that show a FrameworkElement as a modal dialog inside a window of a given
 * type, owned by the main window, centred on it, not resizable and sized to its content.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace QUABERIX.Component.Alpha.Common.Helper
{
    public static class WindowHelper
    {
        public static bool? ShowDialog(this Type windowType, FrameworkElement content)
        {
            return windowType.ShowDialog(content, "", "", Visibility.Collapsed);
        }

        public static bool? ShowDialog(this Type windowType, FrameworkElement content, string title = "", string titleInfo = "", Visibility iconvis = Visibility.Collapsed)
        {
            ContentControl win = new ContentControl()
            {
                Content = content,
            };

            // The window is created by type name and driven through dynamic, so property names
            // bind at run time; if TitleDesc, TitleInfo or IconVisibility is absent, the binder
            // exception is caught and plain Title is set instead.
            dynamic dywin = windowType.Assembly.CreateInstance(windowType.ToString());
            dywin.Owner = AlphaStatic.MainWindow;
            dywin.Topmost = false;
            try
            {
                dywin.TitleDesc = title;
                dywin.TitleInfo = titleInfo;
                dywin.IconVisibility = iconvis;
            }
            catch (Exception)
            {
                dywin.Title = title;
            }
            dywin.ResizeMode = ResizeMode.NoResize;
            dywin.DataContext = content;

            dywin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dywin.Content = win;
            dywin.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            return dywin.ShowDialog();
        }
    }
}
