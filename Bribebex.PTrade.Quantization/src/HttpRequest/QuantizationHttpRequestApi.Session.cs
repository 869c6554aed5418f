using System.Collections.Generic;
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
    public partial class QuantizationHttpRequestApi
    {
        string ServerDomain { get { return m_domain; } set { m_domain = value; } }
        string _serverAddress => m_domain;
        string _domain => m_domain;

        CookieContainer SessionCookies { get { return m_cookies; } set { m_cookies = value; } }
        CookieContainer _cookies => m_cookies;
        CookieContainer _globleContainer => m_cookies;

        string UserId => m_userId;
        string _userName => m_userId;

        string _sessionToken => ((Global)IoC.Get<IGlobal>())?.QuantizationContext?.UserToken;

        QuantizationApiResult<TemplateAccountHoldInfos> accountHold
        {
            get { return m_apiWrapperResultQuantization; }
            set { m_apiWrapperResultQuantization = value; }
        }

        List<Cookie> GetCookieList(CookieContainer c) => GetAllCookies(c);

        QuantizationApiResultEx GetErrorCodeFromContent(string content) => ParseResponseResultEx(content);
        QuantizationApiResult GetError(string content) => ParseResponseResult(content);
        QuantizationApiResult ConvertQuantizationApiResult(string content) => ParseResponseResult(content);
        QuantizationApiResult getTradeResult(string content) => ParseResponseResult(content);
        QuantizationApiResult ResultObj(string content) => ParseResponseResult(content);
        QuantizationApiResult ParseConnectResult(string content) => ParseResponseResult(content);
        QuantizationApiResult ParseContent(string content) => ParseResponseResult(content);
        QuantizationApiResult<T> ParseContent<T>(string content) => ParseResponseResult<T>(content);
        QuantizationApiResult<T> GetModel<T>(string content) => ParseResponseResult<T>(content);
        QuantizationApiResult<T> Convert<T>(string content) => ParseResponseResult<T>(content);
        QuantizationApiResult<T> Convert<T>(Response response) => ParseResponseResult<T>(response);

        QuantizationApiResult ParseResponse(Response response) => ParseResponseResult(response);
        QuantizationApiResult ParseNoDataResult(Response response) => ParseResponseResult(response);
        QuantizationApiResult<T> ParseDataResult<T>(Response response) => ParseResponseResult<T>(response);
        QuantizationApiResult<string> ParseFileDataResult(Response response) => ParseResponseResultString(response);
    }
}
