/*
 * Wraps the server's live-trading endpoints: deleting, starting, pausing and stopping trades by
 * id, and reading a trade's log, stock, future and option positions, orders, deals and statistics.
 * Each method builds one Request against ServerDomain, attaches the shared SessionCookies, and
 * sends it synchronously with GetResponse; the queries also send the instance field UserId as
 * connectId. An HTTP status of 400 or more and an empty body become error results. Otherwise the
 * JSON body is parsed: queries read its "data" member, DeleteTrade reads the whole body, and the
 * control calls pass it to ParseApiResultEx.
 */
using System;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.TradeApi;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Net;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// 量化HTTP请求接口V2
    /// </summary>
    public partial class QuantizationHttpRequestApiV2 : IHttpRequestApi
    {
        #region 方法
        #region 实盘
        /// <summary>
        /// 删除交易。
        /// </summary>
        /// <param name="Ids">交易Ids。</param>
        /// <returns>是否成功。</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QuantizationApiResult<QuantizationTradeDeleteInfo> DeleteTrade(string Ids)
        {
            // The request, status check and JSON parsing all run inside this try, so the caller
            // always receives a result object instead of an exception.
            try
            {
                // GET request to Live/deleteTrade; the ids string is sent as a single parameter
                // exactly as given, with no splitting or validation here.
                Request req = new Request()
                {
                    Domain = ServerDomain,
                    Resource = "Live/deleteTrade",
                    Method = Method.GET
                };
                req.AddParameters("ids", Ids);
                // SessionCookies is the one cookie container attached by every method in this
                // section, so all of these calls run under the same session state.
                req.CookieContainer = SessionCookies;

                // GetResponse blocks until the server answers, and nothing here retries, so a
                // single failure goes straight to one of the error paths below.
                var response = req.GetResponse();
                // Casting the status to its numeric code lets one comparison reject every 4xx and
                // 5xx answer; any code below 400 continues to the body checks.
                var httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    // An HTTP failure is reported with ErrorNo -1, distinct from the -1024 used
                    // for parse and exception failures; for example, a 404 answer yields ErrorInfo
                    // "login By HttpStatus:404".
                    return new QuantizationApiResult<QuantizationTradeDeleteInfo>(-1,
                        "login By HttpStatus:" + httpStatus.ToString());
                }

                string content = response.Content;
                // Only null and the empty string are caught here; a body of whitespace passes this
                // check, then fails in JObject.Parse and ends in the catch with -1024.
                if (content == null || content == "")
                {
                    return new QuantizationApiResult<QuantizationTradeDeleteInfo>(-1, "在线量化删除交易返回为空");
                }
                // The result starts as a failure with -1024 and is switched to success only by the
                // check on the "error" member below.
                var result = new QuantizationApiResult<QuantizationTradeDeleteInfo>();
                result.ErrorNo = -1024;

                JObject jEntrupst = JObject.Parse(content);
                // The server's outcome is read from the "error" member of the top-level object; if
                // that member is absent, GetValue yields null and the read on the next line fails
                // into the catch.
                JToken code = jEntrupst.GetValue("error");
                string tmpErrorInfo = code.Value<string>();
                // Success is recognized only by an exact, case-sensitive match on this literal;
                // any other value leaves ErrorNo at -1024 and ErrorInfo unset.
                if (tmpErrorInfo == "UserLogin~successful")
                {
                    result.ErrorInfo = tmpErrorInfo;
                    result.ErrorNo = 0;
                }
                // The whole body, not a "data" member, is read into the delete model, and this
                // runs whether or not the success check matched, so Result can be filled while
                // ErrorNo is still -1024.
                result.Result = JsonConvert.DeserializeObject<QuantizationTradeDeleteInfo>(content);
                return result;
            }
            catch (System.Exception ex)
            {
                // Any exception from the request, JObject.Parse or deserialization ends here; a
                // fresh result object is built, so nothing assigned earlier in the try, such as
                // Result, is kept.
                return new QuantizationApiResult<QuantizationTradeDeleteInfo>() { ErrorNo = -1024, ErrorInfo = ex.Message };
            }
        }

        /// <summary>
        /// 开始交易
        /// </summary>
        /// <param name="Ids">交易Id</param>
        /// <returns>使用结果。</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QuantizationApiResultEx StartTrade(string Ids)
        {
            // Same request flow as DeleteTrade but against Live/uptrade; unlike DeleteTrade, no
            // JSON is read inside this method.
            try
            {
                Request req = new Request()
                {
                    Domain = ServerDomain,
                    Resource = "Live/uptrade",
                    Method = Method.GET
                };
                req.AddParameters("ids", Ids);
                req.CookieContainer = SessionCookies;

                var response = req.GetResponse();
                var httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    // An HTTP status of 400 or more is reported with the same text most methods
                    // here use, for example "login By HttpStatus:500".
                    return new QuantizationApiResultEx("60901",
                        "login By HttpStatus:" + httpStatus.ToString());
                }

                string content = response.Content;
                if (content == null || content == "")
                {
                    // Null or empty is the only content check made before handing off; any other
                    // body, including text that is not JSON, goes to ParseApiResultEx.
                    return new QuantizationApiResultEx("60901", "量化登陆返回为空");
                }

                // Status interpretation is delegated to ParseApiResultEx, which is shared by start,
                // pause and stop. All three report failures here with the string code "60901"
                // instead of an integer.
                return ParseApiResultEx(content);

            }
            catch (System.Exception ex)
            {
                // Exceptions thrown by the request or by ParseApiResultEx are both caught here and
                // reported with the exception message as the error text.
                return new QuantizationApiResultEx("60901", ex.Message);
            }
        }

        /// <summary>
        /// 暂停交易
        /// </summary>
        /// <param name="Ids">交易Id</param>
        /// <returns>使用结果。</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QuantizationApiResultEx PauseTrade(string Ids)
        {
            // Identical to StartTrade except for the resource Live/pauseTrade, so its error codes
            // and messages match StartTrade's exactly.
            try
            {
                Request req = new Request()
                {
                    Domain = ServerDomain,
                    Resource = "Live/pauseTrade",
                    Method = Method.GET
                };
                req.AddParameters("ids", Ids);
                req.CookieContainer = SessionCookies;

                var response = req.GetResponse();
                var httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResultEx("60901",
                        "login By HttpStatus:" + httpStatus.ToString());
                }

                string content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResultEx("60901", "量化登陆返回为空");
                }

                // The body goes unchanged to the shared ParseApiResultEx, so pause results carry
                // the same codes and fields as start and stop results.
                return ParseApiResultEx(content);

            }
            catch (System.Exception ex)
            {
                return new QuantizationApiResultEx("60901", ex.Message);
            }
        }

        /// <summary>
        /// 停止交易
        /// </summary>
        /// <param name="Ids">交易Id</param>
        /// <returns>使用结果。</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QuantizationApiResultEx StopTrade(string Ids)
        {
            // Identical to StartTrade and PauseTrade except for the resource Live/stopTrade.
            try
            {
                Request req = new Request()
                {
                    Domain = ServerDomain,
                    Resource = "Live/stopTrade",
                    Method = Method.GET
                };
                req.AddParameters("ids", Ids);
                req.CookieContainer = SessionCookies;

                var response = req.GetResponse();
                var httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResultEx("60901",
                        "login By HttpStatus:" + httpStatus.ToString());
                }

                string content = response.Content;
                if (content == null || content == "")
                {
                    // This empty-body message is the same text the start and pause calls use, so
                    // the message alone does not tell which control call failed.
                    return new QuantizationApiResultEx("60901", "量化登陆返回为空");
                }

                return ParseApiResultEx(content);

            }
            catch (System.Exception ex)
            {
                return new QuantizationApiResultEx("60901", ex.Message);
            }
        }

        /// <summary>
        /// 实盘日志
        /// </summary>
        /// <param name="id">交易Id</param>
        /// <param name="offset">偏移数量</param>
        /// <param name="date">请求日期</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QuantizationApiResult<QuantizationTradeLogInfo> QueryTradeLog(string id, int offset, string date)
        {
            // The query methods below share one pattern: a result preset to -1024, a request
            // carrying connectId and the trade id as simulationRealTradeId, the status check, then
            // deserialization of the "data" member into a typed model.
            try
            {
                // The -1024 preset is exactly what an empty body returns: ErrorNo -1024, no
                // ErrorInfo and a null Result, unlike DeleteTrade, which returns -1 with a message
                // in that case.
                var result = new QuantizationApiResult<QuantizationTradeLogInfo>();
                result.ErrorNo = -1024;
                // The log is fetched with POST, as are the deal and stats queries, while the
                // position and order queries use GET.
                Request req = new Request()
                {
                    Domain = ServerDomain,
                    Resource = "quantization/getlog",
                    Method = Method.POST
                };
                // connectId comes from the instance field UserId, so it must be set before any
                // query, or the server receives an empty or null id.
                req.AddParameters("connectId", UserId);
                req.AddParameters("simulationRealTradeId", id);
                // offset is sent as its decimal text, so 20 becomes "20"; the date string is
                // passed on as given, with no format check.
                req.AddParameters("offset", offset.ToString());
                req.AddParameters("date_time", date);
                req.CookieContainer = SessionCookies;
                var response = req.GetResponse();
                var httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<QuantizationTradeLogInfo>(-1,
                        "login By HttpStatus:" + httpStatus.ToString());
                }

                string content = response.Content;
                if (content == null || content == "")
                {
                    return result;
                }

                // A body that is not a JSON object makes JObject.Parse throw, which the catch
                // reports as -1024 with the parser's message.
                JObject jEntrupst = JObject.Parse(content);
                // GetValue returns null when "data" is absent, so ToString then throws and the
                // catch returns -1024; when present, ToString re-serializes the token to JSON text
                // for the typed deserializer.
                string code = jEntrupst.GetValue("data").ToString();
                // ErrorNo is set to 0 before deserializing; if deserializing throws, the catch
                // returns a new object, so a 0 never escapes together with a failed parse.
                result.ErrorNo = 0;
                result.Result = JsonConvert.DeserializeObject<QuantizationTradeLogInfo>(code);
                return result;
            }
            catch (System.Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeLogInfo>() { ErrorNo = -1024, ErrorInfo = ex.Message };
            }
        }

        /// <summary>
        /// 实盘持仓
        /// </summary>
        /// <param name="id">交易Id</param>
        /// <param name="date">请求日期</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QuantizationApiResult<QuantizationTradePositionInfos> QueryTradePosition(string id, string date)
        {
            try
            {
                var result = new QuantizationApiResult<QuantizationTradePositionInfos>();
                result.ErrorNo = -1024;
                // Stock, future and option positions all come from quantization/position; this
                // call and the future call send the same parameters and differ only in the model
                // the data is read into.
                Request req = new Request()
                {
                    Domain = ServerDomain,
                    Resource = "quantization/position",
                    Method = Method.GET
                };
                req.AddParameters("connectId", UserId);
                req.AddParameters("simulationRealTradeId", id);
                req.AddParameters("date_time", date);
                req.CookieContainer = SessionCookies;
                var response = req.GetResponse();
                var httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<QuantizationTradePositionInfos>(-1,
                        "login By HttpStatus:" + httpStatus.ToString());
                }

                string content = response.Content;
                if (content == null || content == "")
                {
                    // A null or empty body comes back as ErrorNo -1024 with a null Result and no
                    // message, which callers cannot tell apart from the preset by ErrorInfo alone.
                    return result;
                }

                JObject jEntrupst = JObject.Parse(content);
                string code = jEntrupst.GetValue("data").ToString();

                result.ErrorNo = 0;
                // If the "data" text cannot be read into this model, deserializing throws and the
                // catch reports -1024 with the exception message.
                result.Result = JsonConvert.DeserializeObject<QuantizationTradePositionInfos>(code);

                return result;
            }
            catch (System.Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradePositionInfos>() { ErrorNo = -1024, ErrorInfo = ex.Message };
            }
        }

        /// <summary>
        /// 实盘期货持仓
        /// </summary>
        /// <param name="id">交易Id</param>
        /// <param name="date">请求日期</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QuantizationApiResult<QuantizationTradeFuturePositionInfos> QueryTradeFuturePosition(string id, string date)
        {
            try
            {
                var result = new QuantizationApiResult<QuantizationTradeFuturePositionInfos>();
                result.ErrorNo = -1024;
                // Same endpoint and parameters as QueryTradePosition; no position_type is sent, so
                // the request itself is the same as the stock position request.
                Request req = new Request()
                {
                    Domain = ServerDomain,
                    Resource = "quantization/position",
                    Method = Method.GET
                };
                req.AddParameters("connectId", UserId);
                req.AddParameters("simulationRealTradeId", id);
                req.AddParameters("date_time", date);
                req.CookieContainer = SessionCookies;
                var response = req.GetResponse();
                var httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<QuantizationTradeFuturePositionInfos>(-1,
                        "login By HttpStatus:" + httpStatus.ToString());
                }

                string content = response.Content;
                if (content == null || content == "")
                {
                    return result;
                }

                JObject jEntrupst = JObject.Parse(content);
                string code = jEntrupst.GetValue("data").ToString();

                result.ErrorNo = 0;
                // The same "data" text is read into the future position model; which fields fill
                // depends only on the property names the model and the JSON share.
                result.Result = JsonConvert.DeserializeObject<QuantizationTradeFuturePositionInfos>(code);

                return result;
            }
            catch (System.Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeFuturePositionInfos>() { ErrorNo = -1024, ErrorInfo = ex.Message };
            }
        }

        /// <summary>
        /// 实盘期权持仓
        /// </summary>
        /// <param name="id">交易Id</param>
        /// <param name="date">请求日期</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QuantizationApiResult<QuantizationTradeOptionPositionInfos> QueryTradeOptionPosition(string id, string date)
        {
            try
            {
                var result = new QuantizationApiResult<QuantizationTradeOptionPositionInfos>();
                result.ErrorNo = -1024;
                Request req = new Request()
                {
                    Domain = ServerDomain,
                    Resource = "quantization/position",
                    Method = Method.GET
                };
                req.AddParameters("connectId", UserId);
                req.AddParameters("simulationRealTradeId", id);
                // position_type with the value option_position is the only parameter separating
                // this request from the stock and future position requests.
                req.AddParameters("position_type", "option_position");
                req.AddParameters("date_time", date);
                req.CookieContainer = SessionCookies;
                var response = req.GetResponse();
                var httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<QuantizationTradeOptionPositionInfos>(-1,
                        "login By HttpStatus:" + httpStatus.ToString());
                }

                string content = response.Content;
                if (content == null || content == "")
                {
                    return result;
                }

                JObject jEntrupst = JObject.Parse(content);
                string code = jEntrupst.GetValue("data").ToString();

                result.ErrorNo = 0;
                // The option position model is filled from "data" in the same way as the stock and
                // future models.
                result.Result = JsonConvert.DeserializeObject<QuantizationTradeOptionPositionInfos>(code);

                return result;
            }
            catch (System.Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeOptionPositionInfos>() { ErrorNo = -1024, ErrorInfo = ex.Message };
            }
        }

        /// <summary>
        /// 实盘委托
        /// </summary>
        /// <param name="id">交易Id</param>
        /// <param name="qryType">查询类型</param>
        /// <param name="offset">偏移数量</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QuantizationApiResult<QuantizationTradeEntrustInfos> QueryTradeEntrust(string id, string qryType, int offset, string startDate, string endDate)
        {
            try
            {
                var result = new QuantizationApiResult<QuantizationTradeEntrustInfos>();
                result.ErrorNo = -1024;
                // Orders come from quantization/order, which the future and option order queries
                // also use; only this query sends onlyValid and separate start and end dates.
                Request req = new Request()
                {
                    Domain = ServerDomain,
                    Resource = "quantization/order",
                    Method = Method.GET
                };
                req.AddParameters("connectId", UserId);
                req.AddParameters("simulationRealTradeId", id);
                // qryType is forwarded unchanged as onlyValid; no value is checked or mapped here.
                req.AddParameters("onlyValid", qryType);
                req.AddParameters("start_date", startDate);
                req.AddParameters("end_date", endDate);
                // offset is sent as decimal text, so 0 becomes "0".
                req.AddParameters("offset", offset.ToString());
                req.CookieContainer = SessionCookies;
                var response = req.GetResponse();
                var httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<QuantizationTradeEntrustInfos>(-1,
                        "login By HttpStatus:" + httpStatus.ToString());
                }

                string content = response.Content;
                if (content == null || content == "")
                {
                    return result;
                }

                JObject jEntrupst = JObject.Parse(content);
                string code = jEntrupst.GetValue("data").ToString();
                result.ErrorNo = 0;
                result.Result = JsonConvert.DeserializeObject<QuantizationTradeEntrustInfos>(code);
                return result;
            }
            catch (System.Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeEntrustInfos>() { ErrorNo = -1024, ErrorInfo = ex.Message };
            }
        }

        /// <summary>
        /// 实盘期货委托
        /// </summary>
        /// <param name="id">交易Id</param>
        /// <param name="offset">偏移数量</param>
        /// <param name="date">委托日期</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QuantizationApiResult<QuantizationTradeFutureEntrustInfos> QueryTradeFutureEntrust(string id, int offset, string date)
        {
            try
            {
                var result = new QuantizationApiResult<QuantizationTradeFutureEntrustInfos>();
                result.ErrorNo = -1024;
                Request req = new Request()
                {
                    Domain = ServerDomain,
                    Resource = "quantization/order",
                    Method = Method.GET
                };
                req.AddParameters("connectId", UserId);
                req.AddParameters("simulationRealTradeId", id);
                // The same date goes in both start_date and end_date, so the requested range
                // starts and ends on the given date.
                req.AddParameters("start_date", date);
                req.AddParameters("end_date", date);
                req.AddParameters("offset", offset.ToString());
                req.CookieContainer = SessionCookies;
                var response = req.GetResponse();
                var httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<QuantizationTradeFutureEntrustInfos>(-1,
                        "login By HttpStatus:" + httpStatus.ToString());
                }

                string content = response.Content;
                if (content == null || content == "")
                {
                    return result;
                }

                JObject jEntrupst = JObject.Parse(content);
                string code = jEntrupst.GetValue("data").ToString();
                result.ErrorNo = 0;
                // The future order model is filled from "data"; ErrorNo stays 0 only if this line
                // completes without throwing.
                result.Result = JsonConvert.DeserializeObject<QuantizationTradeFutureEntrustInfos>(code);
                return result;
            }
            catch (System.Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeFutureEntrustInfos>() { ErrorNo = -1024, ErrorInfo = ex.Message };
            }
        }

        /// <summary>
        /// 实盘期权委托
        /// </summary>
        /// <param name="id">交易Id</param>
        /// <param name="offset">偏移数量</param>
        /// <param name="date">委托日期</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QuantizationApiResult<QuantizationTradeOptionEntrustInfos> QueryTradeOptionEntrust(string id, int offset, string date)
        {
            try
            {
                var result = new QuantizationApiResult<QuantizationTradeOptionEntrustInfos>();
                result.ErrorNo = -1024;
                // Sends exactly the same parameters as QueryTradeFutureEntrust, so the two
                // requests differ only in the model the "data" member is read into.
                Request req = new Request()
                {
                    Domain = ServerDomain,
                    Resource = "quantization/order",
                    Method = Method.GET
                };
                req.AddParameters("connectId", UserId);
                req.AddParameters("simulationRealTradeId", id);
                req.AddParameters("start_date", date);
                req.AddParameters("end_date", date);
                req.AddParameters("offset", offset.ToString());
                req.CookieContainer = SessionCookies;
                var response = req.GetResponse();
                var httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<QuantizationTradeOptionEntrustInfos>(-1,
                        "login By HttpStatus:" + httpStatus.ToString());
                }

                string content = response.Content;
                if (content == null || content == "")
                {
                    return result;
                }

                JObject jEntrupst = JObject.Parse(content);
                string code = jEntrupst.GetValue("data").ToString();
                result.ErrorNo = 0;
                result.Result = JsonConvert.DeserializeObject<QuantizationTradeOptionEntrustInfos>(code);
                return result;
            }
            catch (System.Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeOptionEntrustInfos>() { ErrorNo = -1024, ErrorInfo = ex.Message };
            }
        }

        /// <summary>
        /// 实盘成交
        /// </summary>
        /// <param name="id">交易Id</param>
        /// <param name="offset">偏移数量</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QuantizationApiResult<QuantizationTradeResultInfos> QueryTradeResult(string id, int offset)
        {
            try
            {
                var result = new QuantizationApiResult<QuantizationTradeResultInfos>();
                result.ErrorNo = -1024;
                // Deals are fetched by POST from quantization/deal with connectId, the trade id
                // and offset only; no date is sent.
                Request req = new Request()
                {
                    Domain = ServerDomain,
                    Resource = "quantization/deal",
                    Method = Method.POST
                };
                req.AddParameters("connectId", UserId);
                req.AddParameters("simulationRealTradeId", id);
                req.AddParameters("offset", offset.ToString());
                req.CookieContainer = SessionCookies;
                var response = req.GetResponse();
                var httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<QuantizationTradeResultInfos>(-1,
                        "login By HttpStatus:" + httpStatus.ToString());
                }

                string content = response.Content;
                if (content == null || content == "")
                {
                    // An empty body ends the call here with the -1024 preset and a null Result.
                    return result;
                }

                JObject jEntrupst = JObject.Parse(content);
                string code = jEntrupst.GetValue("data").ToString();

                result.ErrorNo = 0;
                result.Result = JsonConvert.DeserializeObject<QuantizationTradeResultInfos>(code);

                return result;
            }
            catch (System.Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeResultInfos>() { ErrorNo = -1024, ErrorInfo = ex.Message };
            }
        }

        /// <summary>
        /// 实盘统计
        /// </summary>
        /// <param name="id">交易Id</param>
        /// <param name="offset">偏移数量</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QuantizationApiResult<QuantizationTradeStatInfos> QueryTradeStat(string id, int offset)
        {
            try
            {
                var result = new QuantizationApiResult<QuantizationTradeStatInfos>();
                result.ErrorNo = -1024;
                // POST to quantization/stats with the same three parameters as the deal query.
                Request req = new Request()
                {
                    Domain = ServerDomain,
                    Resource = "quantization/stats",
                    Method = Method.POST
                };
                req.AddParameters("connectId", UserId);
                req.AddParameters("simulationRealTradeId", id);
                req.AddParameters("offset", offset.ToString());
                req.CookieContainer = SessionCookies;
                var response = req.GetResponse();
                var httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    // Unlike the other methods, this status error starts with a Chinese label for
                    // the statistics query instead of "login", so status 503 gives that label
                    // followed by " By HttpStatus:503".
                    return new QuantizationApiResult<QuantizationTradeStatInfos>(-1,
                        "查询实盘统计 By HttpStatus:" + httpStatus.ToString());
                }

                string content = response.Content;
                if (content == null || content == "")
                {
                    return result;
                }

                JObject jEntrupst = JObject.Parse(content);
                string code = jEntrupst.GetValue("data").ToString();

                result.ErrorNo = 0;
                // The statistics model is filled from "data" after ErrorNo is set to 0; a throw
                // here still returns -1024 through the catch.
                result.Result = JsonConvert.DeserializeObject<QuantizationTradeStatInfos>(code);

                return result;
            }
            catch (System.Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeStatInfos>() { ErrorNo = -1024, ErrorInfo = ex.Message };
            }
        }
        #endregion
        #endregion
    }
}
