using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace SELLAFEN.DataCenter
{
    /// <summary>
    /// A module's own dispatch of stock order reports: the reports of the data service are handed
    /// to whoever was registered under the report's order key.
    /// </summary>
    public class QueryEntrustResponsesManager
    {
        private readonly ConcurrentDictionary<string, List<IUpdateResponse>> targets = new ConcurrentDictionary<string, List<IUpdateResponse>>();
        private IDataApi dataApi;
        private int seed;

        public void SetDataApi(IDataApi api)
        {
            if (dataApi != null)
            {
                dataApi.SecuEntrustReturn -= OnEntrustReturn;
            }
            dataApi = api;
            if (api != null)
            {
                api.SecuEntrustReturn += OnEntrustReturn;
            }
        }

        public void AddKey(string key, IUpdateResponse target, EntrustKeyType type)
        {
            var list = targets.GetOrAdd(key, k => new List<IUpdateResponse>());
            lock (list)
            {
                if (!list.Contains(target))
                {
                    list.Add(target);
                }
            }
        }

        /// <summary>A new batch number: the prefix followed by a running number, length digits in all.</summary>
        public int GetBatchNo(int prefix, int length)
        {
            int digits = System.Math.Max(1, length - prefix.ToString().Length);
            int modulo = (int)System.Math.Pow(10, System.Math.Min(digits, 9));
            return (int)System.Math.Min(int.MaxValue, prefix * (long)modulo + Interlocked.Increment(ref seed) % modulo);
        }

        private void OnEntrustReturn(StockEntrustQueryResponse response)
        {
            List<IUpdateResponse> list;
            if (!targets.TryGetValue(response.GetEntrustKey(), out list) && !targets.TryGetValue(response.EntrustNo ?? string.Empty, out list))
            {
                return;
            }
            IUpdateResponse[] copy;
            lock (list)
            {
                copy = list.ToArray();
            }
            foreach (var target in copy)
            {
                target.UpdateResponse(response);
            }
        }
    }
}
