/*
 * Carries the exchange code, both leg option codes and an int exercise amount for a combination
 * exercise. An unset amount stays 0. The constructor passes the user to the base Request and sets
 * the inherited AssetProp to 'B'.
 */
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public class OptionCombExerciseRequest : Request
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
        /// <summary>
        /// 行权数量
        /// </summary>
        public int EntrustAmount{get;set;}
        public OptionCombExerciseRequest(IUser user):base(user)
        {
            this.AssetProp = 'B';
        }
    }
}
