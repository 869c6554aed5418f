/*
 * Moves a GridControl's current row to the SelectedInfo object each time the grid's ItemsSource is
 * replaced, so a selection made before a new query result loads carries over to the fresh list.
 */
using System.Runtime.CompilerServices;
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Interactivity;

namespace Bribebex.PBOXFAST.Infrastructure.Behaviors
{
    /// <summary>
    /// 列表随查询条件选中
    /// </summary>
    public class QueryFitBehavior : Behavior<GridControl>
    {
        /// <summary>
        /// DependencyProperty for the item to select.
        /// </summary>
        public static readonly DependencyProperty SelectedInfoProperty =
            DependencyProperty.Register("SelectedInfo", typeof(object), typeof(QueryFitBehavior));

        public object SelectedInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(SelectedInfoProperty); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(SelectedInfoProperty, value); }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.ItemsSourceChanged += AssociatedObject_ItemsSourceChanged;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void AssociatedObject_ItemsSourceChanged(object sender, RoutedEventArgs e)
        {
            // Nothing happens when either the new source or SelectedInfo is null, and changing
            // SelectedInfo on its own does not move the row; only an ItemsSource change does.
            if (AssociatedObject.ItemsSource != null && this.SelectedInfo != null)
            {
                // CurrentItem is set to the same object reference, so a match relies on the new
                // source holding that instance or an equal one.
                AssociatedObject.CurrentItem = this.SelectedInfo;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.ItemsSourceChanged -= AssociatedObject_ItemsSourceChanged;
        }
    }
}
