/*
 * Describes a deal query. The constructor passes the user to the base Request and sets the
 * request's fixed name and number. The properties hold the filters and paging values that the
 * caller fills in.
 */
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public class DealQryRequest : Request
    {
        public DealQryRequest(IUser user) : base(user)
        {
            base.RequestName = "DealQuery";
            base.RequestNo = "010004"; 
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
        //交易所
        private string sExchangeType = Bribebex.TradeApi.ExchangeType.All;
        public string ExchangeType
        {
            get { return sExchangeType; }
            set { sExchangeType = value; }
        }		
        /// <summary>
        /// These auto-properties have no initializer, so the strings start as null, the ints as 0
        /// and QueryMode as '\0' until the caller assigns them.
        /// </summary>
        public string Direction { get; set; }
        public string EntrustNo { get; set; }
        public char QueryMode { get; set; }
        public string ReqDate { get; set; }
        public string SecuAccount { get; set; }
        public int SerialNo { get; set; }
        public string Token { get; set; }
    }
}
