/*
 * Identifies a monitored security by its code and exchange type, both set only through the
 * constructor. Equals and GetHashCode compare by value, so the key works in dictionaries such as
 * the ETF component map. ToString and the explicit string cast turn a key into JSON and back.
 */
using Newtonsoft.Json;

namespace Bribebex.PTrade.Stock.Advance.Models.ETFTrend
{
    /// <summary>
    /// ETF指数趋势线监控代码唯一标识
    /// </summary>
    public class ETFTrendCodeKey
    {
        /// <summary>
        /// 股票代码
        /// </summary>
        public string Code { get; private set; }

        /// <summary>
        /// 交易所代码
        /// </summary>
        public string ExchangeType { get; private set; }

        /// <summary>
        /// ETF指数趋势线监控代码构造方法
        /// </summary>
        /// <param name="code">股票代码</param>
        /// <param name="exchangeType">交易所代码</param>
        public ETFTrendCodeKey(string code, string exchangeType)
        {
            Code = code;
            ExchangeType = exchangeType;
        }

        /// <summary>
        /// 重写是否相同判断方法
        /// </summary>
        /// <param name="obj">对象</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Requires the exact same runtime type, so a subclass instance never equals a base
            // instance, and Equals stays symmetric.
            if (!obj.GetType().Equals(this.GetType()))
            {
                return false;
            }
            ETFTrendCodeKey key = (ETFTrendCodeKey)obj;
            // Code and ExchangeType must be non-null on this instance, because their own Equals is
            // called directly.
            return (this.Code.Equals(key.Code) && this.ExchangeType.Equals(key.ExchangeType));
        }

        /// <summary>
        /// 重写将代码字符串和交易所字符串的和作为hashCode
        /// </summary>
        public override int GetHashCode()
        {
            // Summing the two hashes matches Equals, since equal keys have equal parts. Swapped
            // pairs such as ("A","B") and ("B","A") collide but stay unequal. Overflow wraps in
            // the default unchecked context.
            return Code.GetHashCode() + ExchangeType.GetHashCode();
        }

        /// <summary>
        /// 重写输出实例对象
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// 定义字符串转ETFTrendCodeKey转换方式
        /// </summary>
        /// <param name="jsonString"></param>
        public static explicit operator ETFTrendCodeKey(string jsonString)
        {
            // Parses the JSON that ToString writes. Newtonsoft fills the object through the public
            // constructor by matching the code and exchangeType parameters to the JSON properties.
            return JsonConvert.DeserializeObject<ETFTrendCodeKey>(jsonString);
        }
    }
}
