/*
 * Holds one futures deal record returned by a query, as a data object that derives from Response
 * and adds only public auto-properties. Nothing here parses, validates or converts values;
 * whatever fills an instance decides their content. Coded fields are chars, ints or strings, and
 * several of them sit next to a matching string ending in Trans. No member reads another, so the
 * properties can be set in any order.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// The class declares no constructor or methods, so a new instance starts with language
    /// defaults until a caller assigns values: false for HSFlag, '\0' for each char, 0 for each int
    /// or double, and null for each string.
    /// </summary>
    public class FutuQryDealResponse : Response
    {
        /// <summary>
        /// 真实参会标志
        /// </summary>
        public bool HSFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType
        {
            get;
            set;
        }

        /// <summary>
        /// 合约代码
        /// </summary>
        public string ContractCode
        {
            get;
            set;
        }

        /// <summary>
        /// 成交编号
        /// </summary>
        public string BusinessId
        {
            get;
            set;
        }

        /// <summary>
        /// 投机套保标志
        /// </summary>
        public char HedgeType
        {
            get;
            set;
        }

        /// <summary>
        /// 买卖方向
        /// </summary>
        public char EntrustBS
        {
            get;
            set;
        }

        /// <summary>
        /// 开平方向
        /// </summary>
        public char FuturesDirection
        {
            get;
            set;
        }

        /// <summary>
        /// 成交价格
        /// </summary>
        public double BusinessPrice
        {
            // BusinessPrice, BusinessAmount and BusinessBalance are stored separately. The class
            // never computes the balance from price times amount, so the three agree only if the
            // code that fills them makes them agree.
            get;
            set;
        }

        /// <summary>
        /// 成交数量
        /// </summary>
        public int BusinessAmount
        {
            get;
            set;
        }

        /// <summary>
        /// 合同序号
        /// </summary>
        public string EntrustNo
        {
            get;
            set;
        }

        /// <summary>
        /// 委托状态
        /// </summary>
        public char EntrustStatus
        {
            get;
            set;
        }

        /// <summary>
        /// 成交时间
        /// </summary>
        public int BusinessTime
        {
            // Dates and times here are plain values with no parsing or range check: BusinessTime,
            // InitDate and RepurchaseDate are ints, while ExportTime and ReportTime are strings.
            get;
            set;
        }

        /// <summary>
        /// 客户号
        /// </summary>
        public string AccountCode
        {
            get;
            set;
        }

        /// <summary>
        /// 资产账户
        /// </summary>
        public string AssetNo
        {
            get;
            set;
        }

        /// <summary>
        /// 委托属性
        /// </summary>
        public int TimeCondition
        {
            // TimeCondition shares its summary text with EntrustProp, but it holds an int and is a
            // separate value, so changing one leaves the other as it was.
            get;
            set;
        }

        /// <summary>
        /// 成交条件
        /// </summary>
        public int VolumeCondition
        {
            get;
            set;
        }

        /// <summary>
        /// 最小成交量
        /// </summary>
        public int FexMinVolume
        {
            get;
            set;
        }

        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount
        {
            get;
            set;
        }

        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp
        {
            get;
            set;
        }

        /// <summary>
        /// 委托属性转义
        /// </summary>
        public string EntrustPropTrans
        {
            // Each Trans string is a separate property beside its coded field. Assigning
            // EntrustProp or another coded field does not update its companion, so callers must
            // set both.
            get;
            set;
        }

        /// <summary>
        /// 委托方式
        /// </summary>
        public string EntrustType
        {
            get;
            set;
        }

        /// <summary>
        /// 委托方式转义
        /// </summary>
        public string EntrustTypeTrans
        {
            get;
            set;
        }

        /// <summary>
        /// 交易市场转义
        /// </summary>
        public string ExchangeTypeTrans
        {
            get;
            set;
        }

        /// <summary>
        /// 买卖方向转义
        /// </summary>
        public string EntrustBSTrans
        {
            get;
            set;
        }

        /// <summary>
        /// 开平方向转义
        /// </summary>
        public string FuturesDirectionTrans
        {
            get;
            set;
        }

        /// <summary>
        /// 初始化日期
        /// </summary>
        public int InitDate
        {
            get;
            set;
        }

        /// <summary>
        /// 成交金额
        /// </summary>
        public double BusinessBalance
        {
            get;
            set;
        }

        /// <summary>
        /// 备兑标志
        /// </summary>
        public string CoveredFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 备兑标志转义
        /// </summary>
        public string CoveredFlagTrans
        {
            get;
            set;
        }

        /// <summary>
        /// 开放属性
        /// </summary>
        public char AssetProp
        {
            get;
            set;
        }

        /// <summary>
        /// 回购截止日期
        /// </summary>
        public int RepurchaseDate
        {
            get;
            set;
        }

        /// <summary>
        /// 方案代码
        /// </summary>
        public string SchemeCode
        {
            get;
            set;
        }

        /// <summary>
        /// 导出时间
        /// </summary>
        public string ExportTime
        {
            get;
            set;
        }

        /// <summary>
        /// 组合投保标记
        /// </summary>
        public string CompoFlag
        {
            get;
            set;
        }
        /// <summary>
        /// EntrustBs differs from EntrustBS above only in letter case. Both exist because C# names
        /// are case-sensitive, and each stores its own char, so a value set through one name is not
        /// visible through the other.
        /// </summary>
        public char EntrustBs { get; set; }
        public char EntrustOc { get; set; }
        public string MoneyType { get; set; }
        public string ContractCodeName { get; set; }
        public char ProductClass { get; set; }
        public string ContractClassCode { get; set; }
        /// <summary>
        /// EntrustAmount and BusinessAmount are independent ints. Nothing here bounds one by the
        /// other or rejects negative or zero values.
        /// </summary>
        public int EntrustAmount { get; set; }
        public char BusinessFlag { get; set; }
        public string ReportTime { get; set; }
        public char TransactionType { get; set; }
        public char OptionsType { get; set; }
        /// <summary>
        /// StrikePrice is a plain double with no check. It and UnderlyingContractCode keep their
        /// defaults of 0 and null unless a caller assigns them.
        /// </summary>
        public double StrikePrice { get; set; }
        public string UnderlyingContractCode { get; set; }
    }
}
