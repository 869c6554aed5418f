/*
 * Limits which characters a WPF element accepts, through an attached InputMode property. Setting
 * the property runs OnInputModePropertyChanged, which hooks a PreviewTextInput handler onto the
 * element via eventTrigger. On each keystroke that handler reads the current mode and marks
 * disallowed text as handled, so the text never reaches the control.
 */
using System.Collections.Generic;
using System.Windows;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Runtime.CompilerServices;


namespace Bribebex.PBOXFAST.Infrastructure
{
    public static class InputHelper
    {
        /// <summary>
        /// OnInputModePropertyChanged looks up each element here, and any element without an entry
        /// gets a new PreviewTextInput handler.
        /// </summary>
        private static Dictionary<UIElement, RoutedEventHandler> _dic = new Dictionary<UIElement, RoutedEventHandler>();
        public static readonly DependencyProperty InputModeProperty = DependencyProperty.RegisterAttached(
            "InputMode",
            typeof(InputMode),
            typeof(InputHelper),
            new FrameworkPropertyMetadata(InputMode.All, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnInputModePropertyChanged));

        [MethodImpl(MethodImplOptions.NoInlining)] // 防止 net pdb 代理，从而无法获取正确的方法名
        public static void SetInputMode(DependencyObject obj, InputMode mode)
        {
            obj.SetValue(InputModeProperty, mode);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] // 防止 net pdb 代理，从而无法获取正确的方法名
        public static InputMode GetInputMode(DependencyObject obj)
        {
            return (InputMode)obj.GetValue(InputModeProperty);
        }
        private static void eventTrigger(UIElement element)
        {
            element.PreviewTextInput += delegate (object s, TextCompositionEventArgs e) {
                // The mode is read when the input arrives, not when the handler is attached, so a
                // later mode change takes effect in this same handler. InputMode.All, and any mode
                // not listed below, leaves e.Handled untouched.
                var mode = (InputMode)(s as UIElement).GetValue(InputModeProperty);
                if (mode == InputMode.Letter)
                {
                    Regex r = new Regex("[^a-zA-Z]+");
                    // Handled becomes true if any character falls outside the allowed set, which
                    // blocks the whole piece of text: in Letter mode "ab" passes while "a1" is
                    // rejected.
                    e.Handled = r.IsMatch(e.Text);
                }
                else if (mode == InputMode.Number)
                {
                    Regex r = new Regex("[^0-9]+");
                    e.Handled = r.IsMatch(e.Text);
                }
                else if (mode == InputMode.LetterAndNumber)
                {
                    Regex r = new Regex("[^0-9a-zA-Z]+");
                    e.Handled = r.IsMatch(e.Text);
                }
            };
        }
        private static void OnInputModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uiElement = d as UIElement;
            RoutedEventHandler value;
            //不存在句柄，为其绑定事件句柄
            if (!_dic.TryGetValue(uiElement, out value))
            {
                //PreviewTextInput 可阻止文本的输入
                eventTrigger(uiElement);
            }
        }
    }
}
