/*
 * Maps JSON from a trading or backtesting server onto the engine's base position, transaction,
 * order, response and K-line types through Newtonsoft.Json attributes. Most overrides just forward
 * to the base member so that a JsonProperty attribute can give it the server's field name. A few
 * members are computed instead of stored: positions work out the frozen quantity from the held and
 * available amounts, and transactions turn one signed amount into a direction label and an
 * absolute quantity. K-line responses pass their data element to a custom converter that builds
 * the QKLineInfo list.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace QUABERIX.Engine.BackTesting.BRINOLIA.Server
{
    /// <summary>
    /// Position record that adds separate long and short amounts, prices and costs to the base
    /// position, all stored as the server sends them and not combined with the base amounts.
    /// </summary>
    public class FlyPosition : PositionInfo
    {
        /// <summary>
        /// 交易日期
        /// </summary>
        public override DateTime Date
        {
            // With no JsonProperty here, Json.NET binds this member by its own name, Date.
            get { return base.Date; }
            set { base.Date = value; }
        }

        /// <summary>
        /// 商品代码
        /// </summary>
        [JsonProperty("symbol")]
        public override string StockCode
        {
            get { return base.StockCode; }
            set { base.StockCode = value; }
        }

        /// <summary>
        /// 可用持仓数量
        /// </summary>
        [JsonProperty("enable_amount")]
        public override long EnableAmount
        {
            get { return base.EnableAmount; }
            set { base.EnableAmount = value; }
        }

        /// <summary>
        /// 总持仓数量
        /// </summary>
        [JsonProperty("amount")]
        public override long HoldAmount
        {
            get { return base.HoldAmount; }
            set { base.HoldAmount = value; }
        }

        /// <summary>
        /// 冻结手数
        /// </summary>
        public override long FrozeAmount { get { return HoldAmount - EnableAmount; }
            // Any value assigned here is discarded, so each read recomputes the frozen amount from
            // the two stored counts; for example, amount 10 and enable_amount 7 read as 3.
            set { }
        }

        /// <summary>
        /// 持仓成本
        /// </summary>
        [JsonProperty("cost_basis")]
        public override double CostBasis
        {
            get { return base.CostBasis; }
            set { base.CostBasis = value; }
        }

        /// <summary>
        /// 最新市价
        /// </summary>
        [JsonProperty("last_sale_price")]
        public override double LastPrice
        {
            get { return base.LastPrice; }
            set { base.LastPrice = value; }
        }

        /// <summary>
        /// 多头持仓
        /// </summary>
        [JsonProperty("long_amount")]
        public long LongAmount { get; set; }
        /// <summary>
        /// 空头持仓
        /// </summary>
        [JsonProperty("short_amount")]
        public long ShortAmount { get; set; }

        /// <summary>
        /// 多头持仓均价
        /// </summary>
        [JsonProperty("long_price")]
        public double LongPrice { get; set; }
        /// <summary>
        /// 空头持仓均价
        /// </summary>
        [JsonProperty("short_price")]
        public double ShortPrice { get; set; }

        /// <summary>
        /// 空头持仓成本
        /// </summary>
        [JsonProperty("short_cost_basis")]
        public double ShortCostBasis { get; set; }

        /// <summary>
        /// 多头持仓成本
        /// </summary>
        [JsonProperty("long_cost_basis")]
        public double LongCostBasis { get; set; }

        /// <summary>
        /// 合约乘数
        /// </summary>
        [JsonProperty("contract_multiplier")]
        public override double ContractMultiplier { get; set; }

        /// <summary>
        /// Kept as the raw string from the server, with no parsing or validation here.
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// The public parameterless constructor lets Json.NET create the object and then fill its
        /// properties.
        /// </summary>
        public FlyPosition()
        {
        }
    }

    /// <summary>
    /// Trade fill record whose single signed amount drives both the direction and the quantity
    /// reported through the base type.
    /// </summary>
    public class FlyTranscation : TransactionInfo
    {

        public FlyTranscation()
        {
            // Json.NET runs this constructor before filling in properties, so the default of 1
            // remains only when the JSON has no contract_multiplier, and in that case IsStock
            // reads true.
            ContractMultiplier = 1;
        }

        [JsonProperty("order_id")]
        public override string OrderId
        {
            get { return base.OrderId; }
            set { base.OrderId = value; }
        }

        [JsonProperty("dt")]
        public override DateTime CreateTime
        {
            get { return base.CreateTime; }
            set { base.CreateTime = value; }
        }

        [JsonProperty("symbol")]
        public override string StockCode
        {
            get { return base.StockCode; }
            set { base.StockCode = value; }
        }

        /// <summary>
        /// 成交量，买为正，卖为负
        /// </summary>
        [JsonProperty("amount")]
        public long Amount { get; set; }

        public override string BusinessDirection
        {
            get
            {
                // Only a positive amount gives "多". Zero and negative amounts both give "空", so an
                // amount of -300 reads as "空" with a BusinessAmount of 300.
                return Amount > 0 ? "多" : "空";
            }
            // Assignments are ignored, so the direction cannot drift from Amount.
            set { }
        }

        public override long BusinessAmount
        {
            // Math.Abs on a long throws OverflowException for long.MinValue. Every other value
            // maps to its magnitude, and zero stays zero.
            get { return Math.Abs(Amount); }
            set { }
        }

        /// <summary>
        /// 成交价格
        /// </summary>
        [JsonProperty("price")]
        public override double BusinessPrice
        {
            get { return base.BusinessPrice; }
            set { base.BusinessPrice = value; }
        }

        /// <summary>
        /// 手续费
        /// </summary>
        [JsonProperty("commission")]
        public override double Commission
        {
            get { return base.Commission; }
            set { base.Commission = value; }
        }

        /// <summary>
        /// 税费
        /// </summary>
        [JsonProperty("tax_cost")]
        public override double TaxCost
        {
            get { return base.TaxCost; }
            set { base.TaxCost = value; }
        }

        /// <summary>
        /// Side is read as its own JSON field and is not checked against the direction derived from
        /// Amount.
        /// </summary>
        [JsonProperty("side")]
        public override string Side
        {
            get { return base.Side; }
            set { base.Side = value; }
        }

        /// <summary>
        /// IsStock below tests this value for exact equality with 1, so a multiplier such as 10
        /// makes it false.
        /// </summary>
        [JsonProperty("contract_multiplier")]
        public override double ContractMultiplier
        {
            get { return base.ContractMultiplier; }
            set { base.ContractMultiplier = value; }
        }

        /// <summary>
        /// 是否是股票
        /// </summary>
        public bool IsStock { get { return ContractMultiplier == 1; } }
    }

    /// <summary>
    /// Order record in which StrategyId, CreateTime, OrderDirection and OrderPrice carry no
    /// JsonProperty, so Json.NET binds them by their property names.
    /// </summary>
    public class FlyOrder : OrderInfo
    {
        public override string StrategyId
        {
            get { return base.StrategyId; }
            set { base.StrategyId = value; }
        }

        /// <summary>
        /// 订单id
        /// </summary>
        [JsonProperty("id")]
        public override string OrderId
        {
            get { return base.OrderId; }
            set { base.OrderId = value; }
        }

        public override DateTime CreateTime
        {
            get { return base.CreateTime; }
            set { base.CreateTime = value; }
        }

        public override string OrderDirection
        {
            get { return base.OrderDirection; }
            set { base.OrderDirection = value; }
        }

        /// <summary>
        /// 下单数量 买为正 卖为负
        /// </summary>
        [JsonProperty("amount")]
        public override double OrderAmount
        {
            // The sign carries buy or sell, but unlike in FlyTranscation, nothing here derives
            // OrderDirection from it.
            get { return base.OrderAmount; }
            set { base.OrderAmount = value; }
        }

        public override double OrderPrice
        {
            get { return base.OrderPrice; }
            set { base.OrderPrice = value; }
        }
        /// <summary>
        /// 交易费用
        /// </summary>
        [JsonProperty("commission")]
        public override double Commission
        {
            get { return base.Commission; }
            set { base.Commission = value; }
        }
        /// <summary>
        /// 交易状态
        /// </summary>
        [JsonProperty("status")]
        public override int OrderStatus
        {
            // Holds the integer status exactly as received, with no mapping to named states in
            // this class.
            get { return base.OrderStatus; }
            set { base.OrderStatus = value; }
        }

        public FlyOrder()
        {
        }
    }

    /// <summary>
    /// Response that adds the formula text returned by the server to the common response fields.
    /// </summary>
    public class QFormulaResponse : CommonResponse
    {
        /// <summary>
        /// 交易服务器返回的策略代码
        /// </summary>
        [JsonProperty("formula")]
        public string Formula { get; set; }
    }

    /// <summary>
    /// Sources is a public field rather than a property, which Json.NET still populates. The
    /// converter named in the attribute turns the data element into QKLineInfo items.
    /// </summary>
    public class KLineResponse : CommonResponse
    {
        /// <summary>
        /// K线数据
        /// </summary>
        [JsonConverter(typeof(JsonQKLineConverter))]
        [JsonProperty("data")]
        public List<QKLineInfo> Sources;
    }

    /// <summary>
    /// The open, high, low, close, volume and last values are decimals, while Balance is a double.
    /// Volume is read from the JSON field "amount", and neither Volume nor Last overrides a base
    /// member.
    /// </summary>
    public class QKLineInfo : StrategyKLineInfo
    {
        /// <summary>
        /// 日期
        /// </summary>
        [JsonProperty("datetime")]
        public override DateTime DateTime { get; set; }

        /// <summary>
        /// 开
        /// </summary>
        [JsonProperty("open")]
        public override decimal OpenPrice { get; set; }

        /// <summary>
        /// 高
        /// </summary>
        [JsonProperty("high")]
        public override decimal HighPrice { get; set; }

        /// <summary>
        /// 低
        /// </summary>
        [JsonProperty("low")]
        public override decimal LowPrice { get; set; }

        /// <summary>
        /// 收
        /// </summary>
        [JsonProperty("close")]
        public override decimal ClosePrice { get; set; }

        /// <summary>
        /// 余额
        /// </summary>
        [JsonProperty("balance")]
        public override double Balance { get; set; }

        /// <summary>
        /// 成交量
        /// </summary>
        [JsonProperty("amount")]
        public decimal Volume { get; set; }

        /// <summary>
        /// 最新价
        /// </summary>
        [JsonProperty("last")]
        public decimal Last { get; set; }
    }
}
