/*
 * Holds one holding row of a securities share query as a mutable data object derived from
 * Response. Every property reads and writes only its own backing field, with no validation and no
 * derived values, so amounts, prices and totals are each assigned on their own and nothing keeps
 * them consistent with one another. Unassigned strings read null, chars '\0' and numbers 0.
 */
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 证券份额查询应答
    /// </summary>
    public class SecumShareQryResponse: Response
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
        /// <summary>
        /// The securities account and the TA account are separate strings, and no link between them
        /// is enforced.
        /// </summary>
        private string _secumAccount;
        /// <summary>
        /// 证券账户
        /// </summary>
        public string SecumAccount
        {
            get { return _secumAccount; }
            set { _secumAccount = value; }
        }
        private string _transAccount;
        /// <summary>
        /// TA账户
        /// </summary>
        public string TransAccount
        {
            get { return _transAccount; }
            set { _transAccount = value; }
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
        private string _prodCode;
        /// <summary>
        /// 证券代码
        /// </summary>
        public string ProdCode
        {
            get { return _prodCode; }
            set { _prodCode = value; }
        }
        private string _allotNo;
        /// <summary>
        /// 分销商代码
        /// </summary>
        public string AllotNo
        {
            get { return _allotNo; }
            set { _allotNo = value; }
        }
        /// <summary>
        /// Current and available shares are ints, so only whole units fit, up to 2,147,483,647;
        /// nothing checks that EnableAmount stays at or below CurrentAmount.
        /// </summary>
        private int _currentAmount;
        /// <summary>
        /// 当前份额
        /// </summary>
        public int CurrentAmount
        {
            get { return _currentAmount; }
            set { _currentAmount = value; }
        }
        private int _enableAmount;
        /// <summary>
        /// 可用份额
        /// </summary>
        public int EnableAmount
        {
            get { return _enableAmount; }
            set { _enableAmount = value; }
        }
        private double _costPrice;
        /// <summary>
        /// 成本价
        /// </summary>
        public double CostPrice
        {
            get { return _costPrice; }
            set { _costPrice = value; }
        }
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
        /// Market value is stored, not computed: with CurrentAmount 100 and Nav 1.5 it still reads
        /// whatever was assigned, 0 if nothing was, rather than 150.
        /// </summary>
        private double _marketValue;
        /// <summary>
        /// 市值
        /// </summary>
        public double MarketValue
        {
            get { return _marketValue; }
            set { _marketValue = value; }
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
        private double _lastPrice;
        /// <summary>
        /// 最新盘价
        /// </summary>
        public double LastPrice
        {
            get { return _lastPrice; }
            set { _lastPrice = value; }
        }
        private double _closePrice;
        /// <summary>
        /// 产品收盘价
        /// </summary>
        public double ClosePrice
        {
            get { return _closePrice; }
            set { _closePrice = value; }
        }
        /// <summary>
        /// AssetPrice is a separately assigned double and is not summed from MarketValue or any
        /// other field.
        /// </summary>
        private double _assetPrice;
        /// <summary>
        /// 总资产
        /// </summary>
        public double AssetPrice
        {
            get { return _assetPrice; }
            set { _assetPrice = value; }
        }
        /// <summary>
        /// IncomeBalance and IncomeRatio hold the yield figures as plain doubles, with no scaling
        /// or rounding applied.
        /// </summary>
        private double _incomeBalance;
        /// <summary>
        /// 每万份收益
        /// </summary>
        public double IncomeBalance
        {
            get { return _incomeBalance; }
            set { _incomeBalance = value; }
        }
        /// <summary>
        /// Dividend way is a single char code that reads '\0' until assigned.
        /// </summary>
        private char _dividendWay;
        /// <summary>
        /// 分红方式
        /// </summary>
        public char DividendWay
        {
            get { return _dividendWay; }
            set { _dividendWay = value; }
        }
        private double _incomeRatio;
        /// <summary>
        /// 七日年化率
        /// </summary>
        public double IncomeRatio
        {
            get { return _incomeRatio; }
            set { _incomeRatio = value; }
        }
    }
}
