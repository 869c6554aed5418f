using System;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 回测订单信息
    /// </summary>
    public class BackTestOrdersInfo
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public string order_id { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime create_time { get; set; }
        /// <summary>
        /// 股票代码
        /// </summary>
        public string stock_code { get; set; }
        /// <summary>
        /// 买卖方向
        /// </summary>
        public string order_direction { get; set; }
        /// <summary>
        /// 委托数量
        /// </summary>
        public long order_amount { get; set; }
        /// <summary>
        /// 委托价格
        /// </summary>
        public decimal order_price { get; set; }
        /// <summary>
        /// 手续费， -1 为表示为初始化数据， 例如：2.15
        /// </summary>
        public decimal commission { get; set; }
        /// <summary>
        /// 委托状态
        /// </summary>
        public string order_status { get; set; }
    }
}
