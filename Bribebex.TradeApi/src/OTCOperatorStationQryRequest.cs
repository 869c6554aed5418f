/*
 * Carries one operator code, assigned after the user is handed to the base Request.
 */
namespace Bribebex.TradeApi
{
    public class OTCOperatorStationQryRequest : Request
    {
        public OTCOperatorStationQryRequest(IUser user) : base(user) { }


        /// <summary>
        /// 操作员代码
        /// </summary>
        public string OperatorNo { get; set; }
    }
}
