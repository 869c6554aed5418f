using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Queries the combination order flow, filtered by strategy and direction and ordered by
    /// SortDirection.
    /// </summary>
    public class OptionQryCombEntrustFlowRequest : Request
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
        /// 排序方向
        /// </summary>
        public char SortDirection{get;set;}
        /// <summary>
        /// 委托方向
        /// </summary>
        public char CombBS{get;set;}
        public OptionQryCombEntrustFlowRequest(IUser user):base(user)
        {
            // Marks the flow query as option business.
            this.AssetProp = 'B';
        }
        public int StartDate { get; set; }
    }
}
