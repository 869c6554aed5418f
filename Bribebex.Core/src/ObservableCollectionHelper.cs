/*
 * Removes every item that matches a condition from an observable collection and returns how many
 * were removed.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace Bribebex.Core
{
    /// <summary>
    /// 可观测集合类辅助类
    /// </summary>
    public static class ObservableCollectionHelper
    {
        /// <summary>
        /// 移除符合条件的对象
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Remove<T>(this ObservableCollection<T> coll, Func<T, bool> condition)
        {
            // Matches are copied to a list first so the collection is not changed while it is
            // being enumerated.
            var list = coll.Where(condition).ToList();
            foreach (var item in list)
            {
                coll.Remove(item);
            }

            return list.Count;
        }
    }
}
