using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TORREBEX.Plus.Helper
{
    /// <summary>
    /// Attached switch that stops the mouse wheel from changing a closed combo box's selection; the
    /// open drop-down still scrolls normally.
    /// </summary>
    public static class ComboBoxHelper
    {
        /// <summary>
        /// 启用鼠标滚轮
        /// </summary>
        public static readonly DependencyProperty IsEnableMouseWheelProperty =
             DependencyProperty.RegisterAttached("IsEnableMouseWheel", typeof(bool), typeof(ComboBoxHelper), new FrameworkPropertyMetadata(true, new PropertyChangedCallback((e, o) =>
             {
                 ComboBox comboBox = e as ComboBox;
                 if (comboBox != null)
                 {
                     // A new handler is added on every value change and never removed, so each
                     // later handler reads the value captured in its own change.
                     comboBox.PreviewMouseWheel += new MouseWheelEventHandler((sender, args) =>
                     {
                         // Only a closed list is guarded; when open, the wheel must reach the
                         // popup.
                         if (!(sender as ComboBox).IsDropDownOpen)
                         {
                             // Uses the value captured at this change, not the current property
                             // value.
                             var newValue = (bool)o.NewValue;
                             args.Handled = !newValue;
                         }
                     });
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
    }
}
