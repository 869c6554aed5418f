using System.Collections.Concurrent;
using System.Linq;

namespace SELLAFEN
{
    /// <summary>
    /// The orders of one task, kept by order key: how much is entrusted and still open, and how
    /// much has been dealt, from the last report of each order.
    /// </summary>
    public class ResponseManger : ConcurrentDictionary<string, QueryResponse>
    {
        private readonly object sync = new object();

        /// <summary>Amount entrusted and neither dealt nor withdrawn.</summary>
        public int EntrustAmount { get; set; }

        /// <summary>Amount entrusted in all.</summary>
        public int ActualEntrustAmount { get; set; }

        public int BusinessAmount { get; set; }

        public double BusinessBalance { get; set; }

        /// <summary>Counts a new order's amount as open (a negative amount takes it back).</summary>
        public void AddEntrsut(int amount)
        {
            lock (sync)
            {
                EntrustAmount += amount;
                ActualEntrustAmount += amount;
            }
        }

        /// <summary>Takes an order report: new deals leave the open amount, a withdrawn rest leaves it too.</summary>
        public void UpdateResponse(QueryResponse response)
        {
            lock (sync)
            {
                string key = response.GetEntrustKey();
                QueryResponse old;
                TryGetValue(key, out old);
                int oldBusiness = old?.BusinessAmount ?? 0;
                bool oldClosed = old != null && old.IsWithdrawn;
                EntrustAmount -= response.BusinessAmount - oldBusiness;
                if (response.IsWithdrawn && !oldClosed)
                {
                    EntrustAmount -= response.EntrustAmount - response.BusinessAmount;
                }
                this[key] = response;
                BusinessAmount = Values.Sum(r => r.BusinessAmount);
                BusinessBalance = Values.Sum(r => r.BusinessBalance);
            }
        }
    }
}
