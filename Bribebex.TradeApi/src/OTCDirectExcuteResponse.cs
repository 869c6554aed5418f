/*
 * Reply to executing an OTC direct sale, adding four string fields to Response.
 */
using TORREBEX.Communication;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// OTC直销执行-应答
    /// </summary>
    public class OTCDirectExcuteResponse : Response
    {
        public OTCDirectExcuteResponse() { }

        /// <summary>
        /// 配号明细编号
        /// </summary>
        public string AllotNo { get; set; }
        /// <summary>
        /// These three stay null until assigned, as does AllotNo.
        /// </summary>
        public string BkAcctSealNo { get; set; }
        public string OtcTxaccSerialNo { get; set; }
        public string Msg { get; set; }
    }
}
