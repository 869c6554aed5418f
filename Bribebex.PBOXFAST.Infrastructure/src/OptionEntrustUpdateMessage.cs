using QUABERIX.Common.Models;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 期权委托更新消息
    /// </summary>
    public class OptionEntrustUpdateMessage : MessageBase
    {
        /// <summary>
        /// 委托信息详情
        /// </summary>
        public OptionQryEntrustResponse EntrustInfo { get; set; }

        #region 第三方数据

        /// <summary>
        /// 资产性质
        /// </summary>
        public char AssetProp { get; set; }

        /// <summary>
        /// 成交数量
        /// </summary>
        public int BusinessAmount { get; set; }

        /// <summary>
        /// 撤单数量
        /// </summary>
        public int WithdrawAmount { get; set; }

        /// <summary>
        /// 委托状态
        /// </summary>
        public char EntrustStatus { get; set; }

        /// <summary>
        /// 成交价格
        /// </summary>
        public double BusinessPrice { get; set; }

        /// <summary>
        /// 成交金额
        /// </summary>
        public double BusinessBalance { get; set; }

        /// <summary>
        /// 是否委托响应
        /// </summary>
        public bool IsByEntrustResponse { get; set; }

        #endregion
    }
}
