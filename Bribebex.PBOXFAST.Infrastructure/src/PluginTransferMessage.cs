using QUABERIX.Common.Models;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 插件转换消息
    /// </summary>
    public class PluginTransferMessage:MessageBase
    {
        /// <summary>
        /// 转换的级数
        /// </summary>
        public int TransferLevel { get; set; }
        /// <summary>
        /// 委托买卖
        /// </summary>
        public char EntrustBs { get; set; }
        /// <summary>
        /// 证券代码
        /// </summary>
        public QuoteCode QuoteCode { get; set; }
        /// <summary>
        /// ViewModel的名字
        /// </summary>
        public string ViewModelName { get; set; }
        /// <summary>
        /// 数据组ID  默认0
        /// </summary>
        public int ViewModelGroupId { get; set; }
        /// <summary>
        /// 是否是极速交易
        /// </summary>
        public bool IsFlashTrade { get; set; }

        /// <summary>
        /// 股票市场信息
        /// </summary>
        public FlashStockMarketInfo StockMarketInfo { get; set; }
    }
}
