namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// The name is sent as the HTTP verb via ToString, so members must be valid uppercase verbs.
    /// </summary>
    public enum Method
    {
        GET,
        POST
    }
}
