/*
 * Auto-sizes a TableView's columns whenever the view becomes visible, its grid's ItemsSource or
 * DataContext changes, or the bound collection raises CollectionChanged. Each trigger goes through
 * DelayedBestFit, which asks ShouldCallBestFit for a throttle decision and then queues at most one
 * BestFitColumns call at SystemIdle priority. The throttle gap grows with every request, so bursts
 * of changes produce few refits. Handlers added in OnAttached are removed in OnDetaching through
 * the stored grid and collection references.
 */
using DevExpress.Xpf.Grid;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interactivity;
using System;
using System.Collections.Specialized;
using System.Windows.Threading;
using System.Runtime.CompilerServices;

namespace Bribebex.PBOXFAST.Infrastructure.Behaviors
{
    /// <summary>
    /// wpf datagrid列宽自适应
    /// </summary>
    public class BestFitColumnsBehavior : Behavior<TableView>
    {
        /// <summary>
        /// Kept so detaching and the queued refit use the same view that was attached.
        /// </summary>
        private TableView _associatedObject;
        /// <summary>
        /// Stopwatch timestamp of the last request the throttle let through; zero until the first
        /// one.
        /// </summary>
        private long lastTimerCalledTimestamp;
        /// <summary>
        /// Counts every request, including rejected ones, which widens the throttle gap over the
        /// behavior's lifetime.
        /// </summary>
        private int bestFitCounter;
        /// <summary>
        /// The queued refit; while it is still pending, no second one is queued.
        /// </summary>
        private DispatcherOperation bestFitCallerOperation;
        private DataControlBase _grid;
        /// <summary>
        /// The single collection currently subscribed to, so it can be unsubscribed when
        /// ItemsSource changes or on detach.
        /// </summary>
        private INotifyCollectionChanged _observedCollection;
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnAttached()
        {
            _associatedObject = AssociatedObject;
            _associatedObject.IsVisibleChanged += AssociatedObject_IsVisibleChanged;
            AttachItemSourceChangesHandler();
            AttachCollectionChangedHandler();
            base.OnAttached();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnDetaching()
        {
            _associatedObject.IsVisibleChanged -= AssociatedObject_IsVisibleChanged;
            var desc = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(DataControlBase.ItemsSourceProperty, typeof(GridControl));
            desc.RemoveValueChanged(_grid, OnItemsSourceChanged);
            desc = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(FrameworkElement.DataContextProperty, typeof(GridControl));
            desc.RemoveValueChanged(_grid, DataContext_Changed);
            if (_observedCollection != null)
            {
                _observedCollection.CollectionChanged -= OnCollectionChanged;
                _observedCollection = null;
            }
            base.OnDetaching();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AssociatedObject_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Refits only when the view turns visible, not when it is hidden.
            if ((bool)e.NewValue == true && AssociatedObject.IsVisible)
            {
                DelayedBestFit();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AttachItemSourceChangesHandler()
        {
            _grid = _associatedObject.Grid;
            var desc = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(DataControlBase.ItemsSourceProperty, typeof(GridControl));
            // ItemsSource and DataContext are watched through property descriptors on the grid;
            // the same descriptors and handlers must be used in OnDetaching to remove them.
            desc.AddValueChanged(_grid, OnItemsSourceChanged);
            desc = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(FrameworkElement.DataContextProperty, typeof(GridControl));
            desc.AddValueChanged(_grid, DataContext_Changed);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            DelayedBestFit();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AttachCollectionChangedHandler()
        {
            var collectionView = _associatedObject.Grid.ItemsSource as INotifyCollectionChanged;
            // Drops the old collection's subscription first, so at most one collection feeds
            // OnCollectionChanged.
            if (_observedCollection != null)
            {
                _observedCollection.CollectionChanged -= OnCollectionChanged;
            }
            _observedCollection = collectionView;
            // A source that does not raise collection notifications is stored as null and only
            // refits on ItemsSource, DataContext or visibility changes.
            if (collectionView != null)
            {
                collectionView.CollectionChanged += OnCollectionChanged;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DelayedBestFit()
        {
            // A request the throttle accepts while a refit is still pending is dropped, but it
            // still moves the throttle timestamp forward.
            if (ShouldCallBestFit())
            {
                if (bestFitCallerOperation == null)
                {
                    // SystemIdle priority runs the refit after pending layout and input work, so
                    // column widths are measured against the rows already rendered.
                    bestFitCallerOperation = Application.Current.Dispatcher.BeginInvoke(() => { _associatedObject.BestFitColumns(); }, DispatcherPriority.SystemIdle);
                }
                else
                {
                    if (bestFitCallerOperation.Status == DispatcherOperationStatus.Completed)
                    {
                        bestFitCallerOperation = Application.Current.Dispatcher.BeginInvoke(() => { _associatedObject.BestFitColumns(); }, DispatcherPriority.SystemIdle);
                    }
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ShouldCallBestFit()
        {
            long now = Stopwatch.GetTimestamp();
            // Both operands are long, so the division truncates to whole seconds before it is
            // stored as a double.
            double timeElapsed = (now - lastTimerCalledTimestamp) / Stopwatch.Frequency;
            bestFitCounter++;
            // The required gap is 5·log2(counter) seconds: the first request needs more than 0,
            // the second more than 5, the fourth more than 10 and the eighth more than 15 whole
            // seconds since the last accepted request.
            if (timeElapsed > Math.Log(bestFitCounter, 2) * 5)
            {
                lastTimerCalledTimestamp = now;
                return true;
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnItemsSourceChanged(object sender, EventArgs e)
        {
            DelayedBestFit();
            // Refits and then moves the collection subscription to the new source.
            AttachCollectionChangedHandler();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DataContext_Changed(object sender, EventArgs e)
        {
            DelayedBestFit();
        }
    }
}
