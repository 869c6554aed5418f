/*
 * Turns typing in a UserControl into calls that open the quote keyboard wizard on the main window,
 * found by its WindowSign. When the control loads, the behavior resolves Global and that window
 * and subscribes to PreviewKeyDown and PreviewTextInput. The key-down handler records the key and
 * whether it matched a shortcut, and the text-input handler for the same keystroke reads that
 * state. Both handlers stop when a shortcut matched, when the main menu contains the quote menu
 * entry, when Global is locked, or after Escape or Space.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TORREBEX.WPF.Controls;
using QUABERIX.Component.Quote;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.MarketDetail
{
    public class RegisterPreviewKeyDownBehavior : System.Windows.Interactivity.Behavior<UserControl>
    {
        private CWindow _window;
        private Global _global;
        /// <summary>
        /// The key-down handler writes these fields and the text-input handler reads them, because
        /// key-down runs before text input for the same keystroke.
        /// </summary>
        private Key _lastKeyDown; //最近按的鍵
        private bool _isShortcutKey = false;

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.Loaded += OnAssociatedObjectLoaded;
        }

        private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            _global = IoC.Get<IGlobal>(null) as Global;
            foreach (var item in Application.Current.Windows)
            {
                // If several windows match, the last one wins; if none match, _window stays null
                // and is passed on as null.
                if (item is CWindow && (item as CWindow).WindowSign == Constant.MENU_MAIN)
                {
                    _window = item as CWindow;
                }
            }
            // Removing the handlers before adding them keeps exactly one subscription, even when
            // Loaded fires more than once.
            this.AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
            this.AssociatedObject.PreviewTextInput -= AssociatedObject_PreviewTextInput;
            this.AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
            this.AssociatedObject.PreviewTextInput += AssociatedObject_PreviewTextInput;
        }

        private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Computed on every key-down, and it stays set for the PreviewTextInput of the same
            // keystroke.
            _isShortcutKey = (ShortcutService.FindShortcut(e) != null);
            if (_isShortcutKey)
            {
                return;
            }
            if (_global.MainMenuItemsSource.Any(m => m.MenuID == Constant.MENU_QUOTE))
            {
                return;
            }
            if (_global.IsLocked == false)
            {
                // Only recorded when the behavior is unlocked and neither of the earlier checks
                // returned, so the text-input check compares against the last key that passed
                // those checks.
                _lastKeyDown = e.Key;
                if (this._lastKeyDown == Key.Escape || this._lastKeyDown == Key.Space)  //Esc/Space不闪报
                {
                    return;
                }
                else if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                {
                    return;
                }
                else
                {
                    // Key-down passes the key with empty text, while text input passes Key.None
                    // with the typed text and a true flag.
                    KeyboardWizardHandler.ShowQuaberixQuoteKeyboardWizardWindowHandler(_window, e.Key, "", false);
                }
            }
        }

        private void AssociatedObject_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (_isShortcutKey)
            {
                return;
            }
            if (_global.MainMenuItemsSource.Any(m => m.MenuID == Constant.MENU_QUOTE))
            {
                return;
            }
            if (_global.IsLocked == false)
            {
                // Relies on the key recorded by the key-down of the same keystroke, so Escape or
                // Space followed by text input opens nothing.
                if (this._lastKeyDown == Key.Escape || this._lastKeyDown == Key.Space)  //Esc/Space不闪报
                {
                    return;
                }
                KeyboardWizardHandler.ShowQuaberixQuoteKeyboardWizardWindowHandler(_window, Key.None, e.Text, true);
            }
        }
    }
}
