using Bribebex.Core;
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Request to enter a two-leg option combination strategy by its codes; CombBS gives the
    /// direction and each leg carries its own covered hold type.
    /// </summary>
    public class OptionCombEntrustCodeEnterRequest : Request
    {
        /// <summary>
        /// 交易所代码
        /// </summary>
        public string ExchangeType{get;set;}
        /// <summary>
        /// 期权组合策略代码
        /// </summary>
        public string OptCombCode{get;set;}
        /// <summary>
        /// 期权组合策略编码
        /// </summary>
        public string OptCombId{get;set;}
        /// <summary>
        /// 委托方向
        /// </summary>
        public char CombBS{get;set;}
        /// <summary>
        /// 第一腿期权代码
        /// </summary>
        public string FirstOptionCode{get;set;}
        /// <summary>
        /// 第一腿期权代码备兑类型
        /// </summary>
        public char FirstOptHoldType{get;set;}
        /// <summary>
        /// 第二腿期权代码
        /// </summary>
        public string SecondOptionCode{get;set;}
        /// <summary>
        /// 第二腿期权代码备兑类型
        /// </summary>
        public char SecondOptHoldType{get;set;}
        public OptionCombEntrustCodeEnterRequest(IUser user):base(user)
        {
            // The constructor always marks the request as an option request, so callers need not
            // set AssetProp for option business.
            this.AssetProp = 'B';
        }
    }
}
