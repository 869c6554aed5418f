/*
 * Extension on KeyEventArgs that tells a key handler whether to block a key press. It returns true
 * for Space, Up or Down while focus is in the text box of an HsComboBox with its drop-down open or
 * of an expanded QuaberixQuoteKeyboardWizard. It also returns true for Space on a button, and for
 * Enter on a button, check box or radio button. Every other key and source gives false.
 */
using QUABERIX.Component.Quote;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using HsTextBox = TORREBEX.WPF.Controls.HsTextBox;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public static class ShortcutHandleHelper
    {
        /// <summary>
        /// 除了快捷键事件中特殊处理的部分，其他的事件是否进行屏蔽
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool ShouldShield(this KeyEventArgs e)
        {
            string shortcut = ShortcutHelper.GetShortcut(e);
            //只针对快捷键的处理逻辑，屏蔽的快捷键主要是为了防止买们操作以下功能而错失了挂单时机
            if (shortcut == "Space" || shortcut == "Up" || shortcut == "Down")
            {
                // The text box is recognised by its template part name and its parent Grid's
                // TemplatedParent; the ?. makes a parent that is not a Grid end the test with
                // false instead of throwing.
                if (e.OriginalSource is HsTextBox //这是三态框
                    && (e.OriginalSource as HsTextBox).Name == "PART_TextBox"
                    && ((e.OriginalSource as HsTextBox).Parent as Grid)?.TemplatedParent is TORREBEX.WPF.Controls.HsComboBox
                     && (((e.OriginalSource as HsTextBox).Parent as Grid).TemplatedParent as TORREBEX.WPF.Controls.HsComboBox).IsDropDownOpen)
                {
                    return true;
                }

                // The keyboard wizard's part is named TextBox rather than PART_TextBox, so the two
                // cases differ by name as well as by templated parent.
                if (e.OriginalSource is HsTextBox //匹配下拉框为键盘精灵
                    && (e.OriginalSource as HsTextBox).Name == "TextBox"
                    && ((e.OriginalSource as HsTextBox).Parent as Grid)?.TemplatedParent is QuaberixQuoteKeyboardWizard
                    && (((e.OriginalSource as HsTextBox).Parent as Grid).TemplatedParent as QuaberixQuoteKeyboardWizard).IsExpanded)
                {
                    return true;
                }
            }
            // Space in a text box that matched neither open list also reaches this test and gives
            // false, since the source is not a button.
            if (shortcut == "Space")
            {
                if (e.OriginalSource is TORREBEX.WPF.Controls.HsButton
                    || e.OriginalSource is Bribebex.WPF.Controls.CButton
                    || e.OriginalSource is System.Windows.Controls.Button)
                {
                    return true;
                }
            }
            // Enter is never blocked in text boxes; only the listed button, check box and radio
            // button types count.
            if (shortcut == "Enter")
            {
                if (e.OriginalSource is TORREBEX.WPF.Controls.HsButton
                        || e.OriginalSource is Bribebex.WPF.Controls.CButton
                        || e.OriginalSource is System.Windows.Controls.Button
                        || e.OriginalSource is TORREBEX.WPF.Controls.HsCheckBox
                        || e.OriginalSource is System.Windows.Controls.CheckBox
                        || e.OriginalSource is TORREBEX.WPF.Controls.HsRadioButton
                        || e.OriginalSource is System.Windows.Controls.RadioButton)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
