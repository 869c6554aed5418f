using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 持仓变动
    /// </summary>
   public class HoldingChangeReturnMessage:MessageBase
    {
       
        /// <summary>
        /// 该持股账户的信息
        /// </summary>
       public MajorShareholderQryResponse HoldingChangeReturn { get; set; }
    }
}
