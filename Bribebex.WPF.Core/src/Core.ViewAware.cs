/*
 * Base for view models that attach to a view and follow its lifecycle. AttachView hooks Loaded,
 * plus any Closed and Closing events found by reflection, then makes itself the view's
 * DataContext. TryClose closes the view through DialogResult or a Close method found by
 * reflection, and OnClosed clears the stored view. Focus takes a property lambda and searches the
 * view's visual tree for the first element whose binding path names that property, then focuses
 * it.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Bribebex.WPF.Core {
    public class ViewAware : BindableBase, IViewAware {
        public FrameworkElement View { get; private set; }

        public void AttachView(FrameworkElement view)
        {
            view.Loaded += (s, e) => {
                // The IsOpened flag stored on the view makes OnOpened run once per view, even
                // though Loaded fires again each time the view is reloaded.
                if (!(bool) view.GetValue(Bribebex.WPF.Core.View.IsOpenedProperty)) {
                    view.SetValue(Bribebex.WPF.Core.View.IsOpenedProperty, true);
                    this.OnOpened();
                }
            };
            var viewType = view.GetType();

            //closed
            var closedEvent = viewType.GetEvent("Closed");
            // Events are looked up by name, so any view type exposing Closed or Closing, such as
            // Window, is handled; other views get neither hook.
            closedEvent?.AddEventHandler(view, new EventHandler((s, e) => this.OnClosed()));

            //closing
            var closingEvent = viewType.GetEvent("Closing");
            // Closing is cancelled whenever CanClose returns false.
            closingEvent?.AddEventHandler(view, new CancelEventHandler((s, e) => { e.Cancel = !this.CanClose(); }));

            view.DataContext = this;
            this.View = view;
        }

        public void TryClose(bool? dialogResult = null) {
            if (this.View == null) {
                // With no attached view there is nothing to close, so only the close notification
                // runs.
                this.OnClosed();
                return;
            }

            var viewType = this.View.GetType();
            var closeMethod = viewType.GetMethod("Close");
            if (closeMethod != null) {
                Execute.OnUIThread(() => {
                    var hasSetDialogResult = false;
                    if (dialogResult != null) {
                        var dialogResultProperty = viewType.GetProperty("DialogResult");
                        // Setting DialogResult on a Window shown as a dialog closes it, so Close
                        // is called only when no result could be set.
                        if (dialogResultProperty != null) {
                            // Setting DialogResult on a window that was not shown as a dialog
                            // throws InvalidOperationException, wrapped by reflection; it is
                            // swallowed so that Close is called instead.
                            try {
                                dialogResultProperty.SetValue(this.View, dialogResult, null);
                                hasSetDialogResult = true;
                            } catch (TargetInvocationException ex) when (ex.InnerException is InvalidOperationException) {
                            }
                        }
                    }

                    if (!hasSetDialogResult) {
                        closeMethod.Invoke(this.View, null);
                    }
                });
                return;
            }
            // A view without a Close method is treated as closed at once.
            this.OnClosed();
        }


        public virtual bool CanClose() {
            return true;
        }

        public virtual void OnOpened() {

        }

        public virtual void OnClosed() {
            // Overrides should call the base so the view reference is dropped.
            this.View = null;
        }


        public bool Focus(Expression<Func<object>> lambda) {
            // A value-type property is boxed to object, which wraps the member access in a Convert
            // node, so the operand is unwrapped first: () => Age gives Convert(Age).
            var unary = lambda.Body as UnaryExpression;
            var expression = (unary != null ? unary.Operand : lambda.Body) as MemberExpression;
            if (expression == null) {
                // Bodies that are not member access, such as method calls, are rejected.
                throw new ArgumentNullException("expression");
            }
            var focus = false;
            if (this.View != null) {
                Execute.OnUIThread(() => {
                    var propertyInfo = expression.Member as PropertyInfo;
                    var fe = this.FindChildByBindPath(this.View, propertyInfo.Name);
                    focus = fe != null && fe.Focus();
                });
            }
            return focus;
        }

        /// <summary>
        /// Searches depth-first in visual-tree order: each child is tested before its descendants,
        /// and the first match ends the search. A null parent or empty path yields null.
        /// </summary>
        private FrameworkElement FindChildByBindPath(FrameworkElement parent, string path) {
            if (parent == null || string.IsNullOrEmpty(path)) return null;
            FrameworkElement el = null;
            var childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < childrenCount; i++) {
                var child = VisualTreeHelper.GetChild(parent, i) as FrameworkElement;
                if (child != null) {
                    if (this.IsMatch(child, path)) {
                        el = child;
                        break;
                    } else {
                        el = this.FindChildByBindPath(child, path);
                        if (el != null) {
                            break;
                        }
                    }
                }
            }
            return el;
        }

        private bool IsMatch(FrameworkElement child, string path) {
            var bindingExpression = GetBindingExpression(child);
            if (bindingExpression != null && bindingExpression.ParentBinding.Path != null) {
                var bindingPath = bindingExpression.ParentBinding.Path.Path;
                // The first segment other than DataContext must equal the property name, so
                // DataContext.UserName.Length and UserName both match UserName, while Address.City
                // does not match City.
                var splits = bindingPath.Split('.');
                foreach (var split in splits) {
                    if (split == "DataContext") continue;
                    return split == path;
                }
            }
            return false;
        }

        private static BindingExpression GetBindingExpression(FrameworkElement child) {
            // An explicit FocusProperty binding wins; otherwise a default property is chosen by
            // control type, and elements of any other type never match.
            var be = child.GetBindingExpression(FocusHelper.FocusPropertyProperty);
            if (be != null) {
                return be;
            }
            if (child is TextBox) {
                be = child.GetBindingExpression(TextBox.TextProperty);
            } else if (child is ItemsControl) {
                be = child.GetBindingExpression(ItemsControl.ItemsSourceProperty);
            } else if (child is Button) {
                be = child.GetBindingExpression(ButtonBase.CommandProperty);
            }
            return be;
        }

    }
}
