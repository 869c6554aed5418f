/*
 * Asks the quant service, by HTTP POST, to create either a trade task or a backtest and returns
 * the new identifier. The two create methods send the same parameters and cookies to ServerDomain
 * and differ only in resource path and result key. Both map failures onto QuantizationApiResult:
 * -1 for a bad HTTP status, -1024 for an empty body or any exception, otherwise the server's
 * error_no and error_info. The re-login handler replaces ServerDomain and SessionCookies, so each
 * create call uses whatever session that handler last stored.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// 双子座V2.0 HttpRequestApi
    /// </summary>
    public partial class QuantizationHttpRequestApiV2 : IHttpRequestApi
    {
        /// <summary>
        /// On success Result holds the string found under results.strategy in the response.
        /// </summary>
        public QuantizationApiResult<string> WQuantCreateTrade()
        {
            try
            {
                // The same long timeout value is used for backtest creation.
                Request quantizationTrade = new Request
                {
                    Domain = ServerDomain,
                    TimeOut = 120000,
                    Resource = "/quant-service/v1/server/ptrade/trade/quant/task",
                    Method = Method.POST
                };
                // internal_version is filled from UserId.
                quantizationTrade.AddParameters("internal_version", UserId);
                quantizationTrade.AddParameters("trade_type", "QUANT");
                // These fixed parameters are sent identically by both create methods.
                quantizationTrade.AddParameters("CMFCHATNUM", "4");
                quantizationTrade.AddParameters("CMFID", "005930");
                // Attaches the current session cookies; they change only when the re-login handler
                // runs.
                quantizationTrade.CookieContainer = SessionCookies;
                Response response = quantizationTrade.GetResponse();
                int statusCode = (int)response.Status;
                // Any status from 400 up, e.g. 404, returns -1 with the code in the message; lower
                // codes go on to body parsing.
                if (statusCode >= 400)
                {
                    return new QuantizationApiResult<string>(-1, @"请求异常，错误码" + statusCode);
                }
                string content = response.Content;
                // Checked before parsing so an empty body gets its own message instead of a parser
                // exception text.
                if (content == null || content == "")
                {
                    return new QuantizationApiResult<string>(-1024, @"请求异常，未知错误");
                }
                QuantizationApiResult<string> reault = new QuantizationApiResult<string>();
                JObject apiResult = JObject.Parse(content);
                // If error_no or error_info is absent the lookup throws, and the catch turns that
                // into -1024 with the exception message.
                reault.ErrorNo = apiResult.GetValue("error_no").Value<int>();
                reault.ErrorInfo = apiResult.GetValue("error_info").Value<string>();
                // Only a negative error_no is a failure; 0 and positive values go on to read
                // results, keeping ErrorInfo either way.
                if (reault.ErrorNo < 0)
                    return reault;
                // results is re-parsed from its text form; anything that is not a JSON object
                // makes Parse throw and ends in -1024.
                var data = JObject.Parse(apiResult.GetValue("results").ToString());
                reault.Result = data.GetValue("strategy").Value<string>();
                return reault;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<string>(-1024, ex.Message);
            }
        }

        /// <summary>
        /// Follows the same request and error mapping as WQuantCreateTrade, but targets the
        /// backTest resource.
        /// </summary>
        public QuantizationApiResult<string> WQuantCreateBackTest()
        {
            try
            {
                Request quantizationTrade = new Request
                {
                    Domain = ServerDomain,
                    Resource = "/quant-service/v1/server/ptrade/trade/quant/backTest",
                    TimeOut = 120000,
                    Method = Method.POST
                };
                quantizationTrade.AddParameters("internal_version", UserId);
                quantizationTrade.AddParameters("trade_type", "QUANT");
                quantizationTrade.AddParameters("CMFCHATNUM", "4");
                quantizationTrade.AddParameters("CMFID", "005930");
                quantizationTrade.CookieContainer = SessionCookies;
                Response response = quantizationTrade.GetResponse();
                int statusCode = (int)response.Status;
                if (statusCode >= 400)
                {
                    return new QuantizationApiResult<string>(-1, @"请求异常，错误码" + statusCode);
                }
                string content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult<string>(-1024, @"请求异常，未知错误");
                }
                QuantizationApiResult<string> reault = new QuantizationApiResult<string>();
                JObject apiResult = JObject.Parse(content);
                reault.ErrorNo = apiResult.GetValue("error_no").Value<int>();
                reault.ErrorInfo = apiResult.GetValue("error_info").Value<string>();
                if (reault.ErrorNo < 0)
                    return reault;
                var data = JObject.Parse(apiResult.GetValue("results").ToString());
                // The backtest identifier comes from results.backTestId.
                reault.Result = data.GetValue("backTestId").Value<string>();
                return reault;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<string>(-1024, ex.Message);
            }
        }

        /// <summary>
        /// Only a successful, non-backtest re-login copies the server address and cookie container
        /// from the global quantization context; failed or backtest messages leave the old session
        /// in place.
        /// </summary>
        private void OnQuantizationReLoginMessage(QuantizationReLoginMessage message)
        {
            if (!message.IsBackTest)
            {
                if (message.IsSucceed)
                {
                    Global context = (Global)IoC.Get<IGlobal>();
                    ServerDomain = context.QuantizationContext.Server;
                    SessionCookies = context.QuantizationContext.CookieContainer;
                }
            }
        }
    }
}
