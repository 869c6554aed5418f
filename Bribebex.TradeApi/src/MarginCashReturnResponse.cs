/*
 * Extends EntrustResponse with one more field, the double OccurBalance amount.
 */
using Bribebex.WPF.Core;
namespace Bribebex.TradeApi
{
    public class MarginCashReturnResponse : EntrustResponse
    {
        public double OccurBalance { get; set; }
    }
}
