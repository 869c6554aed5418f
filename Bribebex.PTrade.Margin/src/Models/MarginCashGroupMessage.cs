/*
 * MessageBase payload carrying one flag, IsCashGroupProp_2, for its receivers.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Margin.Models
{
    public class MarginCashGroupMessage : MessageBase
    {
        public bool IsCashGroupProp_2 { get; set; }
    }
}
