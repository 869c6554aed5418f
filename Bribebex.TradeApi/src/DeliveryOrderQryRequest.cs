/*
 * Describes a delivery order query. The constructor passes the user to the base Request and sets
 * the request's fixed name and number. The properties carry a date range, paging values and a
 * delivery type filter, each with a default.
 */
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public class DeliveryOrderQryRequest : Request
    {
        public DeliveryOrderQryRequest(IUser user) : base(user)
        {
            base.RequestName = "DeliveryOrderQuery";
            base.RequestNo = "050034"; 
        }

	    //开始日期
	    private int iStartDate = 0;
        public int StartDate
        {
            get { return iStartDate; }
            set { iStartDate = value; }
        }	
	    //结束日期
	    private int iEndDate = 0;
        public int EndDate
        {
            get { return iEndDate; }
            set { iEndDate = value; }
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
        //交收方式
        private char cDeliverType = Bribebex.TradeApi.DeliverType.All;
        public char DeliverType
        {
            get { return cDeliverType; }
            set { cDeliverType = value; }
        }
    }
}
