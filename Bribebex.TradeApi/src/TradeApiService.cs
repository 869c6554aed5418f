using System.Collections.Generic;

namespace Bribebex.TradeApi
{
    // 1509	查询适当性日期
    public class AppropriateSecutradeJourRequest : Request
    {
        /// <summary>
        /// The base constructor runs before ServiceName is set, so anything the base class does
        /// with the user in its constructor cannot see this request's ServiceName.
        /// </summary>
        public AppropriateSecutradeJourRequest(IUser user) : base(user)
        {
            // Every request type sets its own ServiceName here, and the backend routes on this
            // value. A request left without one, or copied without changing it, would reach the
            // wrong handler.
            this.ServiceName = "AppropriateSecutradeJourService";
        }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 交易类型
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 是否风险匹配
        /// </summary>
        public char EligRiskFlag { get; set; }

        /// <summary>
        /// 是否投资者品种匹配
        /// </summary>
        public char EligInvestkindFlag { get; set; }

        /// <summary>
        /// 是否投资者期限匹配
        /// </summary>
        public char EligTermFlag { get; set; }

        /// <summary>
        /// 是否投资者期望收益匹配
        /// </summary>
        public char EligDeficitrateFlag { get; set; }

        /// <summary>
        /// 业务风险等级
        /// </summary>
        public char BusiRiskLevel { get; set; }
    }

    //1404	查询协议签署信息
    public class AgreementInfoQryRequest : Request
    {
        /// <summary>
        /// FileSignFlag is not set here, so it stays '\0' rather than either documented value
        /// unless the caller assigns '0' or '1'.
        /// </summary>
        public AgreementInfoQryRequest(IUser user) : base(user)
        {
            this.ServiceName = "AgreementInfoQryService";
            // AssetProp is taken from the user when the request is built, so a later change to the
            // user's AssetProp does not reach this request unless the property is set again by
            // hand.
            this.AssetProp = user.AssetProp;
        }

        /// <summary>
        /// 文件签署标志 0:服务端校验文件签署状态 1:不校验(默认)
        /// </summary>
        public char FileSignFlag { get; set; }
    }

    //1418	协议集中签署
    public class AgreementInfoSignRequest : Request
    {
        public AgreementInfoSignRequest(IUser user) : base(user)
        {
            this.ServiceName = "AgreementInfoSignService";
            // The list starts empty rather than null, so callers can Add agreements straight away.
            // If nothing is added, the request goes out with an empty list instead of a missing
            // one.
            AgreementInfos = new List<AgreementInfoQryResponse>();
        }

        /// <summary>
        /// 终端版本
        /// </summary>
        public string TerminalVersion { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 需要签署的协议列表
        /// </summary>
        public List<AgreementInfoQryResponse> AgreementInfos { get; set; }
    }

    //1307	信用客户担保资产可买股数查询
    public class CrdtAssureEnableRequest : Request
    {
        /// <summary>
        /// None of the account, seat or code fields are filled from the user. Each one left unset
        /// is sent as null, or '\0' for the char fields.
        /// </summary>
        public CrdtAssureEnableRequest(IUser user) : base(user)
        {
            this.ServiceName = "CrdtAssureEnableService";
        }

        /// <summary>
        /// 1 交易所类型
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 2 股东帐户
        /// </summary>
        public string StockAccount { get; set; }

        /// <summary>
        /// 3 证券代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 4 买卖方向
        /// </summary>
        public char EntrustBs { get; set; }

        /// <summary>
        /// 5 证券类型
        /// </summary>
        public string EntrustProp { get; set; }

        /// <summary>
        /// 6 委托类型
        /// </summary>
        public char EntrustType { get; set; }

        /// <summary>
        /// 7 信用账户资金账号
        /// </summary>
        public string FundAccountCrdt { get; set; }

        /// <summary>
        /// 8 信用账户股东账户
        /// </summary>
        public string StockAccountCrdt { get; set; }

        /// <summary>
        /// 9 席位号
        /// </summary>
        public string SeatNo { get; set; }

        /// <summary>
        /// 10 信用账户席位号
        /// </summary>
        public string SeatNoCrdt { get; set; }
    }

    //9728	策略止损止盈信息查询
    public class DayTradeStrategyRiskInfoQryRequest : Request
    {
        /// <summary>
        /// This request has no fields of its own and relies only on what the base Request carries
        /// for the user.
        /// </summary>
        public DayTradeStrategyRiskInfoQryRequest(IUser user) : base(user)
        {
            this.ServiceName = "DayTradeStrategyRiskInfoQryService";
        }
    }

    //9727	策略止损止盈信息设置
    public class DayTradeStrategyRiskSetRequest : Request
    {
        /// <summary>
        /// The char flags and ThresholdValue are not given defaults here. Unset, they stay at '\0'
        /// and 0, so a caller that forgets to set them sends those values.
        /// </summary>
        public DayTradeStrategyRiskSetRequest(IUser user) : base(user)
        {
            this.ServiceName = "DayTradeStrategyRiskSetService";
        }

        /// <summary>
        /// 风险开关标志
        /// </summary>
        public char RiskEnableFlag { get; set; }

        /// <summary>
        /// 公式类型
        /// </summary>
        public char PtformulaType { get; set; }

        /// <summary>
        /// 阀值
        /// </summary>
        public double ThresholdValue { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }

    //9725	策略方案累计盈亏查询
    public class DayTradeStrategySchemeIncomeQryRequest : Request
    {
        public DayTradeStrategySchemeIncomeQryRequest(IUser user) : base(user)
        {
            this.ServiceName = "DayTradeStrategySchemeIncomeQryService";
        }

        /// <summary>
        /// 策略号
        /// </summary>
        public string SchemeNo { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public int BeginDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public int EndDate { get; set; }
    }

    //9726	策略方案浮动盈亏查询
    public class DayTradeStrategyFloatIncomeQryRequest : Request
    {
        /// <summary>
        /// The int dates and StrategyNo default to 0 when not assigned. Callers that mean "no
        /// limit" must check what the backend expects for 0.
        /// </summary>
        public DayTradeStrategyFloatIncomeQryRequest(IUser user) : base(user)
        {
            this.ServiceName = "DayTradeStrategyFloatIncomeQryService";
        }

        /// <summary>
        /// 方案细分栏位
        /// </summary>
        public string SchemeDetailNo { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public int BeginDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public int EndDate { get; set; }

        /// <summary>
        /// 标记位置
        /// </summary>
        public string PositionStr { get; set; }

        /// <summary>
        /// 策略号
        /// </summary>
        public string SchemeNo { get; set; }

        /// <summary>
        /// 交易方案
        /// </summary>
        public string SchemeCode { get; set; }

        /// <summary>
        /// 渠道交易策略号
        /// </summary>
        public int StrategyNo { get; set; }
    }

    //9741	全天候委托理财业务申报
    public class IncomeBondEntrustRequest : Request
    {
        /// <summary>
        /// EntrustAmount is an int and is not checked here, so zero or negative quantities pass
        /// through to the service unchanged.
        /// </summary>
        public IncomeBondEntrustRequest(IUser user) : base(user)
        {
            this.ServiceName = "IncomeBondEntrustService";
        }

        /// <summary>
        /// 证券类型
        /// </summary>
        public string EntrustProp { get; set; }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount { get; set; }

        /// <summary>
        /// 正股证券代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 报价
        /// </summary>
        public string QuoteNo { get; set; }
        public string EntrustNo { get; set; }
    }

    //9742	全天候委托理财业务回购申报
    public class IncomeBondPutBackEntrustRequest : Request
    {
        public IncomeBondPutBackEntrustRequest(IUser user) : base(user)
        {
            // This string must match the backend's handler name character for character. Keep it
            // exactly as written unless the backend changes its own name.
            this.ServiceName = "IEncomeBondPutBackEntrustService";
        }

        /// <summary>
        /// 证券类型
        /// </summary>
        public string EntrustProp { get; set; }

        /// <summary>
        /// 正股证券代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount { get; set; }

        /// <summary>
        /// 报价
        /// </summary>
        public string QuoteNo { get; set; }
    }

    // 1603	心跳响应请求
    public class HeartBeatRequest : Request
    {
        /// <summary>
        /// The heartbeat carries only the user and ServiceName, so it stays as small as the base
        /// Request allows.
        /// </summary>
        public HeartBeatRequest(IUser user) : base(user)
        {
            this.ServiceName = "HeartBeatService";
        }
    }
}
