using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 委托下单
    /// </summary>
    public class FutuEntrustRequest : FutuRequest
    {
        /// <summary>
        /// 实例化
        /// </summary>
        public FutuEntrustRequest(IUser user) : base(user)
        {
            // Every new order starts with hedge type '1'; set HedgeType after construction to send
            // another value, otherwise each order carries this default.
            HedgeType = '1';
            // EntrustProp is a string, unlike the char codes beside it, and starts as "0" for each
            // order. The other condition fields are left at zero, so TimeCondition,
            // VolumeCondition and FexMinVolume are sent as 0 unless a caller sets them.
            EntrustProp = "0";
        }

        /// <summary>
        /// 交易所
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 期货账号
        /// </summary>
        public string FuturesAccount { get; set; }

        /// <summary>
        /// 合约代码
        /// </summary>
        public string ContractCode { get; set; }

        /// <summary>
        /// 合约名称
        /// </summary>
        public string ContractName { get; set; }

        /// <summary>
        /// 委托买卖方向
        /// </summary>
        public char EntrustBS { get; set; }

        /// <summary>
        /// 方向
        /// </summary>
        public char FuturesDirection { get; set; }

        /// <summary>
        /// 投机套保类型
        /// </summary>
        public char HedgeType { get; set; }

        /// <summary>
        /// 委托手数(单量)
        /// </summary>
        public int EntrustAmount { get; set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice { get; set; }

        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp { get; set; }

        /// <summary>
        /// 委托引用
        /// </summary>
        public string OrderRef { get; set; }

        /// <summary>
        /// 前置编号
        /// </summary>
        public int FrontId { get; set; }

        /// <summary>
        /// 会话编号
        /// </summary>
        public int SessionId { get; set; }

        /// <summary>
        /// 有效期类型
        /// </summary>
        public int TimeCondition { get; set; }

        /// <summary>
        /// 成交量类型
        /// </summary>
        public int VolumeCondition { get; set; }

        /// <summary>
        /// 最小成交量
        /// </summary>
        public int FexMinVolume { get; set; }
    }
}
