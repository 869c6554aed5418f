/*
 * Collects the fields for one batch order: a security code, exchange, side, order type and pricing
 * settings, plus a list of per-entry tuples in SwapEntrustClob. Every member is a plain get/set
 * pair with no validation, so null strings or out-of-range codes are kept as given. Side and order
 * type are ints. Exchange type, touch mode, pre-trade and similar flags are strings holding digit
 * codes such as "0" or "1".
 */
using System;
using System.Collections.Generic;

namespace Bribebex.TradeApi
{
    public class SwapSecuBatchEntrustRequest : Request
    {
        public SwapSecuBatchEntrustRequest(IUser user)
            : base(user)
        {
            // The list starts empty, so callers can Add entries straight after construction. The
            // public setter can still replace it, including with null.
            SwapEntrustClob = new List<Tuple<string, int, string, string>>();
        }

        // 证券代码
        private string _securityCode;
        public string SecurityCode
        {
            get { return _securityCode; }
            set { _securityCode = value; }
        }

        // 交易所代码, 0-深圳，1-上海
        private string _exchangeType;
        public string ExchangeType
        {
            get { return _exchangeType; }
            set { _exchangeType = value; }
        }

        // 委托方向, 0-申报交易买入，1-申报交易卖出
        private int _swapOrderSide;
        /// <summary>
        /// Here 0 means buy and 1 means sell. This is the reverse of OrderSide in
        /// SwapSecuEntrustRequest, so check which request you are filling.
        /// </summary>
        public int SwapOrderSide
        {
            get { return _swapOrderSide; }
            set { _swapOrderSide = value; }
        }

        // 委托类型, 0-普通证券买入，1-快速申购
        private int _swapOrderType;
        public int SwapOrderType
        {
            get { return _swapOrderType; }
            set { _swapOrderType = value; }
        }

        // 算法交易参数
        private string _algoParam;
        public string AlgoParam
        {
            get { return _algoParam; }
            set { _algoParam = value; }
        }

        // 触发方式，0-限价，1-市价，2-对手价，3-排队价，4-成交即撤, 5-最优五档即时成交剩余撤销，6-最优五档即时成交剩余转限价
        private string _touchMode;
        public string TouchMode
        {
            get { return _touchMode; }
            set { _touchMode = value; }
        }

        // 委托价格, 股票类型的为两位小数
        private double _entrustPrice;
        /// <summary>
        /// A double holds a two-decimal price such as 10.01 only approximately. Any rounding to two
        /// places has to happen where the value is formatted, not here.
        /// </summary>
        public double EntrustPrice
        {
            get { return _entrustPrice; }
            set { _entrustPrice = value; }
        }

        // 止损价格, 股票类型的为两位小数
        private double _stopPrice;
        public double StopPrice
        {
            get { return _stopPrice; }
            set { _stopPrice = value; }
        }

        // 备注
        private string _remark;
        public string Remark
        {
            get { return _remark; }
            set { _remark = value; }
        }

        // 货币类型
        private string _moneyType;
        public string MoneyType
        {
            get { return _moneyType; }
            set { _moneyType = value; }
        }

        // 组合标志
        private string _compoFlag;
        public string CompoFlag
        {
            get { return _compoFlag; }
            set { _compoFlag = value; }
        }

        // 是否预交易 0-否，1-是
        private string _preTrade;
        public string PreTrade
        {
            get { return _preTrade; }
            set { _preTrade = value; }
        }

        // 拆单标志
        private string _splitFlag;
        public string SplitFlag
        {
            get { return _splitFlag; }
            set { _splitFlag = value; }
        }

        // 篮子交易委托信息
        private List<Tuple<string, int, string, string>> _swapEntrustClob;
        /// <summary>
        /// The four tuple items have no names. Their meaning rests only on position, so the order
        /// of values in each Tuple must stay fixed.
        /// </summary>
        public List<Tuple<string, int, string, string>> SwapEntrustClob
        {
            get { return _swapEntrustClob; }
            set { _swapEntrustClob = value; }
        }
    }
}
