
/*
 * Holds a user-bound capital query request in which every field it adds is a string.
 */
namespace Bribebex.TradeApi
{
    public class CapitalQryRequest : Request
    {
        public CapitalQryRequest(IUser user)
            : base(user)
        {
        }
        public string MoneyType { get; set; }
        public string OrgaFlag { get; set; }
        public string PositionStr { get; set; }
        /// <summary>
        /// The row count here is text, unlike the int RequestNum of the other query requests.
        /// </summary>
        public string ReqNum { get; set; }
        public string SubSystemNo { get; set; }
    }
}
