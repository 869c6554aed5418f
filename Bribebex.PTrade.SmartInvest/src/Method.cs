namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// HTTP请求方式
    /// The name is sent as the HTTP verb via ToString, so members must be valid uppercase verbs.
    /// </summary>
    public enum Method
    {
        GET,
        POST,
        PUT,
        DELETE,
        HEAD,
        OPTIONS,
        PATCH,
        MERGE
    }
}
