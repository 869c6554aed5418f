/*
 * Identifies an order by entrust number plus exchange type, with value equality so keys can be
 * matched or used in hash collections. It round-trips through JSON via ToString and an explicit
 * cast from a string.
 */
using Newtonsoft.Json;
using System;

namespace Bribebex.PTrade.Stock.Advance.Models.ETFTrend
{
    public class ETFTrendEntrustKey
    {
        public string EntrustNo { get; private set; }
        public string ExchangeType { get; private set; }

        public ETFTrendEntrustKey(string entrustNo, string exchangeType)
        {
            EntrustNo = entrustNo;
            ExchangeType = exchangeType;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (!obj.GetType().Equals(this.GetType()))
            {
                return false;
            }

            ETFTrendEntrustKey oeKey = (ETFTrendEntrustKey)obj;

            return this.EntrustNo.Equals(oeKey.EntrustNo) && ExchangeType.Equals(oeKey.ExchangeType);
        }

        public override int GetHashCode()
        {
            // Sums both string hashes, so keys that are equal under Equals always produce the same
            // hash.
            return this.EntrustNo.GetHashCode() + this.ExchangeType.GetHashCode();
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static explicit operator ETFTrendEntrustKey(string jsonString)
        {
            return JsonConvert.DeserializeObject<ETFTrendEntrustKey>(jsonString);
        }
    }
}
