namespace Bribebex.TradeApi
{
    #region 质押式国债融资业务-国债质押申报入库

    /// <summary>
    /// 国债质押申报入库退回
    /// </summary>
    public class MarginSecuReturnRequest : Request
    {
        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType { get; set; }
        /// <summary>
        /// 证券账号
        /// </summary>
        public string StockAccount { get; set; }
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }
        /// <summary>
        /// 申报数量
        /// </summary>
        public int EntrustAmount { get; set; }
        /// <summary>
        /// 合约编码
        /// </summary>
        public string CompactId { get; set; }
        /// <summary>
        /// 合约流水
        /// </summary>
        public string CompactIdStr { get; set; }
        /// <summary>
        /// 非交易撤单标识
        /// </summary>
        public char WithdrawFlag { get; set; }
        /// <summary>
        /// 回购方向
        /// </summary>
        public char EntrustBs { get; set; }
        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp { get; set; }
        /// <summary>
        /// 合约类型
        /// </summary>
        public char EntrustType { get; set; }
        /// <summary>
        /// 资金组属性
        /// </summary>
        public char CashGroupProp { get; set; }
        /// <summary>
        /// 合约久期
        /// </summary>
        public int CompactDate { get; set; }

        /// <summary>
        /// Each request constructor only forwards the user to the base Request. The other fields
        /// start at their type defaults: null for strings, zero for ints and '\0' for chars.
        /// Callers must set every field the exchange needs, because nothing here checks them.
        /// </summary>
        public MarginSecuReturnRequest(IUser user) : base(user) { }
    }

    #endregion

    #region 流水查询

    /// <summary>
    /// 流水查询交易请求
    /// </summary>
    public class SerialNoQryRequest : Request
    {
        /// <summary>
        /// 银行账户
        /// </summary>
        public string BankNo { get; set; }
        /// <summary>
        /// 资金币种
        /// </summary>
        public string MoneyType { get; set; }
        /// <summary>
        /// 银行账户密码
        /// </summary>
        public string BankPasswork { get; set; }

        /// <summary>
        /// The bank number, money type and bank password are all left null until the caller assigns
        /// them, and this type does no validation of its own.
        /// </summary>
        public SerialNoQryRequest(IUser user) : base(user) { }
        public string ApplyNo { get; set; }
    }

    #endregion

    #region 股东账户清理查询
    /// <summary>
    /// 交易所股东账户信息查询请求
    /// </summary>
    public class StockAccountQryRequest : Request
    {
        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// ExchangeType is the only filter on this query. If it is left null, nothing here narrows
        /// the query to a single exchange.
        /// </summary>
        public StockAccountQryRequest(IUser user) : base(user) { }
    }

    #endregion

    #region 质押式国债融资业务-质押券库存查询

    /// <summary>
    /// 质押式国债融资业务-质押券库存查询
    /// </summary>
    public class MarginTargetStockInfoQryRequest : Request
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }
        /// <summary>
        /// 可以质押券的合约品种
        /// </summary>
        public string PositionStr { get; set; }
        /// <summary>
        /// 请求数
        /// </summary>
        public int RequestNum { get; set; }

        /// <summary>
        /// RequestNum defaults to zero, so set it explicitly when a paged result size is wanted.
        /// PositionStr, which the comment calls the pledgeable contract type, is passed through
        /// unchanged.
        /// </summary>
        public MarginTargetStockInfoQryRequest(IUser user) : base(user) { }
    }

    #endregion

    #region 委托撤单
    /// <summary>
    /// Cancels an earlier order, named by EntrustNo and optionally EntrustNoPrefix or QuoteNo.
    /// ExchangeType uses the codes listed on that property: 1, 2 or 3.
    /// </summary>
    public class WithdrawRequest : Request
    {
        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo { get; set; }
        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp { get; set; }
        /// <summary>
        /// 交易所类别 1 上交所 2 深交所 3 中金所
        /// </summary>
        public string ExchangeType { get; set; }
        /// <summary>
        /// 委托编号前缀
        /// </summary>
        public string EntrustNoPrefix { get; set; }
        /// <summary>
        /// 报价编号
        /// </summary>
        public string QuoteNo { get; set; }

        /// <summary>
        /// A user is required, so every withdrawal is bound to an account holder from the start,
        /// and the base Request receives that user before any field is set.
        /// </summary>
        public WithdrawRequest(IUser user) : base(user) { }
        public int BatchNo { get; set; }
        public string StockCode { get; set; }
    }
    #endregion

    #region 期权行权指派查询
    /// <summary>
    /// 期权行权指派查询响应
    /// </summary>
    public class OptionQryAssignResponse : Response
    {
        /// <summary>
        /// 资金账户
        /// </summary>
        public string FundAccount { get; set; }
        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType { get; set; }
        /// <summary>
        /// 期权账户
        /// </summary>
        public string OptionAccount { get; set; }
        /// <summary>
        /// 投保标志
        /// </summary>
        public char HoldType { get; set; }
        /// <summary>
        /// 合约代码
        /// </summary>
        public string OptionCode { get; set; }
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }
        /// <summary>
        /// 合约简称
        /// </summary>
        public string OptionName { get; set; }
        /// <summary>
        /// 合约类型
        /// </summary>
        public char OptionType { get; set; }
        /// <summary>
        /// 行权价
        /// </summary>
        public double ExercisePrice { get; set; }
        /// <summary>
        /// 行权数量
        /// </summary>
        public int ExerciseAmount { get; set; }
        /// <summary>
        /// 行权冻结金额
        /// </summary>
        public double ExefrozenBalance { get; set; }
        /// <summary>
        /// 清算数量
        /// </summary>
        public int SettleAmount { get; set; }
        /// <summary>
        /// 清算金额
        /// </summary>
        public double SettleBalance { get; set; }
        /// <summary>
        /// 委托方向
        /// </summary>
        public char EntrustBS { get; set; }
        /// <summary>
        /// 开平仓标志
        /// </summary>
        public char EntrustOC { get; set; }
        /// <summary>
        /// 备兑标志
        /// </summary>
        public char CoveredFlag { get; set; }
        /// <summary>
        /// 交割日期
        /// </summary>
        public int DeliverDate { get; set; }

        /// <summary>
        /// A public parameterless constructor lets a serializer such as Newtonsoft.Json create the
        /// response without any arguments and then fill its properties, unlike the request types,
        /// which all need a user.
        /// </summary>
        public OptionQryAssignResponse()
        {
        }
    }
    #endregion
}
