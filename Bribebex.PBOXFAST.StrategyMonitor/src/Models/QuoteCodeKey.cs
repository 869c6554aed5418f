/*
 * Immutable identifier of a quoted contract made of a product code and a market code. Two keys are
 * equal only when both codes match exactly, which makes the type usable as a dictionary key.
 * ToString writes it as JSON, and the explicit cast from string reads that JSON back into a key.
 */
using Newtonsoft.Json;
using System;

namespace Bribebex.PBOXFAST.StrategyMonitor.Models
{
    /// <summary>
    /// 行情使用的合约唯一标识
    /// </summary>
    public class QuoteCodeKey
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="prodCode"></param>
        /// <param name="marketCode"></param>
        public QuoteCodeKey(string prodCode, string marketCode)
        {
            this.ProdCode = prodCode;
            this.MarketCode = marketCode;
        }

        /// <summary>
        /// 代码
        /// </summary>
        public string ProdCode { get; private set; }

        /// <summary>
        /// 交易通道
        /// </summary>
        public string MarketCode { get; private set; }

        /// <summary>
        /// 定值判定规则
        /// （代码与交易通道需完全匹配）
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object obj)
        {
            if(obj == null)
            {
                return false;
            }
            // Requires the exact same runtime type, so an instance of a subclass never equals a
            // QuoteCodeKey.
            if (!obj.GetType().Equals(this.GetType()))
            {
                return false;
            }
            QuoteCodeKey key = (QuoteCodeKey)obj;
            // String.Equals is an ordinal, case-sensitive comparison; a null ProdCode or
            // MarketCode on this instance throws.
            return (ProdCode.Equals(key.ProdCode)
                && MarketCode.Equals(key.MarketCode));
        }

        /// <summary>
        /// 获取哈希值
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Equal keys give equal sums; keys whose two codes are swapped also collide.
            return ProdCode.GetHashCode() + MarketCode.GetHashCode();
        }
        /// <summary>
        /// 序列化为JSON字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Produces JSON holding ProdCode and MarketCode, the form the explicit string cast
            // below reads back.
            return JsonConvert.SerializeObject(this);
        }
        /// <summary>
        /// 转换强制类型转换
        /// </summary>
        /// <param name="jsonString"></param>
        public static explicit operator QuoteCodeKey(string jsonString)
        {
            return JsonConvert.DeserializeObject<QuoteCodeKey>(jsonString);
        }
    }
}
