/*
 * Wraps the quantization trading server's HTTP API. Each public method builds a POST `Request`
 * against `mSvr`, attaches the shared cookie container and usually the `username` field, then
 * sends it synchronously. The JSON reply becomes a `QuantizationApiResult` (numeric `ErrorNo`) or
 * a `QuantizationApiResultEx` (`status` string). Server, cookies and user are copied from
 * `QuantizationStatic` at construction and again whenever a `QuantizationReLoginMessage` is
 * published, so later calls use the new session. The private `CheckResult` helpers share one
 * pipeline: HTTP status 400 or above or an empty body becomes an error code, then
 * `ErrorNo`/`ErrorInfo` are read and `Result` is deserialized into the requested type.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.Core;
using Newtonsoft.Json.Converters;
using System.Web;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    public partial class QuantizationHttpRequestApiV2 : IHttpRequestApi
    {
        /// <summary>
        /// Server domain used as `Request.Domain` for every call; it is replaced whenever a
        /// re-login message arrives.
        /// </summary>
        private string mSvr;
        /// <summary>
        /// Attached to each request so the session cookies travel with it; this is the reference
        /// taken from `QuantizationStatic.SvrContainer`.
        /// </summary>
        private System.Net.CookieContainer mCookies;
        /// <summary>
        /// Sent as the "username" field by most calls; `QueryStrategyInfos` sends its own `userId`
        /// argument instead.
        /// </summary>
        private string mUser;

        private QuantizationApiResult<TemplateAccountHoldInfos> mAccountPositionInfo;
        /// <summary>
        /// Flattens every cookie in the container into one list by reflection. It reads the
        /// container's non-public `m_domainTable` `Hashtable`; each value holds a non-public
        /// `m_list` `SortedList` whose values are `CookieCollection`s. An empty container yields an
        /// empty list, and the order follows the hashtable's enumeration.
        /// </summary>
        private System.Collections.Generic.List<System.Net.Cookie> GetAllCookies(System.Net.CookieContainer c) 
        {
            var cookies = new System.Collections.Generic.List<System.Net.Cookie>();
            foreach (var table in ((System.Collections.Hashtable)c.GetType().InvokeMember("m_domainTable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetField | System.Reflection.BindingFlags.Instance, null, c, new object[] { })).Values)
            {
                foreach (var cs in ((System.Collections.SortedList)table.GetType().InvokeMember("m_list", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetField | System.Reflection.BindingFlags.Instance, null, table, new object[] { })).Values)
                {
                    foreach (System.Net.Cookie cookie in (System.Net.CookieCollection)cs) 
                    {
                        cookies.Add(cookie);
                    }
                }
            }
            return cookies;
        }

        public QuantizationHttpRequestApiV2()
        {
            mSvr = QuantizationStatic.Server;
			mCookies = QuantizationStatic.SvrContainer;
            mUser = QuantizationStatic.UserName;
			// The handler runs `CheckQuantizationVisionValid` first and only then re-reads the
			// three fields, so the values it copies are the ones present after that check.
			IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationReLoginMessage>>().Subscribe(msg => 
			{
                QuantizationStatic.CheckQuantizationVisionValid();
                mSvr = QuantizationStatic.Server;
                mCookies = QuantizationStatic.SvrContainer;
                mUser = QuantizationStatic.UserName;
			});
        }

        /// <summary>
        /// String-only variant of `CheckResult(Response)`, with no HTTP status check; `Result` is
        /// ignored. Non-JSON text or a missing `ErrorNo`/`ErrorInfo` key throws inside the try and
        /// comes back as -1024 carrying the exception message.
        /// </summary>
        private QuantizationApiResult CheckResult_JObject(string nativeRes)
        {
            if (nativeRes == null || nativeRes == "")
            {
                return new QuantizationApiResult(-1024, "响应的data为空");
            }
            QuantizationApiResult result = new QuantizationApiResult();
            try
            {
                var clientRes = JObject.Parse(nativeRes);
                result.ErrorNo = clientRes.GetValue("ErrorNo").Value<int>();
                result.ErrorInfo = clientRes.GetValue("ErrorInfo").Value<string>();
                return result;
            }
            catch (Exception e)
            {
                return new QuantizationApiResult(-1024, e.Message);
            }
        }
        /// <summary>
        /// Reads only the "status" key. When it is not "ok", `Message` repeats the status itself:
        /// for example, {"status":"fail"} gives `Status` "fail" and `Message` "fail". On "ok",
        /// `Message` keeps its default.
        /// </summary>
        private QuantizationApiResultEx CheckResult_JObject_Ex(string nativeRes)
        {
            if (nativeRes == null || nativeRes == "")
            {
                return new QuantizationApiResultEx("error", "响应的data为空");
            }
            QuantizationApiResultEx result = new QuantizationApiResultEx();
            try
            {
                var clientRes = JObject.Parse(nativeRes);
                result.Status = clientRes.GetValue("status").Value<string>();
                if (result.Status != "ok")
                {
                    result.Message = result.Status;
                }
                return result;
            }
            catch (Exception e)
            {
                return new QuantizationApiResultEx("error", e.Message);
            }
        }

        /// <summary>
        /// Status codes of 400 and above map to `ErrorNo` -1 with the code appended (a 404 gives -1
        /// and "...404"). An empty body gives -1024. Otherwise the server's `ErrorNo` and
        /// `ErrorInfo` are copied as they are.
        /// </summary>
        private QuantizationApiResult CheckResult(Response response)
        {
            int statusCode = (int)response.Status;
            if (statusCode >= 400)
            {
                return new QuantizationApiResult(-1, "调用API出错,错误码:" + statusCode.ToString());
            }
            string nativeRes = response.Content;
            if (nativeRes == null || nativeRes == "")
            {
                return new QuantizationApiResult(-1024, "响应数据为空！ ");
            }
            QuantizationApiResult result = new QuantizationApiResult();
            try
            {
                var clientRes = JObject.Parse(nativeRes);
                result.ErrorNo = clientRes.GetValue("ErrorNo").Value<int>();
                result.ErrorInfo = clientRes.GetValue("ErrorInfo").Value<string>();
                return result;
            }
            catch (Exception e)
            {
                return new QuantizationApiResult(-1024,e.Message);
            }
        }

        /// <summary>
        /// Parses a raw body into a typed result. It returns early, with no `Result`, when
        /// `ErrorNo` is negative or exactly 2. An empty object or array in "Result" turns `ErrorNo`
        /// into -1 but keeps the server's `ErrorInfo`; for example,
        /// {"ErrorNo":0,"ErrorInfo":"","Result":[]} returns -1. A missing "Result" key makes
        /// `ToString` throw, which is caught as -1024.
        /// </summary>
        private QuantizationApiResult<Status1> CheckResult1<Status1>(string nativeRes)
        {
            if (nativeRes == null || nativeRes=="")
            {
                return new QuantizationApiResult<Status1>(-1024, "响应的data为空");
            }
            QuantizationApiResult<Status1> result = new QuantizationApiResult<Status1>();
            try
            {
                var clientRes = JObject.Parse(nativeRes);

                result.ErrorNo = clientRes.GetValue("ErrorNo").Value<int>();
                result.ErrorInfo = clientRes.GetValue("ErrorInfo").Value<string>();
                if (result.ErrorNo < 0 || result.ErrorNo == 2)
                {
                    return result;
                }
                // Turns the `Result` token back into JSON text. Empty containers print as exactly
                // "{}" or "[]", which is what the next test compares against.
                string statusInfo = (clientRes.GetValue("Result")).ToString();
                if (statusInfo == "{}" || statusInfo == "[]")
                {
                    result.ErrorNo = -1;
                }
                else
                {
                    result.Result = Newtonsoft.Json.JsonConvert.DeserializeObject<Status1>(statusInfo);
                }
                return result;
            }
            catch (Exception e)
            {
                return new QuantizationApiResult<Status1>(-1024, e.Message);
            }
        }

        /// <summary>
        /// Same pipeline as `CheckResult1`, but it starts from the `Response`. Here only a negative
        /// `ErrorNo` stops early (2 goes on to deserialize). Only "{}" counts as empty, and its
        /// `ErrorInfo` is replaced by the empty-data message. An empty array "[]" is handed to the
        /// deserializer.
        /// </summary>
        private QuantizationApiResult<Status1> CheckResult<Status1>(Response response)
        {
            int statusCode = (int)response.Status;
            if (statusCode >= 400)
            {
                return new QuantizationApiResult<Status1>(-1, "调用API出错,错误码:" + statusCode.ToString());
            }
            string nativeRes = response.Content;
            if (nativeRes == null || nativeRes == "")
            {
                return new QuantizationApiResult<Status1>(-1024, "响应数据为空！ ");
            }
            QuantizationApiResult<Status1> result = new QuantizationApiResult<Status1>();
            try
            {
                var clientRes = JObject.Parse(nativeRes);

                result.ErrorNo = clientRes.GetValue("ErrorNo").Value<int>();
                result.ErrorInfo = clientRes.GetValue("ErrorInfo").Value<string>();
                if (result.ErrorNo<0)
                {
                    return result;
                }
                string statusInfo = (clientRes.GetValue("Result")).ToString();
                if (statusInfo == "{}")
                {
                    result.ErrorNo = -1;
                    result.ErrorInfo = "响应数据为空！ ";
                    return result;
                }
                else
                {
                    result.Result = Newtonsoft.Json.JsonConvert.DeserializeObject<Status1>(statusInfo);
                }
                return result;
            }
            catch (Exception e)
            {
                return new QuantizationApiResult<Status1>(-1024, e.Message);
            }
        }

        /// <summary>
        /// Returns the `Result` token as text without deserializing it, leaving the parsing to the
        /// caller. For a JSON string value, `JValue.ToString` gives the string's content without
        /// quotes; objects and arrays come back as JSON.
        /// </summary>
        private QuantizationApiResult<string> CheckStringResult(Response response)
        {
            int statusCode = (int)response.Status;
            if (statusCode >= 400)
            {
                return new QuantizationApiResult<string>(-1, "调用API出错,错误码:" + statusCode.ToString());
            }
            string nativeRes = response.Content;
            if (nativeRes == null || nativeRes == "")
            {
                return new QuantizationApiResult<string>(-1024, "响应的data为空");
            }
            QuantizationApiResult<string> result = new QuantizationApiResult<string>();
            try
            {
                var clientRes = JObject.Parse(nativeRes);

                result.ErrorNo = clientRes.GetValue("ErrorNo").Value<int>();
                result.ErrorInfo = clientRes.GetValue("ErrorInfo").Value<string>();
                // With a negative `ErrorNo`, `Result` stays unset; a missing "Result" key after a
                // non-negative code throws and is reported as -1024.
                if (result.ErrorNo < 0)
                {
                    return result;
                }
                string statusInfo = (clientRes.GetValue("Result")).ToString();
                result.Result = statusInfo;
                return result;
            }
            catch (Exception e)
            {
                return new QuantizationApiResult<string>(-1024, e.Message);
            }
        }
        
        /// <summary>
        /// 查询交易列表。
        /// </summary>
        /// <param name="strategyType">交易列表类型。</param>
        /// <returns>返回交易列表。</returns>
        public QuantizationApiResult<QuantizationTradeListInfo> QueryTradeInfos(string strategyType = "")
        {
            // Posts to robot/v2/get_trade_all_info. Unlike the shared helpers, an HTTP status of
            // 400 or above here yields -1024, not -1. The body then goes through `CheckResult1`,
            // so `ErrorNo` 2 and empty "[]"/"{}" results are handled there.
            try
            {
                Request request = new Request
                {
                    Domain = mSvr,
                    Resource = "robot/v2/get_trade_all_info",
                    Method = Method.POST
                };
                request.CookieContainer = mCookies;

                request.AddParameters("username", mUser);
                // "trade_type" is sent only when a value is given; the default empty string omits
                // the field entirely.
                if (!string.IsNullOrEmpty(strategyType))
                {
                    request.AddParameters("trade_type", strategyType);
                }

                var response = request.GetResponse();
                int statusCode = (int)response.Status;
                if (statusCode >= 400)
                {
                    return new QuantizationApiResult<QuantizationTradeListInfo>(-1024, "调用API出错,错误码" + statusCode.ToString());
                }
                string nativeRes = response.Content;
                return CheckResult1<QuantizationTradeListInfo>(nativeRes);
            }
            catch (Exception e)
            {
                // Also catches failures while building or sending the request, so this method
                // reports every exception as -1024.
                return new QuantizationApiResult<QuantizationTradeListInfo>(-1024, e.Message);
            }
        }

        /// <summary>
        /// 查询交易列表。
        /// </summary>
        /// <param name="strategyType">交易列表类型。</param>
        /// <returns>返回交易列表。</returns>
        public QuantizationApiResult<QuantizationTradeListInfo> QueryTradeInfosEx(string strategyType = "")
        {
            // Sends the same fields as `QueryTradeInfos` to a different resource and parses with
            // `CheckResult<T>(Response)`. An HTTP error therefore gives -1, `ErrorNo` 2 does not
            // stop parsing, and "[]" is deserialized. There is no try block around sending, so an
            // exception thrown by `GetResponse` reaches the caller.
            Request request = new Request
            {
                Domain = mSvr,
                Resource = "robot/v2/get_trade_all_infoEx",
                Method = Method.POST
            };
            request.CookieContainer = mCookies;

            request.AddParameters("username", mUser);
            if (!string.IsNullOrEmpty(strategyType))
            {
                request.AddParameters("trade_type", strategyType);
            }

            var response = request.GetResponse();
            return CheckResult<QuantizationTradeListInfo>(response);
        }

        /// <summary>
        /// 根据交易编号查交易策略
        /// </summary>
        /// <param name="tradeId">交易编号。</param>
        /// <returns>交易策略信息。</returns>
        public QuantizationApiResult<StrategyInfo> QueryTradeStrategyByTradeId(string tradeId)
        {
            // Looks up the strategy bound to one trade; the reply is parsed by
            // `CheckResult<StrategyInfo>`, and any exception from sending is not caught here.
            Request request = new Request
            {
                Domain = mSvr,
                Resource = "robot/v2/trade/get_trade_strategy_by_tradeid",
                Method = Method.POST
            };
            request.AddParameters("username", mUser);
            request.AddParameters("trade_id", tradeId);
            request.CookieContainer = mCookies;

            var response = request.GetResponse();
            return CheckResult<StrategyInfo>(response);
        }

        /// <summary>
        /// 修改交易名。
        /// </summary>
        /// <param name="id">要修改的交易编号。</param>
        /// <param name="newName">新的交易名。</param>
        /// <returns>修改结果。</returns>
        public QuantizationApiResultEx ModifyTradeName(string id, string newName)
        {
            // Posts to trade/modify, outside the robot/v2 path, and translates the numeric reply
            // into the string-status form: `ErrorNo` 0 becomes "ok" and anything else "error".
            // `Message` always carries the server's `ErrorInfo`, even on success.
            try
            {
                Request request = new Request
                {
                    Domain = mSvr,
                    Resource = "trade/modify",
                    Method = Method.POST,
                    CookieContainer = mCookies
                };
                request.AddParameters("username", mUser);
                request.AddParameters("id", id);
                request.AddParameters("name", newName);

                var response = request.GetResponse();
                int statusCode = (int)response.Status;
                if (statusCode >= 400)
                {
                    return new QuantizationApiResultEx("error", "调用API出错,错误码" + statusCode.ToString());
                }
                string nativeRes = response.Content;
                if (string.IsNullOrEmpty(nativeRes))
                {
                    return new QuantizationApiResultEx("error", "响应的data为空");
                }

                QuantizationApiResultEx result = new QuantizationApiResultEx();
                // Non-JSON content or a missing key throws here and is turned into an "error"
                // result by the catch below.
                var clientRes = JObject.Parse(nativeRes);
                int errno = clientRes.GetValue("ErrorNo").Value<int>();
                string errinfo = clientRes.GetValue("ErrorInfo").Value<string>();

                if (errno == 0)
                {
                    result.Status = "ok";
                }
                else
                {
                    result.Status = "error";
                }
                result.Message = errinfo;
                return result;
            }
            catch (Exception e)
            {
                return new QuantizationApiResultEx("error", e.Message);
            }
        }

        /// <summary>
        /// Fetches the schedule strategies for the given user, sending `userId` rather than `mUser`
        /// as "username". The server's `ErrorNo` is never read: whenever parsing succeeds, the
        /// result reports 0.
        /// </summary>
        public QuantizationApiResult<QuantizationStrategyInfo> QueryStrategyInfos(string userId)
        {
			try
			{
				Request request = new Request
				{
					Domain = mSvr,
					Resource = "robot/v2/getschedulestrategyjson",
					Method = Method.POST
				};
				request.AddParameters("username", userId);
				request.CookieContainer = mCookies;

				var response = request.GetResponse();
				int statusCode = (int)response.Status;
				if (statusCode >= 400)
				{
					return new QuantizationApiResult<QuantizationStrategyInfo>(-1024, "调用API出错,错误码" + statusCode.ToString());
				}
				string nativeRes = response.Content;
				if (nativeRes == null || nativeRes == "")
				{
					return new QuantizationApiResult<QuantizationStrategyInfo>(-1024, "响应的data为空");
				}
				QuantizationApiResult<QuantizationStrategyInfo> result = new QuantizationApiResult<QuantizationStrategyInfo>();
				var clientRes = JObject.Parse(nativeRes);

				string nativeResStrategy = (clientRes.GetValue("Result")).ToString();
				// Wraps the raw `Result` JSON under a "schedulestrategy" key so it deserializes as
				// the model's property. For example, [{...}] becomes {"schedulestrategy":[{...}]}.
				nativeResStrategy = "{\"schedulestrategy\":" + nativeResStrategy + "}";
				result.ErrorNo = 0;
				result.Result = Newtonsoft.Json.JsonConvert.DeserializeObject<QuantizationStrategyInfo>(nativeResStrategy);
				return result;
			}
			catch (Exception e)
			{
				return new QuantizationApiResult<QuantizationStrategyInfo>(-1024, e.Message);
			}
        }

        /// <summary>
        /// Creates or rebuilds a trade via trade/add. Trade-unit fields depend on which units are
        /// non-null: with both, it sends "tradeunit" and "tradeunit_source_future". With only the
        /// stock unit, or only the future unit, it sends "tradeunit_source_stock" holding that
        /// value. With neither, it sends none.
        /// </summary>
        public QuantizationApiResultEx AddTrade(
            string name, string type, string id, string businessType,
            string frequency, string stockTradeUnit, string futureTradeUnit,
            string businessMode,
            string tradeId = null, string isRebuild = "0",
            string isDeleteTradeData = "0", string restartTime = null)
        {
            try
            {
                Request request = new Request
                {
                    Domain = mSvr,
                    Resource = "trade/add",
                    Method = Method.POST
                };
                request.AddParameters("username", mUser);
                if (stockTradeUnit != null && futureTradeUnit != null)
                {
                    request.AddParameters("tradeunit", stockTradeUnit);
                    request.AddParameters("tradeunit_source_future", futureTradeUnit);
                }
                else if (stockTradeUnit != null)
                {
                    request.AddParameters("tradeunit_source_stock", stockTradeUnit);
                }
                else if (futureTradeUnit != null)
                {
                    request.AddParameters("tradeunit_source_stock", futureTradeUnit);
                }
                // "name" and "type" are optional and skipped when null, while "id",
                // "businessType", "businessMode" and "frequency" are added unconditionally.
                if (name != null)
                {
                    request.AddParameters("name", name);
                }
                if (type != null)
                {
                    request.AddParameters("type", type);
                }
                request.AddParameters("id", id);
                request.AddParameters("businessType", businessType);
                request.AddParameters("businessMode", businessMode);
                request.AddParameters("frequency", frequency);

                if (tradeId != null)
                {
                    request.AddParameters("trade_id", tradeId);
                }
                request.AddParameters("isRebuild", isRebuild);
                // "restartTime" and "isDeleteTradeData" are sent only when `isRebuild` is exactly
                // "1"; with the default "0", values passed for them are dropped.
                if (isRebuild == "1")
                {
                    request.AddParameters("restartTime", restartTime);
                    request.AddParameters("isDeleteTradeData", isDeleteTradeData);
                }
                request.CookieContainer = mCookies;

                var response = request.GetResponse();
                int statusCode = (int)response.Status;
                if (statusCode >= 400)
                {
                    return new QuantizationApiResultEx("error", "调用API出错,错误码" + statusCode.ToString());
                }
                string nativeRes = response.Content;
                if (nativeRes == null || nativeRes == "")
                {
                    return new QuantizationApiResultEx("error", "响应的data为空");
                }
                QuantizationApiResultEx result = new QuantizationApiResultEx();
                var clientRes = JObject.Parse(nativeRes);

                // This reply uses "status" instead of `ErrorNo`. On "ok", `Message` holds the new
                // trade's id from "tradeId"; otherwise it holds the server's "content" text. A
                // missing key throws and is caught as "error".
                result.Status = clientRes.GetValue("status").Value<string>();
                if (result.Status == "ok")
                {
                    result.Message = clientRes.GetValue("tradeId").Value<string>();
                }
                else
                {
                    result.Message = clientRes.GetValue("content").Value<string>();
                }
                return result;
            }
            catch (Exception e)
            {
                return new QuantizationApiResultEx("error", e.Message);
            }
        }

    }
}
