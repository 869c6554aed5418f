/*
 * Extension method that turns a key event into a display string for a shortcut, such as
 * Ctrl+Shift+S. It returns null for Tab and for keys it treats as not bindable, and an empty
 * string for a bare Backspace. Otherwise it builds a Ctrl+ and Shift+ prefix from the current
 * keyboard modifiers, followed by a readable name for the key. Alt is never written into the
 * string.
 */
using System.Windows.Input;

namespace Bribebex.WPF.Core
{
    public static class ShortcutHelper
    {
        public static string GetShortcut(this KeyEventArgs e)
        {
            // Null here and in the range check below means no shortcut, while the empty string
            // from a bare Backspace is a separate result callers must tell apart.
            if (e.Key == Key.Tab)
            {
                return null;
            }

            if (e.Key == Key.Back && Keyboard.Modifiers == ModifierKeys.None)
            {
                return string.Empty;
            }

            var key = e.Key;

            // With Alt held, WPF reports Key.System and puts the real key in SystemKey; under an
            // IME it reports ImeProcessed and puts the real key in ImeProcessedKey.
            if (e.Key == Key.System)
            {
                key = e.SystemKey;
            }
            else if (e.Key == Key.ImeProcessed)
            {
                key = e.ImeProcessedKey;
            }

            // Rejects every key strictly between NumLock and LaunchApplication2 in WPF's Key
            // ordering, which covers Scroll, the left and right Shift, Ctrl and Alt keys, and the
            // browser and media keys, so pressing only a modifier yields null.
            if (key > Key.NumLock && key < Key.LaunchApplication2)
            {
                return null;
            }

            var result = string.Empty;

            // Modifiers are read from the global Keyboard state at call time, not from the event.
            if ((Keyboard.Modifiers & ModifierKeys.Control) > 0)
            {
                result += "Ctrl+";
            }

            if ((Keyboard.Modifiers & ModifierKeys.Shift) > 0)
            {
                result += "Shift+";
            }

            switch (key)
            {
                // Windows keys end in a plus sign as if they were a prefix, so Ctrl with LWin
                // gives Ctrl+WinKey+.
                case Key.LWin:
                case Key.RWin:
                    result += "WinKey+";
                    break;
                case Key.Return:
                    result += "Enter";
                    break;
                case Key.Back:
                    result += "Backspace";
                    break;
                // OEM keys map to fixed characters regardless of the active keyboard layout.
                case Key.Oem1:
                    result += ";";
                    break;
                case Key.Oem3:
                    result += "`";
                    break;
                case Key.Oem5:
                    result += @"\";
                    break;
                case Key.Oem6:
                    result += "]";
                    break;
                case Key.OemPlus:
                    result += "=";
                    break;
                case Key.OemMinus:
                    result += "-";
                    break;

                case Key.Oem4:
                    result += "[";
                    break;
                case Key.Oem7:
                    result += "'";
                    break;
                case Key.OemComma:
                    result += ",";
                    break;
                case Key.OemPeriod:
                    result += ".";
                    break;
                case Key.Oem2:
                    result += "/";
                    break;

                case Key.Add:
                    result += "Add";
                    break;
                case Key.Subtract:
                    result += "Subtract";
                    break;
                case Key.Multiply:
                    result += "Multiply";
                    break;
                case Key.Divide:
                    result += "Divide";
                    break;
                case Key.Decimal:
                    result += "Decimal";
                    break;

                case Key.D0:
                case Key.D1:
                case Key.D2:
                case Key.D3:
                case Key.D4:
                case Key.D5:
                case Key.D6:
                case Key.D7:
                case Key.D8:
                case Key.D9:
                    // Trim('D') strips the leading D, so D5 becomes 5 and Ctrl with D5 gives
                    // Ctrl+5.
                    result += key.ToString().Trim('D');
                    break;

                case Key.NumPad0:
                case Key.NumPad1:
                case Key.NumPad2:
                case Key.NumPad3:
                case Key.NumPad4:
                case Key.NumPad5:
                case Key.NumPad6:
                case Key.NumPad7:
                case Key.NumPad8:
                case Key.NumPad9:
                    // Inserting at index 6 splits the name after NumPad, so NumPad7 becomes NumPad
                    // 7.
                    result += key.ToString().Insert(6, " ");
                    break;

                default:
                    // Other keys use the enum name, so Key.F5 gives F5 and Key.A with Ctrl gives
                    // Ctrl+A.
                    result += key.ToString();
                    break;
            }

            return result;
        }
    }
}
