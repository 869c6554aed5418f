/*
 * Reply to adding an OTC operator, extending Response with only the operator number as a string.
 */
using TORREBEX.Communication;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// OTC操作员添加-应答
    /// </summary>
    public class OTCOperatorAddResponse : Response
    {
        public OTCOperatorAddResponse() { }

        /// <summary>
        /// 操作员编号
        /// </summary>
        public string OperatorNo { get; set; }
    }
}
