/*
 * Keeps the vertical scroll of a DevExpress GridControl in step with a bound row number. When the
 * grid loads, the behavior finds its inner ScrollViewer named "scr" and listens for changes to its
 * ScrollableHeight. A change to that height, to CurrentRow or to AutoPosition runs ScrollIntoView.
 * ScrollIntoView maps the row number onto a vertical offset using the current row count of
 * ItemsSource. No scroll can happen until the Loaded handler has found the viewer.
 */
using DevExpress.Xpf.Grid;
using Bribebex.WPF.Controls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using TORREBEX.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public class AutoScrollIntoViewBehavior : Behavior<GridControl>
    {
        public static readonly DependencyProperty AutoPositionProperty = DependencyProperty.Register("AutoPosition",
                                                     typeof(bool), typeof(AutoScrollIntoViewBehavior),
                                                     new FrameworkPropertyMetadata(true, OnAutoPositionChanged));

        static void OnAutoPositionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Switching AutoPosition back on scrolls at once; switching it off does nothing,
            // because ScrollIntoView returns early.
            if (obj is AutoScrollIntoViewBehavior bh)
            {
                bh.ScrollIntoView();
            }
        }
        public bool AutoPosition
        {
            get { return (bool)GetValue(AutoPositionProperty); }
            set { SetValue(AutoPositionProperty, value); }
        }

        public static readonly DependencyProperty CurrentRowProperty = DependencyProperty.Register("CurrentRow",
                                                typeof(int), typeof(AutoScrollIntoViewBehavior),
                                                new FrameworkPropertyMetadata(0, OnCurrentRowChanged));

        static void OnCurrentRowChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is AutoScrollIntoViewBehavior bh)
            {
                bh.ScrollIntoView();
            }
        }
        public int CurrentRow
        {
            get { return (int)GetValue(CurrentRowProperty); }
            set { SetValue(CurrentRowProperty, value); }
        }



        /// <summary>
        /// The viewer is found on Loaded; count is the last row count read from an ICollection
        /// ItemsSource.
        /// </summary>
        ScrollViewer sv;
        int count;
        /// <summary>
        /// These handlers are kept in fields so the same delegate instances can be removed in
        /// OnDetaching.
        /// </summary>
        System.EventHandler scrollableHeightChanged;
        RoutedEventHandler loaded;
        protected override void OnAttached()
        {
            scrollableHeightChanged = (c, d) =>
            {
                ScrollIntoView();
            };
            loaded = (a, b) =>
            {
                var descriptor = DependencyPropertyDescriptor.FromProperty(ScrollViewer.ScrollableHeightProperty, typeof(ScrollViewer));
                // Loaded can fire more than once, so the old viewer's listener is dropped before a
                // new viewer is looked up; this leaves only one live subscription.
                if (sv != null) { descriptor.RemoveValueChanged(sv, scrollableHeightChanged); }
                sv = VisualHelper.FindVisualChild<ScrollViewer>(AssociatedObject, "scr");

                descriptor.AddValueChanged(sv, scrollableHeightChanged);
            };
            AssociatedObject.Loaded += loaded;
            var itemsSourceDescriptor = DependencyPropertyDescriptor.FromProperty(GridControl.ItemsSourceProperty, typeof(GridControl));
            itemsSourceDescriptor.AddValueChanged(AssociatedObject, (a, b) =>
            {
                // count is taken when ItemsSource is replaced by an ICollection and refreshed
                // before each scroll.
                if (AssociatedObject.ItemsSource is System.Collections.ICollection cloc)
                {
                    count = cloc.Count;
                }
            });
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= loaded;
            // The guard covers detaching before any Loaded, when no viewer was ever hooked.
            if (sv != null && scrollableHeightChanged != null)
            {
                DependencyPropertyDescriptor.FromProperty(ScrollViewer.ScrollableHeightProperty, typeof(ScrollViewer))
                    .RemoveValueChanged(sv, scrollableHeightChanged);
            }
            base.OnDetaching();
        }

        private void ScrollIntoView()
        {
            if (!AutoPosition) { return; }
            // A source that is not an ICollection keeps the last stored count.
            if (AssociatedObject?.ItemsSource is System.Collections.ICollection items) { count = items.Count; }
            // At least two rows are needed, because the formula divides by count - 1.
            if (count <= 1) { return; }
            if (sv == null) { return; }
            try
            {
                int rownb = this.CurrentRow;
                // Row 1 maps to the top and row count to ScrollableHeight, plus a viewport-ratio
                // nudge; count/2 is integer division. Example: ScrollableHeight 900, count 10, row
                // 5, viewport 100 of extent 1000 gives 900*4/9 + (5-5)*0.1 = 400.
                double offset = sv.ScrollableHeight * (rownb - 1) / (count - 1) + (rownb - count / 2) * (sv.ViewportHeight / sv.ExtentHeight);
                sv.ScrollToVerticalOffset(offset);
            }
            catch (System.Exception ex)
            {
                // Failures are logged as warnings and leave the scroll position as it was.
                UcfContext.LogWarn(ex.Message, GetType().Name);
            }
        }
    }
}
