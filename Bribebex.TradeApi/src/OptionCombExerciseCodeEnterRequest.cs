/*
 * Carries an exchange code and the two leg option codes for a combination exercise. The user is
 * passed to the base Request, and the inherited AssetProp is set to 'B' on construction.
 */
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public class OptionCombExerciseCodeEnterRequest : Request
    {
        /// <summary>
        /// 交易所代码
        /// </summary>
        public string ExchangeType{get;set;}
        /// <summary>
        /// 第一腿期权代码
        /// </summary>
        public string FirstOptionCode{get;set;}
        /// <summary>
        /// 第二腿期权代码
        /// </summary>
        public string SecondOptionCode{get;set;}
        public OptionCombExerciseCodeEnterRequest(IUser user):base(user)
        {
            this.AssetProp = 'B';
        }
    }
}
