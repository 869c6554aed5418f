/*
 * Describes a query for how much can be bought. The constructor passes the user to the base
 * Request and sets the request's fixed name and number. Fields with backing variables start from
 * explicit defaults: the Szse exchange, an empty stock code, a price of 0, a Buy direction and no
 * reduction. Auto-properties stay at their language defaults until the caller sets them.
 */
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public partial class EnableBuyQryRequest : Request
    {
        public EnableBuyQryRequest(IUser user) : base(user)
        {
            base.RequestName = "EnableBuyQuery";
            base.RequestNo = "09044"; 
        }

        //交易所
        private string sExchangeType = Bribebex.TradeApi.ExchangeType.Szse;
        public string ExchangeType
        {
            get { return sExchangeType; }
            set { sExchangeType = value; }
        }	
	    //证券代码
	    private string sStockCode = "";
        public string StockCode
        {
            get { return sStockCode; }
            set { sStockCode = value; }
        }	
	    //委托价格
	    private double dEntrustPrice = 0;
        public double EntrustPrice
        {
            get { return dEntrustPrice; }
            set { dEntrustPrice = value; }
        }	
	    //委托买卖类别
	    private char cEntrustBs = Bribebex.TradeApi.EntrustBs.Buy;
        public char EntrustBs
        {
            get { return cEntrustBs; }
            set { cEntrustBs = value; }
        }	
	    //委托属性
	    private string sEntrustProp = "";
        public string EntrustProp
        {
            get { return sEntrustProp; }
            set { sEntrustProp = value; }
        }	
	    //券商最大价格档位
	    private int iMaxPriceLevels = 0;
        public int MaxPriceLevels
        {
            get { return iMaxPriceLevels; }
            set { iMaxPriceLevels = value; }
        }	
	    //股东代码
	    private string sStockAccount = "";
        public string StockAccount
        {
            get { return sStockAccount; }
            set { sStockAccount = value; }
        }	
	    //业务标志
        private char cReductionType = Bribebex.TradeApi.ReductionType.NotReduce;
        public char ReductionType
        {
            get { return cReductionType; }
            set { cReductionType = value; }
        }	
        /// <summary>
        /// These auto-properties have no initializers, so the strings are null, the ints 0 and the
        /// char flags '\0' until assigned.
        /// </summary>
        public string BankAccount { get; set; }
        public string BankNo { get; set; }
        public char EligInvestkindFlag { get; set; }
        public char EligRiskFlag { get; set; }
        public int EnableAmount { get; set; }
        public string Funcid { get; set; }
        public string FundPrice { get; set; }
        public int HighAmount { get; set; }
        public string OfundCode { get; set; }
        public string OpBranchNo { get; set; }
        /// <summary>
        /// Unlike the PositionStr properties in the query classes, which start as "", this one
        /// starts as null. RequestNum likewise starts at 0.
        /// </summary>
        public string PositionStr { get; set; }
        public string PtradeFlag { get; set; }
        public int PtradePromptType { get; set; }
        public int RequestNum { get; set; }
        public string SharesType { get; set; }
    }
}
