/*
 * Carries withdrawn orders in two lists, one for securities entrusts and one for margin entrusts,
 * along with the base message.
 */
using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class WithdrawSuccessMessage : MessageBase
    {
        public List<EntrustQryResponse> SecuWithdrawInfos { get; set; }

        public List<MarginEntrustQryResponse> MarginWithdrawInfos { get; set; }
    }
}
