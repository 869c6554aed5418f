/*
 * Provides two attached properties for HsComboBox. IsDropDownOpen, when set to true on a
 * non-editable box, hooks a left-button handler that toggles the template part PART_Popup. It does
 * this when a click lands on a Border that is not inside PART_Button or PART_ContentHost.
 * IsEnableMouseWheel attaches a PreviewMouseWheel handler that reads the current value on each
 * scroll and marks the event handled when the value is false and the list is closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Bribebex.WPF.Controls;
using TORREBEX.WPF.Controls;
namespace TORREBEX.Plus.Helper
{
    public static class HsComboBoxHelper
    {
        /// <summary>
        /// 可点击弹出
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.RegisterAttached("IsDropDownOpen", typeof(Boolean), typeof(HsComboBoxHelper), new FrameworkPropertyMetadata(false, new PropertyChangedCallback((e, o) =>
            {
                HsComboBox comboBox = e as HsComboBox;
                // The handler is removed on every change, so a switch to false detaches it and a
                // repeated switch to true leaves exactly one subscription.
                if (comboBox != null)
                    comboBox.PreviewMouseLeftButtonDown -= ComboBox_PreviewMouseLeftButtonDown;
                if (comboBox != null && (bool)o.NewValue)
                {
                    // IsEditable is checked only when the property changes, so a box that becomes
                    // editable later keeps its handler.
                    if (!comboBox.IsEditable)
                    {
                        comboBox.PreviewMouseLeftButtonDown += ComboBox_PreviewMouseLeftButtonDown;
                    }
                }

            })));

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool GetIsDropDownOpen(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDropDownOpenProperty);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetIsDropDownOpen(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDropDownOpenProperty, value);
        }

        private static void ComboBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            HsComboBox comb = sender as HsComboBox;

            // Only clicks whose original source is a Border are considered; other hits return at
            // once.
            if (!(args.OriginalSource is Border s)) return;
            var btn = s.FindVisualParent<ToggleButton>();
            // Clicks inside the toggle button or the text host are left to the control's own
            // handling and do not toggle the popup here.
            if (btn != null && btn.Name == "PART_Button")
                return;

            var sv = s.FindVisualParent<ScrollViewer>();
            if (sv != null && sv.Name == "PART_ContentHost")
                return;

            // The popup is found by name in the visual tree; if the template has none, the click
            // has no effect. The event is not marked handled, so it keeps routing.
            var popup = comb.FindVisualChild<Popup>("PART_Popup");
            if (popup != null)
                popup.IsOpen = !popup.IsOpen;
        }

        /// <summary>
        /// 启用鼠标滚轮
        /// </summary>
        public static readonly DependencyProperty IsEnableMouseWheelProperty =
             DependencyProperty.RegisterAttached("IsEnableMouseWheel", typeof(bool), typeof(HsComboBoxHelper), new FrameworkPropertyMetadata(true, new PropertyChangedCallback((e, o) =>
              {
                  // As with ComboBoxHelper, the default is true, so the handler is attached only
                  // after the value first becomes false.
                  HsComboBox comboBox = e as HsComboBox;
                  if (comboBox != null)
                  {
                      // A single handler is kept attached and reads the current value on each event.
                      comboBox.PreviewMouseWheel -= ComboBox_PreviewMouseWheel;
                      comboBox.PreviewMouseWheel += ComboBox_PreviewMouseWheel;
                  }
              })));

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool GetIsEnableMouseWheel(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnableMouseWheelProperty);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetIsEnableMouseWheel(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnableMouseWheelProperty, value);
        }

        private static void ComboBox_PreviewMouseWheel(object sender, MouseWheelEventArgs args)
        {
            // Sender is cast to ComboBox, which holds for boxes hooked by the callback above; an
            // open list keeps normal wheel scrolling.
            if (!(sender as ComboBox).IsDropDownOpen)
            {
                var newValue = GetIsEnableMouseWheel((DependencyObject)sender);
                args.Handled = !newValue;
            }
        }
    }
}
