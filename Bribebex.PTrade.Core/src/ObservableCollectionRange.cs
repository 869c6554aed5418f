/*
 * Inserts a batch of items at the front of an observable collection and sends one notification for
 * the whole batch rather than one per item. AddRange writes to the inner list directly, raises the
 * Count and indexer property changes, then raises one Add event; if building or raising it throws,
 * a Reset is raised instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
   public class ObservableCollectionRange<T> : ObservableCollection<T>
   {
      public ObservableCollectionRange() { }

      public ObservableCollectionRange(IEnumerable<T> collection)
          : base(collection)
      { }

      public void AddRange(IList<T> list)
      {
         // Throws if called from inside a CollectionChanged handler while other handlers are
         // attached, so listeners never see the list change mid-event.
         CheckReentrancy();
         var items = Items as List<T>;
         if (items != null)
         {
            // Keeps the batch's order ahead of existing items: [x] plus [a,b] becomes [a,b,x].
            items.InsertRange(0, list);
         }
         else
         {
            for (int i = 0; i < list.Count; i++)
            {
               // Inserting each item at its own index gives the same order as InsertRange.
               Items.Insert(i, list[i]);
            }
         }

         OnPropertyChanged("Count");
         OnPropertyChanged("Item[]");
         // The event carries starting index 0, matching the items inserted at the top; a view that
         // still rejects it is logged below and then told to reset.
         OnCollectionChanged(NotifyCollectionChangedAction.Add, list);
      }

      private void OnPropertyChanged(string propertyName)
      {
         OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
      }

      private void OnCollectionChanged(NotifyCollectionChangedAction action, IList<T> changedItems)
      {
         try
         {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, (System.Collections.IList)changedItems, 0));
         }
         catch (Exception ex)
         {
            LogHelper.LogException(ex, null);
            // Reset makes views reread the whole collection, so they still match the data.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
         }
      }
   }
}
