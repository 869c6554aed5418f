/*
 * Save reply that adds only GroupNo, a plain auto-property on Response.
 */
namespace Bribebex.TradeApi
{
    public class RiskTriggerInfoSaveResponse : Response
    {
        /// <summary>
        /// 风控触发组号
        /// </summary>
        public int GroupNo { get; set; }
    }
}
