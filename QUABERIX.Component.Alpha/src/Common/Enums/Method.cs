namespace QUABERIX.Component.Alpha.Common.Enums
{
    /// <summary>
    /// HTTP verb of a Request; its name is sent as the request method.
    /// </summary>
    public enum Method
    {
        GET,
        POST,
        PUT,
        DELETE
    }
}
