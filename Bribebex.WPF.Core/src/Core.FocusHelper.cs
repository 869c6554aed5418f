/*
 * Declares an attached property whose binding marks the control that ViewAware.Focus should find
 * for a view-model property.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
namespace Bribebex.WPF.Core {

    [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
    public static class FocusHelper {
        /// <summary>
        /// ViewAware reads only this property's binding expression, and checks it before any Text,
        /// ItemsSource or Command binding.
        /// </summary>
        public static readonly DependencyProperty FocusPropertyProperty = DependencyProperty.RegisterAttached(
            "FocusProperty", typeof (object), typeof (FocusHelper), new FrameworkPropertyMetadata(null) {
            });

        public static object GetFocusProperty(DependencyObject obj) {
            return obj.GetValue(FocusPropertyProperty);
        }

        public static void SetFocusProperty(DependencyObject obj, object value) {
            obj.SetValue(FocusPropertyProperty, value);
        }
    }
}
