/*
 * Wraps the quantization server's backtest, login, account, trade and server-time endpoints as
 * synchronous HTTP POST calls on QuantizationHttpRequestApi. Each method builds a Request against
 * the shared _domain, adds string form parameters and attaches the shared _globleContainer, so the
 * login calls and every later call on the instance use one cookie jar. The reply is then mapped
 * into a QuantizationApiResult instead of being thrown in most methods: -1 for an HTTP status of
 * 400 or above, and usually -1024 for an empty body, a server error code or a caught exception.
 * Successful holdings replies are kept in accountHold so later callers can reuse them.
 */
namespace Bribebex.PTrade.Quantization.HttpRequest
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Net;
    using System.Runtime.CompilerServices;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Quantization.Models;
    using Bribebex.TradeApi;
    using Bribebex.WPF.Core;

    public partial class QuantizationHttpRequestApi : IHttpRequestApi
    {
        /// <summary>
        /// Creates a backtest for the given strategy code, window, frequency and capital, and
        /// returns the id info the server sends back. Every caller argument is passed through as a
        /// string without checks. Benchmark, slippage and account type are fixed inside the method,
        /// so a caller cannot choose them here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<TemplateBackTestIdInfo> TemplateBackTestBuild(string backTestType, string backTestId, string frequency, string startTime, string endTime, string baseCapital, string code, string strategyId)
        {
            try
            {
                Request request = new Request
                {
                    Domain = this._domain,
                    Resource = "apm/api/extended/backtest/create",
                    Method = Method.POST
                };
                // The session token is sent as a form field as well as through the cookie
                // container. The list, delete and rename calls further down send no token and rely
                // on the cookies alone.
                request.AddParameters("sessionToken", this._sessionToken);
                request.AddParameters("backTestType", backTestType);
                request.AddParameters("backTestId", backTestId);
                request.AddParameters("frequency", frequency);
                request.AddParameters("startTime", startTime);
                request.AddParameters("endTime", endTime);
                request.AddParameters("baseCapital", baseCapital);
                request.AddParameters("code", code);
                request.AddParameters("strategyId", strategyId);
                // These four values are the same for every backtest built through this method,
                // whatever the caller passes in.
                request.AddParameters("hasBenchmark", "YES");
                request.AddParameters("benchmark", "000300.SS");
                request.AddParameters("slippage", "NO_SLIPPAGE");
                request.AddParameters("accountType", "STOCK");
                request.CookieContainer = this._globleContainer;
                Response response = request.GetResponse();
                // Casting the status to int lets one range test cover every client and server
                // error. For example, 404 yields ErrorNo -1 with ErrorInfo "http, status: 404",
                // while any status below 400 falls through to body parsing.
                int status = (int)response.Status;
                if (status >= 400)
                {
                    return new QuantizationApiResult<TemplateBackTestIdInfo>(-1, "http, status: " + status.ToString());
                }
                string content = response.Content;
                // A null or empty body is reported as -1024 before parsing starts, because
                // JObject.Parse would throw on it.
                if ((content == null) || (content == ""))
                {
                    return new QuantizationApiResult<TemplateBackTestIdInfo>(-1024, "http content-length zero");
                }
                QuantizationApiResult<TemplateBackTestIdInfo> result = new QuantizationApiResult<TemplateBackTestIdInfo>();
                JObject replyObject = JObject.Parse(content);
                // The server's code field is read as a string, so both a numeric 0 and a string
                // "0" count as success. Any other value returns ErrorNo -1024 with the server's
                // error_info text and leaves Result unset.
                if (replyObject.GetValue("code").Value<string>() != "0")
                {
                    result.ErrorNo = -1024;
                    result.ErrorInfo = replyObject.GetValue("error_info").Value<string>();
                    return result;
                }
                // The results token is turned back into text and compared with "[]". A reply such
                // as {"code":"0","results":[]} therefore returns ErrorNo -1 with "Template
                // Backtest is null". Anything else is deserialized straight into
                // TemplateBackTestIdInfo.
                string json = replyObject.GetValue("results").ToString();
                if (json == "[]")
                {
                    result.ErrorNo = -1;
                    result.ErrorInfo = "Template Backtest is null";
                    return result;
                }
                result.Result = JsonConvert.DeserializeObject<TemplateBackTestIdInfo>(json);
                return result;
            }
            catch (Exception exception)
            {
                // Parse and deserialization errors end up here too, so a malformed body returns
                // -1024 carrying the exception message instead of propagating.
                return new QuantizationApiResult<TemplateBackTestIdInfo>(-1024, exception.Message);
            }
        }

        /// <summary>
        /// Asks the server to stop the backtest with this id. Only the HTTP status is checked and
        /// the body is never read. The method has no catch block, so an exception from GetResponse
        /// reaches the caller rather than being turned into a result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult TemplateBackTestTerminate(string backtestId)
        {
            Request request = new Request
            {
                Domain = this._domain,
                Resource = "apm/api/extended/backtest/stop",
                Method = Method.POST
            };
            request.AddParameters("sessionToken", this._sessionToken);
            request.AddParameters("backTestId", backtestId);
            request.CookieContainer = this._globleContainer;
            Response response = request.GetResponse();
            int status = (int)response.Status;
            if (status >= 400)
            {
                return new QuantizationApiResult(-1, "http, status: " + status.ToString());
            }
            // Any status below 400 returns ErrorNo 0 with an empty ErrorInfo.
            return new QuantizationApiResult(0, "");
        }

        /// <summary>
        /// Fetches backtest detail for one id, passing offset through unchanged. An HTTP error
        /// becomes -1, and the raw body is handed to GetModel, whose result is returned as it is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<TemplateBackTestDetailInfo> TemplateBackTestDetailQuery(string backtestId, string offset)
        {
            try
            {
                // The detail and log requests set an explicit TimeOut on the Request, while the
                // other calls in this file keep whatever default Request has.
                Request request = new Request
                {
                    Domain = this._domain,
                    Resource = "apm/api/extended/backtest/detail",
                    Method = Method.POST,
                    TimeOut = 0xea60
                };
                request.AddParameters("sessionToken", this._sessionToken);
                request.AddParameters("backTestId", backtestId);
                request.AddParameters("offset", offset);
                request.CookieContainer = this._globleContainer;
                Response response = request.GetResponse();
                int status = (int)response.Status;
                if (status >= 400)
                {
                    return new QuantizationApiResult<TemplateBackTestDetailInfo>(-1, "http, status: " + status.ToString());
                }
                // No empty-body check is made here, unlike TemplateBackTestBuild. GetModel
                // receives the content exactly as the response holds it, and any exception it
                // raises is caught below as -1024.
                return this.GetModel<TemplateBackTestDetailInfo>(response.Content);
            }
            catch (Exception exception)
            {
                return new QuantizationApiResult<TemplateBackTestDetailInfo>(-1024, exception.Message);
            }
        }

        /// <summary>
        /// Sends the same detail request as TemplateBackTestDetailQuery, with the same endpoint,
        /// parameters and timeout, and maps the reply the same way. The two methods give callers
        /// identical results.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<TemplateBackTestDetailInfo> TemplateBackTestDetailQueryNew(string backtestId, string offset)
        {
            try
            {
                Request request = new Request
                {
                    Domain = this._domain,
                    Resource = "apm/api/extended/backtest/detail",
                    Method = Method.POST,
                    TimeOut = 0xea60
                };
                request.AddParameters("sessionToken", this._sessionToken);
                request.AddParameters("backTestId", backtestId);
                request.AddParameters("offset", offset);
                request.CookieContainer = this._globleContainer;
                Response response = request.GetResponse();
                int status = (int)response.Status;
                if (status >= 400)
                {
                    return new QuantizationApiResult<TemplateBackTestDetailInfo>(-1, "http, status: " + status.ToString());
                }
                return this.GetModel<TemplateBackTestDetailInfo>(response.Content);
            }
            catch (Exception exception)
            {
                return new QuantizationApiResult<TemplateBackTestDetailInfo>(-1024, exception.Message);
            }
        }

        /// <summary>
        /// Reads backtest log data for one backtest id, passing logType and offset through
        /// unchanged. It follows the same status check and GetModel mapping as the detail query,
        /// and returns a BackTestLogInfo result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<BackTestLogInfo> GetStrategyBacktestLog(string logType, string backtestId, string offset)
        {
            try
            {
                Request request = new Request
                {
                    Domain = this._domain,
                    Resource = "apm/api/extended/backtest/log",
                    Method = Method.POST,
                    TimeOut = 0xea60
                };
                request.AddParameters("sessionToken", this._sessionToken);
                request.AddParameters("backTestId", backtestId);
                request.AddParameters("logType", logType);
                request.AddParameters("offset", offset);
                request.CookieContainer = this._globleContainer;
                Response response = request.GetResponse();
                int status = (int)response.Status;
                if (status >= 400)
                {
                    return new QuantizationApiResult<BackTestLogInfo>(-1, "http, status: " + status.ToString());
                }
                return this.GetModel<BackTestLogInfo>(response.Content);
            }
            catch (Exception exception)
            {
                return new QuantizationApiResult<BackTestLogInfo>(-1024, exception.Message);
            }
        }

        /// <summary>
        /// Lists backtests of one type from the given offset. No sessionToken form field is added,
        /// so the only session data the server receives is what _globleContainer holds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<TemplateBackTestListInfo> TemplateBackTestListQuery(string backtestType, string offset)
        {
            try
            {
                Request request = new Request
                {
                    Domain = this._domain,
                    Resource = "apm/api/extended/backtest/list",
                    Method = Method.POST
                };
                request.AddParameters("backTestType", backtestType);
                request.AddParameters("offset", offset);
                request.CookieContainer = this._globleContainer;
                Response response = request.GetResponse();
                int status = (int)response.Status;
                if (status >= 400)
                {
                    return new QuantizationApiResult<TemplateBackTestListInfo>(-1, "http, status: " + status.ToString());
                }
                // The body goes to GetModel without an empty check, so GetModel alone decides how
                // an empty reply is reported.
                string content = response.Content;
                return this.GetModel<TemplateBackTestListInfo>(content);
            }
            catch (Exception exception)
            {
                return new QuantizationApiResult<TemplateBackTestListInfo>(-1024, exception.Message);
            }
        }

        /// <summary>
        /// Deletes a backtest by id. An HTTP error returns -1; otherwise the body is passed to
        /// ResultObj and its result is returned unchanged. Exceptions become -1024.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult TemplateBackTestDelete(string backTestId)
        {
            try
            {
                Request request = new Request
                {
                    Domain = this._domain,
                    Resource = "apm/api/extended/backtest/delete",
                    Method = Method.POST
                };
                request.AddParameters("backTestId", backTestId);
                request.CookieContainer = this._globleContainer;
                Response response = request.GetResponse();
                int status = (int)response.Status;
                if (status >= 400)
                {
                    return new QuantizationApiResult(-1, "http, status: " + status.ToString());
                }
                string content = response.Content;
                return this.ResultObj(content);
            }
            catch (Exception exception)
            {
                return new QuantizationApiResult(-1024, exception.Message);
            }
        }

        /// <summary>
        /// Renames a backtest. The new name goes under the form key "name", and the reply is
        /// handled the same way as in TemplateBackTestDelete.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult TemplateBackTestReName(string backTestId, string backTestName)
        {
            try
            {
                Request request = new Request
                {
                    Domain = this._domain,
                    Resource = "apm/api/extended/backtest/rename",
                    Method = Method.POST
                };
                request.AddParameters("backTestId", backTestId);
                request.AddParameters("name", backTestName);
                request.CookieContainer = this._globleContainer;
                Response response = request.GetResponse();
                int status = (int)response.Status;
                if (status >= 400)
                {
                    return new QuantizationApiResult(-1, "http, status: " + status.ToString());
                }
                string content = response.Content;
                return this.ResultObj(content);
            }
            catch (Exception exception)
            {
                return new QuantizationApiResult(-1024, exception.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TemplateBackTestExport(string backTestId, string fileSavePath, out string errorInfo)
        {
            errorInfo = "export api error...";
           
        }
        /// <summary>
        /// Logs in with username, password and the isSignAppropriateness flag, sending no business
        /// type. The request uses the same cookie container as every later call on this instance.
        /// OtherLogin calls this method as its fallback when the server answers 405.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult LoginRZRQ(string username, string password, string isSignAppropriateness)
        {
            try
            {
                Request request = new Request();
                request.Domain = this._domain;
                request.Resource = "apm/api/extended/user/login";
                request.Method = Method.POST;
                request.AddParameters("username", username);
                request.AddParameters("password", password);
                request.AddParameters("isSignAppropriateness", isSignAppropriateness);

                request.CookieContainer = this._globleContainer;
                Response response = request.GetResponse();
                int status = (int)response.Status;
                if (status >= 400)
                {
                    return new QuantizationApiResult(-1, "http, status: " + status.ToString());
                }
                string content = response.Content;
                // Null and empty bodies are rejected as -1024, so ResultObj is only given actual
                // text.
                if (content == null || content == "")
                {
                    return new QuantizationApiResult(-1024, "http content-length zero");
                }

                return this.ResultObj(content);

            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }
        /// <summary>
        /// Logs in like LoginRZRQ but may also send a businessType. When that type is FUTURE,
        /// further fields describing the futures user are read from the IGlobal resolved through
        /// IoC and sent with the credentials. If that service has no FutuUser, the login goes out
        /// without them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult OtherLogin(string username, string password, string businessType, string isSignAppropriateness)
        {
            try
            {
                Request request = new Request();
                request.Domain = this._domain;
                request.Resource = "apm/api/extended/user/login";
                request.Method = Method.POST;
                request.AddParameters("username", username);
                request.AddParameters("password", password);
                request.AddParameters("isSignAppropriateness", isSignAppropriateness);
                // With a null or empty businessType, the request is identical to the one LoginRZRQ
                // sends.
                if (!string.IsNullOrEmpty(businessType))
                {
                    request.AddParameters("businessType", businessType);

                    if (businessType == "FUTURE")
                    {
                        // The resolved IGlobal is cast to Global to reach FutuUser. If the cast
                        // fails, the InvalidCastException is caught below and the login returns
                        // -1024.
                        var global = (Global)IoC.Get<IGlobal>();
                        if (global.FutuUser != null)
                        {

                            var oUser = global.FutuUser;

                            // These five values are added only when businessType equals "FUTURE"
                            // exactly, compared case-sensitively, and FutuUser is set.
                            request.AddParameters("appSysInfo", oUser.AppSysInfo);
                            request.AddParameters("appSysInfoIntegrity", oUser.AppSysInfoIntegrity);
                            request.AddParameters("abnormalType", oUser.AppAbnormalType.ToString());
                            request.AddParameters("appId", oUser.AppId);
                            request.AddParameters("counterType", oUser.FutureCounterType);

                        }

                    }
                }
                request.CookieContainer = this._globleContainer;
                Response response = request.GetResponse();
                int status = (int)response.Status;
                if (status >= 400)
                {
                    // A 405 reply makes the method retry once through LoginRZRQ, using the same
                    // username, password and flag but no businessType or futures fields. That
                    // second call's result, success or failure, is what this method returns. For
                    // example, a FUTURE login answered with 405 becomes a plain login request, and
                    // its outcome is returned.
                    if (status == 405)
                    {
                        var loginRes = LoginRZRQ(username, password, isSignAppropriateness);
                        return loginRes;
                    }
                    return new QuantizationApiResult(-1, "http, status: " + status.ToString());
                }
                string content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult(-1024, "http content-length zero");
                }

                return this.ResultObj(content);

            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }


       /// <summary>
       /// Reads the stock account's funds from a flat JSON reply. error_no and error_info are
       /// copied into the result first. Only when error_no is 0 are enable_balance and total_asset
       /// read, as nullable doubles, so a JSON null stays null instead of becoming zero.
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<TemplateAccountFundInfo> TemplateQueryAccountFund()
        {
            try
            {
                Request request = new Request
                {
                    Domain = this._domain,
                    Resource = "apm/api/extended/user/account",
                    Method = Method.POST
                };
                request.AddParameters("accountType", "STOCK");
                request.CookieContainer = this._globleContainer;
                Response response = request.GetResponse();
                int status = (int)response.Status;
                if (status >= 400)
                {
                    return new QuantizationApiResult<TemplateAccountFundInfo>(-1, "http, status: " + status.ToString());
                }
                string jsonString = response.Content;
                if ((jsonString == null) || (jsonString == ""))
                {
                    return new QuantizationApiResult<TemplateAccountFundInfo>(-1024, "http content-length zero");
                }
                QuantizationApiResult<TemplateAccountFundInfo> result = new QuantizationApiResult<TemplateAccountFundInfo>();
                JObject replyObject = JObject.Parse(jsonString);
                // error_no is read as an int here, unlike the string code check in
                // TemplateBackTestBuild. A non-zero value returns at once with the server's
                // error_info and Result left unset.
                result.ErrorNo = replyObject.GetValue("error_no").Value<int>();
                result.ErrorInfo = replyObject.GetValue("error_info").Value<string>();
                if (result.ErrorNo != 0)
                {
                    return result;
                }
                result.Result = new TemplateAccountFundInfo();
                result.Result.enable_balance = replyObject.GetValue("enable_balance").Value<double?>();
                result.Result.total_asset = replyObject.GetValue("total_asset").Value<double?>();
                return result;
            }
            catch (Exception exception)
            {
                return new QuantizationApiResult<TemplateAccountFundInfo>(-1024, exception.Message);
            }
        }

        /// <summary>
        /// Reads the holdings on the account. With bQuery false, a stored successful reply in
        /// accountHold is returned without any request. With bQuery true, which is the default, or
        /// before any success has been stored, the server is always queried.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<TemplateAccountHoldInfos> TemplateQueryAccountHold(bool bQuery = true)
        {
            // Both conditions must hold: passing false when nothing has been stored yet still
            // performs the request.
            if (!bQuery && accountHold != null)
            {
                return accountHold;
            }
            try
            {
                Request request = new Request
                {
                    Domain = this._domain,
                    Resource = "apm/api/extended/user/account",
                    Method = Method.POST
                };
                request.AddParameters("accountType", "HOLD");
                request.CookieContainer = this._globleContainer;
                Response response = request.GetResponse();
                int status = (int)response.Status;
                if (status >= 400)
                {
                    return new QuantizationApiResult<TemplateAccountHoldInfos>(-1, "http, status: " + status.ToString());
                }
                string jsonString = response.Content;
                if ((jsonString == null) || (jsonString == ""))
                {
                    return new QuantizationApiResult<TemplateAccountHoldInfos>(-1024, "http content-length zero");
                }
                QuantizationApiResult<TemplateAccountHoldInfos> result = new QuantizationApiResult<TemplateAccountHoldInfos>();
                JObject replyObject = JObject.Parse(jsonString);
                result.ErrorNo = replyObject.GetValue("error_no").Value<int>();
                result.ErrorInfo = replyObject.GetValue("error_info").Value<string>();
                if (result.ErrorNo != 0)
                {
                    return result;
                }
                // The results array is wrapped in an object before deserializing, so it is read as
                // an object holding the array under results rather than as a bare array. For
                // example, [{...},{...}] becomes {"results":[{...},{...}]}.
                string json = replyObject.GetValue("results").ToString() ?? "";
                json = "{\"results\":" + json + "}";
                result.Result = JsonConvert.DeserializeObject<TemplateAccountHoldInfos>(json);
                // The result is stored only after error_no was 0 and deserialization succeeded.
                // Failed queries return early or throw before this line, so they leave the
                // previously stored holdings in place.
                accountHold = result;
                return result;
            }
            catch (Exception exception)
            {
                return new QuantizationApiResult<TemplateAccountHoldInfos>(-1024, exception.Message);
            }
        }

        /// <summary>
        /// Places an order, passing type, code, price and amount through unchanged as strings.
        /// Unlike the other calls here, every failure returns ErrorNo -1 rather than -1024. This
        /// covers an HTTP error, an empty body and a caught exception alike.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult QuickTradeEntrust(string type, string stockCode, string price, string amount)
        {
            try
            {
                Request request = new Request
                {
                    Domain = this._domain,
                    Resource = "apm/api/extended/trader/entrust",
                    Method = Method.POST
                };
                request.AddParameters("type", type);
                request.AddParameters("code", stockCode);
                request.AddParameters("price", price);
                request.AddParameters("amount", amount);
                request.CookieContainer = this._globleContainer;
                Response response = request.GetResponse();
                int status = (int)response.Status;
                if (status >= 400)
                {
                    return new QuantizationApiResult(-1, "http, status: " + status.ToString());
                }
                string content = response.Content;
                if ((content == null) || (content == ""))
                {
                    return new QuantizationApiResult(-1, "http content-length zero");
                }
                // A non-empty body is passed to ResultObj, and its result is returned unchanged.
                return this.ResultObj(content);
            }
            catch (Exception exception)
            {
                return new QuantizationApiResult(-1, exception.Message);
            }
        }

        /// <summary>
        /// Returns the server's dateTime field, or null on an HTTP error, an empty body or any
        /// exception. There is no error code or message, so null is the only failure signal a
        /// caller gets.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetQuantizationServerTime()
        {
            try
            {
                Request request = new Request();
                request.Domain = this._domain;
                request.Resource = "apm/api/extended/user/getServerDate";
                request.Method = Method.POST;

                request.CookieContainer = this._globleContainer;
                Response response = request.GetResponse();
                int status = (int)response.Status;
                if (status >= 400)
                {
                    return null;
                }
                string content = response.Content;
                if (content == null || content == "")
                {
                    return null;
                }
                JObject resultObj = JObject.Parse(content);
                // The value is returned as the string the server sent, without parsing, so its
                // format is whatever the server uses.
                return resultObj.GetValue("dateTime").Value<string>();
            }
            catch
            {
                return null;
            }
        }
    }
}
