/*
 * Identifies a deal by its entrust number, business id and stock code, with value equality so the
 * key can be used in a dictionary. It also turns itself into JSON text and back.
 */
using System;
using Newtonsoft.Json;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 成交字典Key
    /// </summary>
    public class DealDictionaryKey
    {
        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo { get; private set; }

        /// <summary>
        /// 业务代码
        /// </summary>
        public string BusinessId { get; private set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; private set; }

        public DealDictionaryKey(string entrustNo, string businessId, string stockCode)
        {
            this.EntrustNo = entrustNo;
            this.BusinessId = businessId;
            this.StockCode = stockCode;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // The exact runtime type must match, so an instance of a subclass never equals this
            // key.
            if (!obj.GetType().Equals(this.GetType()))
            {
                return false;
            }
            DealDictionaryKey tmp = (DealDictionaryKey)obj;
            // All three strings must match by ordinal, case-sensitive comparison.
            return this.EntrustNo.Equals(tmp.EntrustNo) && this.BusinessId.Equals(tmp.BusinessId) && this.StockCode.Equals(tmp.StockCode);
        }

        public override int GetHashCode()
        {
            // Adding the three hashes gives equal keys equal hash codes, which keeps it consistent
            // with Equals.
            return this.EntrustNo.GetHashCode() + this.BusinessId.GetHashCode() + this.StockCode.GetHashCode();
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// This reverses ToString. Json.NET builds the key through the constructor, whose parameter
        /// names match the property names.
        /// </summary>
        public static explicit operator DealDictionaryKey(string jsonString)
        {
            return JsonConvert.DeserializeObject<DealDictionaryKey>(jsonString);
        }
    }
}
