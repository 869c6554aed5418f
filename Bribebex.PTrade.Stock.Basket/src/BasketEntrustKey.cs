/*
 * Identifies a basket order by its entrust number, exchange type and entrust type. Value equality
 * lets it key dictionaries and sets. It converts to JSON text through ToString and back through an
 * explicit cast from string.
 */
using System;
using Newtonsoft.Json;

namespace Bribebex.PTrade.Stock.Basket
{
    public class BasketEntrustKey
    {
        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo { get; private set; }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType { get; private set; }

        /// <summary>
        /// 委托类型    
        /// </summary>
        public char EntrustType { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="entrustNo"></param>
        /// <param name="exchangeType"></param>
        /// <param name="entrustType"></param>
        public BasketEntrustKey(string entrustNo, string exchangeType, char entrustType)
        {
            EntrustNo = entrustNo;
            ExchangeType = exchangeType;
            EntrustType = entrustType;
        }

        /// <summary>
        /// Two keys are equal only when their runtime types match exactly and all three fields
        /// match. EntrustNo and ExchangeType must be non-null on this instance, or the call throws.
        /// </summary>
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
            BasketEntrustKey run = (BasketEntrustKey)obj;
            bool is1 = this.EntrustNo.Equals(run.EntrustNo);
            bool is2 = this.ExchangeType.Equals(run.ExchangeType);
            bool is3 = this.EntrustType.Equals(run.EntrustType);
            return (is1 && is2 && is3);
        }

        /// <summary>
        /// Sums the three field hashes, so keys that are equal under Equals always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            int hCode1 = this.EntrustNo.GetHashCode();
            int hCode2 = this.ExchangeType.GetHashCode();
            int hCode3 = this.EntrustType.GetHashCode();

            return (hCode1 + hCode2 + hCode3);
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
        /// <summary>
        /// The setters are private and there is no parameterless constructor, so Json.NET builds
        /// the key through the public constructor, matching JSON property names to its parameter
        /// names.
        /// </summary>
        public static explicit operator BasketEntrustKey(string jsonString)
        {
            return JsonConvert.DeserializeObject<BasketEntrustKey>(jsonString);
        }

    }
}
