/*
 * Holds filters for a combination exercise flow query, including exchange, combination code, leg
 * codes, contract ID and position string. The user goes to the base Request, and AssetProp is set
 * to 'B'.
 */
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public class OptionQryCombExerciseFlowRequest : Request
    {
        /// <summary>
        /// 交易所代码
        /// </summary>
        public string ExchangeType{get;set;}
        public OptionQryCombExerciseFlowRequest(IUser user):base(user)
        {
            this.AssetProp = 'B';
        }
        public string OptionCombCode { get; set; }
        public string FirstOptionCode { get; set; }
        public string SecondOptionCode { get; set; }
        public string PositionStr { get; set; }
        public string ContractId { get; set; }
        /// <summary>
        /// StartDate is an int, so a request built without setting it carries 0.
        /// </summary>
        public int StartDate { get; set; }
    }
}
