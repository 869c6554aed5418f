/*
 * Holds one row of an entrust (order) query result as a bindable object. Its properties come in
 * two kinds: about a third have no field here and read and write their value through the
 * BindableBase GetValue/SetValue pair, keyed by the property named in the lambda. The rest, mostly
 * the "Trans" text and later additions, are plain get/set wrappers over private fields. CanCancel
 * is the only computed member: it has no setter and is derived from EntrustStatus on each read.
 * Nothing in the class links a raw code to its "Trans" text or checks any rule between the
 * amounts.
 */
using System;
using System.Linq;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Moving a property from a private field to GetValue/SetValue, or back, changes where its
    /// value lives. Code that reads it through the other path then sees a different value.
    /// </summary>
    public class SecuprtEntrustQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// Backing fields for the plain properties only. Until assigned, each holds its type
        /// default: null for strings, 0 for numbers and '\0' for chars.
        /// </summary>
        private string _positionStr;
        private string _quoteNo;
        private string _entrustStatusTrans;
        private string _entrustPropTrans;
        private string _entrustTypeTrans;
        private string _exchangeTypeTrans;
        private string _entrustBSTrans;
        /// <summary>
        /// Backs BusinessPrice; the spelling differs from the property name.
        /// </summary>
        private double _bussinessPrice;
        private int _withdrawAmount;
        private string _entrustOC;
        private string _entrustOCTrans;
        private string _coveredFlag;
        private string _coveredFlagTrans;
        private string _hedgeType;
        private int _fexMinVolume;
        private string _accountCode;
        private string _assetNo;
        private string _offerType;
        /// <summary>
        /// A char, so an unset value is '\0' rather than null.
        /// </summary>
        private char _assetProp;
        private string _cashGroupProp;
        /// <summary>
        /// Backs CbpconferID (capital D). _cbpconferId below backs CbpconferId; the two differ only
        /// in case and never share a value.
        /// </summary>
        private string _cbpconferID;
        private string _refTerm;
        private string _schemeCode;
        private string _exportTime;
        private int _createTime;
        private string _batchNo;
        private string _settleType;
        private double _expireYearRate;
        private string _oppoTraderId;
        private string _oppoBondInvestorId;
        private string _tradeReportType;
        private string _compoFlag;
        private string _cbpconferId;

        /// <summary>
        /// 请求参数日期
        /// </summary>
        public int InitDate
        {
            // The lambda is used only to name the property for the base class, so the value is
            // stored in BindableBase and not in this class.
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }
        /// <summary>
        /// 委托号
        /// </summary>
        public string EntrustNo
        {
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }
        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr
        {
            // A plain field property, so setting it goes through no base-class code, unlike
            // EntrustNo above.
            get { return _positionStr; }
            set { _positionStr = value; }
        }
        /// <summary>
        /// 委托时间
        /// </summary>
        public int EntrustTime
        {
            get { return GetValue(() => EntrustTime); }
            set { SetValue(() => EntrustTime, value); }
        }
        /// <summary>
        /// 报价编号
        /// </summary>
        public string QuoteNo
        {
            get { return _quoteNo; }
            set { _quoteNo = value; }
        }
        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }
        /// <summary>
        /// 交易营业部
        /// </summary>
        public int BranchNo
        {
            get { return GetValue(() => BranchNo); }
            set { SetValue(() => BranchNo, value); }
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
        /// 股东账号
        /// </summary>
        public string StockAccount
        {
            get { return GetValue(() => StockAccount); }
            set { SetValue(() => StockAccount, value); }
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
        /// 证券名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }
        /// <summary>
        /// 买卖方向
        /// </summary>
        public char EntrustBS
        {
            // Stored as a single char, while EntrustOC, another direction-type code, is a string.
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }
        /// <summary>
        /// 委托类别
        /// </summary>
        public char EntrustType
        {
            get { return GetValue(() => EntrustType); }
            set { SetValue(() => EntrustType, value); }
        }
        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp
        {
            get { return GetValue(() => EntrustProp); }
            set { SetValue(() => EntrustProp, value); }
        }
        /// <summary>
        /// 委托状态
        /// </summary>
        public char EntrustStatus
        {
            // CanCancel reads this value, so the status must be set before CanCancel is read.
            get { return GetValue(() => EntrustStatus); }
            set { SetValue(() => EntrustStatus, value); }
        }
        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice
        {
            // Stored as given. No rounding or range check is applied here.
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }
        /// <summary>
        /// 委托量
        /// </summary>
        public int EntrustAmount
        {
            // No check ties this to BusinessAmount or WithdrawAmount. For example, 1000 entrusted,
            // 300 traded and 700 withdrawn are each set and stored on their own.
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }
        /// <summary>
        /// 成交量
        /// </summary>
        public int BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }
        /// <summary>
        /// 成交金额
        /// </summary>
        public double BusinessBalance
        {
            // Not computed from price and amount. If BusinessAmount is 300 and BusinessPrice is
            // 10.5, this still holds whatever the caller assigned.
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }
        /// <summary>
        /// 联系人
        /// </summary>
        public string RelationName
        {
            get { return GetValue(() => RelationName); }
            set { SetValue(() => RelationName, value); }
        }
        /// <summary>
        /// 联系电话
        /// </summary>
        public string RelationTel
        {
            get { return GetValue(() => RelationTel); }
            set { SetValue(() => RelationTel, value); }
        }
        /// <summary>
        /// 上报时间
        /// </summary>
        public int ReportTime
        {
            get { return GetValue(() => ReportTime); }
            set { SetValue(() => ReportTime, value); }
        }
        /// <summary>
        /// 是否可以撤单
        /// </summary>
        public bool CanCancel
        {
            // Recomputed on every read and never stored. EntrustStatus is turned into a
            // one-character string and passed to Contains on the value looked up by 4166. The
            // result is the negation, so a status found there gives false and any other gives
            // true. An unset status becomes "\0" and takes part in the lookup the same way.
            get { return !FieldNameTable.FieldNames.yqHGJ2SXdjj(4166).Contains(EntrustStatus.ToString()); }
        }
        /// <summary>
        /// 委托状态-翻译
        /// </summary>
        public string EntrustStatusTrans
        {
            // Plain text kept next to the raw EntrustStatus. Setting EntrustStatus does not update
            // it, so the caller must assign both.
            get { return _entrustStatusTrans; }
            set { _entrustStatusTrans = value; }
        }
        /// <summary>
        /// 委托属性-翻译
        /// </summary>
        public string EntrustPropTrans
        {
            // Filled independently of EntrustProp. Nothing here translates the code.
            get { return _entrustPropTrans; }
            set { _entrustPropTrans = value; }
        }
        /// <summary>
        /// 委托类别-翻译
        /// </summary>
        public string EntrustTypeTrans
        {
            get { return _entrustTypeTrans; }
            set { _entrustTypeTrans = value; }
        }
        /// <summary>
        /// 交易市场-翻译
        /// </summary>
        public string ExchangeTypeTrans
        {
            // The text for ExchangeType. It is not derived from ExchangeType.
            get { return _exchangeTypeTrans; }
            set { _exchangeTypeTrans = value; }
        }
        /// <summary>
        /// 买卖方向-翻译
        /// </summary>
        public string EntrustBSTrans
        {
            get { return _entrustBSTrans; }
            set { _entrustBSTrans = value; }
        }
        /// <summary>
        /// 成交均价
        /// </summary>
        public double BusinessPrice
        {
            // A stored value that is not computed from BusinessBalance and BusinessAmount. If it
            // must match them, the caller has to set it.
            get { return _bussinessPrice; }
            set { _bussinessPrice = value; }
        }
        /// <summary>
        /// 撤单量
        /// </summary>
        public int WithdrawAmount
        {
            // A plain field, while the neighbouring CancelInfo goes through the base class. The
            // two are set separately.
            get { return _withdrawAmount; }
            set { _withdrawAmount = value; }
        }
        /// <summary>
        /// 撤单结果
        /// </summary>
        public string CancelInfo
        {
            // Held in BindableBase like the core order fields, not in a private field like the
            // other later properties.
            get { return GetValue(() => CancelInfo); }
            set { SetValue(() => CancelInfo, value); }
        }
        /// <summary>
        /// 开平
        /// </summary>
        public string EntrustOC
        {
            // A string code, unlike the char codes EntrustBS and EntrustType. Any comparison must
            // use string equality.
            get { return _entrustOC; }
            set { _entrustOC = value; }
        }
        /// <summary>
        /// 开平-翻译
        /// </summary>
        public string EntrustOCTrans
        {
            // Set independently of EntrustOC.
            get { return _entrustOCTrans; }
            set { _entrustOCTrans = value; }
        }
        /// <summary>
        /// 备兑标识
        /// </summary>
        public string CoveredFlag
        {
            get { return _coveredFlag; }
            set { _coveredFlag = value; }
        }
        /// <summary>
        /// 备兑标识-翻译
        /// </summary>
        public string CoveredFlagTrans
        {
            // Set independently of CoveredFlag.
            get { return _coveredFlagTrans; }
            set { _coveredFlagTrans = value; }
        }
        /// <summary>
        /// 保值类型
        /// </summary>
        public string HedgeType
        {
            get { return _hedgeType; }
            set { _hedgeType = value; }
        }
        /// <summary>
        /// 最小报价量
        /// </summary>
        public int FexMinVolume
        {
            // An int that reads 0 when never set, so a zero cannot be told apart from "not
            // supplied".
            get { return _fexMinVolume; }
            set { _fexMinVolume = value; }
        }
        /// <summary>
        /// 交易账户代码
        /// </summary>
        public string AccountCode
        {
            get { return _accountCode; }
            set { _accountCode = value; }
        }
        /// <summary>
        /// 资产账户
        /// </summary>
        public string AssetNo
        {
            get { return _assetNo; }
            set { _assetNo = value; }
        }
        /// <summary>
        /// 报价券种类型
        /// </summary>
        public string OfferType
        {
            get { return _offerType; }
            set { _offerType = value; }
        }
        /// <summary>
        /// 资产委托属性
        /// </summary>
        public char AssetProp
        {
            // A char like EntrustStatus, but kept in a private field rather than the base class.
            get { return _assetProp; }
            set { _assetProp = value; }
        }
        /// <summary>
        /// 资金组属性
        /// </summary>
        public string CashGroupProp
        {
            get { return _cashGroupProp; }
            set { _cashGroupProp = value; }
        }
        /// <summary>
        /// 报价确认ID
        /// </summary>
        public string CbpconferID
        {
            // Reads and writes _cbpconferID only. It does not change CbpconferId.
            get { return _cbpconferID; }
            set { _cbpconferID = value; }
        }
        /// <summary>
        /// 参考期限
        /// </summary>
        public string RefTerm
        {
            get { return _refTerm; }
            set { _refTerm = value; }
        }
        /// <summary>
        /// 方案代码
        /// </summary>
        public string SchemeCode
        {
            get { return _schemeCode; }
            set { _schemeCode = value; }
        }
        /// <summary>
        /// 截止报价时间
        /// </summary>
        public string ExportTime
        {
            // Kept as a string, whereas CreateTime, EntrustTime and ReportTime are ints. No
            // conversion between the formats happens here.
            get { return _exportTime; }
            set { _exportTime = value; }
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        public int CreateTime
        {
            // An int like EntrustTime and ReportTime. An unset value reads as 0.
            get { return _createTime; }
            set { _createTime = value; }
        }
        /// <summary>
        /// 批次号
        /// </summary>
        public string BatchNo
        {
            get { return _batchNo; }
            set { _batchNo = value; }
        }
        /// <summary>
        /// 结算类型
        /// </summary>
        public string SettleType
        {
            get { return _settleType; }
            set { _settleType = value; }
        }
        /// <summary>
        /// 远端收益率
        /// </summary>
        public double ExpireYearRate
        {
            // A double stored as assigned, with no scaling between percent and fraction.
            get { return _expireYearRate; }
            set { _expireYearRate = value; }
        }
        /// <summary>
        /// 对手方交易员ID/对手方交易柜员ID
        /// </summary>
        public string OppoTraderId
        {
            get { return _oppoTraderId; }
            set { _oppoTraderId = value; }
        }
        /// <summary>
        /// 对手方债券投资者ID
        /// </summary>
        public string OppoBondInvestorId
        {
            get { return _oppoBondInvestorId; }
            set { _oppoBondInvestorId = value; }
        }
        /// <summary>
        /// 交易回报类型
        /// </summary>
        public string TradeReportType
        {
            // A plain string code with no "Trans" companion in this class.
            get { return _tradeReportType; }
            set { _tradeReportType = value; }
        }
        /// <summary>
        /// 合成标识
        /// </summary>
        public string CompoFlag
        {
            get { return _compoFlag; }
            set { _compoFlag = value; }
        }
        /// <summary>
        /// 报价确认ID
        /// </summary>
        public string CbpconferId
        {
            // A separate property from CbpconferID, backed by _cbpconferId. A value set on one is
            // not visible through the other.
            get { return _cbpconferId; }
            set { _cbpconferId = value; }
        }
    }
}
