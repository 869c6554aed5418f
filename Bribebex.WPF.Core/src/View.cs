/*
 * Attached properties for views: setting Model on an element finds or creates the model's view,
 * attaches it to the model if needed, and writes it into the element's content property, which is
 * located by reflection.
 */
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Bribebex.WPF.Core
{
    /// <summary>
    /// View的附加屬性用來保存關聯到該View的模型
    /// </summary>
    public static class View
    {
        private static readonly ContentPropertyAttribute ContentProperty = new ContentPropertyAttribute("Content");

        public static DependencyProperty IsOpenedProperty = DependencyProperty.RegisterAttached("IsOpened", typeof(bool), typeof(View), new PropertyMetadata(false));
        public static bool GetIsOpened(DependencyObject d) => (bool)d.GetValue(View.IsOpenedProperty);
        public static void SetIsOpened(DependencyObject d, object value) => d.SetValue(View.IsOpenedProperty, value);

        public static DependencyProperty ModelProperty = DependencyProperty.RegisterAttached("Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));
        public static object GetModel(DependencyObject d) => d.GetValue(View.ModelProperty);
        public static void SetModel(DependencyObject d, object value) => d.SetValue(View.ModelProperty, value);

        private static void OnModelChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == e.NewValue) return;
            if (e.NewValue != null)
            {
                if (e.NewValue is IViewAware va)
                {
                    // A model that already holds a view reuses it, so one model keeps one view;
                    // otherwise ViewLocator supplies one and it is attached here. A model that
                    // does not implement IViewAware leaves the content unchanged.
                    var view = va.View ?? ViewLocator.LocateForModel(e.NewValue);
                    if (va.View == null) va.AttachView(view);

                    SetContentProperty(target, view);
                }
            }
            else
            {
                SetContentProperty(target, null);
            }
        }

        private static void SetContentProperty(object target, object value)
        {
            var targetType = target.GetType();
            // The element type's ContentPropertyAttribute names the property to write; for a
            // ContentControl that is "Content". Types without the attribute fall back to a
            // property named Content, and a type that has no such property makes the next line
            // throw.
            var contentProperty = targetType
                .GetCustomAttributes(true)
                .OfType<ContentPropertyAttribute>()
                .FirstOrDefault() ?? View.ContentProperty;

            var property = targetType.GetProperty(contentProperty.Name);
            property.SetValue(target, value, null);
        }
    }
}
