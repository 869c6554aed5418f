/*
 * Holds response records for bank-bond multi-party repo fund-change queries, declarations and
 * trade confirmations. ExtfinCbsBprBptQyrResponse carries one fund-change row. Nearly all of its
 * properties read and write through the base class's GetValue and SetValue, each keyed by a lambda
 * that names the property itself, so the class declares no backing field for them. PositionStr is
 * the exception and lives in an ordinary field. The two smaller classes extend EntrustResponse and
 * add only a string SerialNo held in a private field.
 */
using System.Security.Cryptography;
using Newtonsoft.Json;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 银债多方账户资金变动查询应答数据
    /// </summary>
    public class ExtfinCbsBprBptQyrResponse : BindableBase, IResponse
    {
        /// <summary>
        /// This is the only backing field in this class. PositionStr reads and writes it directly
        /// instead of going through SetValue, so whatever SetValue does on assignment is not done
        /// for this property.
        /// </summary>
        private string positionStr;

        /// <summary>
        /// 初始日期
        /// </summary>
        public int InitDate
        {
            // Each getter passes a lambda that returns the property itself. GetValue must not
            // invoke that lambda, because invoking it would re-enter this getter; the lambda only
            // names the entry. The setter must name the same property in its lambda, or the getter
            // and setter would address different entries.
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }
        /// <summary>
        /// 银债流水
        /// </summary>
        public int SerialNo
        {
            // SerialNo is an int here, while ExtfinCbsBprBpuEntrustResponse,
            // ExtfinCbsConfirmResponse and ExtfinCbsEntrustResponse hold SerialNo as a string.
            // Moving a value between these types therefore needs an explicit conversion, for
            // example parsing the string "123" to the int 123.
            get { return GetValue(() => SerialNo); }
            set { SetValue(() => SerialNo, value); }
        }
        /// <summary>
        /// 营业部编号
        /// </summary>
        public int BranchNo
        {
            get { return GetValue(() => BranchNo); }
            set { SetValue(() => BranchNo, value); }
        }
        /// <summary>
        /// 客户代码
        /// </summary>
        public string ClientID
        {
            get { return GetValue(() => ClientID); }
            set { SetValue(() => ClientID, value); }
        }
        /// <summary>
        /// 资金账户
        /// </summary>
        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }
        /// <summary>
        /// 股东账户
        /// </summary>
        public string StockAccount
        {
            get { return GetValue(() => StockAccount); }
            set { SetValue(() => StockAccount, value); }
        }
        /// <summary>
        /// 合同编号
        /// </summary>
        public string EntrustNo
        {
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }
        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }
        /// <summary>
        /// 证券类别
        /// </summary>
        public string StockType
        {
            get { return GetValue(() => StockType); }
            set { SetValue(() => StockType, value); }
        }
        /// <summary>
        /// 买卖方向
        /// </summary>
        public char EntrustBS
        {
            // Direction is a single char code. The allowed codes are not defined in this class,
            // and no value is checked on assignment.
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }
        /// <summary>
        /// 业务日期
        /// </summary>
        public int EntrustDate
        {
            // This date, like InitDate, DateBack, RealDateBack and DateClear, is a plain int with
            // no date type or validation. Comparing two of them is a numeric comparison of
            // whatever encoding the sender used.
            get { return GetValue(() => EntrustDate); }
            set { SetValue(() => EntrustDate, value); }
        }
        /// <summary>
        /// 拟投金额
        /// </summary>
        public double EntrustBalance
        {
            // Money amounts here and in BackBalance, RealBackBalance, Fruits and ExchoutFruits are
            // doubles. A value such as 0.1 is stored as its nearest binary value, so sums can
            // drift by tiny fractions; round before display or equality checks.
            get { return GetValue(() => EntrustBalance); }
            set { SetValue(() => EntrustBalance, value); }
        }
        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount
        {
            // Quantity is an int, so it cannot hold fractional units and tops out at int.MaxValue
            // (2,147,483,647).
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }
        /// <summary>
        /// 预期年收益率
        /// </summary>
        public double ExpireYearRate
        {
            // The rate is a bare double, here and in RealYearRate. This class applies no scaling,
            // so whether 3.5 means 3.5 percent depends entirely on the sender.
            get { return GetValue(() => ExpireYearRate); }
            set { SetValue(() => ExpireYearRate, value); }
        }
        /// <summary>
        /// 预期回购金额
        /// </summary>
        public double BackBalance
        {
            get { return GetValue(() => BackBalance); }
            set { SetValue(() => BackBalance, value); }
        }
        /// <summary>
        /// 预期赎回日期
        /// </summary>
        public int DateBack
        {
            get { return GetValue(() => DateBack); }
            set { SetValue(() => DateBack, value); }
        }
        /// <summary>
        /// 实际年收益率
        /// </summary>
        public double RealYearRate
        {
            get { return GetValue(() => RealYearRate); }
            set { SetValue(() => RealYearRate, value); }
        }
        /// <summary>
        /// 实际回购金额
        /// </summary>
        public double RealBackBalance
        {
            get { return GetValue(() => RealBackBalance); }
            set { SetValue(() => RealBackBalance, value); }
        }
        /// <summary>
        /// 实际赎回日期
        /// </summary>
        public int RealDateBack
        {
            get { return GetValue(() => RealDateBack); }
            set { SetValue(() => RealDateBack, value); }
        }
        /// <summary>
        /// 原回购编号
        /// </summary>
        public string OrigReportID
        {
            get { return GetValue(() => OrigReportID); }
            set { SetValue(() => OrigReportID, value); }
        }
        /// <summary>
        /// 库席位代码
        /// </summary>
        public string PropSeatNo
        {
            get { return GetValue(() => PropSeatNo); }
            set { SetValue(() => PropSeatNo, value); }
        }
        /// <summary>
        /// 回购合约状态
        /// </summary>
        public char BrpContractStatus
        {
            // Status, and BrpContractType below, are char codes with no enum behind them. A code
            // this program has not seen before is stored as is.
            get { return GetValue(() => BrpContractStatus); }
            set { SetValue(() => BrpContractStatus, value); }
        }
        /// <summary>
        /// 失败日期
        /// </summary>
        public int DateClear
        {
            get { return GetValue(() => DateClear); }
            set { SetValue(() => DateClear, value); }
        }
        /// <summary>
        /// 注释
        /// </summary>
        public string Remark
        {
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }
        /// <summary>
        /// 证券持仓字符串
        /// </summary>
        public string PositionStr
        {
            // If never assigned, this reads null, the default for a string field.
            get { return positionStr; }
            set { positionStr = value; }
        }
        /// <summary>
        /// 证券简称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }
        /// <summary>
        /// 客户姓名
        /// </summary>
        public string ClientName
        {
            get { return GetValue(() => ClientName); }
            set { SetValue(() => ClientName, value); }
        }
        /// <summary>
        /// 实际回购期
        /// </summary>
        public int RealBackTerm
        {
            get { return GetValue(() => RealBackTerm); }
            set { SetValue(() => RealBackTerm, value); }
        }
        /// <summary>
        /// 回购类型
        /// </summary>
        public char BrpContractType
        {
            get { return GetValue(() => BrpContractType); }
            set { SetValue(() => BrpContractType, value); }
        }
        /// <summary>
        /// 收益金额
        /// </summary>
        public double Fruits
        {
            get { return GetValue(() => Fruits); }
            set { SetValue(() => Fruits, value); }
        }
        /// <summary>
        /// 资金去向
        /// </summary>
        public double ExchoutFruits
        {
            get { return GetValue(() => ExchoutFruits); }
            set { SetValue(() => ExchoutFruits, value); }
        }
        /// <summary>
        /// 银行间确认券商BondInvestorType
        /// </summary>
        public string BondInvestorType
        {
            // The four interbank investor type and id fields are strings. Leading zeros in an id
            // therefore survive, which they would not in the int fields above.
            get { return GetValue(() => BondInvestorType); }
            set { SetValue(() => BondInvestorType, value); }
        }
        /// <summary>
        /// 银行间确认券商BondInvestorId
        /// </summary>
        public string BondInvestorId
        {
            get { return GetValue(() => BondInvestorId); }
            set { SetValue(() => BondInvestorId, value); }
        }
        /// <summary>
        /// 银行间应答券商OppoBondInvestorType
        /// </summary>
        public string OppoBondInvestorType
        {
            get { return GetValue(() => OppoBondInvestorType); }
            set { SetValue(() => OppoBondInvestorType, value); }
        }
        /// <summary>
        /// 银行间应答券商OppoBondInvestorId
        /// </summary>
        public string OppoBondInvestorId
        {
            get { return GetValue(() => OppoBondInvestorId); }
            set { SetValue(() => OppoBondInvestorId, value); }
        }
        /// <summary>
        /// 交易申报第一源标识
        /// </summary>
        public char TprSourceType
        {
            // This single-char source code is stored unchecked, like the other char properties.
            get { return GetValue(() => TprSourceType); }
            set { SetValue(() => TprSourceType, value); }
        }
        /// <summary>
        /// 交易员标识
        /// </summary>
        public string TraderId
        {
            get { return GetValue(() => TraderId); }
            set { SetValue(() => TraderId, value); }
        }
        /// <summary>
        /// 对手方交易员所属代理机构
        /// </summary>
        public string OppoAgency
        {
            get { return GetValue(() => OppoAgency); }
            set { SetValue(() => OppoAgency, value); }
        }
        /// <summary>
        /// 对手方交易员标识
        /// </summary>
        public string OppoTraderId
        {
            get { return GetValue(() => OppoTraderId); }
            set { SetValue(() => OppoTraderId, value); }
        }
        /// <summary>
        /// 代理机构编号
        /// </summary>
        public string AgencyNo
        {
            get { return GetValue(() => AgencyNo); }
            set { SetValue(() => AgencyNo, value); }
        }
        /// <summary>
        /// 交易员姓名
        /// </summary>
        public string TraderName
        {
            get { return GetValue(() => TraderName); }
            set { SetValue(() => TraderName, value); }
        }
        /// <summary>
        /// 对手方交易员姓名
        /// </summary>
        public string OppoTraderName
        {
            get { return GetValue(() => OppoTraderName); }
            set { SetValue(() => OppoTraderName, value); }
        }
        /// <summary>
        /// 二级账户投资者姓名
        /// </summary>
        public string BrpInvestorName
        {
            // The names of both sides are kept as separate strings. Nothing here links a name to
            // its trader or investor id.
            get { return GetValue(() => BrpInvestorName); }
            set { SetValue(() => BrpInvestorName, value); }
        }
        /// <summary>
        /// 对手方二级账户投资者姓名
        /// </summary>
        public string OppoBrpInvestorName
        {
            get { return GetValue(() => OppoBrpInvestorName); }
            set { SetValue(() => OppoBrpInvestorName, value); }
        }

    }

    /// <summary>
    /// 银债多方申报回购委托应答数据（新）
    /// </summary>
    public class ExtfinCbsBprBpuEntrustResponse : EntrustResponse
    {
        /// <summary>
        /// SerialNo is the only member this class adds to EntrustResponse. It is a plain string
        /// field with no change handling and reads null until set.
        /// </summary>
        private string serialNo;
        public string SerialNo
        {
            get
            {
                return serialNo;
            }

            set
            {
                serialNo = value;
            }
        }

    }

    /// <summary>
    /// 银债多方回购成交回报应答数据
    /// </summary>
    public class ExtfinCbsConfirmResponse : EntrustResponse
    {
        /// <summary>
        /// This class has the same shape as ExtfinCbsBprBpuEntrustResponse: a string SerialNo in an
        /// ordinary field on top of EntrustResponse, null until assigned.
        /// </summary>
        private string serialNo;
        public string SerialNo
        {
            get { return serialNo; }
            set { serialNo = value; }
        }
    }

    
}
