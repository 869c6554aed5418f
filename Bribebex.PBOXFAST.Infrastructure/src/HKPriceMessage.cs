/*
 * Carries a list of HK price query responses as one message.
 */
using Bribebex.TradeApi;
using System.Collections.Generic;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class HKPriceMessage:MessageBase
    {
        public List<HKPriceQryResponse> HKPriceInfos { get; set; }

    }
}
