/*
 * Sends the quantization server's HTTP calls: opening and closing the environment, querying factor
 * and risk pools, adding to those pools, reading and editing codeless strategy files, and creating
 * live trades and backtests. Each request is built against the shared ServerDomain, carries the
 * shared SessionCookies, and gets form parameters whose names come from StringTable. Its response
 * is turned into a QuantizationApiResult carrying an error number and message, either here or by
 * the Parse helpers. An HTTP status of 400 or more maps to -1, while empty bodies and caught
 * exceptions map to -1024, so most calls hand back a result object instead of throwing.
 * OnQuantizationReLogin replaces the domain and cookies after a successful relogin, and only
 * requests built after that see the new values.
 */
using System.Net;
using Newtonsoft.Json.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Bribebex.TradeApi;
using StringTable = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    public partial class QuantizationHttpRequestApi : IHttpRequestApi
    {
        /// <summary>
        /// Posts to a fixed resource and hands a non-empty body to ParseConnectResult; a 404 reply,
        /// for example, becomes ErrorNo -1 with the string-table prefix followed by "404".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult CloseEnvironment()
        {
            try
            {
                // Domain and cookie container are read from the shared fields when the request is
                // built, so a relogin that happens later does not change this request.
                var request = new Request()
                {
                    Domain = ServerDomain,
                    Resource = StringTable.a8rfpDLGCW(65924),
                    Method = Method.POST,
                    CookieContainer = SessionCookies
                };

                Response response = request.GetResponse();
                int status = (int)response.Status;

                // Any status from 400 upward, client or server side, counts as failure, and the
                // numeric status is appended to the message so the caller can tell which one it
                // was.
                if (status >= 400)
                {
                    return new QuantizationApiResult(-1, StringTable.a8rfpDLGCW(57516) + status.ToString());
                }

                string content = response.Content;
                // A null or empty body gets -1024, the same code the catch block uses, so the two
                // cases can only be told apart by ErrorInfo.
                if (null == content || "" == content)
                {
                    return new QuantizationApiResult(-1024, StringTable.a8rfpDLGCW(65976));
                }

                return ParseConnectResult(content);
            }
            catch (Exception exp)
            {
                // Any exception thrown while sending or parsing becomes -1024 carrying the
                // exception's own message.
                return new QuantizationApiResult(-1024, exp.Message);
            }
        }
        /// <summary>
        /// Issues a GET to a resource path formatted with UserId and reports only whether the
        /// server answered below 500; the body is never read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OpenEnvironment()
        {
            try
            {
                var request = new Request()
                {
                    Domain = ServerDomain,
                    Resource = string.Format(StringTable.a8rfpDLGCW(66064), UserId),
                    Method = Method.GET,
                    CookieContainer = SessionCookies
                };

                // Only 5xx statuses count as failure here, so a 401 or 404 still returns true,
                // unlike the other calls, which reject everything from 400 up.
                if ((int)(request.GetResponse().Status) >= 500)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch
            {
                // Network or other exceptions give false, and no detail reaches the caller.
                return false;
            }
        }

        #region 参数因子
        /// <summary>
        /// 参数因子
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="qryType"></param>
        /// <param name="qryType2"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<List<ZALBELIXFactorSaveInfo>> ZALBELIXOptionFactorQuery(string type, string module, string qryType = null, string qryType2 = null, IList<KeyValuePair<string, string>> list = null)
        {
            try
            {
                var request = new Request()
                {
                    Domain = ServerDomain,
                    Resource = StringTable.a8rfpDLGCW(61826),
                    Method = Method.POST
                };

                // type and module are always sent, and qryType only when it is non-null. qryType2
                // is never sent; it is used further down to pick one member out of the returned
                // data.
                request.AddParameters(StringTable.a8rfpDLGCW(58224), type);
                request.AddParameters(StringTable.a8rfpDLGCW(60670), module);
                if (null != qryType)
                {
                    request.AddParameters(StringTable.a8rfpDLGCW(59090), qryType);
                }

                // Caller-supplied pairs are appended as-is after the fixed parameters; nothing
                // here filters out keys that repeat the fixed ones.
                if (null != list)
                {
                    foreach (KeyValuePair<string, string> para in list)
                    {
                        request.AddParameters(para.Key, para.Value);
                    }
                }
                request.CookieContainer = SessionCookies;

                Response response = request.GetResponse();
                int status = (int)response.Status;

                // The same -1 mapping as the other calls: status 500 gives ErrorNo -1 and a
                // message ending in "500".
                if (status >= 400)
                {
                    return new QuantizationApiResult<List<ZALBELIXFactorSaveInfo>>(-1, StringTable.a8rfpDLGCW(57516) + status.ToString());
                }

                string content = response.Content;
                if (null == content || "" == content)
                {
                    return new QuantizationApiResult<List<ZALBELIXFactorSaveInfo>>(-1024, StringTable.a8rfpDLGCW(62906));
                }

                var result = new QuantizationApiResult<List<ZALBELIXFactorSaveInfo>>();
                JObject jo = JObject.Parse(content);

                // The server's error number and text are copied before anything else is read, so a
                // non-zero ErrorNo returns them with Result never assigned.
                result.ErrorNo = jo.GetValue(StringTable.a8rfpDLGCW(57442)).Value<int>();
                result.ErrorInfo = jo.GetValue(StringTable.a8rfpDLGCW(57462)).Value<string>();

                if (result.ErrorNo != 0)
                {
                    return result;
                }

                // The data member is taken as text and parsed again as an object; if it is missing
                // or empty, the result goes back with the server's ErrorNo and Result unassigned.
                string strResult = jo.GetValue(StringTable.a8rfpDLGCW(34402))?.ToString();
                if (!string.IsNullOrEmpty(strResult))
                {
                    JObject joResult = JObject.Parse(strResult);

                    // Example: if the data object is {"a":[...],"b":[...]} and qryType2 is "b",
                    // only the "b" array is deserialized into the list. A null qryType2, or a
                    // member that is absent, leaves Result unassigned.
                    if (null != qryType2)
                    {
                        string strResult2 = joResult.GetValue(qryType2)?.ToString();
                        if (null != strResult2)
                        {
                            result.Result = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ZALBELIXFactorSaveInfo>>(strResult2);
                        }
                    }
                }

                return result;
            }
            catch
            {
                // Unlike the other methods, the exception is discarded and a fixed string-table
                // message is returned with -1024.
                return new QuantizationApiResult<List<ZALBELIXFactorSaveInfo>>(-1024, StringTable.a8rfpDLGCW(63676));
            }
        }
        #endregion

        #region 因子池，风控池查询
        /// <summary>
        /// 因子池查询
        /// </summary>
        /// <param name="strType"></param>
        /// <param name="strModule"></param>
        /// <param name="strQryType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<ZALBELIXTradeStockPoolInfo> ZALBELIXTemplateParamsQuery(string strType, string strModule, string strQryType)
        {
            try
            {
                // Uses the same query resource and the same three parameter names as
                // ZALBELIXOptionFactorQuery, but all three values are always sent. The reply is
                // decoded by ParseDataResult into the pool type.
                var request = new Request()
                {
                    Domain = ServerDomain,
                    Resource = StringTable.a8rfpDLGCW(61826),
                    Method = Method.POST
                };

                request.AddParameters(StringTable.a8rfpDLGCW(58224), strType);
                request.AddParameters(StringTable.a8rfpDLGCW(60670), strModule);
                request.AddParameters(StringTable.a8rfpDLGCW(59090), strQryType);
                request.CookieContainer = SessionCookies;

                return ParseDataResult<ZALBELIXTradeStockPoolInfo>(request.GetResponse());
            }
            catch (Exception exp)
            {
                return new QuantizationApiResult<ZALBELIXTradeStockPoolInfo>(-1024, exp.Message);
            }
        }

        /// <summary>
        /// 风控池查询
        /// </summary>
        /// <param name="strType"></param>
        /// <param name="strModule"></param>
        /// <param name="strQryType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<ZALBELIXMarketRiskParamInfo> ZALBELIXMarketRiskQuery(string strType, string strModule, string strQryType)
        {
            try
            {
                // Same request as ZALBELIXTemplateParamsQuery; only the type passed to
                // ParseDataResult differs, so the server's reply must match the risk-parameter
                // shape.
                var request = new Request()
                {
                    Domain = ServerDomain,
                    Resource = StringTable.a8rfpDLGCW(61826),
                    Method = Method.POST
                };

                request.AddParameters(StringTable.a8rfpDLGCW(58224), strType);
                request.AddParameters(StringTable.a8rfpDLGCW(60670), strModule);
                request.AddParameters(StringTable.a8rfpDLGCW(59090), strQryType);
                request.CookieContainer = SessionCookies;

                return ParseDataResult<ZALBELIXMarketRiskParamInfo>(request.GetResponse());
            }
            catch (Exception exp)
            {
                return new QuantizationApiResult<ZALBELIXMarketRiskParamInfo>(-1024, exp.Message);
            }
        }
        #endregion

        #region 因子池，风控池添加
        /// <summary>
        /// 因子池，风控池添加
        /// </summary>
        /// <param name="strType"></param>
        /// <param name="strModule"></param>
        /// <param name="strJsonName"></param>
        /// <param name="strJsonValue"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult ZALBELIXTemplateParamsAdd(string strType, string strModule, string strJsonName, string strJsonValue)
        {
            try
            {
                // Posts to the add resource instead of the query one. ParseNoDataResult turns the
                // reply into a result without data.
                var request = new Request()
                {
                    Domain = ServerDomain,
                    Resource = StringTable.a8rfpDLGCW(60608),
                    Method = Method.POST
                };

                request.AddParameters(StringTable.a8rfpDLGCW(58224), strType);
                request.AddParameters(StringTable.a8rfpDLGCW(60670), strModule);
                // The parameter name is supplied by the caller, so the caller decides which form
                // field carries the JSON value; a null or empty name is passed straight to
                // AddParameters.
                request.AddParameters(strJsonName, strJsonValue);
                request.CookieContainer = SessionCookies;

                return ParseNoDataResult(request.GetResponse());
            }
            catch (Exception exp)
            {
                return new QuantizationApiResult(-1024, exp.Message);
            }
        }
        #endregion

        #region 策略功能查询
        /// <summary>
        /// 无代码选股策略查询
        /// </summary>
        /// <param name="strType"></param>
        /// <param name="strModule"></param>
        /// <param name="strStrategyType"></param>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<string> CodelessCommonQuery(string strType, string strModule, string strStrategyType, string strFileName)
        {
            try
            {
                // Shares the query resource with the pool queries but also sends a strategy type
                // and a file name. ParseFileDataResult produces the string result.
                var request = new Request()
                {
                    Domain = ServerDomain,
                    Resource = StringTable.a8rfpDLGCW(61826),
                    Method = Method.POST
                };

                request.AddParameters(StringTable.a8rfpDLGCW(58224), strType);
                request.AddParameters(StringTable.a8rfpDLGCW(60670), strModule);
                request.AddParameters(StringTable.a8rfpDLGCW(57590), strStrategyType);
                request.AddParameters(StringTable.a8rfpDLGCW(62702), strFileName);
                request.CookieContainer = SessionCookies;

                return ParseFileDataResult(request.GetResponse());
            }
            catch (Exception exp)
            {
                return new QuantizationApiResult<string>(-1024, exp.Message);
            }
        }
        #endregion

        #region 无代码选股策略修改

        /// <summary>
        /// Writes strFileData under the given file name via the modify resource; unlike
        /// CodelessCommonQuery it sends no module parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult CodelessCommonModify(string strType, string strStrategyType, string strFileName, string strFileData)
        {
            try
            {
                var request = new Request()
                {
                    Domain = ServerDomain,
                    Resource = StringTable.a8rfpDLGCW(62838),
                    Method = Method.POST
                };

                request.AddParameters(StringTable.a8rfpDLGCW(58224), strType);
                request.AddParameters(StringTable.a8rfpDLGCW(57590), strStrategyType);
                request.AddParameters(StringTable.a8rfpDLGCW(62702), strFileName);
                // The file content travels as an ordinary form parameter alongside the other
                // three.
                request.AddParameters(StringTable.a8rfpDLGCW(62724), strFileData);
                request.CookieContainer = SessionCookies;

                return ParseNoDataResult(request.GetResponse());
            }
            catch (Exception exp)
            {
                return new QuantizationApiResult(-1024, exp.Message);
            }
        }

        #endregion

        #region 无代码策略查询

        /// <summary>
        /// 无代码策略查询
        /// </summary>
        /// <param name="strModule">MODULE</param>
        /// <param name="strFileName"></param>
        /// <param name="strID"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<string> WQuantQuery(string strModule, string strFileName, string strID = null)
        {
            // Sends the same fixed type and strategy-type values that WQuantModify,
            // WQuantCreateTrade and WQuantCreateBackTest send, so only module, file name and the
            // optional ID vary per call.
            try
            {
                var request = new Request()
                {
                    Domain = ServerDomain,
                    Resource = StringTable.a8rfpDLGCW(61826),
                    Method = Method.POST
                };

                request.AddParameters(StringTable.a8rfpDLGCW(58224), StringTable.a8rfpDLGCW(25324));
                request.AddParameters(StringTable.a8rfpDLGCW(60670), strModule);
                request.AddParameters(StringTable.a8rfpDLGCW(57590), StringTable.a8rfpDLGCW(27724));
                request.AddParameters(StringTable.a8rfpDLGCW(62702), strFileName);
                // A null or empty strID sends neither ID parameter.
                if (!string.IsNullOrEmpty(strID))
                {
                    // When the module equals string-table entry 27688, the ID goes under the key
                    // that WQuantCreateTrade reads its result from; otherwise it goes under the
                    // key WQuantCreateBackTest reads. An ID returned by either call can therefore
                    // be passed back under the matching name.
                    if (strModule == StringTable.a8rfpDLGCW(27688))
                    {
                        request.AddParameters(StringTable.a8rfpDLGCW(31576), strID);
                    }
                    else
                    {
                        request.AddParameters(StringTable.a8rfpDLGCW(29432), strID);
                    }
                }
                request.CookieContainer = SessionCookies;

                return ParseFileDataResult(request.GetResponse());
            }
            catch (Exception exp)
            {
                return new QuantizationApiResult<string>(-1024, exp.Message);
            }
        }

        #endregion

        #region 无代码策略修改

        /// <summary>
        /// Mirrors CodelessCommonModify with the type and strategy type fixed to the values
        /// WQuantQuery sends, so a file read by WQuantQuery can be written back under the same
        /// name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult WQuantModify(string strFileName, string strFileData)
        {
            try
            {
                var request = new Request()
                {
                    Domain = ServerDomain,
                    Resource = StringTable.a8rfpDLGCW(62838),
                    Method = Method.POST
                };

                request.AddParameters(StringTable.a8rfpDLGCW(58224), StringTable.a8rfpDLGCW(25324));
                request.AddParameters(StringTable.a8rfpDLGCW(57590), StringTable.a8rfpDLGCW(27724));
                request.AddParameters(StringTable.a8rfpDLGCW(62702), strFileName);
                request.AddParameters(StringTable.a8rfpDLGCW(62724), strFileData);
                request.CookieContainer = SessionCookies;

                return ParseNoDataResult(request.GetResponse());
            }
            catch (Exception exp)
            {
                return new QuantizationApiResult(-1024, exp.Message);
            }
        }

        #endregion

        #region 无代码创建实盘交易

        /// <summary>
        /// Posts fixed type, strategy-type and module values and returns the single string that the
        /// server places under one key inside its data object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<string> WQuantCreateTrade()
        {
            try
            {
                // This call and WQuantCreateBackTest are the only requests here that set an
                // explicit TimeOut.
                var request = new Request()
                {
                    Domain = ServerDomain,
                    TimeOut = 120000,
                    Resource = StringTable.a8rfpDLGCW(63888),
                    Method = Method.POST
                };

                request.AddParameters(StringTable.a8rfpDLGCW(58224), StringTable.a8rfpDLGCW(25324));
                request.AddParameters(StringTable.a8rfpDLGCW(57590), StringTable.a8rfpDLGCW(27724));
                request.AddParameters(StringTable.a8rfpDLGCW(60670), StringTable.a8rfpDLGCW(66094));
                request.CookieContainer = SessionCookies;

                var response = request.GetResponse();
                int status = (int)response.Status;

                if (status >= 400)
                {
                    return new QuantizationApiResult<string>(-1, StringTable.a8rfpDLGCW(57516) + status.ToString());
                }

                string content = response.Content;
                if (null == content || "" == content)
                {
                    return new QuantizationApiResult<string>(-1024, StringTable.a8rfpDLGCW(57426));
                }

                QuantizationApiResult<string> result = new QuantizationApiResult<string>();
                JObject jo = JObject.Parse(content);
                result.ErrorNo = jo.GetValue(StringTable.a8rfpDLGCW(57442)).Value<int>();
                result.ErrorInfo = jo.GetValue(StringTable.a8rfpDLGCW(57462)).Value<string>();
                // Only a negative ErrorNo stops here, so a positive code still goes on to read the
                // data and comes back alongside it. For example, -3 returns at once, while 0 or 2
                // continue.
                if (result.ErrorNo < 0)
                {
                    return result;
                }

                // The data member must exist and contain the key; otherwise the parse or lookup
                // throws, and the catch turns that into -1024 with the exception message.
                JObject jo2 = JObject.Parse(jo.GetValue(StringTable.a8rfpDLGCW(34402)).ToString());
                result.Result = jo2.GetValue(StringTable.a8rfpDLGCW(31576)).Value<string>();

                return result;
            }
            catch (Exception exp)
            {
                return new QuantizationApiResult<string>(-1024, exp.Message);
            }
        }

        #endregion

        #region 无代码创建回测

        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<string> WQuantCreateBackTest()
        {
            try
            {
                // Same parameters and same parsing as WQuantCreateTrade, but it posts to a
                // different resource.
                var request = new Request()
                {
                    Domain = ServerDomain,
                    Resource = StringTable.a8rfpDLGCW(66106),
                    TimeOut = 120000,
                    Method = Method.POST
                };

                request.AddParameters(StringTable.a8rfpDLGCW(58224), StringTable.a8rfpDLGCW(25324));
                request.AddParameters(StringTable.a8rfpDLGCW(57590), StringTable.a8rfpDLGCW(27724));
                request.AddParameters(StringTable.a8rfpDLGCW(60670), StringTable.a8rfpDLGCW(66094));
                request.CookieContainer = SessionCookies;

                var response = request.GetResponse();
                int status = (int)response.Status;

                if (status >= 400)
                {
                    return new QuantizationApiResult<string>(-1, StringTable.a8rfpDLGCW(57516) + status.ToString());
                }

                string content = response.Content;
                if (null == content || "" == content)
                {
                    return new QuantizationApiResult<string>(-1024, StringTable.a8rfpDLGCW(57426));
                }

                QuantizationApiResult<string> result = new QuantizationApiResult<string>();
                JObject jo = JObject.Parse(content);
                result.ErrorNo = jo.GetValue(StringTable.a8rfpDLGCW(57442)).Value<int>();
                result.ErrorInfo = jo.GetValue(StringTable.a8rfpDLGCW(57462)).Value<string>();
                // As in WQuantCreateTrade, only negative error numbers end the call early.
                if (result.ErrorNo < 0)
                {
                    return result;
                }

                JObject jo2 = JObject.Parse(jo.GetValue(StringTable.a8rfpDLGCW(34402)).ToString());
                // This key is the one WQuantQuery sends the ID under when the module does not
                // match entry 27688.
                result.Result = jo2.GetValue(StringTable.a8rfpDLGCW(29432)).Value<string>();

                return result;
            }
            catch (Exception exp)
            {
                return new QuantizationApiResult<string>(-1024, exp.Message);
            }
        }
        #endregion

        #region 系统模版回测查询
        /// <summary>
        /// 查询回测统计详情
        /// </summary>
        /// <param name="strategyid"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<TemplateBackTestSummaryInfo> TemplateGetBacktestSummaryQuery(string strategyid)
        {
            return new QuantizationApiResult<TemplateBackTestSummaryInfo>(-1024, StringTable.a8rfpDLGCW(66200));
        }
        #endregion

        /// <summary>
        /// Reacts only to a relogin that succeeded and is not flagged as backtest; any other
        /// message leaves the current domain and cookies in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnQuantizationReLogin(QuantizationReLoginMessage a)
        {
            if (!a.IsBackTest && a.IsSucceed)
            {
                // The direct cast throws InvalidCastException if the registered IGlobal is not a
                // Global.
                var app = (Global)IoC.Get<IGlobal>();
                // Both fields are replaced together so that later requests use the new server with
                // its matching cookies; requests already built keep the values they captured.
                ServerDomain = app.QuantizationContext.Server;
                SessionCookies = app.QuantizationContext.CookieContainer;
            }
        }
    }
}
