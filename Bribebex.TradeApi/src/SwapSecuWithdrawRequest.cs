/*
 * Holds what is needed to cancel an earlier order: the contract, the order's id, side, order type,
 * reference, exchange and stock code. It only stores the values. Note that its side and type codes
 * use different meanings from the fields with the same names in SwapSecuEntrustRequest.
 */
namespace Bribebex.TradeApi
{
    public class SwapSecuWithdrawRequest : Request
    {
        public SwapSecuWithdrawRequest(IUser user)
            : base(user)
        {
        }

        // 合约标识
        private string _contractId;
        public string ContractId
        {
            get { return _contractId; }
            set { _contractId = value; }
        }

        // 要撤委托的合同编号
        private string _orderId;
        public string OrderId
        {
            get { return _orderId; }
            set { _orderId = value; }
        }

        // 委托方向, 0-转入(卖出)，1-转出（买入）
        private int _orderSide;
        /// <summary>
        /// Here 0 is transfer-in (sell) and 1 is transfer-out (buy). This matches the 0-sell, 1-buy
        /// mapping of the entrust request.
        /// </summary>
        public int OrderSide
        {
            get { return _orderSide; }
            set { _orderSide = value; }
        }

        // 委托类型, 0-限价，1-市价类
        private int _orderType;
        /// <summary>
        /// Unlike OrderType on SwapSecuEntrustRequest, where 0 and 1 mean normal buy and fast
        /// subscription, here 0 is limit and 1 is market-type.
        /// </summary>
        public int OrderType
        {
            get { return _orderType; }
            set { _orderType = value; }
        }

        // 委托参考
        private string _entrustReference;
        public string EntrustReference
        {
            get { return _entrustReference; }
            set { _entrustReference = value; }
        }

        // 交易所代码, 0-深圳，1-上海, 2-券商核心系统
        private string _exchangeType;
        public string ExchangeType
        {
            get { return _exchangeType; }
            set { _exchangeType = value; }
        }

        // 证券代码
        private string _stockCode;
        public string StockCode
        {
            get { return _stockCode; }
            set { _stockCode = value; }
        }
    }
}
