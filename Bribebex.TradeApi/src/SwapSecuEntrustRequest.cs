/*
 * Gathers the fields for a single order on a contract: which contract and security, exchange,
 * side, quantity, order type, prices, and optional settings. These include an algorithm JSON
 * string, a quote number, the product name and an ultra-contract id. Like the other request types,
 * it only stores what the caller sets and leaves all checking to whatever consumes it.
 */
namespace Bribebex.TradeApi
{
    public class SwapSecuEntrustRequest : Request
    {
        public SwapSecuEntrustRequest(IUser user)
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

        // 证券代码(衍生品子合约代码)
        private string _securityCode;
        public string SecurityCode
        {
            get { return _securityCode; }
            set { _securityCode = value; }
        }

        // 交易所类型, 0-深圳，1-上海, 2-券商核心系统
        private string _exchangeType;
        public string ExchangeType
        {
            get { return _exchangeType; }
            set { _exchangeType = value; }
        }

        // 委托方向, 0-卖出，1-买入
        private int _orderSide;
        /// <summary>
        /// 0 is sell and 1 is buy, the opposite of SwapOrderSide in the batch request.
        /// </summary>
        public int OrderSide
        {
            get { return _orderSide; }
            set { _orderSide = value; }
        }

        // 委托数量
        private int _entrustAmount;
        /// <summary>
        /// The quantity is an int with no lower bound enforced, so zero or negative counts pass
        /// through unchanged.
        /// </summary>
        public int EntrustAmount
        {
            get { return _entrustAmount; }
            set { _entrustAmount = value; }
        }

        // 委托类型, 0-普通买入委托，1-快速申购
        private int _orderType;
        public int OrderType
        {
            get { return _orderType; }
            set { _orderType = value; }
        }

        // 委托价格
        private double _entrustPrice;
        /// <summary>
        /// A double cannot hold every decimal price exactly, for example 10.01. Keep any rounding
        /// at the point of formatting.
        /// </summary>
        public double EntrustPrice
        {
            get { return _entrustPrice; }
            set { _entrustPrice = value; }
        }

        // 止损价格
        private double _stopPrice;
        public double StopPrice
        {
            get { return _stopPrice; }
            set { _stopPrice = value; }
        }

        // 算法交易参数(json串)
        private string _algoParam;
        /// <summary>
        /// The JSON text is held as a raw string. This class never parses or validates it.
        /// </summary>
        public string AlgoParam
        {
            get { return _algoParam; }
            set { _algoParam = value; }
        }

        // 报价编号(无询价时可空)
        private string _quoteNo;
        /// <summary>
        /// The field may be left null or empty when the order has no preceding quote request.
        /// </summary>
        public string QuoteNo
        {
            get { return _quoteNo; }
            set { _quoteNo = value; }
        }

        // 备注
        private string _remark;
        public string Remark
        {
            get { return _remark; }
            set { _remark = value; }
        }

        // 触发方式，0-限价，1-市价，2-对手价，3-排队价，4-成交即撤, 5-最优五档即时成交剩余撤销，6-最优五档即时成交剩余转限价
        private string _touchMode;
        public string TouchMode
        {
            get { return _touchMode; }
            set { _touchMode = value; }
        }

        // 委托参考
        private string _entrustReference;
        public string EntrustReference
        {
            get { return _entrustReference; }
            set { _entrustReference = value; }
        }

        // 券商产品名称
        private string _productionName;
        public string ProductionName
        {
            get { return _productionName; }
            set { _productionName = value; }
        }

        // 货币类型
        private string _moneyType;
        public string MoneyType
        {
            get { return _moneyType; }
            set { _moneyType = value; }
        }

        // 是否预交易 0-否，1-是
        private string _preTrade;
        public string PreTrade
        {
            get { return _preTrade; }
            set { _preTrade = value; }
        }

        // 组合标志
        private string _compoFlag;
        public string CompoFlag
        {
            get { return _compoFlag; }
            set { _compoFlag = value; }
        }

        // 超级合约标识
        private string _ultraContractId;
        /// <summary>
        /// This is held separately from ContractId. Setting one does not affect the other.
        /// </summary>
        public string UltraContractId
        {
            get { return _ultraContractId; }
            set { _ultraContractId = value; }
        }
    }
}
