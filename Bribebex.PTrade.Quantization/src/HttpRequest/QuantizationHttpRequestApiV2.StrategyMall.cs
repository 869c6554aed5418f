/*
 * Sends the strategy-mall and template requests of this partial API client as POST calls and turns
 * their JSON replies into result objects. Every public method builds a Request from this.domain
 * and a resource constant, adds the QFCustomer token and its own fields, attaches TokenCookie and
 * calls GetResponse. An HTTP status of 400 or more, an empty body, or any thrown exception becomes
 * an error result instead of a throw. The add and delete calls hand the body to
 * FillQuantizationApiResult, while the query calls parse errorNo, errorInfo and data themselves,
 * and two of them wrap data under a property name chosen by the type and module pair.
 * StrategyMallAddTrade alone reads a status, success and error reply into QuantizationApiResultEx.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Bribebex.PTrade.Quantization.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System.Net;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    public partial class QuantizationHttpRequestApiV2 : IHttpRequestApi
    {

        #region TemplateTrade  模板交易参数  ！！！

        /// <summary> （对外接口）
        ///  模板交易参数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult TemplateTradeParamsAdd(string type, string stocks = "[]")
        {
            // Sends type and stocks to the TemplateTradeParamsAdd resource; stocks is the text
            // "[]" when the caller leaves it out.
            try
            {
                Request request = new Request
                {
                    Domain = this.domain,
                    Resource = QuantizationResource.TemplateTradeParamsAdd,
                    Method = Method.POST,
                };

                request.AddParameters("QFCustomer", this.token);
                request.AddParameters("type", type);
                // The module field carries UserInfor.UserID rather than a caller argument, so
                // every call from this method uses the current user id as its module.
                request.AddParameters("module", UserInfor.UserID);
                request.AddParameters("stocks", stocks);

                // Attaches the client-wide TokenCookie container to this request; every method in
                // this class does the same before GetResponse.
                request.CookieContainer = this.TokenCookie;

                Response response = request.GetResponse();

                // Casting the status to int lets any code of 400 or more count as failure; for
                // example a 404 yields code -1 with message "http访问异常404". Codes below 400 fall
                // through to the body check.
                int status = (int)response.Status;
                if (status >= 400)
                {
                    return new QuantizationApiResult(-1, "http访问异常" + status.ToString());
                }

                string content = response.Content;
                // Null and the empty string are rejected here with -1024; a body of only
                // whitespace passes this test and goes on to parsing.
                if (content == null || content == "")
                {
                    return new QuantizationApiResult(-1024, "接口返回值Result为空");
                }

                // Reading errorNo, errorInfo and any data from the body is left to
                // FillQuantizationApiResult.
                return FillQuantizationApiResult(content);
            }
            catch (Exception ex)
            {
                // Any exception from building, sending or parsing ends here, so callers get a
                // result with -1024 and the exception message instead of a throw.
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }

        #endregion

        #region TemplateParams 模板设置参数  ！！！

        /// <summary> （对外接口）
        ///  模板参数查询
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<QuareLioMonitorInfo> TemplateParamsQuery(string type, string module)
        {
            // Queries the TemplateParamsQuery resource with a caller-given type and module and
            // returns a QuareLioMonitorInfo whose filled property depends on that pair.
            try
            {
                Request request = new Request
                {
                    Domain = this.domain,
                    Resource = QuantizationResource.TemplateParamsQuery,
                    Method = Method.POST,
                };

                request.AddParameters("QFCustomer", this.token);
                request.AddParameters("type", type);
                request.AddParameters("module", module);

                request.CookieContainer = this.TokenCookie;

                Response response = request.GetResponse();

                int status = (int)response.Status;
                if (status >= 400)
                {
                    return new QuantizationApiResult<QuareLioMonitorInfo>(-1, "http访问异常" + status.ToString());
                }

                string content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult<QuareLioMonitorInfo>(-1024, "接口返回值Result为空");
                }

                QuantizationApiResult<QuareLioMonitorInfo> result = new QuantizationApiResult<QuareLioMonitorInfo>();
                // JObject.Parse throws on a body that is not a JSON object, such as whitespace or
                // an array, and the catch below turns that into -1024.
                JObject obj = JObject.Parse(content);
                // A reply without errorNo or errorInfo makes these reads throw, which the catch
                // reports as -1024 with the exception message.
                result.ErrorNo = obj.GetValue("errorNo").Value<int>();
                result.ErrorInfo = obj.GetValue("errorInfo").Value<string>();


                // A non-zero ErrorNo skips this block, so "data" is read only on success and an
                // error reply without "data" keeps its own code and message.
                if (result.ErrorNo == 0)
                {
                    // ToString gives the JSON text of the data token, which the branches below
                    // wrap in an outer object; a reply with errorNo 0 but no data key makes this
                    // call throw and ends in the catch.
                    string data = obj.GetValue("data").ToString();

                    #region  根据不同的type和module的组合 返回不同的数据实例

                    // Each recognised type/module pair wraps the bare "data" payload under its own
                    // property name, so only the matching property of QuareLioMonitorInfo is
                    // filled. For example, type "25" with module "27" turns "[...]" into
                    // {"daily":[...]}. Any other pair leaves Result null even when ErrorNo is 0.
                    if (type == "23" && module == "27")
                    {
                        // Types 23, 25 and 26 all share module 27 and differ only by type: 23
                        // fills weekly, 25 fills daily and 26 fills weekLine.
                        data = "{\"weekly\":" + data + "}";

                        result.Result = JsonConvert.DeserializeObject<QuareLioMonitorInfo>(data);
                    }
                    else if (type == "25" && module == "27")
                    {
                        data = "{\"daily\":" + data + "}";

                        result.Result = JsonConvert.DeserializeObject<QuareLioMonitorInfo>(data);
                        
                    }
                    else if (type == "24" && module == "28")
                    {
                        // Type 24 is split by module instead: 28 fills oneM and 29 fills fiveM.
                        data = "{\"oneM\":" + data + "}";

                        result.Result = JsonConvert.DeserializeObject<QuareLioMonitorInfo>(data);
                        
                    }
                    else if (type == "24" && module == "29")
                    {
                        data = "{\"fiveM\":" + data + "}";

                        result.Result = JsonConvert.DeserializeObject<QuareLioMonitorInfo>(data);
                        
                    }
                    else if (type == "26" && module == "27")
                    {
                        data = "{\"weekLine\":" + data + "}";

                        result.Result = JsonConvert.DeserializeObject<QuareLioMonitorInfo>(data);
                        
                    }
                    
                    #endregion
                }
               
                // On a non-zero ErrorNo the result keeps the server code and message and Result
                // stays null.
                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuareLioMonitorInfo>(-1024, ex.Message);
            }
        }

        /// <summary> （对外接口）
        ///  模板参数设置
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult FinanceAnalysisTemplateParamsAdd(string type, string reportQ, string publRate)
        {
            // Posts reportQ as qYear and publRate as publishPercentile to the
            // TemplateTradeParamsAdd resource used by the other add calls, sending no module
            // field.
            try
            {
                Request request = new Request
                {
                    Domain = this.domain,
                    Resource = QuantizationResource.TemplateTradeParamsAdd,
                    Method = Method.POST,
                };
                request.AddParameters("QFCustomer", this.token);
                request.AddParameters("type", type);
                request.AddParameters("qYear", reportQ);
                request.AddParameters("publishPercentile", publRate);
                request.CookieContainer = this.TokenCookie;

                Response response = request.GetResponse();

                int status = (int)response.Status;
                if (status >= 400)
                {
                    return new QuantizationApiResult(-1, "http访问异常" + status.ToString());
                }

                string content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult(-1024, "接口返回值Result为空");
                }

                return FillQuantizationApiResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }

        /// <summary> （对外接口）
        ///  金融分析模板阈值1仓--查询
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<FinanceAnalysisInfos> FinanceAnalysisInfoQuery(string type, string yq = null, string rankType = null, string rankNum = null)
        {
            // Only type is always sent; rankType, rankNum and yq are added when not null, so an
            // empty string is still sent while null leaves the field out.
            try
            {
                Request request = new Request
                {
                    Domain = this.domain,
                    Resource = QuantizationResource.FinanceAnalysisInfoQuery,
                    Method = Method.POST,
                };

                request.AddParameters("QFCustomer", this.token);
                request.AddParameters("type", type);

                if (rankType != null)
                {
                    request.AddParameters("rankType", rankType);
                }

                if (rankNum != null)
                {
                    request.AddParameters("rankNum", rankNum);
                }

                if (yq != null)
                {
                    // yq goes out under the name qYear, the same field name
                    // FinanceAnalysisTemplateParamsAdd uses for reportQ.
                    request.AddParameters("qYear", yq);
                }
                request.CookieContainer = this.TokenCookie;

                Response response = request.GetResponse();

                int status = (int)response.Status;
                if (status >= 400)
                {
                    return new QuantizationApiResult<FinanceAnalysisInfos>(-1, "http访问异常" + status.ToString());
                }

                string content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult<FinanceAnalysisInfos>(-1024, "接口返回值Result为空");
                }

                QuantizationApiResult<FinanceAnalysisInfos> result = new QuantizationApiResult<FinanceAnalysisInfos>();
                JObject obj = JObject.Parse(content);
                result.ErrorNo = obj.GetValue("errorNo").Value<int>();
                result.ErrorInfo = obj.GetValue("errorInfo").Value<string>();
                // An error reply returns before data is read, and a success reply deserializes
                // data straight into FinanceAnalysisInfos without the wrapping used by
                // TemplateParamsQuery.
                if (result.ErrorNo != 0)
                {
                    return result;
                }
                string data = obj.GetValue("data").ToString();
                result.Result = JsonConvert.DeserializeObject<FinanceAnalysisInfos>(data);
                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<FinanceAnalysisInfos>(-1024, ex.Message);
            }
        }

        #endregion

        #region StrategyMall 策略设置

        /// <summary> （对外接口）
        ///  策略模板设置参数 (只适合一个参数的情况)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult StrategyMallParamsAdd(string type, string module, string strategyId)
        {
            // Sends one strategy id with its type and module to TemplateTradeParamsAdd; the
            // overload below sends these same fields and then extra pairs.
            try
            {
             
                Request request = new Request
                {
                    Domain = this.domain,
                    Resource = QuantizationResource.TemplateTradeParamsAdd,
                    Method = Method.POST,
                };
                request.AddParameters("QFCustomer", this.token);
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                request.AddParameters("strategyId", strategyId);

                request.CookieContainer = this.TokenCookie;

                Response response = request.GetResponse();

                int status = (int)response.Status;
                if (status >= 400)
                {
                    return new QuantizationApiResult(-1, "http访问异常" + status.ToString());
                }

                string content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult(-1024, "接口返回值Result为空");
                }

                return FillQuantizationApiResult(content);
        
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }

        /// <summary> （对外接口）
        ///  策略模板设置参数  2倍~4倍模板
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult StrategyMallParamsAdd(string type, string module, string strategyId, IList<KeyValuePair<string, string>> list)
        {
            // Builds the same fixed fields as the single-id overload, then appends every pair from
            // list in list order; a null list sends only the fixed fields, matching the simpler
            // overload.
            try
            {
                Request request = new Request
                {
                    Domain = this.domain,
                    Resource = QuantizationResource.TemplateTradeParamsAdd,
                    Method = Method.POST,
                };
                request.AddParameters("QFCustomer", this.token);
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                request.AddParameters("strategyId", strategyId);

                if (null != list)
                {
                    foreach (KeyValuePair<string, string> item in list)
                    {
                        // Keys are passed through as given, so a pair ("k", "v") becomes an extra
                        // request parameter named k with value v next to type, module and
                        // strategyId.
                        request.AddParameters(item.Key, item.Value);
                    }
                }

                request.CookieContainer = this.TokenCookie;

                Response response = request.GetResponse();

                int status = (int)response.Status;
                if (status >= 400)
                {
                    return new QuantizationApiResult(-1, "http访问异常" + status.ToString());
                }

                string content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult(-1024, "接口返回值Result为空");
                }

                return FillQuantizationApiResult(content);

            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }


        /// <summary> （对外接口）
        ///  策略商城模板参数查询
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<StrategyMallInfo> StrategyMallTemplateParamsQuery(string type, string module, string strategyId, string strategyType)
        {
            // Queries the TemplateParamsQuery resource for one strategy, sending its id and type
            // plus a strategyName derived from them.
            try
            {
                Request request = new Request
                {
                    Domain = this.domain,
                    Resource = QuantizationResource.TemplateParamsQuery,
                    Method = Method.POST,
                };

                request.AddParameters("QFCustomer", this.token);
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                request.AddParameters("strategyId", strategyId);
                request.AddParameters("strategyType", strategyType);

                // The name joins strategyType, strategyId and the suffix 回测结果 with underscores;
                // for strategyType "2" and strategyId "101" it is "2_101_回测结果".
                // StrategyMallAddTrade builds its strategyName the same way.
                string strategyName = strategyType+"_"+strategyId+"_"+"回测结果";
                request.AddParameters("strategyName", strategyName);
                request.CookieContainer = this.TokenCookie;

                Response response = request.GetResponse();

                int status = (int)response.Status;
                if (status >= 400)
                {
                    return new QuantizationApiResult<StrategyMallInfo>(-1, "http访问异常" + status.ToString());
                }

                string content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult<StrategyMallInfo>(-1024, "接口返回值Result为空");
                }

                QuantizationApiResult<StrategyMallInfo> result = new QuantizationApiResult<StrategyMallInfo>();
                JObject obj = JObject.Parse(content);
                result.ErrorNo = obj.GetValue("errorNo").Value<int>();
                result.ErrorInfo = obj.GetValue("errorInfo").Value<string>();

                // An error reply returns before data is touched, so a reply lacking data still
                // reports the server code and message.
                if (result.ErrorNo != 0)
                {
                    return result;
                }

                string data = obj.GetValue("data").ToString();

                #region  根据不同的type和module的组合 返回不同的数据实例


                // Wraps data under the StrategyMallInfo property chosen by type and module: (2,
                // 27) gives singleWeeks, (2, 31) gives TwoM2WeekBackTests and (3, 32) gives
                // singleBetas; any other pair returns ErrorNo 0 with Result null.
                if (type == "2" && module == "27")
                {
                    data = "{\"singleWeeks\":" + data + "}";
                    result.Result = JsonConvert.DeserializeObject<StrategyMallInfo>(data);
                }
                else if (type == "2" && module == "31")
                {
                    // Only the property name differs from the branch above; for example data "[]"
                    // becomes {"TwoM2WeekBackTests":[]} before deserializing.
                    data = "{\"TwoM2WeekBackTests\":" + data + "}";
                    result.Result = JsonConvert.DeserializeObject<StrategyMallInfo>(data);
                }
                else if (type == "3" && module == "32")
                {
                    data = "{\"singleBetas\":" + data + "}";
                    result.Result = JsonConvert.DeserializeObject<StrategyMallInfo>(data);
                }

                #endregion

                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<StrategyMallInfo>(-1024, ex.Message);
            }
        }

        /// <summary> （对外接口）
        ///  删除策略模板交易参数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult StrategyMallTemplateParamsDelete(string type, string module, string strategyId, string createTime)
        {
            // Sends a request to the TemplateParamsDelete resource naming the entry by type,
            // module, strategyId and the createTime text, which is passed on unchanged.
            try
            {
                Request request = new Request
                {
                    Domain = this.domain,
                    Resource = QuantizationResource.TemplateParamsDelete,
                    Method = Method.POST,
                };

                request.AddParameters("QFCustomer", this.token);
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                request.AddParameters("strategyId", strategyId);
                request.AddParameters("createTime", createTime);

                request.CookieContainer = this.TokenCookie;

                Response response = request.GetResponse();

                int status = (int)response.Status;
                if (status >= 400)
                {
                    return new QuantizationApiResult(-1, "http访问异常" + status.ToString());
                }

                string content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult(-1024, "接口返回值Result为空");
                }

                return FillQuantizationApiResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }

        /// <summary> （对外接口）
        ///  策略商城回测之前--增加交易模式
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResultEx StrategyMallAddTrade(string strategyType, string strategyId, string strategyData)
        {
            // Posts to the StrategyMallAddTrade resource and reads a reply shaped differently from
            // the other calls, with status plus a success or error message instead of errorNo and
            // errorInfo.
            try
            {
                Request request = new Request
                {
                    Domain = this.domain,
                    Resource = QuantizationResource.StrategyMallAddTrade,
                    Method = Method.POST,
                };

                request.AddParameters("QFCustomer", this.token);
                // strategyType is sent under the field name type.
                request.AddParameters("type", strategyType);
                // simulId ends with DateTime.Now.ToString(), so its text follows the current
                // culture's default date and time format and changes from second to second; for
                // type "2" and id "101" it is "2_101_" followed by the local time.
                string simulId = strategyType + "_" + strategyId + "_" + System.DateTime.Now.ToString();
                request.AddParameters("simulId", simulId);
                // tradeModel is fixed at "0" for every call.
                request.AddParameters("tradeModel", "0");
                string strategyName = strategyType + "_" + strategyId + "_" + "回测结果";
                request.AddParameters("strategyName", strategyName);
                request.AddParameters("strategyData", strategyData);
                request.AddParameters("strategyId", strategyId);

                request.CookieContainer = this.TokenCookie;

                Response response = request.GetResponse();

                int status = (int)response.Status;
                if (status >= 400)
                {
                    // HTTP failures and empty bodies use the STATUS_ERROR constant in place of the
                    // numeric codes returned by the other methods.
                    return new QuantizationApiResultEx(QuantizationApiResultEx.STATUS_ERROR, "http访问异常" + status.ToString());
                }

                string content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResultEx(QuantizationApiResultEx.STATUS_ERROR, "接口返回值Result为空");
                }

                QuantizationApiResultEx result = new QuantizationApiResultEx();
                JObject obj = JObject.Parse(content);
                result.Status = obj.GetValue("status").Value<string>();
                // Only a status equal to STATUS_OK reads the success field; any other status reads
                // error. A reply missing status or the chosen field makes these reads throw, which
                // the catch reports as STATUS_ERROR.
                if (result.Status == QuantizationApiResultEx.STATUS_OK)
                {
                    result.Message = obj.GetValue("success").Value<string>();
                }
                else
                {
                    result.Message = obj.GetValue("error").Value<string>();
                }
                return result;
            }
            catch (Exception ex)
            {
                // Exceptions map to STATUS_ERROR with the exception message, the same shape as the
                // early error returns above.
                return new QuantizationApiResultEx(QuantizationApiResultEx.STATUS_ERROR, ex.Message);
            }
        }

        #endregion
    }
}
