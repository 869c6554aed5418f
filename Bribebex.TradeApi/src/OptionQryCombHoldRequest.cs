using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Queries combination holdings by strategy and leg codes; QueryMode selects the query style.
    /// </summary>
    public class OptionQryCombHoldRequest : Request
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
        /// 第一腿期权代码
        /// </summary>
        public string FirstOptionCode{get;set;}
        /// <summary>
        /// 第二腿期权代码
        /// </summary>
        public string SecondOptionCode{get;set;}
        /// <summary>
        /// 查询模式
        /// </summary>
        public char QueryMode{get;set;}
        public OptionQryCombHoldRequest(IUser user):base(user)
        {
            // Marks the holding query as option business.
            this.AssetProp = 'B';
        }
        public string PositionStr { get; set; }
        public string CombCode { get; set; }
    }
}
