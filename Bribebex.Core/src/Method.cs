namespace Bribebex.Core {
    /// <summary>
    /// HTTP method of a <see cref="Request"/>; the name is sent as the verb.
    /// </summary>
    public enum Method {
        GET,
        POST
    }
}
