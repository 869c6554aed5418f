/*
 * Wraps the template-strategy, backtest and margin-login HTTP endpoints of the quantization
 * service as methods on the partial QuantizationHttpRequestApiV2 class. Most methods build a fresh
 * POST Request against the shared domain. They attach the shared session value (all but LoginRZRQ)
 * and the one _cookieContainer, so every call draws on the same cookie store. A status of 400 or
 * above becomes ErrorNo -1, some methods turn an empty body into -1024, and the rest hand the body
 * to parseMessageContent or parseBoolResult or parse it inline with JObject. Exceptions become
 * -1024 results everywhere except TemplateBackTestTerminate. The export method uses WebClient
 * instead, reports through an out string and writes the downloaded bytes to disk.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Bribebex.PTrade.Quantization.Models;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    public partial class QuantizationHttpRequestApiV2 : IHttpRequestApi
    {
        #region 模板策略请求接口
       

        /// <summary>
        /// 创建交易参数
        /// </summary>
        /// <param name="type">交易类型 实盘交易：1，风险测试：2，模拟交易：3</param>
        public QuantizationApiResult<string> TemplateTradeParamsInfoCreate(string type)
        {
            // Any exception raised while sending or parsing, including one caused by a missing
            // JSON key, is caught below and returned as ErrorNo -1024 with the exception message.
            try
            {
               // Each call builds a new Request object; only domain, session and _cookieContainer
               // are shared with the other methods of the class.
               Request httpRequest = new Request()
               {
                   Domain = domain,
                   Resource = "v2/templateTradeParams/create",
                   Method = Method.POST
               };
               httpRequest.AddParameters("session", session);
               httpRequest.AddParameters("type", type);
               // Every method here assigns this same container object, so all requests draw
               // cookies from one shared store.
               httpRequest.CookieContainer = _cookieContainer;

               Response response = httpRequest.GetResponse();

                // A status of 400 or more ends the call before the body is read, with ErrorNo -1
                // and the code appended to the text, e.g. status 500 gives "请求返回错误500".
                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult<string>(-1, "请求返回错误" + (int)response.Status);
                }

                string messageContent = response.Content;

                // A null or empty body is reported as -1024 here, before JObject.Parse gets a
                // chance to throw on it.
                if (string.IsNullOrEmpty(messageContent))
                {
                    return new QuantizationApiResult<string>(-1024, "返回内容为空");
                }

                QuantizationApiResult<string> result = new QuantizationApiResult<string>();


                JObject messageContentJobject = JObject.Parse(messageContent);

                // The server's error code is read as an integer from "error" and its text from
                // "error_msg"; GetValue yields null for an absent key and Value<T> then throws, so
                // a reply lacking either key ends in the catch.
                result.ErrorNo = messageContentJobject.GetValue("error").Value<int>();
                result.ErrorInfo = messageContentJobject.GetValue("error_msg").Value<string>();
                //如果错误代码小于0说明出现错误,直接返回，在外部解析
                if (result.ErrorNo < 0)
                {
                    return result;
                }

                // The "result" token is turned back into text and parsed again as an object, so a
                // non-object result such as an array throws and is reported as -1024; only its
                // "id" is kept.
                JObject jObjectResult = JObject.Parse(messageContentJobject.GetValue("result").ToString());

                result.Result = jObjectResult.GetValue("id").Value<string>();

                return result;
            }
            catch (Exception e)
            {
                return new QuantizationApiResult<string>(-1024, e.Message);
            }
        }
        #endregion


        /// <summary>
        /// Unlike TemplateTradeParamsInfoCreate, this lookup makes no empty-body check of its own
        /// and leaves all parsing of the reply to parseMessageContent.
        /// </summary>
        public QuantizationApiResult<TemplateStrategyInfo> TemplateStrategyInfoQuery(string strategyId)
        {
            try
            {
               Request httpRequest = new Request()
               {
                   Domain = domain,
                   Resource = "v2/template/query",
                   Method = Method.POST
               };
               httpRequest.AddParameters("session", session);
               httpRequest.AddParameters("strategyId", strategyId);
               httpRequest.CookieContainer = _cookieContainer;

               Response response = httpRequest.GetResponse();

                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult<TemplateStrategyInfo>(-1, "请求返回错误" + (int)response.Status);
                }

                string messageContent = response.Content;

                return parseMessageContent<TemplateStrategyInfo>(messageContent);
            }
            catch (Exception e)
            {
                return new QuantizationApiResult<TemplateStrategyInfo>(-1024, e.Message);
            }
        }

		/// <summary>
        /// 创建回测请求参数
        /// </summary>
        /// <param name="type">交易类型 实盘交易：1，风险测试：2，模拟交易：3</param>
        public QuantizationApiResult TemplateBackTestParamsInfoCreate(string type, string backTestId)
        {
            try
            {
               Request httpRequest = new Request()
               {
                   Domain = domain,
                   Resource = "v2/templateBacktestParams/create",
                   Method = Method.POST
               };
               httpRequest.AddParameters("session", session);
               httpRequest.AddParameters("type", type);
               // The backTestId argument goes out under the key "backtestId", the same key used by
               // the build, terminate, detail, log, delete, rename and export calls.
               httpRequest.AddParameters("backtestId", backTestId);
               httpRequest.CookieContainer = _cookieContainer;

               Response response = httpRequest.GetResponse();

                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult(-1, "请求返回错误" + (int)response.Status);
                }

                string messageContent = response.Content;

                // The reply is passed to parseBoolResult, so this method reports only an error
                // code and text and carries no data back.
                return parseBoolResult(messageContent);
            }
            catch (Exception e)
            {
                return new QuantizationApiResult(-1024, e.Message);
            }
        }
	   /// <summary>
       /// 创建新的回测
       /// </summary>
        public QuantizationApiResult<TemplateBackTestIdInfo> TemplateBackTestBuild(string backTestType, string backTestId, string frequency, string startTime, string endTime, string baseCapital, string code, string strategyId)
        {
            try
            {
               // The caller's eight values are sent together with four fixed ones below; since
               // those four are not parameters, every backtest built here gets the same inOutcash,
               // enableProfile, commission and capitalUseRate values.
               Request httpRequest = new Request()
               {
                   Domain = domain,
                   Resource = "v2/template/create",
                   Method = Method.POST
               };
               httpRequest.AddParameters("session", session);
               httpRequest.AddParameters("backtestType", backTestType);
               httpRequest.AddParameters("backtestId", backTestId);
               httpRequest.AddParameters("frequency", frequency);
               httpRequest.AddParameters("startTime", startTime);
               httpRequest.AddParameters("endTime", endTime);
               httpRequest.AddParameters("baseCapital", baseCapital);               
               httpRequest.AddParameters("code", code);
               httpRequest.AddParameters("strategyId", strategyId);
               httpRequest.AddParameters("inOutcash", "true");
               httpRequest.AddParameters("enableProfile", "0");
               httpRequest.AddParameters("commission", "0.0001");
               httpRequest.AddParameters("capitalUseRate", "1");
               httpRequest.CookieContainer = _cookieContainer;

               Response response = httpRequest.GetResponse();
                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult<TemplateBackTestIdInfo>(-1, "请求返回错误" + (int)response.Status);
                }

                string messageContent = response.Content;

                if (messageContent == null || messageContent == "")
                {
                    return new QuantizationApiResult<TemplateBackTestIdInfo>(-1024, "返回内容为空");
                }

                QuantizationApiResult<TemplateBackTestIdInfo> result = new QuantizationApiResult<TemplateBackTestIdInfo>();

                JObject messageContentJobject = JObject.Parse(messageContent);

                // This endpoint signals failure differently from the create-params call: any
                // "code" other than the string "success" is a failure, the text comes from "error"
                // as a string, and ErrorNo is fixed at -1024.
                if (messageContentJobject.GetValue("code").Value<string>() != "success")
                {
                    result.ErrorNo = -1024;

                    result.ErrorInfo = messageContentJobject.GetValue("error").Value<string>();

                    return result;
                }

                string resultContent = messageContentJobject.GetValue("result").ToString();

                // An empty JSON array as the result is taken as a rejected request and returned as
                // ErrorNo -1 with a message about the time range; the check relies on an empty
                // JArray rendering exactly as "[]".
                if (resultContent == "[]")
                {
                    result.ErrorNo = -1;
                    result.ErrorInfo = "申请回测时时间存在问题";
                    return result;
                }

                // Any other result is deserialized directly into TemplateBackTestIdInfo; by
                // Json.NET defaults, properties with no matching member are ignored.
                result.Result=JsonConvert.DeserializeObject<TemplateBackTestIdInfo>(resultContent);

                return result;
            }
            catch (Exception e)
            {
                return new QuantizationApiResult<TemplateBackTestIdInfo>(-1024, e.Message);
            }
        }
		/// <summary>
        /// 终止回测
        /// </summary>
        public QuantizationApiResult TemplateBackTestTerminate(string backtestId)
        {
           // Unlike the other request methods here, this one has no try/catch, so an exception
           // from building or sending the request reaches the caller instead of becoming -1024.
           Request httpRequest = new Request()
           {
               Domain = domain,
               Resource = "v2/template/terminate",
               Method = Method.POST
           };
           httpRequest.AddParameters("session", session);
           httpRequest.AddParameters("backtestId", backtestId);
           httpRequest.CookieContainer = _cookieContainer;

           Response response = httpRequest.GetResponse();

            // Only the status code decides the outcome, e.g. a 404 gives ErrorNo -1 with
            // "请求返回错误404".
            if ((int)response.Status >= 400)
            {
                return new QuantizationApiResult(-1, "请求返回错误" + (int)response.Status);
            }

            //没有返回，默认认为是成功的。
            return new QuantizationApiResult(0, "");
        }

        /// <summary>
        /// 回测结果具体的数据查询
        /// </summary>
        public QuantizationApiResult<TemplateBackTestDetailInfo> TemplateBackTestDetailQuery(string backtestId, string offset)
        {
            try
            {
               // The result and log queries set TimeOut to 60000 on the Request, while the create,
               // list, delete and rename calls leave it at the Request default.
               Request httpRequest = new Request()
               {
                   Domain = domain,
                   Resource = "v2/template/profit",
                   Method = Method.POST,
                   TimeOut=60000
               };
               httpRequest.AddParameters("session", session);
               httpRequest.AddParameters("backtestId", backtestId);
               // offset is forwarded unchanged as a string; no range or format check is made here.
               httpRequest.AddParameters("offset", offset);
               httpRequest.CookieContainer = _cookieContainer;

               Response response = httpRequest.GetResponse();

                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult<TemplateBackTestDetailInfo>(-1, "请求返回错误" + (int)response.Status);
                }

                return parseMessageContent<TemplateBackTestDetailInfo>(response.Content);
            }
            catch (Exception e)
            {
                return new QuantizationApiResult<TemplateBackTestDetailInfo>(-1024, e.Message);
            }
        }

        /// <summary>
        /// 回测结果具体的数据查询
        /// </summary>
        public QuantizationApiResult<TemplateBackTestDetailInfo> TemplateBackTestDetailQueryNew(string backtestId, string offset)
        {
            try
            {
               // Returns the same TemplateBackTestDetailInfo type as TemplateBackTestDetailQuery,
               // but asks the profitNew resource for it.
               Request httpRequest = new Request()
               {
                   Domain = domain,
                   Resource = "v2/template/profitNew",
                   Method = Method.POST,
                   TimeOut = 60000
               };
               httpRequest.AddParameters("session", session);
               // The value received as backtestId is sent under the key "strategyid", not
               // "backtestId" as in the profit query, so the same string goes out under a
               // different name.
               httpRequest.AddParameters("strategyid", backtestId);
               httpRequest.AddParameters("offset", offset);
               httpRequest.CookieContainer = _cookieContainer;

               Response response = httpRequest.GetResponse();

                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult<TemplateBackTestDetailInfo>(-1, "请求返回错误" + (int)response.Status);
                }

                return parseMessageContent<TemplateBackTestDetailInfo>(response.Content);
            }
            catch (Exception e)
            {
                return new QuantizationApiResult<TemplateBackTestDetailInfo>(-1024, e.Message);
            }
        }

        /// <summary>
        /// 回测结果汇总数据查询
        /// </summary>
        public QuantizationApiResult<TemplateBackTestSummaryInfo> TemplateGetBacktestSummaryQuery(string strategyid)
        {
            try
            {
               Request httpRequest = new Request()
               {
                   Domain = domain,
                   Resource = "v2/template/queryInfo",
                   Method = Method.POST,
                   TimeOut = 60000
               };
               httpRequest.AddParameters("session", session);
               // The summary is requested by strategyid alone, with no offset, and the whole reply
               // is parsed by parseMessageContent.
               httpRequest.AddParameters("strategyid", strategyid);
               httpRequest.CookieContainer = _cookieContainer;

               Response response = httpRequest.GetResponse();

                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult<TemplateBackTestSummaryInfo>(-1, "请求返回错误" + (int)response.Status);
                }

                return parseMessageContent<TemplateBackTestSummaryInfo>(response.Content);
            }
            catch (Exception e)
            {
                return new QuantizationApiResult<TemplateBackTestSummaryInfo>(-1024, e.Message);
            }
        }

        /// <summary>
        /// 获取策略的运行日志
        /// </summary>
        public QuantizationApiResult<BackTestLogInfo> GetStrategyBacktestLog(string logType, string backtestId, string offset)
        {
            try
            {
               Request httpRequest = new Request()
               {
                   Domain = domain,
                   Resource = "v2/template/log",
                   Method = Method.POST,
                   TimeOut = 60000
               };
               httpRequest.AddParameters("session", session);
               httpRequest.AddParameters("backtestId", backtestId);
               // logType, backtestId and offset are forwarded as given; this method does no
               // filtering of the log itself.
               httpRequest.AddParameters("logType", logType);
               httpRequest.AddParameters("offset", offset);
               httpRequest.CookieContainer = _cookieContainer;

               Response response = httpRequest.GetResponse();

                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult<BackTestLogInfo>(-1, "请求返回错误" + (int)response.Status);
                }

                return parseMessageContent<BackTestLogInfo>(response.Content);
            }
            catch (Exception e)
            {
                return new QuantizationApiResult<BackTestLogInfo>(-1024, e.Message);
            }
        }


        /// <summary>
        /// 获取回测列表
        /// </summary>
        public QuantizationApiResult<TemplateBackTestListInfo> TemplateBackTestListQuery(string backtestType, string offset)
        {
            try
            {
               // No TimeOut is set for the list call, so it runs with the Request default unlike
               // the detail, summary and log queries.
               Request httpRequest = new Request()
               {
                   Domain = domain,
                   Resource = "v2/template/list",
                   Method = Method.POST
               };
               httpRequest.AddParameters("session", session);
               httpRequest.AddParameters("backtestType", backtestType);
               httpRequest.AddParameters("offset", offset);

               httpRequest.CookieContainer = _cookieContainer;

               Response response = httpRequest.GetResponse();

                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult<TemplateBackTestListInfo>(-1, "请求返回错误" + (int)response.Status);
                }

                string messageContent = response.Content;

                return parseMessageContent<TemplateBackTestListInfo>(messageContent);
            }
            catch (Exception e)
            {
                return new QuantizationApiResult<TemplateBackTestListInfo>(-1024, e.Message);
            }
        }
		/// <summary>
        /// 模板策略回测删除接口
        /// </summary>
        public QuantizationApiResult TemplateBackTestDelete(string backTestId)
        {
            try
            {
               Request httpRequest = new Request()
               {
                   Domain = domain,
                   Resource = "v2/template/delete",
                   Method = Method.POST
               };

               // Deletion follows the same pattern as the backtest-params call: session plus id,
               // with the reply judged by parseBoolResult.
               httpRequest.AddParameters("session", session);
               httpRequest.AddParameters("backtestId", backTestId);
               httpRequest.CookieContainer = _cookieContainer;

               Response response = httpRequest.GetResponse();

                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult(-1, "请求返回错误" + (int)response.Status);
                }

                string messageContent = response.Content;

                return parseBoolResult(messageContent);
            }
            catch (Exception e)
            {
                return new QuantizationApiResult(-1024, e.Message);
            }
        }
		/// <summary>
        /// 策略回测重命名
        /// </summary>
        public QuantizationApiResult TemplateBackTestReName(string backTestId, string backTestName)
        {
            try
            {
               Request httpRequest = new Request()
               {
                   Domain = domain,
                   Resource = "v2/template/changeName",
                   Method = Method.POST
               };
               httpRequest.AddParameters("session", session);
               httpRequest.AddParameters("backtestId", backTestId);
               // backTestName is sent exactly as passed; no empty or length check is made before
               // the request.
               httpRequest.AddParameters("backtestName", backTestName);
               httpRequest.CookieContainer = _cookieContainer;

               Response response = httpRequest.GetResponse();

                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult(-1, "请求返回错误" + (int)response.Status);
                }

                string messageContent = response.Content;
                return parseBoolResult(messageContent);
            }
            catch (Exception e)
            {
                return new QuantizationApiResult(-1024, e.Message);
            }
        }

        /// <summary>
        /// 回测记录导出
        /// </summary>
        public void TemplateBackTestExport(string backTestId, string fileSavePath, out string errorInfo)
        {
            // Errors are returned through errorInfo rather than a result object: it is empty on
            // success and holds a message otherwise.
            try
            {
                // The URL is assembled by hand because this method uses WebClient instead of
                // Request; TrimEnd strips every trailing slash from domain, so a domain ending in
                // "/" or "//" still yields exactly one slash before v2.
                string url = String.Format("{0}/v2/template/backtestHtmlExport", domain.TrimEnd(new char[] { '/' }));
                using (WebClient MyWebClient = new WebClient())
                {
                // WebClient has no CookieContainer property, so the cookies from the shared
                // container are copied into a single Cookie header as name=value pairs joined by
                // ";", e.g. cookies a=1 and b=2 become "a=1;b=2".
                List<Cookie> cookieList = GetAllCookies(_cookieContainer);
                MyWebClient.Headers.Add(HttpRequestHeader.Cookie, string.Join(";", cookieList.Select(m => m.Name + "=" + m.Value)));

                NameValueCollection myNameValueCollection = new NameValueCollection();

                // The same session value that the Request-based methods send is posted here as
                // form data along with the backtest id.
                myNameValueCollection.Add("session", session);
                myNameValueCollection.Add("backtestId", backTestId);

                // UploadValues posts the collection form-encoded and returns the whole body as
                // bytes; a 4xx or 5xx status makes WebClient throw, and the catch turns that into
                // errorInfo.
                byte[] responseArray = MyWebClient.UploadValues(url, myNameValueCollection);
                // The UTF-8 text is used only for the failure probe; the original bytes, not this
                // string, are what gets saved.
                string responseContent = Encoding.UTF8.GetString(responseArray);

                // Any body whose decoded text contains the substring "error" is treated as a
                // failure reply and parsed with parseBoolResult, and in that case no file is
                // written.
                if (responseContent.Contains("error"))//失败时
                {
                    QuantizationApiResult result = parseBoolResult(responseContent);
                    errorInfo = string.Format("导出失败，错误码:{0},提示信息:{1}", result.ErrorNo, result.ErrorInfo);
                }
                else
                {
                    // Fallback name used when the response has no Content-Disposition header or no
                    // usable filename in it.
                    string downFileName = "backtestExport.zip";
                    string fileInfo = MyWebClient.ResponseHeaders["Content-Disposition"];
                    if (!string.IsNullOrEmpty(fileInfo))
                    {
                        // The header is split on ";" and the first trimmed part starting with
                        // filename= is used, e.g. attachment; filename="bt 1.zip" yields the part
                        // filename="bt 1.zip", from which the prefix and surrounding quotes are
                        // removed to give bt 1.zip.
                        foreach (string fileParam in fileInfo.Split(';'))
                        {
                            if (fileParam.Trim().StartsWith("filename="))
                            {
                                // Path.GetFileName keeps only the last path segment, so a header
                                // value of ../x/report.zip becomes report.zip; an empty result or
                                // a bare "." or ".." leaves the fallback name in place.
                                string headerFileName = Path.GetFileName(fileParam.Trim().Substring("filename=".Length).Trim().Trim('"'));
                                if (!string.IsNullOrEmpty(headerFileName) && headerFileName != "." && headerFileName != "..")
                                {
                                    downFileName = headerFileName;
                                }
                                // The loop stops at the first filename= part even when its value
                                // was rejected, and a filename*= part never matches the prefix
                                // check at all.
                                break;
                            }
                        }

                    }
                    // fileSavePath is treated as a directory and joined with a backslash, e.g.
                    // C:\data and report.zip give C:\data\report.zip; WriteAllBytes overwrites an
                    // existing file and throws if the directory is missing, which the catch
                    // reports.
                    File.WriteAllBytes(String.Format(@"{0}\{1}", fileSavePath, downFileName), responseArray);
                    errorInfo = String.Empty;
                }
                }
            }
            catch (Exception e)
            {
                // Network, HTTP-status, parsing and disk errors all end here, so errorInfo is set
                // on every path out of the method.
                errorInfo = e.Message;
            }
        }

        #region 个股融资接口
        /// <summary>
        /// 交易登录
        /// </summary>
        public QuantizationApiResult LoginRZRQ(string username, string password, string isSignAppropriateness)
        {
            try
            {
               // This login posts username and password with no session parameter, unlike every
               // other call in this class, but it still uses the shared _cookieContainer.
               Request httpRequest = new Request()
               {
                   Domain = domain,
                   Resource = "v2/rzrqmodule/login",
                   Method = Method.POST
               };

               httpRequest.AddParameters("username", username);
               httpRequest.AddParameters("password", password);
               // isSignAppropriateness is forwarded as a string with no local validation.
               httpRequest.AddParameters("isSignAppropriateness", isSignAppropriateness);
               httpRequest.CookieContainer = _cookieContainer;

               Response response = httpRequest.GetResponse();

                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult(-1, "请求返回错误" + (int)response.Status);
                }

                string messageContent = response.Content;

                // This empty-body check matches the one in TemplateTradeParamsInfoCreate and
                // returns -1024 before parseBoolResult sees the body.
                if (messageContent == null || messageContent == "")
                {
                    return new QuantizationApiResult(-1024, "返回内容为空");
                }

                return parseBoolResult(messageContent);
            }
            catch (Exception e)
            {
                return new QuantizationApiResult(-1024, e.Message);
            }


        } 
        #endregion
    }
}
