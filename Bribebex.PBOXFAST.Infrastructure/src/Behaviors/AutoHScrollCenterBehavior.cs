/*
 * Scrolls a DevExpress TableView's horizontal scroller to the middle of its scrollable range once
 * the view first loads; the Loaded handler removes itself, so later reloads leave the position
 * alone.
 */
using System.Windows;
using DevExpress.Xpf.Grid;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Bribebex.WPF.Controls;
using System.Runtime.CompilerServices;

namespace Bribebex.PBOXFAST.Infrastructure.Behaviors
{
    /// <summary>
    /// 控件加载完成后滚动屏幕位置至中间位置
    /// </summary>
    public class AutoHScrollCenterBehavior : Behavior<TableView>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += OnLoaded;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnLoaded(object sender, System.EventArgs e)
        {
            ScrollViewer vScroll = VisualHelper.FindVisualChild<ScrollViewer>(AssociatedObject, "PART_HorizontalScrollBar");
            if (vScroll != null)
            {
                // The offset is half the scrollable width, so a ScrollableWidth of 400 puts the
                // offset at 200, leaving equal hidden content on each side.
                vScroll.ScrollToHorizontalOffset(vScroll.ScrollableWidth / 2);
            }
            AssociatedObject.Loaded -= OnLoaded;
        }
    }
}
