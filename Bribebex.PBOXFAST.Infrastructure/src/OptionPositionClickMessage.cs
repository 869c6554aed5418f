using QUABERIX.Common.Models;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// OptionPositionClickMessage（期权持仓点击消息）
    /// </summary>
    public class OptionPositionClickMessage : MessageBase
    {
        /// <summary>
        /// 行情合约代码
        /// </summary>
        public QuoteCode QuoteCode { get; set; }

        /// <summary>
        /// 期权代码
        /// </summary>
        public string OptionCode { get; set; }

        /// <summary>
        /// 期权持仓数据信息
        /// </summary>
        public OptionQryPositionResponse PositionInfo { get; set; }
    }
}
