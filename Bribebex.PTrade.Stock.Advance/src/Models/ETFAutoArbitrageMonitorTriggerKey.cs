/*
 * A key built from an ETF code and a direction string. It has value equality and a matching hash
 * code, so two keys with the same pair find the same dictionary or set entry. Its JSON text from
 * ToString converts back into a key through the explicit string cast.
 */
namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class ETFAutoArbitrageMonitorTriggerKey
    {
        private string etfCode;
        private string direction;
        public string ETFCode
        {
            get
            {
                return this.etfCode;
            }
            set
            {
                this.etfCode = value;
            }
        }
        public string Direction
        {
            get
            {
                return this.direction;
            }
            set
            {
                this.direction = value;
            }
        }
        public ETFAutoArbitrageMonitorTriggerKey(string etfCode, string direction)
        {
            this.ETFCode = etfCode;
            this.Direction = direction;
        }
        public override bool Equals(object obj)
        {
            bool result;
            if (obj == null)
            {
                result = false;
            }
            else
            {
                // base.GetType() returns this object's runtime type, so only objects of exactly
                // the same class can be equal.
                if (!obj.GetType().Equals(base.GetType()))
                {
                    result = false;
                }
                else
                {
                    ETFAutoArbitrageMonitorTriggerKey eTFAutoArbitrageMonitorTriggerKey = (ETFAutoArbitrageMonitorTriggerKey)obj;
                    // Case-sensitive ordinal comparison of both parts; throws if this key's
                    // ETFCode or Direction is null.
                    result = (this.ETFCode.Equals(eTFAutoArbitrageMonitorTriggerKey.ETFCode) && this.Direction.Equals(eTFAutoArbitrageMonitorTriggerKey.Direction));
                }
            }
            return result;
        }
        public override int GetHashCode()
        {
            // Summing makes swapped pairs such as (A,B) and (B,A) share a hash, while Equals still
            // separates them; overflow wraps in the default unchecked context.
            return this.ETFCode.GetHashCode() + this.Direction.GetHashCode();
        }
        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
        /// <summary>
        /// Json.NET has no parameterless constructor here, so it calls the two-argument one,
        /// matching JSON property names to its parameters.
        /// </summary>
        public static explicit operator ETFAutoArbitrageMonitorTriggerKey(string jsonString)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ETFAutoArbitrageMonitorTriggerKey>(jsonString);
        }
    }
}
