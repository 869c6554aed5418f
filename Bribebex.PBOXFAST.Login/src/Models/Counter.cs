/*
 * Pairs a name with an ApiType as plain auto-properties, without change notification.
 */
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Login.Models
{
    public class Counter
    {
        public string Name { get; set; }
        public ApiType ApiType { get; set; }
    }
}
