/*
 * Identifies a position by fund account, stock code, exchange type and stock account, with value
 * equality over all four so it can serve as a dictionary key; ToString and the explicit string
 * cast convert it to and from JSON.
 */
using Newtonsoft.Json;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 持仓字典key
    /// </summary>
    public class PositionDictionaryKey
    {
        public string StockCode { get; private set; }
        public string FundAccount { get; private set; }
        public string ExchangeType { get; private set; }
        public string StockAccount { get; private set; }

        public PositionDictionaryKey(string fundAccount, string stockCode, string exchangeType, string stockAccount)
        {
            StockCode = stockCode;
            FundAccount = fundAccount;
            ExchangeType = exchangeType;
            StockAccount = stockAccount;
        }

        /// <summary>
        /// All four fields must be non-null, since Equals and GetHashCode call methods on them
        /// directly; the exact-type check keeps subclasses from matching.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (!obj.GetType().Equals(this.GetType())) return false;
            PositionDictionaryKey posDic = (PositionDictionaryKey)obj;
            return this.StockCode.Equals(posDic.StockCode)
                && this.FundAccount.Equals(posDic.FundAccount)
                && this.ExchangeType.Equals(posDic.ExchangeType)
                && this.StockAccount.Equals(posDic.StockAccount);
        }

        /// <summary>
        /// Summing the hashes is order-insensitive, so swapping values between fields gives the
        /// same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return this.StockCode.GetHashCode()
                + this.FundAccount.GetHashCode()
                + this.ExchangeType.GetHashCode()
                + this.StockAccount.GetHashCode();
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Deserialization goes through the four-argument constructor, whose parameter names match
        /// the JSON property names.
        /// </summary>
        public static explicit operator PositionDictionaryKey(string jsonString)
        {
            return JsonConvert.DeserializeObject<PositionDictionaryKey>(jsonString);
        }
    }
}
