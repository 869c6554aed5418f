/*
 * A value key for a component security made of its code and market, usable in dictionaries and
 * convertible to and from a JSON string.
 */
using Newtonsoft.Json;
using System;

namespace Bribebex.PTrade.Stock.Basket
{
    public class ComponentCodeKey
    {
        /// <summary>
        /// 成分券代码
        /// </summary>
        public string ComponentCode { get; private set; }

        /// <summary>
        /// 成分券市场
        /// </summary>
        public string ComponentMarket { get; private set; }

        public ComponentCodeKey(string componentCode, string componentMarket)
        {
            this.ComponentCode = componentCode;
            this.ComponentMarket = componentMarket;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // Requires the exact runtime type, so a subclass never equals a ComponentCodeKey.
            if (!(obj.GetType().Equals(this.GetType())))
                return false;

            ComponentCodeKey key = (ComponentCodeKey)obj;

            // Ordinal, case-sensitive comparison; a null code or market here throws.
            return this.ComponentCode.Equals(key.ComponentCode)
                && this.ComponentMarket.Equals(key.ComponentMarket);
        }

        public override int GetHashCode()
        {
            return this.ComponentCode.GetHashCode() + this.ComponentMarket.GetHashCode();
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Reverses ToString; with no parameterless constructor, Json.NET fills the private-set
        /// properties through the constructor's parameters.
        /// </summary>
        public static explicit operator ComponentCodeKey(string jsonString)
        {
            return JsonConvert.DeserializeObject<ComponentCodeKey>(jsonString);
        }
    }
}
