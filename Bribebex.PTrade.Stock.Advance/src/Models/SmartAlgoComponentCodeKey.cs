/*
 * Immutable key that pairs a security code with its market. It can serve in hash-based collections
 * and converts to and from JSON text like the other models.
 */
using System;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 证券代码组合
    /// </summary>
    [Serializable]
    public class SmartAlgoComponentCodeKey
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public string ComponentCode { get; private set; }
        /// <summary>
        /// 所属市场
        /// </summary>
        public string ComponentMarket { get; private set; }

        public SmartAlgoComponentCodeKey(string componentCode, string componentMarket)
        {
            this.ComponentCode = componentCode;
            this.ComponentMarket = componentMarket;
        }
        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            if (!obj.GetType().Equals(this.GetType())) { return false; }
            SmartAlgoComponentCodeKey key = (SmartAlgoComponentCodeKey)obj;
            // Ordinal, case-sensitive comparison; a null ComponentCode on this instance throws
            // here instead of returning false.
            return this.ComponentCode.Equals(key.ComponentCode) && this.ComponentMarket.Equals(key.ComponentMarket);
        }
        public override int GetHashCode()
        {
            return ComponentCode.GetHashCode() + ComponentMarket.GetHashCode();
        }
        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Because the setters are private and there is no parameterless constructor,
        /// deserialization goes through the two-argument constructor, whose parameter names match
        /// the JSON property names.
        /// </summary>
        public static explicit operator SmartAlgoComponentCodeKey(string jsonString)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<SmartAlgoComponentCodeKey>(jsonString);
        }
    }
}
