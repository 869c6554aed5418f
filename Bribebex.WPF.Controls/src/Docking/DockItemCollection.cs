/*
 * Observable list of DockItem objects; the override only forwards to the base, so notifications
 * are ObservableCollection's own.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Bribebex.WPF.Controls;

namespace Docking
{
    class DockItemCollection : ObservableCollection<DockItem>
    {
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
        }
    }
}
