/*
 * Adds one char property to the members it inherits from SecumEntrustResponse.
 */
namespace Bribebex.TradeApi
{
    public class SecumExchangeResponse : SecumEntrustResponse
    {
        public char DispartCount { get; set; }
    }
}
