/*
 * Despite the drag name, attaches only a right-button-up handler to a CTabItem, which shows a
 * "Permission denied" message. OnDetaching only calls the base, so the handler stays subscribed
 * after the behavior is detached.
 */
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using System.Windows.Interactivity;

namespace Bribebex.WPF.Controls.Behaviors
{
    /// <summary>
    /// TabItem拖拽行为
    /// </summary>
    public class TabItemDraggableBehavior : Behavior<CTabItem>
    {
        /// <summary>
        /// OnAttached
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.MouseRightButtonUp += (s, e) =>
            {
                // The handler ignores its arguments, so every right-button release on the tab
                // shows the same message.
                MessageBox.Show("Permission denied");
            };
        }

        /// <summary>
        /// OnDetaching
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnDetaching()
        {
            base.OnDetaching();
        }
    }
}
