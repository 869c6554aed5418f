/*
 * Message describing an entrust update for one fund account and stock, with the update kind as a
 * string.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    public class EntrustInfoUpdateMessage : MessageBase
    {
        public string FundAccount { get; set; }
        public string StockCode { get; set; }
        public char AssetProp { get; set; }
        public string UpdateType { get; set; }
    }
}
