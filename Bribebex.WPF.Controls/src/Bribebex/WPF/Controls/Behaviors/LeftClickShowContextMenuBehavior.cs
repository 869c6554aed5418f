/*
 * Opens a CButton's context menu on left click, anchored to the button, and blocks the usual
 * right-click opening, so the menu only appears through Click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Bribebex.WPF.Controls.Behaviors
{
    /// <summary>
    /// 自动点击弹出的行为
    /// </summary>
    public class LeftClickShowContextMenuBehavior : Behavior<CButton>
    {
        /// <summary>
        /// OnAttached
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.Click += this.AssociatedObject_Click;
            this.AssociatedObject.ContextMenuOpening += this.AssociatedObject_ContextMenuOpening;
        }

        /// <summary>
        /// 按钮Click事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AssociatedObject_Click(object sender, RoutedEventArgs e)
        {
            // A ContextMenu must be assigned to the button before it is clicked; PlacementTarget
            // anchors the menu to the button.
            var context = this.AssociatedObject.ContextMenu;
            context.PlacementTarget = this.AssociatedObject;
            context.IsOpen = true;
        }

        /// <summary>
        /// 当右键点击时，事件阻塞
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AssociatedObject_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Handling ContextMenuOpening cancels the automatic right-click open; opening by
            // setting IsOpen in the Click handler is not affected.
            e.Handled = true;
        }
    }
}
