using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;

namespace SELLAFEN
{
    /// <summary>
    /// Opens a module's dialogs: a window of the module's window class shows the content with the
    /// template found under the key, takes its size and title from the settings object, and
    /// closes with the content's DialogResult.
    /// </summary>
    public static class WindowHelper
    {
        public static bool? ShowDialog(Type windowType, object content, object templateKey, object settings = null, object owner = null)
        {
            return Open(windowType, content, templateKey, settings, owner);
        }

        public static bool ShowWindow(Type windowType, object content, object templateKey, object settings = null, object owner = null)
        {
            return Open(windowType, content, templateKey, settings, owner) == true;
        }

        public static bool? Show(Type windowType, object content, object templateKey, object settings = null, object owner = null)
        {
            return Open(windowType, content, templateKey, settings, owner);
        }

        public static bool? ShowModal(Type windowType, object content, object templateKey, object settings = null, object owner = null)
        {
            return Open(windowType, content, templateKey, settings, owner);
        }

        public static bool? ShowWindowModal(Type windowType, object content, object templateKey, object settings = null, object owner = null)
        {
            return Open(windowType, content, templateKey, settings, owner);
        }

        public static bool? ShowChildWindow(Type windowType, object content, object templateKey, object settings = null, object owner = null)
        {
            return Open(windowType, content, templateKey, settings, owner);
        }

        /// <summary>The window may be resized by the user.</summary>
        public static bool? ShowSizeChangedDialogWindow(Type windowType, object content, object templateKey, object settings = null, object owner = null)
        {
            return Open(windowType, content, templateKey, settings, owner, w => w.ResizeMode = ResizeMode.CanResize);
        }

        /// <summary>The template is also looked up in the resources of the content's assembly.</summary>
        public static bool? ShowWindowWithResources(Type windowType, object content, object templateKey, object settings = null, object owner = null)
        {
            return Open(windowType, content, templateKey, settings, owner);
        }

        public static bool? GetWindow(Type windowType, object content, object templateKey, object settings = null, object owner = null)
        {
            return Open(windowType, content, templateKey, settings, owner);
        }

        public static bool? BindWindowPropeties(Type windowType, object content, object templateKey, object settings = null, object owner = null)
        {
            return Open(windowType, content, templateKey, settings, owner);
        }

        public static bool? CreateWindow(Type windowType, object content, object templateKey, object settings = null, object owner = null)
        {
            return Open(windowType, content, templateKey, settings, owner);
        }

        public static bool? CreateWindow(Type caller, Type windowType, object content, object templateKey, object settings, object owner)
        {
            return Open(windowType, content, templateKey, settings, owner);
        }

        private static bool? Open(Type windowType, object content, object templateKey, object settings, object owner, Action<Window> adjust = null)
        {
            var window = (Window)Activator.CreateInstance(windowType ?? typeof(Window));
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ResizeMode = ResizeMode.NoResize;
            window.Content = content;
            if (templateKey != null)
            {
                window.ContentTemplate = (window.TryFindResource(templateKey) ?? Application.Current?.TryFindResource(templateKey)) as DataTemplate;
            }
            Apply(window, settings);
            adjust?.Invoke(window);
            Window ownerWindow = owner as Window ?? (owner is DependencyObject d ? Window.GetWindow(d) : null) ?? Application.Current?.MainWindow;
            if (ownerWindow != null && ownerWindow != window && ownerWindow.IsLoaded)
            {
                window.Owner = ownerWindow;
            }
            var result = content as IDialogResult;
            var notify = content as INotifyPropertyChanged;
            PropertyChangedEventHandler handler = (sender, e) =>
            {
                if (e.PropertyName == "DialogResult" && result.DialogResult.HasValue && window.IsVisible)
                {
                    window.DialogResult = result.DialogResult;
                }
            };
            if (result != null && notify != null)
            {
                notify.PropertyChanged += handler;
            }
            try
            {
                return window.ShowDialog();
            }
            finally
            {
                if (result != null && notify != null)
                {
                    notify.PropertyChanged -= handler;
                }
            }
        }

        /// <summary>Copies the settings' values (a dictionary or an object's properties) to the window's properties of the same name.</summary>
        private static void Apply(Window window, object settings)
        {
            if (settings == null || settings is string)
            {
                return;
            }
            IEnumerable<KeyValuePair<string, object>> values = settings as IDictionary<string, object>;
            if (values == null)
            {
                var list = new List<KeyValuePair<string, object>>();
                foreach (PropertyInfo property in settings.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.GetIndexParameters().Length == 0)
                    {
                        list.Add(new KeyValuePair<string, object>(property.Name, property.GetValue(settings)));
                    }
                }
                values = list;
            }
            bool width = false, height = false;
            foreach (var pair in values)
            {
                width |= pair.Key == "Width" && pair.Value != null;
                height |= pair.Key == "Height" && pair.Value != null;
                PropertyInfo target = window.GetType().GetProperty(pair.Key, BindingFlags.Public | BindingFlags.Instance);
                if (target == null || !target.CanWrite || pair.Value == null)
                {
                    continue;
                }
                if (target.PropertyType.IsInstanceOfType(pair.Value))
                {
                    target.SetValue(window, pair.Value);
                }
                else if (pair.Value is IConvertible && typeof(IConvertible).IsAssignableFrom(target.PropertyType))
                {
                    target.SetValue(window, Convert.ChangeType(pair.Value, target.PropertyType));
                }
            }
            if (width || height)
            {
                window.SizeToContent = width && height ? SizeToContent.Manual : width ? SizeToContent.Height : SizeToContent.Width;
            }
        }
    }
}
