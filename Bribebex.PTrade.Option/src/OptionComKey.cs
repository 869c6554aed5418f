/*
 * Identifies an option position by its option code plus margin hold-direction char. Value equality
 * lets two instances with the same pair act as one dictionary or set key, and ToString with the
 * explicit string cast round-trips the key through JSON.
 */
using System;
using Newtonsoft.Json;

namespace Bribebex.PTrade.Option
{
    /// <summary>
    /// 期权合约组合键
    /// </summary>
    public class OptionComKey
    {
        #region Properies

        /// <summary>
        /// 期权代码
        /// </summary>
        public string OptionCode { get; private set; }

        /// <summary>
        /// 保证金计算买卖方向
        /// </summary>
        public char HoldType { get; private set; }

        #endregion

        public OptionComKey(string optionCode, char holdType)
        {
            OptionCode = optionCode;
            HoldType = holdType;
        }

        #region Public Methods

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The runtime types must match exactly, so a derived-type instance never equals a base
            // OptionComKey even when both fields agree.
            if (!obj.GetType().Equals(this.GetType()))
            {
                return false;
            }

            OptionComKey keyObj = (OptionComKey)obj;
            {
                if (this.OptionCode.Equals(keyObj.OptionCode))
                {
                    return this.HoldType.Equals(keyObj.HoldType);
                }
                else
                {
                    return false;
                }
            }
        }

        public override int GetHashCode()
        {
            // Summing both hashes keeps equal keys on equal hashes; different pairs may still
            // collide, which Equals then separates.
            return this.OptionCode.GetHashCode() + this.HoldType.GetHashCode();
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// The setters are private, so Json.NET builds the key through the constructor by matching
        /// JSON names to its optionCode and holdType parameters.
        /// </summary>
        public static explicit operator OptionComKey(string jsonString)
        {
            return JsonConvert.DeserializeObject<OptionComKey>(jsonString);
        }

        #endregion
    }
}
