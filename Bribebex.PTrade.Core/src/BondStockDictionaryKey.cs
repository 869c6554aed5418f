namespace Bribebex.PTrade.Core
{
    /// <summary>
    ///转债正股关系字典Key类
    /// </summary>
    public class BondStockDictionaryKey
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 交易所代码
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="code"></param>
        /// <param name="exchangeType"></param>
        public BondStockDictionaryKey(string code, string exchangeType)
        {
            // The key is used for equality and hashing. Changing Code or ExchangeType after it is
            // stored in a dictionary makes that entry impossible to find.
            Code = code;
            ExchangeType = exchangeType;
        }

        /// <summary>
        /// 重写Equals方法
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            // Only the exact same type is equal, so an instance of a derived type never equals a
            // base instance.
            if (!obj.GetType().Equals(GetType())) return false;

            BondStockDictionaryKey target = (BondStockDictionaryKey)obj;

            // string.Equals compares ordinally and is case sensitive. A null Code or ExchangeType
            // here throws.
            return Code.Equals(target.Code) && ExchangeType.Equals(target.ExchangeType);
        }

        /// <summary>
        /// 重写 GetHashCode
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The sum is unchecked and may wrap. Swapped values such as ("A","B") and ("B","A")
            // share a hash, and Equals tells them apart.
            return Code.GetHashCode() + ExchangeType.GetHashCode();
        }
    }
}
