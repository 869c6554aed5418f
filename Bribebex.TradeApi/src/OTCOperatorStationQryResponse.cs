/*
 * Carries an operator's station binding on top of Response: nickname, bound station, bound IP
 * address, bind date and position string.
 */
namespace Bribebex.TradeApi
{
    public class OTCOperatorStationQryResponse:Response
    {



        //昵称
        public string NickName { get; set;}

        //授权绑定站点
        public string AuthBindStation { get; set;}

        //平台授权绑定IP地址
        public string PtAuthBindIpAddress { get; set;}

        //绑定日期
        public int BindDate { get; set;}

        //绑定位置
        public string PositionStr { get; set;}





        public OTCOperatorStationQryResponse()
        {
        }
    }
}
