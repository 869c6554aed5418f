/*
 * Opens the quote keyboard wizard when the user types in the window, but only while the session is
 * unlocked and the last opened module is the quote menu. Both handlers are hooked on Loaded and
 * share state. Key down records whether the keystroke is a shortcut and which key it was, and the
 * text input that follows for the same keystroke reuses both to decide whether to skip.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.Behaviors
{
    public class RegisterPreviewKeyDownBehavior : Behavior<CWindow>
    {
        CWindow _window;
        Global _global;

        /// <summary>
        /// Updated only on the quote-menu path of key down, so text input sees the last key
        /// recorded there.
        /// </summary>
        Key beforeKey;//记录上次listen的key
        /// <summary>
        ///  是快捷方式？
        /// </summary>
        private bool isShortcut;

        protected override void OnAttached()
        {
            base.OnAttached();

            base.AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            _window = sender as CWindow;
            _global = (Global)IoC.Get<IGlobal>();

            _window.PreviewKeyDown += _window_PreviewKeyDown;
            _window.PreviewTextInput += _window_PreviewTextInput;
        }

        void _window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            isShortcut = ShortcutService.FindShortcut(e) != null;
            if (isShortcut)
            {
                return;
            }
            bool isLocked = _global.IsLocked;

            string CurrentMenu = string.Empty;
            if (_global.UserConfig.HasItem(ConstantLocal.KEY_MODULE_LAST_OPEN_MODULE))
                CurrentMenu = _global.UserConfig.GetItem(ConstantLocal.KEY_MODULE_LAST_OPEN_MODULE).Value;

            if (!isLocked && CurrentMenu == Constant.MENU_QUOTE)
            {
                beforeKey = e.Key;
                if (beforeKey == Key.Escape || beforeKey == Key.Space) return;

                // Equality means only a bare Ctrl chord is skipped: Ctrl+C returns here, while
                // Ctrl+Shift+C still reaches the wizard.
                if (e.KeyboardDevice.Modifiers == ModifierKeys.Control) return;

                QUABERIX.Component.Quote.KeyboardWizardHandler.ShowQuaberixQuoteKeyboardWizardWindowHandler(_window, e.Key, string.Empty, false);
            }
        }

        void _window_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if(isShortcut)
            {
                return;
            }
            bool isLocked = _global.IsLocked;

            string CurrentMenu = string.Empty;
            if (_global.UserConfig.HasItem(ConstantLocal.KEY_MODULE_LAST_OPEN_MODULE))
                CurrentMenu = _global.UserConfig.GetItem(ConstantLocal.KEY_MODULE_LAST_OPEN_MODULE).Value;

            if (!isLocked && CurrentMenu == Constant.MENU_QUOTE)
            {
                if (beforeKey == Key.Escape || beforeKey == Key.Space) return;

                // Passes the typed text with Key.None and true, the reverse of the key-down call's
                // key, empty text and false.
                QUABERIX.Component.Quote.KeyboardWizardHandler.ShowQuaberixQuoteKeyboardWizardWindowHandler(_window, Key.None, e.Text, true);
            }
        }
    }
}
