/*
 * Lets a view model close its dialog through binding: the attached nullable bool's change callback
 * copies each new value into Window.DialogResult, so the window itself is never touched from code.
 */
using System.Windows;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 窗口关闭与附加属性映射处理类(用于MVVM)
    /// </summary>
    public static class DialogResultHelper
    {
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached(
                lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(8780),
                typeof(bool?),
                typeof(DialogResultHelper),
                new PropertyMetadata(OnDialogResultChanged));

        public static void SetDialogResult(DependencyObject obj, bool? value)
        {
            obj.SetValue(DialogResultProperty, value);
        }

        public static bool? GetDialogResult(DependencyObject obj)
        {
            return (bool?)obj.GetValue(DialogResultProperty);
        }

        private static void OnDialogResultChanged(DependencyObject d,
                                           DependencyPropertyChangedEventArgs e)
        {
            var window = d as Window;
            if (window != null)
            {
                // WPF closes a window shown with ShowDialog once DialogResult is assigned. Targets
                // that are not windows are ignored, and setting the same value again raises no
                // callback.
                window.DialogResult = (bool?)e.NewValue;
            }
        }
    }
}
