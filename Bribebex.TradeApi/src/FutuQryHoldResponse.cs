/*
 * Holds one position row returned by a trading holding query, carrying quantities, prices, costs,
 * fees and account identifiers for one contract. The class extends Response and uses two storage
 * styles. Most quantity, price, cost and fee fields go through the base class's GetValue and
 * SetValue, keyed by a lambda that names the property. Identifiers, flags and the undocumented
 * trailing fields are plain auto-properties. Anything the base class does inside SetValue
 * therefore happens only for the first kind, so code filling or reading an instance should not
 * assume both kinds behave alike.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 富途交易-持仓查询响应
    /// </summary>
    public class FutuQryHoldResponse : Response
    {
        /// <summary>
        /// 沪深标志  Y是 N否
        /// </summary>
        public bool HSFlag { get; set; }

        /// <summary>
        /// 交易所及交易区
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 商品代码
        /// </summary>
        public string ContractCode { get; set; }

        /// <summary>
        /// 买卖类型，1买2卖
        /// </summary>
        public char EntrustBS { get; set; }

        /// <summary>
        /// 当前持仓
        /// </summary>
        public int HoldAmount
        {
            // The getter and setter pass a lambda naming HoldAmount itself. That lambda is the
            // only argument telling GetValue and SetValue which property is meant, so when this
            // pattern is copied to a new property the lambda must be changed to name the new one.
            get { return GetValue(() => HoldAmount); }
            // Assignment goes through SetValue rather than a backing field, so any work the base
            // class does on assignment runs here but not for auto-properties such as ContractCode
            // or FundAccount.
            set { SetValue(() => HoldAmount, value); }
        }

        /// <summary>
        /// 当前可用
        /// </summary>
        public int EnableAmount
        {
            // Nothing in this class ties EnableAmount to HoldAmount. Setting HoldAmount to 500
            // leaves EnableAmount at whatever it held before, so callers must set both.
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }

        /// <summary>
        /// 今日悬浮持仓 为今日转股/质押入库数量证券可用为零
        /// </summary>
        public int TodayHoldAmount
        {
            // TodayHoldAmount and TodayEnableAmount are independent int slots. No value in this
            // class is derived from another, and an int caps each at 2,147,483,647.
            get { return GetValue(() => TodayHoldAmount); }
            set { SetValue(() => TodayHoldAmount, value); }
        }

        /// <summary>
        /// 今日可用余额
        /// </summary>
        public int TodayEnableAmount
        {
            get { return GetValue(() => TodayEnableAmount); }
            set { SetValue(() => TodayEnableAmount, value); }
        }

        /// <summary>
        /// 昨日悬浮持仓  为昨日转股/质押入库数量证券可用为零
        /// </summary>
        public int OldHoldAmount
        {
            // The Old pair sits in its own slots beside the Today pair, and neither pair is
            // computed from the other.
            get { return GetValue(() => OldHoldAmount); }
            set { SetValue(() => OldHoldAmount, value); }
        }

        /// <summary>
        /// 昨日可用余额
        /// </summary>
        public int OldEnableAmount
        {
            get { return GetValue(() => OldEnableAmount); }
            set { SetValue(() => OldEnableAmount, value); }
        }

        /// <summary>
        /// 投机套保标志。1：非套保 ；2：套保 ；3 ：组合套保
        /// </summary>
        public char HedgeType
        {
            // HedgeType is a char, so the documented codes 1, 2 and 3 are the characters '1', '2'
            // and '3', whose numeric values are 49, 50 and 51. Comparing it with the integer 1
            // would not match. The same holds for EntrustBS, whose buy and sell codes are '1' and
            // '2'.
            get { return GetValue(() => HedgeType); }
            set { SetValue(() => HedgeType, value); }
        }

        /// <summary>
        /// 开仓均价
        /// </summary>
        public double OpenPrice
        {
            // Prices are doubles, so a value such as 10.1 is stored as the nearest binary
            // fraction, and exact equality checks between computed prices can fail.
            get { return GetValue(() => OpenPrice); }
            set { SetValue(() => OpenPrice, value); }
        }

        /// <summary>
        /// 持仓均价
        /// </summary>
        public double PositionPrice
        {
            get { return GetValue(() => PositionPrice); }
            set { SetValue(() => PositionPrice, value); }
        }

        /// <summary>
        /// 保证金
        /// </summary>
        public double Margin
        {
            get { return GetValue(() => Margin); }
            set { SetValue(() => Margin, value); }
        }

        /// <summary>
        /// 持仓盈亏
        /// </summary>
        public double HoldProfit
        {
            get { return GetValue(() => HoldProfit); }
            set { SetValue(() => HoldProfit, value); }
        }

        /// <summary>
        /// 当前余额
        /// </summary>
        public int CurrentAmount
        {
            // CurrentAmount is an int, whereas BeginCost, PreSellBalance and the Real balance
            // values are doubles. Moving one of those doubles into this property needs an explicit
            // cast that drops the fraction, so 12.7 becomes 12.
            get { return GetValue(() => CurrentAmount); }
            set { SetValue(() => CurrentAmount, value); }
        }

        /// <summary>
        /// 期初数量
        /// </summary>
        public double BeginCost
        {
            get { return GetValue(() => BeginCost); }
            set { SetValue(() => BeginCost, value); }
        }

        /// <summary>
        /// 当前成本
        /// </summary>
        public double CurrentCost
        {
            get { return GetValue(() => CurrentCost); }
            set { SetValue(() => CurrentCost, value); }
        }

        /// <summary>
        /// 当日累计的冻结待成交买入量
        /// </summary>
        public int UncomeBuyAmount
        {
            // The pending buy and sell amounts and the real available buy and sell amounts are
            // four separate int slots. This class computes no net figure from them.
            get { return GetValue(() => UncomeBuyAmount); }
            set { SetValue(() => UncomeBuyAmount, value); }
        }

        /// <summary>
        /// 当日累计的冻结待成交卖出量
        /// </summary>
        public int UncomeSellAmount
        {
            get { return GetValue(() => UncomeSellAmount); }
            set { SetValue(() => UncomeSellAmount, value); }
        }
        
        /// <summary>
        /// 昨日余额
        /// </summary>
        public double PreBuyBalance
        {
            get { return GetValue(() => PreBuyBalance); }
            set { SetValue(() => PreBuyBalance, value); }
        }

        /// <summary>
        /// 昨余额 即昨剩余数量
        /// </summary>
        public double PreSellBalance
        {
            get { return GetValue(() => PreSellBalance); }
            set { SetValue(() => PreSellBalance, value); }
        }

        /// <summary>
        /// 当日累计的实际可用买入量
        /// </summary>
        public int RealBuyAmount
        {
            get { return GetValue(() => RealBuyAmount); }
            set { SetValue(() => RealBuyAmount, value); }
        }

        /// <summary>
        /// 当日累计的实际可用卖出量
        /// </summary>
        public int RealSellAmount
        {
            get { return GetValue(() => RealSellAmount); }
            set { SetValue(() => RealSellAmount, value); }
        }
        
        /// <summary>
        /// 实际可用昨余额
        /// </summary>
        public double RealOpenBalance
        {
            get { return GetValue(() => RealOpenBalance); }
            set { SetValue(() => RealOpenBalance, value); }
        }

        /// <summary>
        /// 实际可用昨剩余数量
        /// </summary>
        public double RealSellBalance
        {
            get { return GetValue(() => RealSellBalance); }
            set { SetValue(() => RealSellBalance, value); }
        }


        /// <summary>
        /// 当日手续费付款
        /// </summary>
        public double TodayBuyFee
        {
            // TodayBuyFee and TodaySellFee are kept apart rather than netted, so a total fee must
            // be summed by the caller.
            get { return GetValue(() => TodayBuyFee); }
            set { SetValue(() => TodayBuyFee, value); }
        }

        /// <summary>
        /// 当日手续费收款
        /// </summary>
        public double TodaySellFee
        {
            get { return GetValue(() => TodaySellFee); }
            set { SetValue(() => TodaySellFee, value); }
        }

        /// <summary>
        /// 机构代码
        /// </summary>
        public string AccountCode
        {
            // AccountCode and AssetNo are strings held in the GetValue/SetValue store, unlike
            // FundAccount and StockAccount below, which are auto-properties.
            get { return GetValue(() => AccountCode); }
            set { SetValue(() => AccountCode, value); }
        }

        /// <summary>
        /// 资产号
        /// </summary>
        public string AssetNo
        {
            get { return GetValue(() => AssetNo); }
            set { SetValue(() => AssetNo, value); }
        }

        /// <summary>
        /// 资金账户
        /// </summary>
        public string FundAccount { get; set; }


        /// <summary>
        /// 交易所及交易区中文
        /// </summary>
        public string ExchangeTypeTrans { get; set; }

        /// <summary>
        /// 合约名称
        /// </summary>
        public string ContractName { get; set; }

        /// <summary>
        /// 持仓类型
        /// </summary>
        public string HoldType { get; set; }

        /// <summary>
        /// 持仓类型中文
        /// </summary>
        public string HoldTypeTrans { get; set; }

        /// <summary>
        /// 资产属性
        /// </summary>
        public char AssetProp { get; set; }

        /// <summary>
        /// 股票成本价
        /// </summary>
        public double CostPrice { get; set; }

        /// <summary>
        /// 市值
        /// </summary>
        public double MarketValue { get; set; }

        /// <summary>
        /// 股东代码
        /// </summary>
        public string StockAccount { get; set; }

        /// <summary>
        /// 股票类型
        /// </summary>
        public string StockType { get; set; }

        /// <summary>
        /// 质押冻结持仓
        /// </summary>
        public int ImpawnAmount { get; set; }

        /// <summary>
        /// 购买成本
        /// </summary>
        public double BuyCost { get; set; }

        /// <summary>
        /// 上下板额度
        /// </summary>
        public int BlockRealQuota { get; set; }

        /// <summary>
        /// 标准券合约编号
        /// </summary>
        public string ParentContractId { get; set; }

        /// <summary>
        /// 币种类型
        /// </summary>
        public string MoneyType { get; set; }
        /// <summary>
        /// The remaining properties have no doc comments and are plain auto-properties. They start
        /// at their type defaults of 0, 0.0, '\0' or null and never pass through SetValue.
        /// </summary>
        public double KeepMargin { get; set; }
        public double ForcedropPrice { get; set; }
        public double PaidIncome { get; set; }
        /// <summary>
        /// ErrorMessage stays null until something assigns it, so readers should allow for null as
        /// well as an empty string.
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// FuturesDirection is a char like EntrustBS, and an unset value is '\0' rather than any
        /// code character.
        /// </summary>
        public char FuturesDirection { get; set; }
        /// <summary>
        /// InitDate is an int, so an unset value reads as 0 and cannot be told apart from an
        /// explicit 0.
        /// </summary>
        public int InitDate { get; set; }
        public string ClientName { get; set; }
        public string FuturesAccount { get; set; }
        public string FutuCode { get; set; }
        public string PositionStr { get; set; }
        public double MarketPrice { get; set; }
        public double FutuMargin { get; set; }
        /// <summary>
        /// AmountPerHand defaults to 0, and integer division of a quantity by it while unset throws
        /// DivideByZeroException.
        /// </summary>
        public int AmountPerHand { get; set; }
        public double FloatIncome { get; set; }
    }
}
