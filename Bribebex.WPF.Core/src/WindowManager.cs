/*
 * Opens models as windows on the UI thread. CreateWindow takes the model's existing view or one
 * from ViewLocator, wraps a non-Window view in a centered, auto-sized Window, optionally gives it
 * an owner, applies settings by reflection and attaches the window back to the model. ActiveWindow
 * only brings forward a Window the model already holds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Bribebex.WPF.Core
{
    public class WindowManager
    {
        public bool ActiveWindow(object model)
        {
            // ret is set inside the UI-thread delegate, so the result reflects what that delegate
            // did before Execute.OnUIThread returned; false means the model has no attached Window
            // view.
            bool ret = false;
            Execute.OnUIThread(() =>
            {
                if (model is IViewAware va && va.View is Window view)
                {
                    view.Activate();
                    ret = true;
                }
            });
            return ret;
        }

        public Window ShowWindow(object model, IDictionary<string, object> settings = null, bool persist = true, bool acive = true)
        {
            Window window = null;
            Execute.OnUIThread(() =>
            {
                // persist is passed as CreateWindow's isDialog argument, so with the default true
                // the window gets an owner whenever another window qualifies.
                window = CreateWindow(model, settings, persist);
                if (window.WindowState == WindowState.Minimized) window.WindowState = WindowState.Normal;
                window.Show();

                if (acive) window.Activate();
                
            });
            return window;
        }

        /// <summary>
        /// The six-argument form that 014, 051 and 074 call; nothing in the tree tells what its two
        /// trailing flags meant, so the window opens as the four-argument form opens it.
        /// </summary>
        public Window ShowWindow(object model, IDictionary<string, object> settings, bool persist, bool acive, bool flag1, bool flag2)
        {
            return ShowWindow(model, settings, persist, acive);
        }

        public bool? ShowDialog(object model, IDictionary<string, object> settings = null, bool persist = true, bool acive = true)
        {
            bool? result = null;
            Execute.OnUIThread(() =>
            {
                var window = CreateWindow(model, settings, persist);
                // ShowDialog blocks until the window closes and yields its DialogResult, which can
                // be null.
                result = window.ShowDialog();
            });
            return result;
        }

        private Window CreateWindow(object model, IDictionary<string, object> settings, bool isDialog)
        {
            bool isViewModelNew = false;
            FrameworkElement frameworkElement1 = null;
            IViewAware va1 = model as IViewAware;
            // isViewModelNew becomes true when the model already has a view, and only then is
            // AttachView skipped below; any other case, including a model that is not IViewAware,
            // gets a view from ViewLocator.
            if (va1 != null)
            {
                frameworkElement1 = va1.View;
                if (frameworkElement1 == null)
                    frameworkElement1 = ViewLocator.LocateForModel(model);
                else isViewModelNew = true;
            }
            else
                frameworkElement1 = ViewLocator.LocateForModel(model);

            Window window = this.EnsureWindow(model, frameworkElement1, isDialog);
            this.ApplySettings(window, settings);
            // The model is attached to the window, not to its inner view, so a later ShowWindow or
            // ActiveWindow finds a Window in va.View and reuses it as is.
            if (!isViewModelNew && va1 != null) va1.AttachView(window);
            return window;
        }
            
        private Window EnsureWindow(object model, object view, bool isDialog)
        {
            var window = view as Window;
            if (window == null)
            {
                window = new Window()
                {
                    Content = view,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
            }
            if (isDialog)
            {
                var owner = GetActiveWindow(window);
                if (owner != null)
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.Owner = owner;
                    // The closing handler reactivates the owner and clears Owner, so focus returns
                    // to it; any exception there is swallowed.
                    window.Closing += new CancelEventHandler(OnWindowClosing);
                } else
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            return window;

            void OnWindowClosing(object s, CancelEventArgs e)
            {
                try
                {
                    if (window.Owner != null)
                    {
                        window.Owner.Activate();
                        window.Owner = null;
                    }
                }
                catch { }
            }
        }

        private Window GetActiveWindow(Window window)
        {
            var mainWindow = Application.Current;
            if (mainWindow == null)
                return null;
            Window window2 = mainWindow.Windows.OfType<Window>().FirstOrDefault((Window x) => x.IsActive);
            // Falls back to MainWindow only when it is connected to a presentation source.
            window2 = window2 ?? ((PresentationSource.FromVisual(mainWindow.MainWindow) != null) ? mainWindow.MainWindow : null);
            // When the chosen window's DataContext text contains "ShellModel", the first window in
            // Application.Windows becomes the owner instead.
            if (window2 != null && window2.DataContext != null && window2.DataContext.ToString().Contains("ShellModel"))
            {
                window2 = mainWindow.Windows[0];
            }
            return (window2 != window) ? window2 : null;
        }

        private bool ApplySettings(object target, IDictionary<string, object> settings)
        {
            if (settings != null)
            {
                var type = target.GetType();
                foreach (var item in settings)
                {
                    // Each key names a public property of the window, so {"Title": "Log"} sets
                    // Title to "Log". Unknown keys are ignored, and a value of the wrong type
                    // makes SetValue throw.
                    var p = type.GetProperty(item.Key);
                    if (p != null)
                    {
                        p.SetValue(target, item.Value, null);
                    }
                }
                return true;
            }
            return false;
        }
    }
}
