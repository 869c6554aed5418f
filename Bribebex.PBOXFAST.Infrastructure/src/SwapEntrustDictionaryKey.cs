/*
 * Groups five order fields into a key that is compared by value, so it can be used in
 * dictionaries. ToString serializes the key to JSON, and an explicit cast from string rebuilds it.
 */
using Newtonsoft.Json;
using System;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class SwapEntrustDictionaryKey
    {
        public string OrderId { get; private set; }
        public char OrderStatus { get; private set; }
        public string SecurityCode { get; private set; }
        public string ExchangeType { get; private set; }
        public int BusinessAmount { get; private set; }

        public SwapEntrustDictionaryKey(string orderId, char orderStatus, string securityCode, string exchangeType, int businessAmount)
        {
            this.OrderId = orderId;
            this.OrderStatus = orderStatus;
            this.SecurityCode = securityCode;
            this.ExchangeType = exchangeType;
            this.BusinessAmount = businessAmount;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            // The runtime types must match exactly, so an instance of a subclass never equals an
            // instance of this class.
            if (!obj.GetType().Equals(this.GetType())) return false;

            SwapEntrustDictionaryKey key = obj as SwapEntrustDictionaryKey;

            // OrderId, SecurityCode and ExchangeType are compared with string Equals, which is
            // ordinal and case-sensitive. Because Equals is called on them, these fields must not
            // be null on this instance.
            return this.OrderId.Equals(key.OrderId)
                 && this.OrderStatus.Equals(key.OrderStatus)
                 && this.SecurityCode.Equals(key.SecurityCode)
                 && this.ExchangeType.Equals(key.ExchangeType)
                 && this.BusinessAmount.Equals(key.BusinessAmount);
        }

        public override int GetHashCode()
        {
            // The hash is the sum of the five field hashes, so keys that are equal always get the
            // same hash.
            return this.OrderId.GetHashCode()
                 + this.OrderStatus.GetHashCode()
                 + this.SecurityCode.GetHashCode()
                 + this.ExchangeType.GetHashCode()
                 + this.BusinessAmount.GetHashCode();
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Json.NET builds the key through the constructor by matching parameter names to the JSON
        /// property names.
        /// </summary>
        public static explicit operator SwapEntrustDictionaryKey(string jsonString)
        {
            return JsonConvert.DeserializeObject<SwapEntrustDictionaryKey>(jsonString);
        }
    }
}
