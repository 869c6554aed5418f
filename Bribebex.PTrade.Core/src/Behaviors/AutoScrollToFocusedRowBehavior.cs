/*
 * Lets a grid view scroll to its focused row only while the view has keyboard focus. GotFocus
 * turns AllowScrollToFocusedRow on and LostFocus turns it off, so focused-row changes made while
 * the user is elsewhere leave the scroll position alone.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Interactivity;

namespace Bribebex.PTrade.Core.Behaviors
{
    /// <summary>
    ///  自动滑到表格行
    /// </summary>
    public class AutoScrollToFocusedRowBehavior : Behavior<DataViewBase>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.GotFocus += AssociatedObject_GotFocus;
            this.AssociatedObject.LostFocus += AssociatedObject_LostFocus;
        }

        /// <summary>
        /// Handlers are removed before the base detach, while AssociatedObject is still set.
        /// </summary>
        protected override void OnDetaching()
        {
            this.AssociatedObject.GotFocus -= AssociatedObject_GotFocus;
            this.AssociatedObject.LostFocus -= AssociatedObject_LostFocus;
            base.OnDetaching();
        }

        private void AssociatedObject_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            this.AssociatedObject.AllowScrollToFocusedRow = true;
        }
        private void AssociatedObject_LostFocus(object sender, RoutedEventArgs e)
        {
            this.AssociatedObject.AllowScrollToFocusedRow = false;
        }
    }
}
