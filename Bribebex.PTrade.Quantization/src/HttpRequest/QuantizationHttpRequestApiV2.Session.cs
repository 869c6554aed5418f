using System.Net;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// The names under which the split pieces of this class read its session (server, cookies,
    /// user, token) and its reply parsers.
    /// </summary>
    public partial class QuantizationHttpRequestApiV2
    {
        string ServerDomain { get { return mSvr; } set { mSvr = value; } }
        string domain => mSvr;

        CookieContainer SessionCookies { get { return mCookies; } set { mCookies = value; } }
        CookieContainer _cookieContainer => mCookies;
        CookieContainer TokenCookie => mCookies;

        string UserId => mUser;

        string token => ((Global)IoC.Get<IGlobal>())?.QuantizationContext?.UserToken;
        string session => token;

        QuantizationApiResult<TemplateAccountHoldInfos> AccountHoldResult
        {
            get { return mAccountPositionInfo; }
            set { mAccountPositionInfo = value; }
        }

        static class UserInfor
        {
            internal static string UserID => QuantizationStatic.UserName;
        }

        QuantizationApiResultEx ParseApiResultEx(string content) => CheckResult_JObject_Ex(content);
        QuantizationApiResult ParseApiResult(string content) => CheckResult_JObject(content);
        QuantizationApiResult FillQuantizationApiResult(string content) => CheckResult_JObject(content);
        QuantizationApiResult parseBoolResult(string content) => CheckResult_JObject(content);
        QuantizationApiResult<T> ParseApiResult<T>(string content) => CheckResult1<T>(content);
        QuantizationApiResult<T> parseMessageContent<T>(string content) => CheckResult1<T>(content);

        QuantizationApiResult ParseApiResult(Response response) => CheckResult(response);
        QuantizationApiResult GetResult(Response response) => CheckResult(response);
        QuantizationApiResult<T> ParseResponse<T>(Response response) => CheckResult<T>(response);
        QuantizationApiResult<T> ParseContentResult<T>(Response response) => CheckResult<T>(response);
        QuantizationApiResult<string> ParseContentApiResult(Response response) => CheckStringResult(response);
    }
}
