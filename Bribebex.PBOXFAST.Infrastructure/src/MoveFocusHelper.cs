/*
 * Moves WPF keyboard focus from an element to the next or previous one in traversal order. When
 * moving back from an HsTextBox named "textBox", traversal starts from its enclosing
 * HsNumericUpDown, so focus leaves the numeric control as a whole. The KeyEventArgs overloads
 * start from the event's OriginalSource. The object overloads take the element directly, and do
 * nothing for a source that is not a UIElement.
 */
using TORREBEX.WPF.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Bribebex.WPF.Controls;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class MoveFocusHelper
    {
        public static void MoveFocus(KeyEventArgs e, FocusNavigationDirection focusNavigationDirection)
        {
            // Creating a TraversalRequest for the selected direction.
            TraversalRequest request = new TraversalRequest(focusNavigationDirection);

            // Gets the element with keyboard focus.
            UIElement elementWithFocus = e.OriginalSource as UIElement;
            //因为数值框是三个控件整体构成的，所以要先找到该实例
            if (focusNavigationDirection == FocusNavigationDirection.Previous
                && elementWithFocus is HsTextBox
                && (e.OriginalSource as HsTextBox).Name == "textBox")
            {
                // If no HsNumericUpDown encloses the text box this gives null, and focus stays
                // where it is.
                elementWithFocus = VisualHelper.FindVisualParent<HsNumericUpDown>(elementWithFocus);
            }

            // Change keyboard focus.
            if (elementWithFocus != null)
            {
                // UIElement.MoveFocus carries out the traversal; its bool result is not used, so
                // when no target is found nothing changes.
                elementWithFocus.MoveFocus(request);
            }
        }
        public static void MoveNextFocus(KeyEventArgs e)
        {
            MoveFocus(e, FocusNavigationDirection.Next);
        }
        public static void MovePrevFocus(KeyEventArgs e)
        {
            MoveFocus(e, FocusNavigationDirection.Previous);
        }

        /// <summary>
        /// Same rules as the KeyEventArgs form, for callers that hold the element rather than a key
        /// event.
        /// </summary>
        public static void MoveFocus(object source, FocusNavigationDirection direction)
        {
            UIElement f = source as UIElement;
            if (f != null)
            {
                // Creating a TraversalRequest for the selected direction.
                TraversalRequest request = new TraversalRequest(direction);
                //因为数值框是三个控件整体构成的，所以要先找到该实例
                if (direction == FocusNavigationDirection.Previous)
                {
                    HsTextBox textBox = f as HsTextBox;
                    if (textBox != null && textBox.Name == "textBox")
                    {
                        f = VisualHelper.FindVisualParent<HsNumericUpDown>(f);
                    }
                }
                if (f != null)
                {
                    f.MoveFocus(request);
                }
            }
        }

        public static void MoveNextFocus(object source)
        {
            MoveFocus(source, FocusNavigationDirection.Next);
        }

        public static void MovePrevFocus(object source)
        {
            MoveFocus(source, FocusNavigationDirection.Previous);
        }
    }
}
