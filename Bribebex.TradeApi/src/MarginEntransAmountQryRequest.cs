/*
 * Describes a margin amount query. The constructor passes the user to the base Request and sets
 * the request's fixed name and number. The properties identify the exchange, account, stock,
 * direction, entrust property, entrust type and cash group. Each has an explicit default, so an
 * instance has a value for every field before the caller changes any of them.
 */
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public class MarginEntransAmountQryRequest : Request
    {
        public MarginEntransAmountQryRequest(IUser user)
            : base(user)
        {
            base.RequestName = "MarginEntransAmountQuery";
            base.RequestNo = "070005"; 
        }

        //交易所
        private string sExchangeType = Bribebex.TradeApi.ExchangeType.Szse;
        public string ExchangeType
        {
            get { return sExchangeType; }
            set { sExchangeType = value; }
        }	
	    //股东代码
	    private string sStockAccount = "";
        public string StockAccount
        {
            get { return sStockAccount; }
            set { sStockAccount = value; }
        }
	    //证券代码
	    private string sStockCode = "";
        public string StockCode
        {
            get { return sStockCode; }
            set { sStockCode = value; }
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
	    //委托类别
	    private char cEntrustType = Bribebex.TradeApi.EntrustType.Cannot;
        public char EntrustType
        {
            get { return cEntrustType; }
            set { cEntrustType = value; }
        }	
	    //资金组属性
	    private char cCashGroupProp = Bribebex.TradeApi.CashGroupProp.Common;
        public char CashGroupProp
        {
            get { return cCashGroupProp; }
            set { cCashGroupProp = value; }
        }	
    }
}
