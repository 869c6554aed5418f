namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// Another program's session cache, written with the member the smart algo trade screen reads: the trade group of
    /// the logged-in account, which nothing of this version sets (0, no group).
    /// </summary>
    public static class SessionCache
    {
        public static SessionAccount AccountObj { get; } = new SessionAccount();
    }

    /// <summary>
    /// The logged-in account as SessionCache keeps it.
    /// </summary>
    public class SessionAccount
    {
        public int TradeAccountGroup { get; set; }
    }
}
