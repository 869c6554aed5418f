/*
 * Adds redemption details to the entrust response as two plain stored values: display text and a
 * one-character large-redemption flag.
 */
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 证券赎回应答
    /// </summary>
    public class SecumRedeemResponse: SecumEntrustResponse
    {
        private string _redeemInfo;
        /// <summary>
        /// 赎回信息(用于显示赎回的额外信息)
        /// </summary>
        public string RedeemInfo
        {
            get { return _redeemInfo; }
            set { _redeemInfo = value; }
        }
        /// <summary>
        /// The flag is a char, so it is compared with '1' or '0'; an unset value is '\0'.
        /// </summary>
        private char _dispartCount;
        /// <summary>
        /// 巨额赎回标志  1：巨额顺延  0：全额赎回
        /// </summary>
        public char DispartCount
        {
            get { return _dispartCount; }
            set { _dispartCount = value; }
        }
    }
}
