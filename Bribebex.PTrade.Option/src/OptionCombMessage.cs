using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Option
{
    /// <summary>
    /// 期权合约组合消息
    /// </summary>
    public class OptionCombMessage : MessageBase
    {
        #region Properties

        /// <summary>
        /// 组合买卖方向（组合策略为BuyOrSell时有效）
        /// </summary>
        public char CombBS { get; set; }

        /// <summary>
        /// 组合代码
        /// </summary>
        public string OptionCombCode { get; set; }

        /// <summary>
        /// 期权持仓信息
        /// </summary>
        public OptionQryPositionResponse OptionPositionInfo { get; set; }

        /// <summary>
        /// 期权合约组合信息
        /// </summary>
        public OptionCombInfo OptionCombInfo { get; set;}

        /// <summary>
        /// 期权组合持仓信息
        /// </summary>
        public OptionQryCombHoldResponse OptionCombPositionInfo { get; set; }

        #endregion
    }
}
