/*
 * Carries one profit record for a strategy and account: strategy, operator, fund account, market
 * and security identifiers, plus actual and theoretical profit, fee and business date. The class
 * derives from BindableBase and implements IResponse. Each property setter only stores its value
 * into a private field and calls nothing in BindableBase. Four extra values sit after the
 * field-backed block as plain auto-properties.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class QueryAccountProfitResponse : BindableBase, IResponse
    {
        #region Private Fields
        /// <summary>
        /// Numeric fields start at zero and string fields at null. A record nobody has filled
        /// therefore reads as strategy 0 with null identifiers.
        /// </summary>
        private int strategyId = 0;
        private string strategyName;
        private string operatorNo;
        private string fundAccount;
        /// <summary>
        /// A char field starts as '\0', so AssetProp returns that until it is assigned.
        /// </summary>
        private char assetProp;
        /// <summary>
        /// The amounts are double, unlike the decimal figures in QueryAccountAllProfitRespnse.
        /// Nothing here ties ActualProfit, Profit and Fee to one another.
        /// </summary>
        private double actualProfit = 0;
        private double profit = 0;
        private double fee = 0;
        /// <summary>
        /// The business date is a plain int, and the class applies no format or range check to it.
        /// </summary>
        private int businessDate = 0;
        private string marketNo;
        private string stockCode;
        #endregion

        #region Constructors
        /// <summary>
        /// Response类的构造函数
        /// </summary>
        public QueryAccountProfitResponse()
            : base()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        ///策略编号
        /// </summary>
        public int StrategyId
        {
            get => this.strategyId; 
            set
            {
                this.strategyId = value;
            }
        }
        /// <summary>
        ///策略名称
        /// </summary>
        public string StrategyName
        {
            get => this.strategyName; 
            set
            {
                this.strategyName = value;
            }
        }
        /// <summary>
        ///交易员编号
        /// </summary>
        public string OperatorNo
        {
            get => this.operatorNo; 
            set
            {
                this.operatorNo = value;
            }
        }
        /// <summary>
        ///资金账户
        /// </summary>
        public string FundAccount
        {
            get => this.fundAccount; 
            set
            {
                this.fundAccount = value;
            }
        }
        /// <summary>
        ///资产属性
        /// </summary>
        public char AssetProp
        {
            get => this.assetProp; 
            set
            {
                this.assetProp = value;
            }
        }
        /// <summary>
        ///实际收益
        /// </summary>
        public double ActualProfit
        {
            get => this.actualProfit; 
            set
            {
                this.actualProfit = value;
            }
        }
        /// <summary>
        ///理论收益
        /// </summary>
        public double Profit
        {
            get => this.profit; 
            set
            {
                this.profit = value;
            }
        }
        /// <summary>
        ///费用
        /// </summary>
        public double Fee
        {
            get => this.fee; 
            set
            {
                this.fee = value;
            }
        }
        /// <summary>
        ///业务日期
        /// </summary>
        public int BusinessDate
        {
            get => this.businessDate; 
            set
            {
                this.businessDate = value;
            }
        }
        /// <summary>
        ///市场代码
        /// </summary>
        public string MarketNo
        {
            get => this.marketNo; 
            set
            {
                this.marketNo = value;
            }
        }
        /// <summary>
        ///证券代码
        /// </summary>
        public string StockCode
        {
            get => this.stockCode; 
            set
            {
                this.stockCode = value;
            }
        }
        #endregion
        /// <summary>
        /// These four sit outside the region as auto-properties, default to 0 or null, and are set
        /// independently of the field-backed members above.
        /// </summary>
        public int AlgoselfFailRatio { get; set; }
        public string RetMessage { get; set; }
        public int SelfTradeSelfProportion { get; set; }
        public int TotalCancelRatio { get; set; }
    }
}
