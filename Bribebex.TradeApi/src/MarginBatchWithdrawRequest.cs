/*
 * Gathers margin entrust query results so they can be withdrawn in one batch.
 */
using System.Collections.Generic;

namespace Bribebex.TradeApi
{
    public class MarginBatchWithdrawRequest:Request
    {
        public MarginBatchWithdrawRequest(IUser user) : base(user)
        {
            User = user;
            // Starts empty, so callers can add entries without null checks.
            WithdrawEntrustInfos = new List<MarginEntrustQryResponse>();
        }
        public List<MarginEntrustQryResponse> WithdrawEntrustInfos { get; set; }

        public IUser User { get; set; }
    }
}
