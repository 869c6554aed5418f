namespace Bribebex.TradeApi
{
    /// <summary>
    /// 服务响应-组合交易代码录入
    /// </summary>
    /// <seealso cref="Bribebex.TradeApi.Response" />
    public class OptionCombEntrustCodeEnterResponse : Response
    {
        /// <summary>
        /// 交易所类型
        /// </summary>
        /// <value>
        /// The type of the exchange.
        /// </value>
        /// SSE-上海证券交易所；SZE-深圳证券交易所
        public string ExchangeType { get; set; }

        /// <summary>
        /// 资金账户
        /// </summary>
        /// <value>
        /// The fund account.
        /// </value>
        public string FundAccount { get; set; }

        /// <summary>
        /// 组合交易期权代码
        /// </summary>
        /// <value>
        /// The opt comb code.
        /// </value>
        public string OptCombCode { get; set; }

        /// <summary>
        /// 组合合约代码
        /// </summary>
        /// <value>
        /// The opt comb identifier.
        /// </value>
        public string OptCombId { get; set; }

        /// <summary>
        /// 第一个期权代码
        /// </summary>
        /// <value>
        /// The first option code.
        /// </value>
        public string FirstOptionCode { get; set; }

        /// <summary>
        /// 第一个期权持仓方向
        /// </summary>
        /// <value>
        /// The first opt hold type.
        /// </value>
        public char FirstOptHoldType { get; set; }

        /// <summary>
        /// 第二个期权代码
        /// </summary>
        /// <value>
        /// The second option code.
        /// </value>
        public string SecondOptionCode { get; set; }

        /// <summary>
        /// 第二个期权持仓方向
        /// </summary>
        /// <value>
        /// The second opt hold type.
        /// </value>
        public char SecondOptHoldType { get; set; }

        /// <summary>
        /// 组合买卖标志
        /// </summary>
        /// <value>
        /// The comb bs.
        /// </value>
        public char CombBS { get; set; }

        /// <summary>
        /// 可录入数量
        /// </summary>
        /// <value>
        /// The enable amount.
        /// </value>
        public int EnableAmount { get; set; }
    }
}
