/*
 * Keeps a two-way bindable bool in step with an element's focus. Setting the attached property to
 * true moves keyboard focus to the element. The element's own GotFocus and LostFocus events write
 * true or false back, so a bound view model can both request focus and observe it.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public static class FocusHelper
    {
        #region [Private Fileds]

        /// <summary>
        /// Weak references, so elements that used IsFocused can still be collected.
        /// </summary>
        private static ConditionalWeakTable<UIElement, RoutedEventHandler> _focusHandlers = new ConditionalWeakTable<UIElement, RoutedEventHandler>();

        #endregion [Private Fileds]

        #region [Public Field]

        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached(lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(9018),
                typeof(bool), typeof(FocusHelper),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsFocusChanged));

        #endregion [Public Field]

        #region [Public Methods]

        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }

        private static void OnIsFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback fires only when the value really changes, so asking for focus again
            // while the property is already true does nothing until it has first gone back to
            // false.
            var uiElement = d as UIElement;

            RoutedEventHandler focusHandler;
            // The weak table keeps the hook single: later changes find the stored handler and skip
            // subscribing, so each element carries one GotFocus and one LostFocus handler.
            if (!_focusHandlers.TryGetValue(uiElement, out focusHandler))
            {
                focusHandler = OnFocusChanged;
                uiElement.GotFocus += focusHandler;
                uiElement.LostFocus += focusHandler;

                _focusHandlers.Add(uiElement, focusHandler);
            }

            // Update on set; an element whose child already has focus keeps it there.
            if ((bool)e.NewValue && !uiElement.IsKeyboardFocusWithin)
            {
                // An exception from either focus call is swallowed, which can leave the property
                // true even though focus did not move.
                try
                {
                    uiElement.Focus();
                    Keyboard.Focus(uiElement);
                }
                catch
                {
                }
            }
        }

        private static void OnFocusChanged(object sender, RoutedEventArgs e)
        {
            var uiElement = sender as UIElement;
            // GotFocus and LostFocus bubble, so focus entering or leaving a descendant also sets
            // the property. That write re-enters OnIsFocusChanged, where the keyboard-focus-within
            // check stops it from pulling focus away from the child.
            if (e.RoutedEvent == UIElement.GotFocusEvent)
            {
                uiElement.SetValue(IsFocusedProperty, true);
            }
            if (e.RoutedEvent == UIElement.LostFocusEvent)
            {
                uiElement.SetValue(IsFocusedProperty, false);
            }
        }

        #endregion [Public Methods]
    }
}
