/*
 * Sends an operator code with a list of station entries typed as the station query response.
 */
using System.Collections.Generic;

namespace Bribebex.TradeApi
{
    public class OTCOperatorStationSetRequest : Request
    {
        public OTCOperatorStationSetRequest(IUser user) : base(user)
        {
            // An empty list lets callers Add entries at once instead of hitting null.
            StationInfos = new List<OTCOperatorStationQryResponse>();
        }


        /// <summary>
        /// 操作员代码
        /// </summary>
        public string OperatorNo { get; set; }
        /// <summary>
        /// 操作员工位情况列表
        /// </summary>
        public List<OTCOperatorStationQryResponse> StationInfos { get; set; }
    }
}
