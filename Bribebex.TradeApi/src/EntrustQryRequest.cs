/*
 * Describes an entrust (order) query. The constructor passes the user to the base Request, sets
 * the request's fixed name and number, and then sets ActionIn. The backing-field properties
 * default to empty strings, 0, today's query type and all exchanges. The auto-properties start at
 * null, 0 or '\0' until the caller assigns them.
 */
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public class EntrustQryRequest : Request
    {
        public EntrustQryRequest(IUser user) : base(user)
        {
            base.RequestName = "EntrustQuery";
            base.RequestNo = "030032";
            // Constructor bodies run after field initializers, so ActionIn is 0 here whatever
            // iActionIn's initializer holds.
            this.ActionIn = 0;
        }
        //定位串
        private string sPositionStr = "";
        public string PositionStr
        {
            get { return sPositionStr; }
            set { sPositionStr = value; }
        }	
	    //请求数量
	    private int iRequestNum = 0;
        public int RequestNum
        {
            get { return iRequestNum; }
            set { iRequestNum = value; }
        }	
	    //证券代码
	    private string sStockCode = "";
        public string StockCode
        {
            get { return sStockCode; }
            set { sStockCode = value; }
        }	
	    //定位委托号(高级查询)
	    private string sLocateEntrustNo = "";
        public string LocateEntrustNo
        {
            get { return sLocateEntrustNo; }
            set { sLocateEntrustNo = value; }
        }	
	    //动作方向
	    private int iActionIn = 0;
        public int ActionIn
        {
            get { return iActionIn; }
            set { iActionIn = value; }
        }	
        //查询类别
        private char cQueryType = Bribebex.TradeApi.QueryType.Today;
        public char QueryType
        {
            get { return cQueryType; }
            set { cQueryType = value; }
        }	
	    //交易所
        private string sExchangeType = Bribebex.TradeApi.ExchangeType.All;
        public string ExchangeType
        {
            get { return sExchangeType; }
            set { sExchangeType = value; }
        }	
	    //英文委托属性
	    private string sEnEntrustProp = "";
        public string EnEntrustProp
        {
            get { return sEnEntrustProp; }
            set { sEnEntrustProp = value; }
        }
	    //委托属性
	    private string sEntrustProp = "";
        public string EntrustProp
        {
            get { return sEntrustProp; }
            set { sEntrustProp = value; }
        }	
        /// <summary>
        /// These auto-properties have no initializers: BatchNo, EntrustDate, QueryDirection and
        /// ReportNo start at 0, EntrustBS and EntrustType at '\0', and the strings at null.
        /// </summary>
        public int BatchNo { get; set; }
        public char EntrustBS { get; set; }
        public int EntrustDate { get; set; }
        public string EntrustNo { get; set; }
        public char EntrustType { get; set; }
        public string Flag { get; set; }
        public string OrigOrderId { get; set; }
        public string ReqNum { get; set; }
        public string StockAccount { get; set; }
        public int QueryDirection { get; set; }
        public int ReportNo { get; set; }
    }
}
