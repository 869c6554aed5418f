/*
 * Adds an attached boolean property that can stop a ComboBox from reacting to the mouse wheel
 * while its drop-down is closed. Changing the property on a ComboBox attaches a single
 * PreviewMouseWheel handler. On each scroll, that handler reads the current value through
 * GetIsEnableMouseWheel and marks the event handled when the value is false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TORREBEX.Plus.Helper
{
    public static class ComboBoxHelper
    {
        /// <summary>
        /// 启用鼠标滚轮
        /// </summary>
        public static readonly DependencyProperty IsEnableMouseWheelProperty =
             DependencyProperty.RegisterAttached("IsEnableMouseWheel", typeof(bool), typeof(ComboBoxHelper), new FrameworkPropertyMetadata(true, new PropertyChangedCallback((e, o) =>
             {
                 // The callback runs only when the effective value changes and the default is
                 // true, so a box where the property is never set to false gets no handler.
                 ComboBox comboBox = e as ComboBox;
                 if (comboBox != null)
                 {
                     // One shared handler is kept per combo box; it reads the current value.
                     comboBox.PreviewMouseWheel -= OnComboBoxPreviewMouseWheel;
                     comboBox.PreviewMouseWheel += OnComboBoxPreviewMouseWheel;
                 }
             })));

        private static void OnComboBoxPreviewMouseWheel(object sender, MouseWheelEventArgs args)
        {
            ComboBox comboBox = sender as ComboBox;
            // While the list is open the wheel is left alone, so it can still scroll the items;
            // for example, with the value false and the list closed, Handled becomes true.
            if (comboBox != null && !comboBox.IsDropDownOpen)
            {
                // Uses the current property value.
                var newValue = GetIsEnableMouseWheel(comboBox);
                args.Handled = !newValue;
            }
        }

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
    }
}
