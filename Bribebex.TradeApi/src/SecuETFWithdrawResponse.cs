/*
 * Withdraw response whose sole own member is a settable entrust number string.
 */
using System;

namespace Bribebex.TradeApi
{
    public class SecuETFWithdrawResponse : IWithdrawResponse
    {
        public String EntrustNo { get; set; }
    }
}
