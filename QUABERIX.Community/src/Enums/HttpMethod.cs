namespace Enums
{
    /// <summary>HTTP method of an HttpRequestBuilder; its name is sent as the verb.</summary>
    internal enum HttpMethod
    {
        GET,
        POST
    }
}
