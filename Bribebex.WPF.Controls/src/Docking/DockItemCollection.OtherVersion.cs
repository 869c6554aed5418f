/*
 * Keeps DockItem objects in an observable list that notifies listeners when items are added,
 * removed, moved or replaced.
 */
namespace Docking
{
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using Bribebex.WPF.Controls;

    internal class DockItemCollection : ObservableCollection<DockItem>
    {
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // The base call raises CollectionChanged; without it, listeners would not see any
            // change.
            base.OnCollectionChanged(e);
        }
    }
}
