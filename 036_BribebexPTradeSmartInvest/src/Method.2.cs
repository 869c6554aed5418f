using System.Web;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// HTTP请求方式
    /// </summary>
    public enum Method
    {
    /// <summary>
    /// Member names match HTTP verb spellings, so ToString() yields the method text.
    /// </summary>
    GET,
    POST,
    PUT,
    DELETE,
    HEAD,
    OPTIONS,
    PATCH,
    MERGE}
}
