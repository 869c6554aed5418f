namespace Bribebex.TradeApi
{
    public partial class EnableBuyQryRequest
    {
        /// <summary>
        /// The fund property the buyable amount is asked for (018's fast-trade panel sets cash, or the money-fund
        /// property for the currency codes). Like EntrustPrice and EntrustProp, neither API's packer sends it.
        /// </summary>
        public string FundProp { get; set; }
    }
}
