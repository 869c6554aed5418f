using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询合约手续费和保证金比例
    /// </summary>
    public class FutuQryCommissionRateRequest : FutuRequest
    {
        /// <summary>
        /// 实例化
        /// </summary>
        public FutuQryCommissionRateRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 委托买卖标识
        /// </summary>
        public char EntrustBS { get; set; }

        /// <summary>
        /// 期货开平仓方向
        /// </summary>
        public char FuturesDirection { get; set; }

        /// <summary>
        /// 证券类型
        /// </summary>
        public string StockType { get; set; }

        /// <summary>
        /// 合约标识
        /// </summary>
        public int FutureKindID { get; set; }

        /// <summary>
        /// 计算手续费方式
        /// </summary>
        public char FeeType { get; set; }

        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr { get; set; }

        /// <summary>
        /// 请求行数
        /// </summary>
        public int RequestNum { get; set; }
    }
}
