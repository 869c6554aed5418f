using System.Collections.Generic;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Order statuses that end an order, so that it can no longer be cancelled: part-cancelled
    /// '5', cancelled '6', filled '8' and rejected '9', as one-character strings.
    /// </summary>
    public static class EntrustStatusConfig
    {
        public static readonly List<string> CannotCancelStatus = new List<string> { "5", "6", "8", "9" };

        /// <summary>
        /// The statuses '0' to '9' that CannotCancelStatus leaves, for counters that list the
        /// cancellable statuses of a component order instead.
        /// </summary>
        public static readonly List<string> CanCancelComponentStatus = new List<string> { "0", "1", "2", "3", "4", "7" };
    }

    /// <summary>
    /// Kinds of messages that requests and responses are routed by.
    /// </summary>
    public enum ETradeMsgTypes : uint
    {
        StockCodeQuery = 1,
        ChallengeResponse = 2,
        FutuClientAuth = 3,
        GetSession = 4,
    }
}
