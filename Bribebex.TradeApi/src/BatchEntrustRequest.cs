
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Batch order request. The Str fields carry one entry per order in matching order, so entry i
    /// of each list together describes order i; EntrustNum gives the order count those lists refer
    /// to.
    /// </summary>
    public class BatchEntrustRequest : Request
    {
        /// <summary>
        /// The user is handed to the base Request, which binds the batch to the signed-in trading
        /// user.
        /// </summary>
        public BatchEntrustRequest(IUser user)
            : base(user)
        {
        }

        /// <summary>
        /// 批号
        /// </summary>
        public int BatchNo { get; set; }

        /// <summary>
        /// 委托个数
        /// </summary>
        public int EntrustNum { get; set; }

        /// <summary>
        /// 交易所类型(依次对应委托记录)
        /// </summary>
        public string ExchangeTypeStr { get; set; }

        /// <summary>
        /// 股东账户
        /// </summary>
        public string StockAccountStr { get; set; }

        /// <summary>
        /// 委托方向（0买入、1卖出）
        /// </summary>
        public string EntrustBsStr { get; set; }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCodeStr { get; set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        public string EntrustPriceStr { get; set; }

        /// <summary>
        /// 委托数量
        /// </summary>
        public string EntrustAmountStr { get; set; }

        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustPropStr { get; set; }
    }
}
