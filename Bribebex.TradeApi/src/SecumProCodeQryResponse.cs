/*
 * Holds one result row of a securities product code query as a mutable data object derived from
 * Response. Each public property reads and writes only its own private backing field, with no
 * validation, conversion or cross-field checks, so a value comes back exactly as it was assigned.
 * Members never assigned keep the C# defaults: null for strings, '\0' for chars and 0 for ints and
 * doubles, and a reader cannot tell an unset number from a real zero. No property depends on
 * another, so they can be filled in any order.
 */
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 证券产品代码查询应答
    /// </summary>
    public class SecumProCodeQryResponse: Response
    {
        private string _prodtaNo;
        /// <summary>
        /// 产品代码
        /// </summary>
        public string ProdtaNo
        {
            get { return _prodtaNo; }
            set { _prodtaNo = value; }
        }
        private string _prodCode;
        /// <summary>
        /// 证券代码
        /// </summary>
        public string ProdCode
        {
            get { return _prodCode; }
            set { _prodCode = value; }
        }
        private string _prodName;
        /// <summary>
        /// 证券名称
        /// </summary>
        public string ProdName
        {
            get { return _prodName; }
            set { _prodName = value; }
        }
        /// <summary>
        /// Product type is a single char code; an unset instance holds '\0', which does not equal
        /// any printable code character such as '0' or '1'.
        /// </summary>
        private char _prodType;
        /// <summary>
        /// 产品类型
        /// </summary>
        public char ProdType
        {
            get { return _prodType; }
            set { _prodType = value; }
        }
        private string _prodcompanyName;
        /// <summary>
        /// 资产管理公司全称
        /// </summary>
        public string ProdcompanyName
        {
            get { return _prodcompanyName; }
            set { _prodcompanyName = value; }
        }
        private char _prodStatus;
        /// <summary>
        /// 产品状态
        /// </summary>
        public char ProdStatus
        {
            get { return _prodStatus; }
            set { _prodStatus = value; }
        }
        /// <summary>
        /// The begin and end dates are plain ints: nothing checks that the begin value comes before
        /// the end value, and both read 0 until assigned.
        /// </summary>
        private int _ipoBeginDate;
        /// <summary>
        /// 开始日期
        /// </summary>
        public int IpoBeginDate
        {
            get { return _ipoBeginDate; }
            set { _ipoBeginDate = value; }
        }
        private int _ipoEndDate;
        /// <summary>
        /// 结束日期
        /// </summary>
        public int IpoEndDate
        {
            get { return _ipoEndDate; }
            set { _ipoEndDate = value; }
        }
        /// <summary>
        /// Risk level is an int, and no range is enforced here.
        /// </summary>
        private int _prodriskLevel;
        /// <summary>
        /// 风险等级
        /// </summary>
        public int ProdriskLevel
        {
            get { return _prodriskLevel; }
            set { _prodriskLevel = value; }
        }
        private double _issuePrice;
        /// <summary>
        /// 现在发行价
        /// </summary>
        public double IssuePrice
        {
            get { return _issuePrice; }
            set { _issuePrice = value; }
        }
        private double _nav;
        /// <summary>
        /// 单位净值
        /// </summary>
        public double Nav
        {
            get { return _nav; }
            set { _nav = value; }
        }
        /// <summary>
        /// The subscription and fixed-investment minimums and units are four separate doubles;
        /// nothing ties MinShare to OrgLowlimitBalance or MinShare2 to OrgLowlimitBalance2, so each
        /// setter changes only its own value.
        /// </summary>
        private double _minShare;
        /// <summary>
        /// 认购份额下限
        /// </summary>
        public double MinShare
        {
            get { return _minShare; }
            set { _minShare = value; }
        }
        private double _orgLowlimitBalance;
        /// <summary>
        /// 购赎份额单位
        /// </summary>
        public double OrgLowlimitBalance
        {
            get { return _orgLowlimitBalance; }
            set { _orgLowlimitBalance = value; }
        }
        private double _minShare2;
        /// <summary>
        /// 定投份额下限
        /// </summary>
        public double MinShare2
        {
            get { return _minShare2; }
            set { _minShare2 = value; }
        }
        private double _orgLowlimitBalance2;
        /// <summary>
        /// 定投份额单位
        /// </summary>
        public double OrgLowlimitBalance2
        {
            get { return _orgLowlimitBalance2; }
            set { _orgLowlimitBalance2 = value; }
        }
        private double _redeemLimitshare;
        /// <summary>
        /// 赎回份额下限
        /// </summary>
        public double RedeemLimitshare
        {
            get { return _redeemLimitshare; }
            set { _redeemLimitshare = value; }
        }
        private char _chargeType;
        /// <summary>
        /// 收费类型
        /// </summary>
        public char ChargeType
        {
            get { return _chargeType; }
            set { _chargeType = value; }
        }
        /// <summary>
        /// Per-ten-thousand income and the seven-day annualised ratio are stored as given; the
        /// class does no scaling, so 0.025 stays 0.025 and is not turned into 2.5.
        /// </summary>
        private double _perMyriadIncome;
        /// <summary>
        /// 每万份收益
        /// </summary>
        public double PerMyriadIncome
        {
            get { return _perMyriadIncome; }
            set { _perMyriadIncome = value; }
        }
        /// <summary>
        /// The control string keeps its characters verbatim; this class does not split or test
        /// them, so a value such as "12" stays an ordinary string and no per-flag lookup is offered
        /// here.
        /// </summary>
        private string _prodcodeCtrlstr;
        /// <summary>
        /// 代码控制串(1-可买2-可卖3-可打新股4-可打配股)
        /// </summary>
        public string ProdcodeCtrlstr
        {
            get { return _prodcodeCtrlstr; }
            set { _prodcodeCtrlstr = value; }
        }
        private double _totalQuota;
        /// <summary>
        /// 总额度
        /// </summary>
        public double TotalQuota
        {
            get { return _totalQuota; }
            set { _totalQuota = value; }
        }
        private double _sevenIncomeRatio;
        /// <summary>
        /// 七日年化率
        /// </summary>
        public double SevenIncomeRatio
        {
            get { return _sevenIncomeRatio; }
            set { _sevenIncomeRatio = value; }
        }
        /// <summary>
        /// Fee information is one opaque string; no parsing into separate rates takes place in this
        /// class.
        /// </summary>
        private string _prodRatioStr;
        /// <summary>
        /// 费率信息
        /// </summary>
        public string ProdRatioStr
        {
            get { return _prodRatioStr; }
            set { _prodRatioStr = value; }
        }
        /// <summary>
        /// The position string is stored exactly as assigned and is null if never set.
        /// </summary>
        private string _positionStr;
        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr
        {
            get { return _positionStr; }
            set { _positionStr = value; }
        }
        /// <summary>
        /// The first-purchase and add-on minimums are independent doubles; nothing checks that one
        /// is lower than the other.
        /// </summary>
        private double _minPerfappBalance;
        /// <summary>
        /// 最小申购份额
        /// </summary>
        public double MinPerfappBalance
        {
            get { return _minPerfappBalance; }
            set { _minPerfappBalance = value; }
        }
        private double _minOrgfappBalance;
        /// <summary>
        /// 最小追加申购份额
        /// </summary>
        public double MinOrgfappBalance
        {
            get { return _minOrgfappBalance; }
            set { _minOrgfappBalance = value; }
        }
        /// <summary>
        /// NavDate is an int like the IPO dates and is not linked to Nav, so updating one leaves
        /// the other unchanged.
        /// </summary>
        private int _navDate;
        /// <summary>
        /// 净值日期
        /// </summary>
        public int NavDate
        {
            get { return _navDate; }
            set { _navDate = value; }
        }
    }
}
