/*
 * Wraps the HTTP calls to a quantization server. The constructor copies the server address, cookie
 * container and user name from QuantizationStatic, and each public method uses them to build a
 * Request. Each method sends it with a blocking GetResponse and turns the JSON reply into
 * QuantizationApiResult, QuantizationApiResult<T> or QuantizationApiResultEx. Failures are mostly
 * reported as an error code and text instead of being thrown. The private ParseResponseResult
 * family holds the shared JSON reading: its Response overloads first check the HTTP status and the
 * empty body, and its string overloads expect the caller to have checked the status already.
 */
using QUABERIX.Engine.QFormula;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Net;
using System.Reflection;
using System.Windows.Threading;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    public partial class QuantizationHttpRequestApi : IHttpRequestApi
    {
        /// <summary>
        /// Set once in the constructor from QuantizationStatic and reused for every request this
        /// instance sends.
        /// </summary>
        string m_domain;
        /// <summary>
        /// CookieContainer is a reference type, so this field points at the same container as
        /// QuantizationStatic.SvrContainer, and cookies set by any response are shared with other
        /// users of that container.
        /// </summary>
        CookieContainer m_cookies;
        /// <summary>
        /// Sent as the userId parameter by most calls, but not by QueryStrategyInfos, which takes
        /// its user id as an argument.
        /// </summary>
        string m_userId;

        QuantizationApiResult<TemplateAccountHoldInfos> m_apiWrapperResultQuantization = null;

        /// <summary>
        /// Reads the connection settings and subscribes to re-login messages; every request method
        /// depends on the three fields set here.
        /// </summary>
        public QuantizationHttpRequestApi()
        {
            // Runs before the three QuantizationStatic values are read below, so those reads
            // happen after whatever this call restores.
            WorkAreaHelper.RestoreFromPersistdata();
            m_domain = QuantizationStatic.Server;
            m_cookies = QuantizationStatic.SvrContainer;
            m_userId = QuantizationStatic.UserName;
            // OnQuantizationReLogin runs on every QuantizationReLoginMessage, so the service keeps receiving
            // those messages for as long as the aggregator holds the subscription.
            IoC.Get<IEventAggregator>(string.Empty).GetEvent<PubSubEvent<QuantizationReLoginMessage>>().Subscribe(OnQuantizationReLogin);
        }

        /// <summary>
        /// Returns every cookie in the container as a flat list, whatever its domain.
        /// CookieContainer exposes no public way to list all cookies, so reflection reads its
        /// private m_domainTable and each entry's private m_list. This depends on those private
        /// field names; if the runtime's CookieContainer lacks them, InvokeMember throws.
        /// </summary>
        List<Cookie> GetAllCookies(CookieContainer c)
        {
            List<Cookie> cookies = new List<Cookie>();

            Hashtable k = (Hashtable)c.GetType().InvokeMember("m_domainTable",
                BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.Instance, null, c, new object[] { });

            // Each value of the domain table is an internal per-domain object; its m_list maps
            // paths to CookieCollections, and all of them are flattened into one list.
            foreach (object pathList in k.Values)
            {
                SortedList lstCookieCol = (SortedList)pathList.GetType().InvokeMember("m_list",
                    BindingFlags.NonPublic | BindingFlags.GetField
                    | BindingFlags.Instance, null, pathList, new object[] { });
                foreach (CookieCollection colCookies in lstCookieCol.Values)
                    foreach (Cookie c1 in colCookies) cookies.Add(c1);
            }

            return cookies;
        }

        #region ParseResponseResult

        /// <summary>
        /// Reads only the errorNo/errorInfo pair from a JSON body and ignores any result payload.
        /// Null or empty text gives ResponseEmpty without parsing; malformed JSON or a missing
        /// field ends in the catch and comes back as ResponseException with the exception message.
        /// </summary>
        private QuantizationApiResult ParseResponseResult(string response)
        {
            if (response == null || response == string.Empty)
                return new QuantizationApiResult((int)ApiError.ResponseEmpty, ApiStatus.ResponseEmpty);

            QuantizationApiResult apiResult = new QuantizationApiResult();

            try
            {
                JObject jo = JObject.Parse(response);
                apiResult.ErrorNo = jo.GetValue(ApiStatus.ErrorNo).Value<Int32>();
                apiResult.ErrorInfo = jo.GetValue(ApiStatus.ErrorInfo).Value<String>();

                return apiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult((int)ApiError.ResponseException, ex.Message);
            }
        }

        /// <summary>
        /// Status-style variant for endpoints that answer with a status field instead of an error
        /// number. Empty input and parse failures both map to Status = Fail, with the reason in
        /// Message.
        /// </summary>
        private QuantizationApiResultEx ParseResponseResultEx(string response)
        {
            if (response == null || response == string.Empty)
                return new QuantizationApiResultEx(ApiStatus.Fail, ApiStatus.ResponseEmpty);

            QuantizationApiResultEx apiResult = new QuantizationApiResultEx();

            try
            {
                JObject jo = JObject.Parse(response);

                apiResult.Status = jo.GetValue(ApiStatus.Status).Value<String>();

                // When the status is not Ok, Message gets the status text itself, so callers
                // showing Message see the server's status word. An Ok reply leaves Message unset.
                if (apiResult.Status != ApiStatus.Ok)
                    apiResult.Message = apiResult.Status;

                return apiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResultEx(ApiStatus.Fail, ex.Message);
            }
        }

        /// <summary>
        /// Same as the string overload, but it first turns an HTTP error into a result. For
        /// example, status 404 gives ErrorNo = HttpStatus and ErrorInfo = ApiStatus.HttpStatus
        /// followed by "404". Status codes below 400, including redirects, go on to body parsing.
        /// </summary>
        private QuantizationApiResult ParseResponseResult(Response response)
        {
            long status = (long)response.Status;

            if (status >= 400)
                return new QuantizationApiResult((int)ApiError.HttpStatus, ApiStatus.HttpStatus + status.ToString());

            string content = response.Content;

            if (content == null || content == string.Empty)
                return new QuantizationApiResult((int)ApiError.ResponseEmpty, ApiStatus.ResponseEmpty);

            QuantizationApiResult apiResult = new QuantizationApiResult();

            try
            {
                JObject jo = JObject.Parse(content);

                apiResult.ErrorNo = jo.GetValue(ApiStatus.ErrorNo).Value<Int32>();
                apiResult.ErrorInfo = jo.GetValue(ApiStatus.ErrorInfo).Value<String>();

                return apiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult((int)ApiError.ResponseException, ex.Message);
            }
        }

        /// <summary>
        /// Typed parse of a body the caller has already checked for HTTP errors. It copies
        /// errorNo/errorInfo, then deserializes the result field into T unless the reply signals an
        /// error.
        /// </summary>
        private QuantizationApiResult<T> ParseResponseResult<T>(string response)
        {
            if (response == null || response == string.Empty)
                return new QuantizationApiResult<T>((int)ApiError.ResponseEmpty, ApiStatus.ResponseEmpty);

            QuantizationApiResult<T> apiResult = new QuantizationApiResult<T>();

            try
            {
                JObject jo = JObject.Parse(response);

                apiResult.ErrorNo = jo.GetValue(ApiStatus.ErrorNo).Value<Int32>();
                apiResult.ErrorInfo = jo.GetValue(ApiStatus.ErrorInfo).Value<String>();

                // The result field is read before the error checks below. A reply without a result
                // field therefore fails here and ends in the catch, even when it carries an error
                // code.
                String result_str = jo.GetValue(ApiStatus.Result).ToString();

                // A negative errorNo, or errorNo 2, returns the server's error as is and leaves
                // Result at its default.
                if (apiResult.ErrorNo < 0 || apiResult.ErrorNo == 2)
                {
                    return apiResult;
                }

                // A result that is just the Fail or ResponseEmpty text is turned into ErrorNo = -1
                // while the server's ErrorInfo is kept. Any other result is treated as JSON for T.
                if (result_str == ApiStatus.Fail || result_str == ApiStatus.ResponseEmpty)
                {
                    apiResult.ErrorNo = -1;
                }
                else
                {
                    apiResult.Result = JsonConvert.DeserializeObject<T>(result_str);
                }

                return apiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<T>((int)ApiError.ResponseException, ex.Message);
            }
        }

        /// <summary>
        /// Typed parse straight from a Response. Unlike the string overload, only a negative
        /// errorNo stops early (errorNo 2 still goes on to deserialize), and result is read only
        /// after that check, so an error reply may omit it.
        /// </summary>
        private QuantizationApiResult<T> ParseResponseResult<T>(Response response)
        {
            long status = (long)response.Status;

            if (status >= 400)
                return new QuantizationApiResult<T>((int)ApiError.HttpStatus, ApiStatus.HttpStatus + status.ToString());

            string content = response.Content;

            if (content == null || content == string.Empty)
                return new QuantizationApiResult<T>((int)ApiError.ResponseEmpty, ApiStatus.ResponseEmpty);

            QuantizationApiResult<T> apiResult = new QuantizationApiResult<T>();

            try
            {
                JObject jo = JObject.Parse(content);

                apiResult.ErrorNo = jo.GetValue(ApiStatus.ErrorNo).Value<Int32>();
                apiResult.ErrorInfo = jo.GetValue(ApiStatus.ErrorInfo).Value<String>();

                if(apiResult.ErrorNo < 0)
                {
                    return apiResult;
                }

                String result_str = jo.GetValue(ApiStatus.Result).ToString();

                // A result of Fail becomes ErrorNo = -1 with ErrorInfo replaced by the
                // ResponseEmpty text, which discards the server's own errorInfo.
                if (result_str == ApiStatus.Fail)
                {
                    apiResult.ErrorNo = -1;
                    apiResult.ErrorInfo = ApiStatus.ResponseEmpty;
                }
                else
                {
                    apiResult.Result = JsonConvert.DeserializeObject<T>(result_str);
                }
                
                return apiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<T>((int)ApiError.ResponseException, ex.Message);
            }
        }
        /// <summary>
        /// Same checks as the typed Response overload, but result is returned as raw text instead
        /// of being deserialized. This suits endpoints whose payload is a plain value, or JSON the
        /// caller parses itself.
        /// </summary>
        private QuantizationApiResult<String> ParseResponseResultString(Response response)
        {
            long status = (long)response.Status;

            if (status >= 400)
                return new QuantizationApiResult<string>((int)ApiError.HttpStatus, ApiStatus.HttpStatus + status.ToString());

            string content = response.Content;

            if (content == null || content == string.Empty)
                return new QuantizationApiResult<string>((int)ApiError.ResponseEmpty, ApiStatus.ResponseEmpty);

            QuantizationApiResult<string> apiResult = new QuantizationApiResult<string>();

            try
            {
                JObject jo = JObject.Parse(content);

                apiResult.ErrorNo = jo.GetValue(ApiStatus.ErrorNo).Value<Int32>();
                apiResult.ErrorInfo = jo.GetValue(ApiStatus.ErrorInfo).Value<String>();

                if (apiResult.ErrorNo < 0)
                {
                    return apiResult;
                }

                apiResult.Result = jo.GetValue(ApiStatus.Result).ToString();

                return apiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<string>((int)ApiError.ResponseException, ex.Message);
            }
        }


        #endregion

        #region QueryTradeInfos

        /// <summary>
        /// Lists template account trades, filtered by strategy type when one is given. Any
        /// exception from building or sending the request is caught and returned as
        /// ResponseException.
        /// </summary>
        public QuantizationApiResult<QuantizationTradeListInfo> QueryTradeInfos(string strategyType = "")
        {
            try
            {
                Request request = new Request();
                request.Domain = m_domain;
                request.Resource = "/query/templateaccount/trades";
                request.Method = Method.GET;
                request.CookieContainer = m_cookies;

                if (string.IsNullOrEmpty(strategyType) == false)
                {
                    request.AddParameters("strategyType", strategyType);
                }

                Response response = request.GetResponse();

                long status = (long)response.Status;

                // An HTTP error gets the ResponseException code here, whereas
                // ParseResponseResult(Response) would give the HttpStatus code for the same
                // status.
                if (status >= 400)
                    return new QuantizationApiResult<QuantizationTradeListInfo>((int)ApiError.ResponseException, ApiStatus.HttpStatus + status.ToString());

                string content = response.Content;
                return ParseResponseResult<QuantizationTradeListInfo>(content);

            }

            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeListInfo>((int)ApiError.ResponseException, ex.Message);
            }
        }

        /// <summary>
        /// Like QueryTradeInfos, but it sends the current userId and lets the Response overload
        /// check status and body. There is no try/catch here, so an exception thrown by GetResponse
        /// reaches the caller, while parse failures still come back as results.
        /// </summary>
        public QuantizationApiResult<QuantizationTradeListInfo> QueryTradeInfosEx(string strategyType = "")
        {
            Request request = new Request();
            request.Domain = m_domain;
            request.Resource = "/query/templateaccount/tradesex";
            request.Method = Method.GET;
            request.CookieContainer = m_cookies;
            request.AddParameters("userId", m_userId);

            if (string.IsNullOrEmpty(strategyType) == false)
            {
                request.AddParameters("strategyType", strategyType);
            }

            Response response = request.GetResponse();

            return ParseResponseResult<QuantizationTradeListInfo>(response);
        }

        /// <summary>
        /// Fetches the strategy attached to one trade for the current user. As in
        /// QueryTradeInfosEx, exceptions from the request itself propagate, and reply errors come
        /// back in ErrorNo/ErrorInfo.
        /// </summary>
        public QuantizationApiResult<StrategyInfo> QueryTradeStrategyByTradeId(string tradeId)
        {
            Request request = new Request();
            request.Domain = m_domain;
            request.Resource = "/query/trade/strategyex";
            request.Method = Method.GET;

            request.AddParameters("userId", m_userId);
            request.AddParameters("tradeId", tradeId);

            request.CookieContainer = m_cookies;

            Response response = request.GetResponse();
            return ParseResponseResult<StrategyInfo>(response);
        }

        /// <summary>
        /// Renames a template account with a POST of its id and the new name. Only the status field
        /// is returned; on a non-Ok status Message stays unset, unlike ParseResponseResultEx, so
        /// callers get just the status text.
        /// </summary>
        public QuantizationApiResultEx ModifyTradeName(String id, String newName)
        {
            try
            {
                Request request = new Request();
                request.Domain = m_domain;
                request.Resource = "/modify/templateaccount/name";
                request.Method = Method.POST;
                request.AddParameters(ApiParameter.ID, id);
                request.AddParameters(ApiParameter.NewName, newName);
                request.CookieContainer = m_cookies;

                Response response = request.GetResponse();
                int status = (int)response.Status;

                if (status >= 400)
                    return new QuantizationApiResultEx(ApiStatus.Fail, ApiStatus.HttpStatus + status.ToString());

                string content = response.Content;

                if (content == null || content == string.Empty)
                    return new QuantizationApiResultEx(ApiStatus.Fail, ApiStatus.ResponseEmpty);

                QuantizationApiResultEx apiResult = new QuantizationApiResultEx();

                JObject jo = JObject.Parse(content);

                apiResult.Status = jo.GetValue(ApiStatus.Status).Value<String>();

                return apiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResultEx(ApiStatus.Fail, ex.Message);
            }
        }

        #endregion QueryTradeInfos

        #region QueryStrategyInfos

        /// <summary>
        /// Loads the template strategies of the given user, not of m_userId. The reply's errorNo is
        /// not read: any reply that parses and has a result field is reported as Success. An empty
        /// body is reported with the ResponseException code and the ResponseEmpty text.
        /// </summary>
        public QuantizationApiResult<QuantizationStrategyInfo> QueryStrategyInfos(String userId)
        {
            try
            {
                Request request = new Request();
                request.Domain = m_domain;
                request.Resource = "/query/template/strategies";
                request.Method = Method.GET;
                request.AddParameters("userId", userId);
                request.CookieContainer = m_cookies;

                Response response = request.GetResponse();
                long status = (long)response.Status;

                if (status >= 400)
                    return new QuantizationApiResult<QuantizationStrategyInfo>((int)ApiError.ResponseException, ApiStatus.HttpStatus + status.ToString());

                string content = response.Content;

                if (content == null || content == string.Empty)
                    return new QuantizationApiResult<QuantizationStrategyInfo>((int)ApiError.ResponseException, ApiStatus.ResponseEmpty);

                QuantizationApiResult<QuantizationStrategyInfo> apiResult = new QuantizationApiResult<QuantizationStrategyInfo>();

                JObject jo = JObject.Parse(content);

                // A reply without a result field fails at this line and returns through the catch
                // as ResponseException.
                var response_str = jo.GetValue(ApiStatus.Result).ToString();
                
                // The server returns a bare array under result. Wrapping it as
                // {"custom_strategy_list": [...]} lets it deserialize into QuantizationStrategyInfo,
                // whose list its callers read.
                response_str = "{\"custom_strategy_list\":" + response_str + "}";

                apiResult.ErrorNo = (int)ApiError.Success;
                apiResult.Result = JsonConvert.DeserializeObject<QuantizationStrategyInfo>(response_str);
                return apiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationStrategyInfo>((int)ApiError.ResponseException, ex.Message);
            }
        }

        #endregion

        #region Trades

        /// <summary>
        /// Creates a trade, or rebuilds an existing one, with a POST. On an Ok status Message
        /// carries the new id from the reply; otherwise it carries the server's info text.
        /// </summary>
        public QuantizationApiResultEx AddTrade(String name, String type, String id, String businessType, String frequency, String stockTradeUnit, String futureTradeUnit, String businessMode, String tradeId = null, String isRebuild = "0", String isDeleteTradeData = "0", String restartTime = null)
        {
            try
            {
                Request request = new Request();
                request.Domain = m_domain;
                request.Resource = "/add/trade";
                request.Method = Method.POST;
                request.AddParameters("userId", m_userId);

                // When both units are given they are sent separately; when only one is given it is
                // sent under the common tradeUnit name. For example, stockTradeUnit "100" with
                // futureTradeUnit null sends tradeUnit=100, and if both are null no unit is sent.
                if(stockTradeUnit != null && futureTradeUnit != null)
                {
                    request.AddParameters("stockTradeUnit", stockTradeUnit);
                    request.AddParameters("futureTradeUnit", futureTradeUnit);
                }
                else if(stockTradeUnit != null)
                {
                    request.AddParameters("tradeUnit", stockTradeUnit);
                }
                else if (futureTradeUnit != null)
                {
                    request.AddParameters("tradeUnit", futureTradeUnit);
                }

                // Name and type are optional and are left out when null, while id, business type,
                // business mode and frequency are always sent, even when null.
                if (name != null) request.AddParameters(ApiParameter.Name, name);
                if (type != null) request.AddParameters(ApiParameter.Type, type);

                request.AddParameters(ApiParameter.ID, id);
                request.AddParameters(ApiParameter.BusinessType, businessType);
                request.AddParameters(ApiParameter.BusinessMode, businessMode);
                request.AddParameters(ApiParameter.Frequency, frequency);
                if (tradeId != null) request.AddParameters(ApiParameter.TradeId, tradeId);
                request.AddParameters(ApiParameter.IsRebuild, isRebuild);
                // restartTime and isDeleteTradeData are sent only when isRebuild is exactly "1";
                // for any other value they are dropped, whatever was passed.
                if (isRebuild == "1")
                {
                    request.AddParameters(ApiParameter.RestartTime, restartTime);
                    request.AddParameters(ApiParameter.IsDeleteTradeData, isDeleteTradeData);
                }
                request.CookieContainer = m_cookies;

                Response response = request.GetResponse();
                long status = (long)response.Status;

                if (status >= 400)
                    return new QuantizationApiResultEx(ApiStatus.Fail, ApiStatus.HttpStatus + status.ToString());

                string content = response.Content;

                if (content == null || content == string.Empty)
                    return new QuantizationApiResultEx(ApiStatus.Fail, ApiStatus.ResponseEmpty);

                QuantizationApiResultEx apiResult = new QuantizationApiResultEx();

                JObject jo = JObject.Parse(content);

                apiResult.Status = jo.GetValue(ApiStatus.Status).Value<String>();

                // An Ok reply must contain the id field and a non-Ok reply the info field; if the
                // expected one is missing, the catch returns Fail with the exception message.
                if (apiResult.Status == ApiStatus.Ok)
                {
                    apiResult.Message = jo.GetValue(ApiStatus.Id).Value<String>();
                }
                else
                {
                    apiResult.Message = jo.GetValue(ApiStatus.Info).Value<String>();
                }

                return apiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResultEx(ApiStatus.Fail, ex.Message);
            }
        }

        /// <summary>
        /// Deletes the trades listed in Ids with a GET request. It returns the deletion details
        /// from the body along with a success flag taken from the status field.
        /// </summary>
        public QuantizationApiResult<QuantizationTradeDeleteInfo> DeleteTrade(String Ids)
        {
            try
            {
                Request request = new Request();
                request.Domain = m_domain;
                request.Resource = "/delete/trade";
                request.Method = Method.GET;
                request.AddParameters(ApiParameter.ID, Ids);
                request.CookieContainer = m_cookies;

                Response response = request.GetResponse();
                long status = (long)response.Status;

                if (status >= 400)
                    return new QuantizationApiResult<QuantizationTradeDeleteInfo>((int)ApiError.HttpStatus, ApiStatus.HttpStatus + status.ToString());

                string content = response.Content;

                // An empty body is reported as a bare -1 instead of an ApiError code.
                if (content == null || content == string.Empty)
                    return new QuantizationApiResult<QuantizationTradeDeleteInfo>(-1, ApiStatus.ResponseEmpty);

                QuantizationApiResult<QuantizationTradeDeleteInfo> apiResult = new QuantizationApiResult<QuantizationTradeDeleteInfo>();
                // The result starts as a failure and becomes Success only when the status field
                // reads Ok, so a reply with any other status stays ResponseException.
                apiResult.ErrorNo = (int)ApiError.ResponseException;

                JObject jo = JObject.Parse(content);

                string rc = jo.GetValue(ApiStatus.Status).Value<String>();

                if (rc == ApiStatus.Ok)
                {
                    apiResult.ErrorInfo = rc;
                    apiResult.ErrorNo = (int)ApiError.Success;
                }

                // The whole body, not a result sub-field, is deserialized into the details object,
                // and this happens whether or not the status was Ok.
                apiResult.Result = JsonConvert.DeserializeObject<QuantizationTradeDeleteInfo>(content);
                return apiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeDeleteInfo>()
                {
                    ErrorNo = (int)ApiError.ResponseException,
                    ErrorInfo = ex.Message
                };
            }
        }
        #endregion Trades
    }
}
