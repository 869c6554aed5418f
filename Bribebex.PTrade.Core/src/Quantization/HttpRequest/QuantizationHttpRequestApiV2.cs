using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core.Quantization.Models;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using Bribebex.WPF.Core;
using Bribebex.Core;
using Newtonsoft.Json;
using Bribebex.TradeApi;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Windows;


namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    /// <summary>
    /// The only state kept between calls is the three session fields and the cached hold-query
    /// result. Every public method runs synchronously and returns only after the server answers or
    /// the call fails.
    /// </summary>
    public class QuantizationHttpRequestApiV2 : IHttpRequestApi
    {
        #region 资源路径

        /// <summary>
        /// Each path is assigned to Request.Resource next to Domain = server, or appended to the
        /// trimmed server address for WebClient. Some paths start with /query_server and some do
        /// not, so each must stay exactly as written.
        /// </summary>
        private const string QueryTradeInfosResource = "/query_server/ptrade/trades";
        private const string ModifyTradeNameResource = "/query_server/services/trade/modify";
        private const string QueryStrategyInfosResource = "/query_server/api/strategy/list";

        /// <summary>
        /// AddTrade and StrategyMallAddTrade both use this path. They send different parameter sets
        /// but read the same status, backtestId and message reply fields.
        /// </summary>
        private const string AddTradeResource = "/services/trade/add";
        private const string DeleteTradeResource = "/api/trade/delete";
        private const string StartTradeResource = "/trade/start";
        private const string PauseTradeResource = "/trade/pause";
        private const string StopTradeResource = "/trade/stop";

        /// <summary>
        /// The live trade log is read as JSON through Request. QueryHistoryTradeLogResource below
        /// returns history as raw bytes through WebClient instead.
        /// </summary>
        private const string QueryTradeLogResource = "/query_server/trade/log/get";
        /// <summary>
        /// QueryTradePosition, QueryTradeFuturePosition and QueryTradeOptionPosition share this
        /// path. Only the option query adds business_type=option, and each reads data into its own
        /// model type.
        /// </summary>
        private const string QueryTradePositionResource = "/position/detail";
        /// <summary>
        /// Three entrust queries share this path. The future and option variants send the same date
        /// as both date_start and date_end and send no qry_type.
        /// </summary>
        private const string QueryTradeEntrustResource = "/order/detail";
        private const string QueryTradeResultResource = "/query_server/trade/backtest/result";
        private const string QueryTradeStatResource = "/query_server/trade/all/stat";
        private const string QueryTradeUnitResource = "/services/pbox/identify";

        private const string CancelTradeEntrustResource = "/services/order/cancel";

        private const string StartExStrategyResource = "/qt_server/ex_strategy/start";
        private const string StopExStrategyResource = "/qt_server/ex_strategy/stop";
        private const string DeleteExStrategyResource = "/qt_server/ex_strategy/delete";

        private const string UpLoadStrategyFileResource = "/query_server/uploadusercode";

        private const string OtherLoginResource = "/services/new_login";
        private const string RZRQLoginResource = "/services/rzrq/login";
        private const string StopUserDockerResource = "/services/userdockerstop";

        /// <summary>
        /// The fund and hold queries post to the same path. TemplateQueryAccountFund sends type=MA
        /// and TemplateQueryAccountHold sends type=MA_SELL, and that parameter is the only thing
        /// that tells the two requests apart.
        /// </summary>
        private const string TemplateAccountFundQueryResource = "/services/trade/account/qry";
        private const string TemplateAccountHoldQueryResource = "/services/trade/account/qry";

        private const string TemplateQuickTradeEntrustResource = "/services/sellall";

        private const string QueryHistoryTradeLogResource = "/query_server/trade/log/historyget";

        private const string QueryTradeListResource = "/query_server/ptrade/trade/getlist";
        private const string QueryTradeStrategyResource = "/query_server/ptrade/trade/getstrategy";


        /// <summary>
        /// Add, delete, query and modify of template params each have one path that many methods
        /// share. The type, module and qry_type parameters pick what is stored or returned, and the
        /// query methods wrap the returned data under different JSON keys.
        /// </summary>
        private const string TemplateParamsAddResource = "/query_server/services/template/params/add";
        private const string TemplateParamsDeleteResource = "/query_server/services/template/params/del";
        private const string TemplateParamsQueryResource = "/query_server/services/template/params/qry";
        private const string TemplateParamsModifyResource = "/query_server/services/template/params/modify";

        private const string TemplateTradeParamsInfoCreateResource = "/query_server/services/trade/create_trade_params_info";
        private const string TemplateStrategyAddResource = "/query_server/services/strategy/add";
        private const string TemplateTradeStatusQueryResource = "/query_server/services/trade/status/qry";

        private const string TemplateStrategyInfoQueryResource = "/query_server/services/backtest/query_strategy_info";
        private const string TemplateBackTestParamsInfoCreateResource = "/query_server/services/backtest/creat_backtest_params_info";
        private const string TemplateBackTestBuildResource = "/services/backtest/build";
        private const string TemplateBackTestDetailQueryResource = "/query_server/hgsvr/strategybacktestqry";
        /// <summary>
        /// The New detail path takes strategy_id where the older path takes backtest_id, although
        /// both are fed from the same backtestId argument.
        /// </summary>
        private const string TemplateBackTestDetailQueryResourceNew = "/query_server/clsc/backtest/get_backtest_detail_info";
        private const string TemplateGetBackTestSummaryQueryResource = "/query_server/clsc/backtest/get_backtest_summary_info";
        private const string TemplateBackTestListQueryResource = "/query_server/services/backtest/getcustombacktestinfoqry";
        private const string TemplateBackTestTerminateResource = "/services/backtest/terminate";
        private const string TemplateBackTestLogGetResource = "/query_server/hgsvr/getbacktestlog";
        private const string TemplateBackTestDeleteResource = "/query_server/hgsvr/strategybacktestdel";
        private const string TemplateBackTestReNameResource = "/query_server/services/backtest/custombacktestinfomodify";
        private const string TemplateBackTestExportResource = "/query_server/downloadwizardcode";

        /// <summary>
        /// UpLoadSearchFile (a file upload) and GetUpLoadStrategySetting (model=query, no file)
        /// both use this path.
        /// </summary>
        private const string QueryFileUploadResource = "/query_server/services/file_upload/qry";
        private const string GetClientConfigResource = "/query_server/services/clientconfig/get";

        private const string UploadStrategyParamsConfigFileResource = "/services/upload/strategy_params_config_file";
        private const string UploadTradeParamsConfigFileResource = "/services/upload/trade_params_config_file";
        private const string DownloadParamsConfigFileResource = "/services/download/params_config_file";

        private const string FinanceAnalysisInfoQueryResource = "/query_server/services/fundament_info/qry";

        private const string QuantizationServerTimeQueryResource = "/query_server/services/currenttimeqry";

        /// <summary>
        /// StartDocker sends the id as user, while StopDocker and CheckDocker send it as user_id.
        /// </summary>
        private const string StartDockerResource = "/hub/startdocker";
        private const string StopDockerResource = "/stop_docker";
        private const string CheckDockerResource = "/check_docker";

        /// <summary>
        /// Like the ex_strategy start, stop and delete paths, these two take a serialized JSON
        /// object assigned to Request.Body instead of AddParameters form fields.
        /// </summary>
        private const string QueryExStrategyProvidersResource = "/qt_server/ex_strategy/providers";
        private const string QueryExStrategyLogsResource = "/qt_server/ex_strategy/logs";
        #endregion

        /// <summary>
        /// Error number for replies that are empty or cannot be parsed, also used by some methods
        /// for exceptions. It stays distinct from the -1 that many HTTP-status failures use, so
        /// callers can tell a bad body from a bad status.
        /// </summary>
        private const int ERROR_PARSE_EXCEPTION = -1024;
        /// <summary>
        /// Any status of 400 or more is treated as failure before the body is read, so 404 and 500
        /// both stop processing while 2xx and 3xx go on to body parsing. OpenEnvironment uses its
        /// own limit of 500 instead.
        /// </summary>
        private const int HTTP_ERROR_STATUS_THRESHOLD = 400;
        /// <summary>
        /// An error_no of 2 stops ParseResult&lt;T&gt;(string), QueryStrategyProvidersInfo and
        /// ParseStrategyLogsResponse before data is read, just like a negative error_no.
        /// ParseResult&lt;T&gt;(Response) and ParseJson give it no special treatment and go on to
        /// read data.
        /// </summary>
        private const int ERROR_CODE_NEED_RETRY = 2;

        /// <summary>
        /// Config key read through global.SystemConfig.GetItem in each template method that sends
        /// zalbelix_version.
        /// </summary>
        private const string ZALBELIX_VERSION_PATH = "System/Quantization/ZALBELIXVersion";
        /// <summary>
        /// Setting read with SettingService.Read&lt;bool&gt; in OtherLogin. When true, username and
        /// password are passed through SM34Helper.Encrypt and encrypt_type is 2. When false, they
        /// are sent as given with encrypt_type 0.
        /// </summary>
        private const string IS_ENABLE_SM34_ENCRYPT = "System/Quantization/IsEnableSM34Encrypt";
        /// <summary>
        /// Setting whose string value is passed, together with the nodeType argument, to
        /// TradeHelper.GetUserDefinedOpEntrustWay in OtherLogin to decide whether op_entrust_way is
        /// sent.
        /// </summary>
        private const string QT_LOGIN_OP_ENTRUST_WAY = "System/Quantization/QTLoginOpEntrustWay";
        /// <summary>
        /// Key passed to SM34Helper.Encrypt for both username and password when OtherLogin has
        /// encryption turned on.
        /// </summary>
        private const string SM34_ENCRYPT_KEY = "YOUR_SM34_KEY_HERE";

        #region member variables
        /// <summary>
        /// Last successful result of TemplateQueryAccountHold, returned without a request when that
        /// method is called with bQuery false. Only a later successful query replaces it; a failed
        /// query never clears it.
        /// </summary>
        private QuantizationApiResult<TemplateAccountHoldInfos> templateAccountHoldInfo = null;
        #endregion

        #region get the cookie from cookie container
        /// <summary>
        /// get the cookie from cookie container
        /// </summary>
        /// <param name="container">the cookie container you want to parse</param>
        /// <returns></returns>
        private List<Cookie> GetAllCookies(System.Net.CookieContainer container)
        {
            // Collects every cookie for every domain in the container by reading its private
            // storage through reflection. WebClient is never given svrContainer, so the callers
            // join this list into a Cookie header by hand.
            List<Cookie> cookieList = new List<Cookie>();

            //get the container.m_domainTable (Hashtable)
            //use reflection to get the privite member
            System.Collections.Hashtable table = (System.Collections.Hashtable)container.GetType().InvokeMember("m_domainTable",
                System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.GetField |
                System.Reflection.BindingFlags.Instance,
                null,
                container,
                new object[] { });

            // m_domainTable maps each domain key to a per-domain object, and only the values are
            // walked. If the runtime's CookieContainer lacks a field with this name, InvokeMember
            // throws and the caller's catch reports the failure.
            foreach (var key in table.Values)
            {
                // Each per-domain object keeps its cookies in a private SortedList named m_list,
                // keyed by path, whose values are CookieCollection instances. The name must match
                // the runtime's internal layout just as m_domainTable must.
                System.Collections.SortedList subContainerList = (System.Collections.SortedList)key.GetType().InvokeMember("m_list", System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.GetField |
                    System.Reflection.BindingFlags.Instance,
                    null,
                    key,
                    new object[] { });

                // Every cookie from every path of every domain goes into one flat list, and
                // cookies with the same name under different domains or paths are all kept, so the
                // header built from them may repeat a name.
                foreach (var cookies in subContainerList.Values)
                {
                    foreach (Cookie cookie in (CookieCollection)cookies)
                    {
                        cookieList.Add(cookie);
                    }
                }
            }

            // An empty container gives an empty list, which string.Join turns into an empty Cookie
            // header value.
            return cookieList;
        }
        #endregion
        #region 常量

        /// <summary>
        /// Base address used as Domain for each Request and as the prefix of WebClient URLs. It
        /// starts from QuantizationStatic.Server and is replaced on a successful non-backtest
        /// re-login.
        /// </summary>
        private string server = QuantizationStatic.Server;
        /// <summary>
        /// Session cookies attached to each request. The re-login and local-login handlers replace
        /// the reference, so requests built afterwards carry the new session while a Request
        /// already built keeps the container it was given.
        /// </summary>
        private CookieContainer svrContainer = QuantizationStatic.SvrContainer;
        /// <summary>
        /// User id sent as user_id, or placed into a path, by many requests. It is read once from
        /// QuantizationStatic when the instance is created, and neither event handler changes it.
        /// </summary>
        private string UserName = QuantizationStatic.UserName;

        #endregion


        /// <summary>
        ///  构造函数
        /// </summary>
        public QuantizationHttpRequestApiV2()
        {
            // 监听重登录消息
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationReLoginMessage>>().Subscribe((msg) =>
            {
                // Only a successful re-login that is not for backtesting swaps the server and the
                // cookie container. A failed re-login or a backtest re-login leaves the current
                // session in place.
                if (msg.IsBackTest == false && msg.IsSucceed)
                {
                    Global global = (Global)IoC.Get<IGlobal>();
                    // The cast to Global assumes the IoC container returns that concrete type. Any
                    // other IGlobal implementation makes this handler throw.
                    this.server = global.QuantizationContext.Server;
                    this.svrContainer = global.QuantizationContext.CookieContainer;
                }
            });

            // 监听登录还是注销消息
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantLocalLoginMessage>>().Subscribe((msg) =>
            {
                // A login message switches only the cookie container, to the local one, and leaves
                // server as it was. A logout message, with IsLogin false, changes nothing here.
                if (msg.IsLogin)
                {
                    Global global = (Global)IoC.Get<IGlobal>();
                    // LocalCookieContainer stands in for svrContainer in every later request until
                    // a re-login message sets QuantizationContext.CookieContainer again.
                    this.svrContainer = global.QuantizationContext.LocalCookieContainer;
                }
            });
        }

        #region 解析服务端返回的字符串，公共函数

        /// <summary>
        /// Reads only error_no and error_info, for calls whose payload is not needed. Example:
        /// {"error_no":0,"error_info":"ok"} gives ErrorNo 0 and ErrorInfo "ok", while non-JSON text
        /// gives ERROR_PARSE_EXCEPTION with the parser's message.
        /// </summary>
        private QuantizationApiResult ParseResult(string content)
        {
            // Null and empty content are rejected before parsing. Whitespace-only text passes this
            // check and then fails inside JObject.Parse, which the catch reports.
            if (content == null || content == "")
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "服务端返回空");
            }

            QuantizationApiResult quantizationApiResult = new QuantizationApiResult();

            try
            {
                // A missing error_no makes GetValue return null, and the Value<int> read then
                // throws. So a reply without that field ends in the catch with
                // ERROR_PARSE_EXCEPTION instead of a default 0.
                JObject jsonObj = JObject.Parse(content);
                quantizationApiResult.ErrorNo = jsonObj.GetValue("error_no").Value<int>();
                quantizationApiResult.ErrorInfo = jsonObj.GetValue("error_info").Value<string>();

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Parser for replies that report a state string instead of error_no. Example:
        /// {"state":"success"} gives Status success with Message left null, while {"state":"busy"}
        /// gives Status busy with Message busy.
        /// </summary>
        private QuantizationApiResultEx ParseResultEx(string content)
        {
            if (content == null || content == "")
            {
                return new QuantizationApiResultEx("failed", "服务端返回空");
            }

            QuantizationApiResultEx quantizationApiResult = new QuantizationApiResultEx();

            try
            {
                JObject jsonObj = JObject.Parse(content);
                // The key read here is state. AddTrade and StrategyMallAddTrade read status
                // instead, so they parse their replies inline rather than calling this method.
                quantizationApiResult.Status = jsonObj.GetValue("state").Value<string>();
                if (quantizationApiResult.Status != "success")
                {
                    quantizationApiResult.Message = quantizationApiResult.Status;
                }


                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResultEx("failed", ex.Message);
            }
        }

        /// <summary>
        /// Response overload that checks the HTTP status before the content, so a caller can hand
        /// it the raw Response. A 500 reply gives ErrorNo -1 with the text HTTP错误-500, and the body
        /// is never read.
        /// </summary>
        private QuantizationApiResult ParseResult(Response response)
        {
            int statusCode = (int)response.Status;
            if(statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
            {
                return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
            }

            // From here on the steps match ParseResult(string): an empty check, then error_no and
            // error_info, with any exception turned into ERROR_PARSE_EXCEPTION.
            var content = response.Content;
            if (content == null || content == "")
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "应答结果为空");
            }

            QuantizationApiResult quantizationApiResult = new QuantizationApiResult();

            try
            {
                JObject jsonObj = JObject.Parse(content);
                quantizationApiResult.ErrorNo = jsonObj.GetValue("error_no").Value<int>();
                quantizationApiResult.ErrorInfo = jsonObj.GetValue("error_info").Value<string>();

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }


        /// <summary>
        /// Generic parser that also reads data into T. The steps are an empty check, the error
        /// fields, an early return, and then data. Example: error_no 0 with data [] gives ErrorNo
        /// -1 but keeps the server's error_info, while error_no 0 with data {"a":1} deserializes
        /// that object into Result.
        /// </summary>
        private QuantizationApiResult<T> ParseResult<T>(string content)
        {
            if (content == null || content == "")
            {
                return new QuantizationApiResult<T>(ERROR_PARSE_EXCEPTION, "服务端返回空");
            }

            QuantizationApiResult<T> quantizationApiResult = new QuantizationApiResult<T>();

            try
            {
                JObject jsonObj = JObject.Parse(content);
                quantizationApiResult.ErrorNo = jsonObj.GetValue("error_no").Value<int>();
                quantizationApiResult.ErrorInfo = jsonObj.GetValue("error_info").Value<string>();

                // "data" is read only after the error check, so an error reply without a data
                // field keeps its own error_no.
                if (quantizationApiResult.ErrorNo < 0 || quantizationApiResult.ErrorNo == ERROR_CODE_NEED_RETRY)
                {
                    return quantizationApiResult;
                }

                // A reply with no data field makes GetValue return null and ToString throw, and
                // the catch reports that as ERROR_PARSE_EXCEPTION. Positive error_no values other
                // than 2 still go on to read data.
                string jsonResult = jsonObj.GetValue("data").ToString();
                // ToString of an empty JArray or JObject gives exactly [] or {}. So both an empty
                // list and an empty object count as no result and set ErrorNo -1.
                if (jsonResult == "[]" || jsonResult == "{}")
                {
                    quantizationApiResult.ErrorNo = -1;
                }
                else
                {
                    quantizationApiResult.Result = JsonConvert.DeserializeObject<T>(jsonResult);
                }

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<T>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Response overload of the generic parser. Unlike the string overload, an error_no of 2 is
        /// not an early return, only [] (not {}) counts as empty, and the empty case also sets
        /// ErrorInfo to 应答结果为空.
        /// </summary>
        private QuantizationApiResult<T> ParseResult<T>(Response response)
        {
            int statusCode = (int)response.Status;
            if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
            {
                return new QuantizationApiResult<T>(-1, "HTTP错误-" + statusCode);
            }

            var content = response.Content;
            if (content == null || content == "")
            {
                return new QuantizationApiResult<T>(ERROR_PARSE_EXCEPTION, "应答结果为空");
            }

            QuantizationApiResult<T> quantizationApiResult = new QuantizationApiResult<T>();

            try
            {
                JObject jsonObj = JObject.Parse(content);
                quantizationApiResult.ErrorNo = jsonObj.GetValue("error_no").Value<int>();
                quantizationApiResult.ErrorInfo = jsonObj.GetValue("error_info").Value<string>();

                if (quantizationApiResult.ErrorNo < 0)
                {
                    return quantizationApiResult;
                }

                string jsonResult = jsonObj.GetValue("data").ToString();
                // Example: error_no 0 with data {} is deserialized into T here, while the string
                // overload would return ErrorNo -1 for the same reply.
                if (jsonResult == "[]")
                {
                    quantizationApiResult.ErrorNo = -1;
                    quantizationApiResult.ErrorInfo = "应答结果为空";
                }
                else
                {
                    quantizationApiResult.Result = JsonConvert.DeserializeObject<T>(jsonResult);
                }

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<T>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Returns data as raw JSON text instead of a model, for callers that keep the payload as a
        /// string. Example: data {"k":[1]} becomes the indented text of that object. There is no
        /// empty check, so data [] comes back as "[]" with the reply's error_no.
        /// </summary>
        private QuantizationApiResult<string> ParseJson(Response response)
        {
            int statusCode = (int)response.Status;
            if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
            {
                return new QuantizationApiResult<string>(-1, "HTTP错误-" + statusCode);
            }

            var content = response.Content;
            if (content == null || content == "")
            {
                return new QuantizationApiResult<string>(ERROR_PARSE_EXCEPTION, "服务端返回空");
            }

            QuantizationApiResult<string> quantizationApiResult = new QuantizationApiResult<string>();

            try
            {
                JObject jsonObj = JObject.Parse(content);
                quantizationApiResult.ErrorNo = jsonObj.GetValue("error_no").Value<int>();
                quantizationApiResult.ErrorInfo = jsonObj.GetValue("error_info").Value<string>();

                if (quantizationApiResult.ErrorNo < 0)
                {
                    return quantizationApiResult;
                }

                // A missing data field throws at ToString and ends in the catch. Positive error_no
                // values, including 2, still return the data text.
                quantizationApiResult.Result = jsonObj.GetValue("data").ToString();
                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<string>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }
     #endregion
     #region 实现IHttpRequestApi接口

     /// <summary>
     /// 查询策略交易列表
     /// </summary>
     /// <param name="strategyType"></param>
     /// <returns></returns>
        public QuantizationApiResult<QuantizationTradeListInfo> QueryTradeInfos(string strategyType = "")
        {
            // Posts user_id, plus strategy_type only when it is non-empty. HTTP failures here use
            // ERROR_PARSE_EXCEPTION rather than -1. The body goes through ParseResult<T>(string),
            // so a negative error_no, an error_no of 2 and an empty data list all come back as
            // errors.
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = QueryTradeInfosResource,
                    Method = Method.POST
                };

                request.CookieContainer = svrContainer;
                request.AddParameters("user_id", UserName);
                if(!string.IsNullOrEmpty(strategyType))
                {
                    request.AddParameters("strategy_type", strategyType);
                }

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    // The status text here is 服务器返回状态码 followed by the number, for example
                    // 服务器返回状态码：502, unlike the HTTP错误- text used by the parse helpers.
                    return new QuantizationApiResult<QuantizationTradeListInfo>(ERROR_PARSE_EXCEPTION, "服务器返回状态码：" + statusCode);
                }

                string result = response.Content;
                // ParseResult<T>(string) does its own empty check, so null or empty Content gives
                // ERROR_PARSE_EXCEPTION with 服务端返回空.
                return ParseResult<QuantizationTradeListInfo>(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeListInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 查询策略交易列表
        /// </summary>
        /// <param name="strategyType"></param>
        /// <returns></returns>
        public QuantizationApiResult<QuantizationTradeListInfo> QueryTradeInfosEx(string strategyType = "")
        {
            // Sends the same parameters as QueryTradeInfos to a different path, and passes the raw
            // Response to ParseResult<T>(Response), which does its own status check. There is no
            // catch, so an exception from GetResponse reaches the caller.
            Request request = new Request()
            {
                Domain = server,
                Resource = QueryTradeListResource,
                Method = Method.POST
            };


            request.CookieContainer = svrContainer;
            request.AddParameters("user_id", UserName);
            if (!string.IsNullOrEmpty(strategyType))
            {
                request.AddParameters("strategy_type", strategyType);
            }

           

            //发起请求
            Response response = request.GetResponse();

            return ParseResult<QuantizationTradeListInfo>(response);
        }

        /// <summary>
        /// Posts user_id, strategy_provider_id and trade_id, then reads data into StrategyInfo
        /// through ParseResult&lt;T&gt;(Response). As in QueryTradeInfosEx, there is no catch
        /// around GetResponse.
        /// </summary>
        public QuantizationApiResult<StrategyInfo> QueryTradeStrategyByTradeId(string tradeId,string strategyProviderId)
        {
            Request request = new Request()
            {
                Domain = server,
                Resource = QueryTradeStrategyResource,
                Method = Method.POST
            };

            request.AddParameters("user_id", UserName);
            request.AddParameters("strategy_provider_id", strategyProviderId);
            request.AddParameters("trade_id", tradeId);
           
            request.CookieContainer = svrContainer;
            Response response = request.GetResponse();
           

            return ParseResult<StrategyInfo>(response);
        }

        /// <summary>
        /// 修改交易策略名称
        /// </summary>
        /// <param name="id"></param>
        /// <param name="newName"></param>
        /// <param name="strategyProviderId"></param>
        /// <returns></returns>
        public QuantizationApiResultEx ModifyTradeName(string id, string newName, string strategyProviderId)
        {
            // Maps an error_no-style reply onto QuantizationApiResultEx. error_no 0 becomes Status
            // success and any other value becomes failed, and error_info is always copied into
            // Message. Example: {"error_no":-3,"error_info":"x"} gives failed with Message x.
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = ModifyTradeNameResource,
                    Method = Method.POST,
                    CookieContainer = svrContainer,
                };

                request.AddParameters("user_id", UserName);
                request.AddParameters("strategy_provider_id", strategyProviderId);
                request.AddParameters("id", id);
                request.AddParameters("name", newName);

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResultEx("failed", "服务器返回状态码：" + statusCode);
                }


                string result = response.Content;
                if (string.IsNullOrEmpty(result))
                {
                    // The empty-content message includes the resource path, so the text shows
                    // which call got no body.
                    return new QuantizationApiResultEx("failed", "返回结果为空：" + ModifyTradeNameResource);
                }

                QuantizationApiResultEx quantizationApiResultEx = new QuantizationApiResultEx();
                JObject jsonObj = JObject.Parse(result);

                // A missing error_no or error_info throws here, and the catch turns that into
                // failed with the exception message.
                int error_no = jsonObj.GetValue("error_no").Value<int>();
                string error_info = jsonObj.GetValue("error_info").Value<string>();

                if (error_no == 0)
                {
                    quantizationApiResultEx.Status = "success";
                }
                else
                {
                    quantizationApiResultEx.Status = "failed";
                }

                quantizationApiResultEx.Message = error_info;

                return quantizationApiResultEx;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResultEx("failed", ex.Message);
            }
        }

        /// <summary>
        /// 查询策略信息列表
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public QuantizationApiResult<QuantizationStrategyInfo> QueryStrategyInfos(string userId)
        {
            // Queries strategies for the userId argument, not the UserName field. error_no is
            // never read: whatever data holds is wrapped, deserialized and reported with ErrorNo
            // 0.
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = QueryStrategyInfosResource,
                    Method = Method.POST
                };

                request.AddParameters("user_id", userId);
                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<QuantizationStrategyInfo>(ERROR_PARSE_EXCEPTION, "服务器返回状态码：" + statusCode);
                }



                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult<QuantizationStrategyInfo>(ERROR_PARSE_EXCEPTION, "Web Request error：" + QueryStrategyInfosResource);
                }

                QuantizationApiResult<QuantizationStrategyInfo> quantizationApiResult = new QuantizationApiResult<QuantizationStrategyInfo>();
                JObject jsonObj = JObject.Parse(result);
                // data is expected to be a bare array. Wrapping it as {"custom_strategy_list":
                // [...]} lets it fill the list property of QuantizationStrategyInfo; for example
                // data [{...},{...}] gives a custom_strategy_list of two entries.
                string jsonResult = jsonObj.GetValue("data").ToString();

                //服务端返回的策略信息格式不正常，需要自己加一下
                jsonResult = "{\r\n" +
                                "  \"custom_strategy_list\": " + jsonResult +
                            "}";

                // A missing data field has already thrown at ToString and been caught. Past that
                // point the call counts as success even if the server set a non-zero error_no.
                quantizationApiResult.ErrorNo = 0;
                quantizationApiResult.Result = JsonConvert.DeserializeObject<QuantizationStrategyInfo>(jsonResult);

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationStrategyInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 新建交易
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="id"></param>
        /// <param name="businessType"></param>
        /// <param name="frequency"></param>
        /// <param name="stockTradeUnit"></param>
        /// <param name="futureTradeUnit"></param>
        /// <param name="businessMode"></param>
        /// <param name="tradeId"></param>
        /// <param name="isRebuild"></param>
        /// <param name="isDeleteTradeData"></param>
        /// <param name="restartTime"></param>
        /// <returns></returns>
        public QuantizationApiResultEx AddTrade(string name, string type, string id, string businessType, string frequency, string stockTradeUnit, string futureTradeUnit, string businessMode, string tradeId = null, string isRebuild = "0", string isDeleteTradeData = "0", string restartTime = null)
        {
            // Creates a trade from a backtest content id. Which trade-unit parameters go out
            // depends on the arguments: with both non-null, stock_trade_unit and future_trade_unit
            // are sent; with only one non-null, it is sent as trade_unit; with neither, none is
            // sent. Example: stockTradeUnit A with futureTradeUnit null sends trade_unit=A.
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = AddTradeResource,
                    Method = Method.POST
                };

                request.AddParameters("user_id", UserName);
                if (stockTradeUnit != null && futureTradeUnit != null)
                {
                    //监控交易单元列表
                    request.AddParameters("stock_trade_unit", stockTradeUnit);
                    request.AddParameters("future_trade_unit", futureTradeUnit);
                }
                else if (stockTradeUnit != null)
                {
                    request.AddParameters("trade_unit", stockTradeUnit);
                }
                else if(futureTradeUnit != null)
                {
                    request.AddParameters("trade_unit", futureTradeUnit);
                }

                // name, type and trade_id are added only when non-null, so an omitted argument
                // leaves that field out of the request entirely instead of sending it empty.
                if (name != null)
                {
                    request.AddParameters("name", name);
                }
                if (type != null)
                {
                    request.AddParameters("type", type);
                }
                // backtestContentId, business_type, business_mode and frequency are added
                // unconditionally, whatever their values.
                request.AddParameters("backtestContentId", id);
                request.AddParameters("business_type", businessType);
                request.AddParameters("business_mode", businessMode);
                request.AddParameters("frequency", frequency);
                if (tradeId != null)
                {
                    request.AddParameters("trade_id", tradeId);
                }
                // is_rebuild is always sent. rebuild_time and rebuild_delete_persist follow only
                // when it equals "1", so with the default "0" the restartTime and
                // isDeleteTradeData arguments are ignored.
                request.AddParameters("is_rebuild", isRebuild);
                if (isRebuild == "1")
                {
                    request.AddParameters("rebuild_time", restartTime);
                    request.AddParameters("rebuild_delete_persist", isDeleteTradeData);
                }
                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResultEx("failed", "服务器返回状态码：" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResultEx("failed", "Web Request error：" + AddTradeResource);
                }

                QuantizationApiResultEx quantizationApiResultEx = new QuantizationApiResultEx();
                JObject jsonObj = JObject.Parse(result);

                // This reply uses status, not state or error_no. On success, Message carries the
                // new backtestId; otherwise it carries the server's message. A missing key on
                // either branch throws and ends in the catch as failed.
                quantizationApiResultEx.Status = jsonObj.GetValue("status").Value<string>();
                if (quantizationApiResultEx.Status == "success")
                {
                    quantizationApiResultEx.Message = jsonObj.GetValue("backtestId").Value<string>();
                }
                else
                {
                    quantizationApiResultEx.Message = jsonObj.GetValue("message").Value<string>();
                }
                return quantizationApiResultEx;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResultEx("failed", ex.Message);
            }
        }

        /// <summary>
        /// 删除交易
        /// </summary>
        /// <param name="Ids"></param>
        /// <returns></returns>
        public QuantizationApiResult<QuantizationTradeDeleteInfo> DeleteTrade(string Ids)
        {
            // Sends a GET with id=Ids. The whole reply, not just data, is deserialized into
            // QuantizationTradeDeleteInfo.
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = DeleteTradeResource,
                    Method = Method.GET
                };

                request.AddParameters("id", Ids);
                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<QuantizationTradeDeleteInfo>(-1, "服务器返回状态码：" + statusCode);
                }


                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult<QuantizationTradeDeleteInfo>(-1, "Web Request error：/api/trade/delete");
                }

                QuantizationApiResult<QuantizationTradeDeleteInfo> quantizationApiResult = new QuantizationApiResult<QuantizationTradeDeleteInfo>();
                // ErrorNo starts at ERROR_PARSE_EXCEPTION and becomes 0 only when state is
                // success. ErrorInfo is set only in that case, so a failed state returns -1024
                // with ErrorInfo null.
                quantizationApiResult.ErrorNo = ERROR_PARSE_EXCEPTION;

                JObject jsonObj = JObject.Parse(result);
                string state = jsonObj.GetValue("state").Value<string>();
                if (state == "success")
                {
                    quantizationApiResult.ErrorInfo = state;
                    quantizationApiResult.ErrorNo = 0;
                }

                // Deserialization also runs for a failed state, so Result can be filled while
                // ErrorNo is still -1024.
                quantizationApiResult.Result = JsonConvert.DeserializeObject<QuantizationTradeDeleteInfo>(result);
                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeDeleteInfo>()
                {
                    ErrorNo = ERROR_PARSE_EXCEPTION,
                    ErrorInfo = ex.Message
                };
            }
        }

        /// <summary>
        /// 启动交易
        /// </summary>
        /// <param name="Ids"></param>
        /// <returns></returns>
        public QuantizationApiResultEx StartTrade(string Ids)
        {
            // Sends a GET with the id list in id. HTTP and empty failures become failed with a
            // message, and ParseResultEx judges the JSON state. PauseTrade and StopTrade follow
            // the same steps on their own paths.
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = StartTradeResource,
                    Method = Method.GET
                };

                request.AddParameters("id", Ids);
                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResultEx("failed", "服务器返回状态码：" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResultEx("failed", "Web Request error：" + StartTradeResource);
                }

                // ParseResultEx repeats the empty check, so here it only parses. A reply without
                // state ends as failed with the parser's message.
                return ParseResultEx(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResultEx("failed", ex.Message);
            }
        }

        /// <summary>
        /// 暂停交易
        /// </summary>
        /// <param name="Ids"></param>
        /// <returns></returns>
        public QuantizationApiResultEx PauseTrade(string Ids)
        {
            // Same flow as StartTrade, against PauseTradeResource.
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = PauseTradeResource,
                    Method = Method.GET
                };

                request.AddParameters("id", Ids);
                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResultEx("failed", "服务器返回状态码：" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResultEx("failed", "Web Request error：" + PauseTradeResource);
                }

                return ParseResultEx(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResultEx("failed", ex.Message);
            }
        }

        /// <summary>
        /// 停止交易
        /// </summary>
        /// <param name="Ids"></param>
        /// <returns></returns>
        public QuantizationApiResultEx StopTrade(string Ids)
        {
            // Same flow as StartTrade, against StopTradeResource.
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = StopTradeResource,
                    Method = Method.GET
                };

                request.AddParameters("id", Ids);
                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResultEx("failed", "服务器返回状态码：" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResultEx("failed", "Web Request error：" + StopTradeResource);
                }

                return ParseResultEx(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResultEx("failed", ex.Message);
            }
        }

        /// <summary>
        /// 查询策略交易日志
        /// </summary>
        /// <param name="id"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public QuantizationApiResult<QuantizationTradeLogInfo> QueryTradeLog(string id, int offset, string date)
        {
            try
            {
                // The result is prepared with ErrorNo ERROR_PARSE_EXCEPTION, so an empty reply is
                // returned as that error with ErrorInfo null.
                QuantizationApiResult<QuantizationTradeLogInfo> quantizationApiResult = new QuantizationApiResult<QuantizationTradeLogInfo>();
                quantizationApiResult.ErrorNo = ERROR_PARSE_EXCEPTION;

                Request request = new Request()
                {
                    Domain = server,
                    Resource = QueryTradeLogResource,
                    Method = Method.POST
                };

                request.AddParameters("user_id", UserName);
                request.AddParameters("trade_id", id);
                // offset is sent as its decimal text; for example 40 becomes "40". date is passed
                // through unchanged.
                request.AddParameters("offset", offset.ToString());
                request.AddParameters("date", date);

                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<QuantizationTradeLogInfo>(-1, "服务器返回状态码：" + statusCode);
                }


                string result = response.Content;
                if (result == null || result == "")
                {
                    return quantizationApiResult;
                }

                JObject jsonObj = JObject.Parse(result);
                // A reply with no data field throws at ToString and ends in the catch with
                // ERROR_PARSE_EXCEPTION and the exception message.
                string jsonResult = jsonObj.GetValue("data").ToString();
                // error_no in the reply is not read, so any body whose data deserializes is
                // reported with ErrorNo 0.
                quantizationApiResult.ErrorNo = 0;
                quantizationApiResult.Result = JsonConvert.DeserializeObject<QuantizationTradeLogInfo>(jsonResult);

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeLogInfo>()
                {
                    ErrorNo = ERROR_PARSE_EXCEPTION,
                    ErrorInfo = ex.Message
                };
            }
        }

        /// <summary>
        /// 查询交易持仓
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public QuantizationApiResult<QuantizationTradePositionInfos> QueryTradePosition(string id, string date)
        {
            try
            {
                // The id argument is sent as backtestId. Handling matches QueryTradeLog: empty
                // content gives ERROR_PARSE_EXCEPTION with no info, and parsed data gives ErrorNo
                // 0.
                QuantizationApiResult<QuantizationTradePositionInfos> quantizationApiResult = new QuantizationApiResult<QuantizationTradePositionInfos>();
                quantizationApiResult.ErrorNo = ERROR_PARSE_EXCEPTION;

                Request request = new Request()
                {
                    Domain = server,
                    Resource = QueryTradePositionResource,
                    Method = Method.GET
                };

                request.AddParameters("user_id", UserName);
                request.AddParameters("backtestId", id);
                request.AddParameters("date", date);
                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<QuantizationTradePositionInfos>(-1, "服务器返回状态码：" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return quantizationApiResult;
                }

                JObject jsonObj = JObject.Parse(result);
                string jsonResult = jsonObj.GetValue("data").ToString();
                quantizationApiResult.ErrorNo = 0;
                quantizationApiResult.Result = JsonConvert.DeserializeObject<QuantizationTradePositionInfos>(jsonResult);

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradePositionInfos>()
                {
                    ErrorNo = ERROR_PARSE_EXCEPTION,
                    ErrorInfo = ex.Message
                };
            }
        }

        /// <summary>
        /// 查询交易持仓
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public QuantizationApiResult<QuantizationTradeFuturePositionInfos> QueryTradeFuturePosition(string id, string date)
        {
            try
            {
                // Sends exactly the same parameters as QueryTradePosition. Only the target type
                // differs, so the same reply shape is read into
                // QuantizationTradeFuturePositionInfos.
                QuantizationApiResult<QuantizationTradeFuturePositionInfos> quantizationApiResult = new QuantizationApiResult<QuantizationTradeFuturePositionInfos>();
                quantizationApiResult.ErrorNo = ERROR_PARSE_EXCEPTION;

                Request request = new Request()
                {
                    Domain = server,
                    Resource = QueryTradePositionResource,
                    Method = Method.GET
                };

                request.AddParameters("user_id", UserName);
                request.AddParameters("backtestId", id);
                request.AddParameters("date", date);
                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<QuantizationTradeFuturePositionInfos>(-1, "服务器返回状态码：" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return quantizationApiResult;
                }

                JObject jsonObj = JObject.Parse(result);
                string jsonResult = jsonObj.GetValue("data").ToString();
                quantizationApiResult.ErrorNo = 0;
                quantizationApiResult.Result = JsonConvert.DeserializeObject<QuantizationTradeFuturePositionInfos>(jsonResult);

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeFuturePositionInfos>()
                {
                    ErrorNo = ERROR_PARSE_EXCEPTION,
                    ErrorInfo = ex.Message
                };
            }
        }

        /// <summary>
        /// 查询期权交易持仓
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public QuantizationApiResult<QuantizationTradeOptionPositionInfos> QueryTradeOptionPosition(string id, string date)
        {
            try
            {
                QuantizationApiResult<QuantizationTradeOptionPositionInfos> quantizationApiResult = new QuantizationApiResult<QuantizationTradeOptionPositionInfos>();
                quantizationApiResult.ErrorNo = ERROR_PARSE_EXCEPTION;

                Request request = new Request()
                {
                    Domain = server,
                    Resource = QueryTradePositionResource,
                    Method = Method.GET
                };

                request.AddParameters("user_id", UserName);
                request.AddParameters("backtestId", id);
                // business_type=option is the one parameter that separates this request from the
                // stock and future position queries on the same path.
                request.AddParameters("business_type", "option");
                request.AddParameters("date", date);
                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<QuantizationTradeOptionPositionInfos>(-1, "服务器返回状态码：" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return quantizationApiResult;
                }

                JObject jsonObj = JObject.Parse(result);
                string jsonResult = jsonObj.GetValue("data").ToString();
                quantizationApiResult.ErrorNo = 0;
                quantizationApiResult.Result = JsonConvert.DeserializeObject<QuantizationTradeOptionPositionInfos>(jsonResult);

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeOptionPositionInfos>()
                {
                    ErrorNo = ERROR_PARSE_EXCEPTION,
                    ErrorInfo = ex.Message
                };
            }
        }

        /// <summary>
        /// 查询交易委托
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public QuantizationApiResult<QuantizationTradeEntrustInfos> QueryTradeEntrust(string id, string qryType, int offset, string startDate, string endDate)
        {
            try
            {
                // Range query: startDate and endDate go out as date_start and date_end, qry_type
                // as given, and offset as text for paging. Empty content returns the prepared
                // ERROR_PARSE_EXCEPTION result; otherwise data is read with ErrorNo 0.
                QuantizationApiResult<QuantizationTradeEntrustInfos> quantizationApiResult = new QuantizationApiResult<QuantizationTradeEntrustInfos>();
                quantizationApiResult.ErrorNo = ERROR_PARSE_EXCEPTION;

                Request request = new Request()
                {
                    Domain = server,
                    Resource = QueryTradeEntrustResource,
                    Method = Method.GET
                };

                request.AddParameters("user_id", UserName);
                request.AddParameters("backtestId", id);
                request.AddParameters("qry_type", qryType);
                request.AddParameters("date_start", startDate);
                request.AddParameters("date_end", endDate);
                request.AddParameters("offset", offset.ToString());
                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<QuantizationTradeEntrustInfos>(-1, "服务器返回状态码：" + statusCode);
                }
              

                string result = response.Content;
                if (result == null || result == "")
                {
                    return quantizationApiResult;
                }

                JObject jsonObj = JObject.Parse(result);
                string jsonResult = jsonObj.GetValue("data").ToString();
                quantizationApiResult.ErrorNo = 0;
                quantizationApiResult.Result = JsonConvert.DeserializeObject<QuantizationTradeEntrustInfos>(jsonResult);

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeEntrustInfos>()
                {
                    ErrorNo = ERROR_PARSE_EXCEPTION,
                    ErrorInfo = ex.Message
                };
            }
        }

        /// <summary>
        /// 查询交易委托
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public QuantizationApiResult<QuantizationTradeFutureEntrustInfos> QueryTradeFutureEntrust(string id, int offset, string date)
        {
            try
            {
                QuantizationApiResult<QuantizationTradeFutureEntrustInfos> quantizationApiResult = new QuantizationApiResult<QuantizationTradeFutureEntrustInfos>();
                quantizationApiResult.ErrorNo = ERROR_PARSE_EXCEPTION;

                Request request = new Request()
                {
                    Domain = server,
                    Resource = QueryTradeEntrustResource,
                    Method = Method.GET
                };

                request.AddParameters("user_id", UserName);
                request.AddParameters("backtestId", id);
                // Single-day query: the one date argument fills both ends of the range, so date D
                // sends date_start=D and date_end=D. No qry_type is sent.
                request.AddParameters("date_start", date);
                request.AddParameters("date_end", date);
                request.AddParameters("offset", offset.ToString());
                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<QuantizationTradeFutureEntrustInfos>(-1, "服务器返回状态码：" + statusCode);
                }
           

                string result = response.Content;
                if (result == null || result == "")
                {
                    return quantizationApiResult;
                }

                JObject jsonObj = JObject.Parse(result);
                string jsonResult = jsonObj.GetValue("data").ToString();
                quantizationApiResult.ErrorNo = 0;
                quantizationApiResult.Result = JsonConvert.DeserializeObject<QuantizationTradeFutureEntrustInfos>(jsonResult);

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeFutureEntrustInfos>()
                {
                    ErrorNo = ERROR_PARSE_EXCEPTION,
                    ErrorInfo = ex.Message
                };
            }
        }

        /// <summary>
        /// 查询期权交易委托
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public QuantizationApiResult<QuantizationTradeOptionEntrustInfos> QueryTradeOptionEntrust(string id, int offset, string date)
        {
            try
            {
                // Builds the same request as QueryTradeFutureEntrust and reads it into
                // QuantizationTradeOptionEntrustInfos. Unlike the option position query, no
                // business_type is sent.
                QuantizationApiResult<QuantizationTradeOptionEntrustInfos> quantizationApiResult = new QuantizationApiResult<QuantizationTradeOptionEntrustInfos>();
                quantizationApiResult.ErrorNo = ERROR_PARSE_EXCEPTION;

                Request request = new Request()
                {
                    Domain = server,
                    Resource = QueryTradeEntrustResource,
                    Method = Method.GET
                };

                request.AddParameters("user_id", UserName);
                request.AddParameters("backtestId", id);
                request.AddParameters("date_start", date);
                request.AddParameters("date_end", date);
                request.AddParameters("offset", offset.ToString());
                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<QuantizationTradeOptionEntrustInfos>(-1, "服务器返回状态码：" + statusCode);
                }
         

                string result = response.Content;
                if (result == null || result == "")
                {
                    return quantizationApiResult;
                }

                JObject jsonObj = JObject.Parse(result);
                string jsonResult = jsonObj.GetValue("data").ToString();
                quantizationApiResult.ErrorNo = 0;
                quantizationApiResult.Result = JsonConvert.DeserializeObject<QuantizationTradeOptionEntrustInfos>(jsonResult);

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeOptionEntrustInfos>()
                {
                    ErrorNo = ERROR_PARSE_EXCEPTION,
                    ErrorInfo = ex.Message
                };
            }
        }

        /// <summary>
        /// 查询交易收益
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public QuantizationApiResult<QuantizationTradeResultInfos> QueryTradeResult(string id, int offset)
        {
            try
            {
                QuantizationApiResult<QuantizationTradeResultInfos> quantizationApiResult = new QuantizationApiResult<QuantizationTradeResultInfos>();
                quantizationApiResult.ErrorNo = ERROR_PARSE_EXCEPTION;

                Request request = new Request()
                {
                    Domain = server,
                    Resource = QueryTradeResultResource,
                    Method = Method.POST
                };

                request.AddParameters("user_id", UserName);
                request.AddParameters("trade_id", id);
                // The offset argument is sent under the name position, not offset.
                request.AddParameters("position", offset.ToString());
                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<QuantizationTradeResultInfos>(-1, "服务器返回状态码：" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return quantizationApiResult;
                }

                JObject jsonObj = JObject.Parse(result);
                string jsonResult = jsonObj.GetValue("data").ToString();
                // As in the other trade queries, ErrorNo becomes 0 whenever data parses, whatever
                // the reply's error_no holds.
                quantizationApiResult.ErrorNo = 0;
                quantizationApiResult.Result = JsonConvert.DeserializeObject<QuantizationTradeResultInfos>(jsonResult);

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeResultInfos>()
                {
                    ErrorNo = ERROR_PARSE_EXCEPTION,
                    ErrorInfo = ex.Message
                };
            }
        }

        /// <summary>
        /// 查询交易统计
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public QuantizationApiResult<QuantizationTradeStatInfos> QueryTradeStat(string id, int offset)
        {
            try
            {
                QuantizationApiResult<QuantizationTradeStatInfos> quantizationApiResult = new QuantizationApiResult<QuantizationTradeStatInfos>();
                quantizationApiResult.ErrorNo = ERROR_PARSE_EXCEPTION;

                Request request = new Request()
                {
                    Domain = server,
                    Resource = QueryTradeStatResource,
                    Method = Method.POST
                };

                request.AddParameters("user_id", UserName);
                request.AddParameters("trade_id", id);
                // Same shape as QueryTradeResult on the stat path: trade_id plus offset sent as
                // position. HTTP failures carry HTTP错误- text here instead of the 服务器返回状态码 text.
                request.AddParameters("position", offset.ToString());
                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<QuantizationTradeStatInfos>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return quantizationApiResult;
                }
              

                JObject jsonObj = JObject.Parse(result);
                string jsonResult = jsonObj.GetValue("data").ToString();
                quantizationApiResult.ErrorNo = 0;
                quantizationApiResult.Result = JsonConvert.DeserializeObject<QuantizationTradeStatInfos>(jsonResult);

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeStatInfos>()
                {
                    ErrorNo = ERROR_PARSE_EXCEPTION,
                    ErrorInfo = ex.Message
                };
            }
        }

        /// <summary>
        /// 查询交易单元
        /// </summary>
        /// <param name="businessType"></param>
        /// <returns></returns>
        public QuantizationApiResult<QuantizationTradeUnitListInfo> QueryTradeUnit(string businessType)
        {
            try
            {
                QuantizationApiResult<QuantizationTradeUnitListInfo> quantizationApiResult = new QuantizationApiResult<QuantizationTradeUnitListInfo>();
                quantizationApiResult.ErrorNo = ERROR_PARSE_EXCEPTION;

                Request request = new Request()
                {
                    Domain = server,
                    Resource = QueryTradeUnitResource,
                    Method = Method.POST
                };

                // Only business_type is posted, with no user_id.
                request.AddParameters("business_type", businessType);
                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<QuantizationTradeUnitListInfo>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return quantizationApiResult;
                }

                quantizationApiResult.ErrorNo = 0;
                // The whole reply body, not a data field, is deserialized into
                // QuantizationTradeUnitListInfo, and error_no is not read.
                quantizationApiResult.Result = JsonConvert.DeserializeObject<QuantizationTradeUnitListInfo>(result);

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeUnitListInfo>()
                {
                    ErrorNo = ERROR_PARSE_EXCEPTION,
                    ErrorInfo = ex.Message
                };
            }
        }

        /// <summary>
        /// 取消交易委托
        /// </summary>
        /// <param name="tradeId"></param>
        /// <param name="entrustNo"></param>
        /// <param name="businessType"></param>
        /// <returns></returns>
        public QuantizationApiResult CancelTradeEntrust(string tradeId, string entrustNo, string businessType, string exchangeType = null)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = CancelTradeEntrustResource,
                    Method = Method.POST
                };

                // Cancels by tradeId and entrust_no. Every failure path here, exceptions included,
                // uses ErrorNo -1, although ParseResult can still return ERROR_PARSE_EXCEPTION for
                // unparsable JSON.
                request.AddParameters("tradeId", tradeId);
                request.AddParameters("entrust_no", entrustNo);
                request.AddParameters("business_type", businessType);

                // exchange_type is added only when given. With the default null, the request
                // carries just tradeId, entrust_no and business_type.
                if(exchangeType != null)
                {
                    request.AddParameters("exchange_type", exchangeType);
                }
                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(-1, "Web Request error：" + CancelTradeEntrustResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }

        /// <summary>
        /// 查询策略扩展提供接口
        /// </summary>
        /// <returns></returns>
        public QuantizationApiResult<QuantizationStrategyProvidersInfo> QueryStrategyProvidersInfo()
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = QueryExStrategyProvidersResource,
                    Method = Method.POST
                };

                // The anonymous type serializes to an object such as {"user_id":"u1"}, which
                // becomes the request body.
                string jsonData = JsonConvert.SerializeObject(new { user_id = UserName });
                request.Body = jsonData;
                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<QuantizationStrategyProvidersInfo>(ERROR_PARSE_EXCEPTION, "服务器返回状态码：" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult<QuantizationStrategyProvidersInfo>(ERROR_PARSE_EXCEPTION, "服务端返回空");
                }

                QuantizationApiResult<QuantizationStrategyProvidersInfo> quantizationApiResult = new QuantizationApiResult<QuantizationStrategyProvidersInfo>();

                // The inner try separates JSON failures from request failures, but both catches
                // return ERROR_PARSE_EXCEPTION with the exception message.
                try
                {
                    JObject jsonObj = JObject.Parse(result);
                    quantizationApiResult.ErrorNo = jsonObj.GetValue("error_no").Value<int>();
                    quantizationApiResult.ErrorInfo = jsonObj.GetValue("error_info").Value<string>();

                    // Same early-return rule as ParseResult<T>(string): a negative error_no or 2
                    // returns the server's error fields with Result null.
                    if (quantizationApiResult.ErrorNo < 0 || quantizationApiResult.ErrorNo == ERROR_CODE_NEED_RETRY)
                    {
                        return quantizationApiResult;
                    }

                    string jsonResult = jsonObj.GetValue("data").ToString();
                    // Example: data [] or {} gives ErrorNo -1 with 应答结果为空, while data [{...}]
                    // gives one provider in Result.data.
                    if (jsonResult == "[]" || jsonResult == "{}")
                    {
                        quantizationApiResult.ErrorNo = -1;
                        quantizationApiResult.ErrorInfo = "应答结果为空";
                        return quantizationApiResult;
                    }
                    else
                    {
                        // data must be a JSON array. An object that is not {} cannot become a List
                        // and throws into the inner catch.
                        List<StrategyProvidersInfo> strategyProvidersInfos = JsonConvert.DeserializeObject<List<StrategyProvidersInfo>>(jsonResult);

                        // A null or empty list is reported as ErrorNo -1, so a success result
                        // always holds at least one provider.
                        if (strategyProvidersInfos != null && strategyProvidersInfos.Count > 0)
                        {
                            quantizationApiResult.Result = new QuantizationStrategyProvidersInfo() { data = strategyProvidersInfos };
                        }
                        else
                        {
                            quantizationApiResult.ErrorNo = -1;
                            quantizationApiResult.ErrorInfo = "应答结果为空";
                        }
                    }

                    return quantizationApiResult;
                }
                catch (Exception ex)
                {
                    return new QuantizationApiResult<QuantizationStrategyProvidersInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
                }
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationStrategyProvidersInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 启动策略扩展设施
        /// </summary>
        /// <param name="strategyProviderId"></param>
        /// <param name="strategyUuid"></param>
        /// <returns></returns>
        public QuantizationApiResult StartExStrategy(int strategyProviderId,string strategyUuid)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = StartExStrategyResource,
                    Method = Method.POST
                };

                // The body carries user_id, strategy_provider_id and strategy_uuid.
                // strategyProviderId is an int, so it serializes as a JSON number rather than a
                // string.
                string jsonData = JsonConvert.SerializeObject(new { user_id = UserName, strategy_provider_id = strategyProviderId, strategy_uuid = strategyUuid });
                request.Body = jsonData;
                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    // Failures before parsing give -1; after that, only error_no and error_info
                    // decide the result through ParseResult.
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(-1, "Web Request error：" + StartExStrategyResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }
        /// <summary>
        /// 停止策略扩展设施
        /// </summary>
        /// <param name="strategyProviderId"></param>
        /// <param name="strategyUuid"></param>
        /// <returns></returns>
        public QuantizationApiResult StopExStrategy(int strategyProviderId, string strategyUuid)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = StopExStrategyResource,
                    Method = Method.POST
                };

                // Same body and flow as StartExStrategy, on the stop path.
                string jsonData = JsonConvert.SerializeObject(new { user_id = UserName, strategy_provider_id = strategyProviderId, strategy_uuid = strategyUuid });
                request.Body = jsonData;
                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(-1, "Web Request error：" + StopExStrategyResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }

        /// <summary>
        /// 删除策略扩展设施
        /// </summary>
        /// <param name="strategyProviderId"></param>
        /// <param name="strategyUuid"></param>
        /// <returns></returns>
        public QuantizationApiResult DeleteExStrategy(int strategyProviderId, string strategyUuid)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = DeleteExStrategyResource,
                    Method = Method.POST
                };

                // Same body and flow as StartExStrategy, on the delete path.
                string jsonData = JsonConvert.SerializeObject(new { user_id = UserName, strategy_provider_id = strategyProviderId, strategy_uuid = strategyUuid });
                request.Body = jsonData;
                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(-1, "Web Request error：" + DeleteExStrategyResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }

        /// <summary>
        /// 查询策略日志
        /// </summary>
        /// <param name="strategyProviderId"></param>
        /// <param name="strategyUuid"></param>
        /// <returns></returns>
        public QuantizationApiResult<QuantizationStrategyLogsInfo> QueryStrategyLogsInfo(int strategyProviderId, string strategyUuid)
        {
            try
            {
                // Pages through all logs 2000 rows at a time and appends each page. rowNum is the
                // offset of the next page and advances by the number of rows actually received.
                // Example: 4500 rows give requests at row_num 0, 2000 and 4000, returning 2000,
                // 2000 and 500 rows; the short last page ends the loop with 4500 entries.
                int rowNum = 0;
                List<StrategyLogsInfo> resultData = new List<StrategyLogsInfo>();

                while (true)
                {
                    var response = GetStrategyLogsPage(strategyProviderId, strategyUuid, rowNum, 2000);

                    // An HTTP failure or empty body ends paging with whatever has been collected
                    // and still reports ErrorNo 0. On the first page, that means success with an
                    // empty list.
                    if (ShouldBreakOnEmptyResponse(response, rowNum))
                        break;

                    // Item1 is hasError, Item2 errorNo, Item3 errorInfo and Item4 the page's rows.
                    // hasError is true only for a server error on the first page.
                    var parseResult = ParseStrategyLogsResponse(response.Content, rowNum);
                    if (parseResult.Item1) // 解析错误
                        return CreateErrorResult(parseResult.Item2, parseResult.Item3);

                    // A server error after the first page comes back as a null list without error,
                    // so it also ends here and keeps the pages already read.
                    if (parseResult.Item4 == null || parseResult.Item4.Count == 0)
                        break;

                    resultData.AddRange(parseResult.Item4);

                    // A page shorter than the request size is taken as the last one. With exactly
                    // 4000 rows, a third request at row_num 4000 is needed, and its empty reply
                    // ends the loop.
                    if (parseResult.Item4.Count < 2000)
                        break;

                    rowNum += parseResult.Item4.Count;
                }

                // Reaching here always reports ErrorNo 0 with an empty ErrorInfo, however paging
                // stopped.
                return new QuantizationApiResult<QuantizationStrategyLogsInfo>
                {
                    ErrorNo = 0,
                    ErrorInfo = "",
                    Result = new QuantizationStrategyLogsInfo { data = resultData }
                };
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationStrategyLogsInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Sends one page request with row_num as the offset and request_num as the page size in a
        /// JSON body. The caller passes 2000 as the page size and inspects the Response itself.
        /// </summary>
        private Response GetStrategyLogsPage(int strategyProviderId, string strategyUuid, int rowNum, int requestNum)
        {
            var request = new Request { Domain = server, Resource = QueryExStrategyLogsResource, Method = Method.POST };

            string jsonData = JsonConvert.SerializeObject(new { user_id = UserName, strategy_provider_id = strategyProviderId, strategy_uuid = strategyUuid, row_num = rowNum, request_num = requestNum });
            request.Body = jsonData;
            request.CookieContainer = svrContainer;

            return request.GetResponse();
        }

        /// <summary>
        /// True when a page response is unusable: status 400 or more, or null or empty content.
        /// Exceptions from GetResponse are handled by the caller's catch, not here.
        /// </summary>
        private bool ShouldBreakOnEmptyResponse(Response response, int currentRowNum)
        {
            int statusCode = (int)response.Status;
            if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                return true;

            string result = response.Content;
            return result == null || result == "";
        }

        /// <summary>
        /// Turns one page body into rows. JObject.Parse and missing error fields throw straight to
        /// the caller's catch, which reports ERROR_PARSE_EXCEPTION.
        /// </summary>
        private (bool hasError, int errorNo, string errorInfo, List<StrategyLogsInfo> strategyLogsInfos) ParseStrategyLogsResponse(string result, int currentRowNum)
        {
            JObject jsonObj = JObject.Parse(result);
            int errorNo = jsonObj.GetValue("error_no").Value<int>();
            string errorInfo = jsonObj.GetValue("error_info").Value<string>();

            // A negative error_no or 2 counts as an error only when currentRowNum is 0. On later
            // pages it returns a null list with no error, so the caller keeps its earlier pages.
            if (errorNo < 0 || errorNo == ERROR_CODE_NEED_RETRY)
            {
                if (currentRowNum == 0)
                    return (true, errorNo, errorInfo, null);
                else
                    return (false, 0, "", null);
            }

            string jsonResult = jsonObj.GetValue("data").ToString();
            // Empty [] or {} data yields an empty list, which the caller treats as the end of
            // paging.
            if (jsonResult == "[]" || jsonResult == "{}")
                return (false, 0, "", new List<StrategyLogsInfo>());

            var strategyLogsInfos = JsonConvert.DeserializeObject<List<StrategyLogsInfo>>(jsonResult);
            return (false, 0, "", strategyLogsInfos);
        }

        /// <summary>
        /// Wraps a first-page server error, keeping the server's error_no and error_info and
        /// leaving Result null.
        /// </summary>
        private QuantizationApiResult<QuantizationStrategyLogsInfo> CreateErrorResult(int errorNo, string errorInfo)
        {
            return new QuantizationApiResult<QuantizationStrategyLogsInfo>
            {
                ErrorNo = errorNo,
                ErrorInfo = errorInfo
            };
        }

        /// <summary>
        /// 查询历史交易日志
        /// </summary>
        /// <param name="tradeId"></param>
        /// <param name="queryDate"></param>
        /// <param name="errorNo"></param>
        /// <returns></returns>
        public byte[] QueryHistoryTradeLog(string tradeId, string queryDate, out int errorNo)
        {
            try
            {
                // Trailing slashes are trimmed from server before the resource is appended, so a
                // server value ending in / does not produce a double slash.
                string url = string.Format("{0}{1}", this.server.TrimEnd(new char[] { '/' }), QueryHistoryTradeLogResource);
                WebClient webClient = new WebClient();
                // WebClient is never given svrContainer, so the session cookies are copied into a
                // Cookie header. Two cookies a=1 and b=2 give the header text "a = 1;b = 2".
                List<Cookie> cookies = GetAllCookies(svrContainer);

                webClient.Headers.Add(HttpRequestHeader.Cookie, string.Join(";", cookies.Select(a => string.Format("{0} = {1}", a.Name, a.Value))));

                NameValueCollection postValues = new NameValueCollection()
                {
                    { "user_id", UserName},
                    { "trade_id", tradeId},
                    { "qry_date", queryDate}
                };

                // UploadValues posts user_id, trade_id and qry_date as form fields and returns the
                // body bytes unchanged. The reply is not checked for error_no, so callers get
                // whatever the server sent.
                byte[] responseArray = webClient.UploadValues(url, postValues);
                errorNo = 0;
                webClient.Dispose();
                return responseArray;
            }
            catch (Exception ex)
            {
                errorNo = -1;
                // On any exception errorNo is -1, and the bytes returned are the exception message
                // encoded with Encoding.Default, so callers must check errorNo before treating the
                // bytes as a log.
                return Encoding.Default.GetBytes(ex.Message);
            }
        }

        /// <summary>
        /// 上传策略文件
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="path">文件路径</param>
        /// <param name="strategyProviderId">策略提供者ID</param>
        /// <param name="strategyName">策略名称</param>
        /// <returns></returns>
        public QuantizationApiResult UpLoadStrategyFile(string key, string path, string strategyProviderId, string strategyName)
        {
            try
            {
                // Adds the file at path under form key key, along with user_id,
                // strategy_provider_id and strategy_name, with a 30000 timeout. HTTP, empty and
                // exception failures all give -1, and error_no decides the rest.
                Request request = new Request()
                {
                    Domain = server,
                    Resource = UpLoadStrategyFileResource,
                    Method = Method.POST,
                    TimeOut = 30000, //30秒
                    CookieContainer = svrContainer
                };

                request.AddParameters("user_id", UserName);
                request.AddParameters("strategy_provider_id", strategyProviderId);
                request.AddParameters("strategy_name", strategyName);
                request.AddFiles(key, path);
             
                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(-1, "Web Request error：" + UpLoadStrategyFileResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }


        /// <summary>
        /// 信息报送查询
        /// </summary>
        /// <param name="key"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public QuantizationApiResult UpLoadSearchFile(string key, string path)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = QueryFileUploadResource,
                    Method = Method.POST,
                    TimeOut = 30000, //30秒
                };

                request.AddParameters("user_id", UserName);
                // Only user_id and the file under key are sent. HTTP, empty and exception failures
                // give -1, and the reply's error_no decides the rest through ParseResult.
                request.AddFiles(key, path);

                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(-1, "Web Request error：" + QueryFileUploadResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }

        /// <summary>
        /// 获取报送策略配置
        /// </summary>
        /// <returns></returns>
        public QuantizationApiResult<UpLoadStrategySettingInfo> GetUpLoadStrategySetting()
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = QueryFileUploadResource,
                    Method = Method.POST,
                    TimeOut = 30000, //30秒
                };

                request.AddParameters("user_id", UserName);
                // model=query sends no file to the same path as UpLoadSearchFile.
                // ParseResult<T>(string) reports an empty data payload, a negative error_no or an
                // error_no of 2 as an error.
                request.AddParameters("model", "query");

                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<UpLoadStrategySettingInfo>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult<UpLoadStrategySettingInfo>(-1, "Web Request error：" + QueryFileUploadResource);
                }

                return ParseResult<UpLoadStrategySettingInfo>(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<UpLoadStrategySettingInfo>(-1, ex.Message);
            }
        }

        /// <summary>
        /// 获取客户端配置
        /// </summary>
        /// <returns></returns>
        public QuantizationApiResult<ClientConfigInfo> GetClientConfig()
        {
            try
            {
                // Posts no parameters, only the session cookies. The raw Response goes to
                // ParseResult<T>(Response), which does the HTTP and empty checks.
                Request request = new Request()
                {
                    Domain = server,
                    Resource = GetClientConfigResource,
                    Method = Method.POST,
                    TimeOut = 30000, //30秒
                    CookieContainer = svrContainer,
                };

                //发起请求
                Response response = request.GetResponse();

                return ParseResult<ClientConfigInfo>(response);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<ClientConfigInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 下载策略配置文件
        /// </summary>
        /// <param name="type"></param>
        /// <param name="fileName"></param>
        /// <param name="errorNo"></param>
        /// <returns></returns>
        public string DownLoadStrategyConfigFile(string type, string fileName, out int errorNo)
        {
            try
            {
                // Builds a GET URL with user_id, type and file_name in the query string. type and
                // fileName are escaped with Uri.EscapeDataString, and a null value becomes an
                // empty one; for example fileName "a b.json" goes out as a%20b.json.
                string url = string.Format("{0}{1}?user_id={2}&type={3}&file_name={4}", this.server.TrimEnd(new char[] { '/' }), DownloadParamsConfigFileResource, UserName, Uri.EscapeDataString(type ?? string.Empty), Uri.EscapeDataString(fileName ?? string.Empty));
                WebClient webClient = new WebClient();
                List<Cookie> cookies = GetAllCookies(svrContainer);

                // Same hand-built Cookie header as QueryHistoryTradeLog, since WebClient does not
                // read svrContainer.
                webClient.Headers.Add(HttpRequestHeader.Cookie, string.Join(";", cookies.Select(a => string.Format("{0} = {1}", a.Name, a.Value))));
                byte[] responseArray = webClient.DownloadData(url);
                errorNo = 0;

                webClient.Dispose();

                //防止BOM导出问题
                return Encoding.UTF8.GetString(responseArray);
            }
            catch (Exception ex)
            {
                errorNo = -1;
                // Any exception returns the exception message as the text with errorNo -1, so
                // callers must check errorNo before using the returned string as file content.
                return ex.Message;
            }
        }

        /// <summary>
        /// 上传策略配置文件
        /// </summary>
        /// <param name="key"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public QuantizationApiResult UpLoadStrategyConfigFile(string key, string path)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = UploadStrategyParamsConfigFileResource,
                    Method = Method.POST,
                    TimeOut = 30000, //30秒
                };

                // Only the file under key is sent, with no user_id or other fields besides the
                // session cookies. HTTP, empty and exception failures give -1.
                request.AddFiles(key, path);
                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(-1, "Web Request error：" + UploadStrategyParamsConfigFileResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }

        /// <summary>
        /// 上传交易配置文件
        /// </summary>
        /// <param name="key"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public QuantizationApiResult UpLoadTradeConfigFile(string key, string path)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = UploadTradeParamsConfigFileResource,
                    Method = Method.POST,
                    TimeOut = 30000, //30秒
                };

                // Same as UpLoadStrategyConfigFile, on the trade params upload path.
                request.AddFiles(key, path);
                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(-1, "Web Request error：" + UploadTradeParamsConfigFileResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }

        /// <summary>
        /// 添加量化参数模板
        /// </summary>
        /// <param name="type"></param>
        /// <param name="levelType"></param>
        /// <param name="tradeOb"></param>
        /// <param name="stockCode"></param>
        /// <param name="stockName"></param>
        /// <param name="triPriceGapArray"></param>
        /// <param name="prePriceArray"></param>
        /// <param name="overflowPrice"></param>
        /// <param name="nowTime"></param>
        /// <returns></returns>
        public QuantizationApiResult MATemplateParamsAdd(string type, int levelType, string tradeOb, string stockCode, string stockName, string[] triPriceGapArray, string[] prePriceArray, string overflowPrice, string nowTime)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsAddResource,
                    Method = Method.POST
                };


                // Adds one params-module record for type. HTTP failures give -1, while empty
                // content and exceptions give ERROR_PARSE_EXCEPTION, so the two kinds of failure
                // stay distinguishable.
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);
                request.AddParameters("module", "params");
                request.AddParameters("level_type", levelType.ToString());
                request.AddParameters("trade_ob", tradeOb);
                request.AddParameters("stock", stockCode);
                request.AddParameters("stock_name", stockName);
                request.AddParameters("premium_price", overflowPrice);
                request.AddParameters("create_time", nowTime);

                // levelType sets how many level pairs are sent. For levelType 3, price_rate_lv1 to
                // lv3 come from triPriceGapArray[0..2] and order_balance_lv1 to lv3 from
                // prePriceArray[0..2]. An array shorter than levelType throws
                // IndexOutOfRangeException, which the catch reports as ERROR_PARSE_EXCEPTION, and
                // levelType 0 or less sends no pairs.
                for (int levelIndex = 1; levelIndex <= levelType; ++levelIndex)
                {
                    request.AddParameters("price_rate_lv" + levelIndex.ToString(), triPriceGapArray[levelIndex - 1]);
                    request.AddParameters("order_balance_lv" + levelIndex.ToString(), prePriceArray[levelIndex - 1]);
                }

                // The concrete Global is needed to reach SystemConfig. Any other IGlobal
                // implementation makes the cast throw, and the catch reports
                // ERROR_PARSE_EXCEPTION.
                IGlobal iGlobal = IoC.Get<IGlobal>();
                Global global = (Global)iGlobal;
                // zalbelix_version comes from system config and is null when the item is missing.
                string zalbelixVersion = global.SystemConfig.GetItem(ZALBELIX_VERSION_PATH)?.Value;
                request.AddParameters("zalbelix_version", zalbelixVersion);

                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsAddResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 添加量化通用模板
        /// </summary>
        /// <param name="type"></param>
        /// <param name="positionRatio"></param>
        /// <param name="limitDifCount"></param>
        /// <param name="maxCount"></param>
        /// <param name="ids"></param>
        /// <returns></returns>
        public QuantizationApiResult MATemplateModuleAdd(string type, int positionRatio, int limitDifCount, int maxCount, string ids = "[]")
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsAddResource,
                    Method = Method.POST
                };


                // Sends the common module for type, with position_ratio, limit_dif_count and
                // max_count as integer text and ids passed unchanged. The default ids value "[]"
                // sends the text of an empty JSON array as id.
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);
                request.AddParameters("module", "common");
                request.AddParameters("position_ratio", positionRatio.ToString());
                request.AddParameters("limit_dif_count", limitDifCount.ToString());
                request.AddParameters("max_count", maxCount.ToString());
                request.AddParameters("id", ids);

                IGlobal iGlobal = IoC.Get<IGlobal>();
                Global global = (Global)iGlobal;
                string zalbelixVersion = global.SystemConfig.GetItem(ZALBELIX_VERSION_PATH)?.Value;
                request.AddParameters("zalbelix_version", zalbelixVersion);

                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsAddResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }
        
        /// <summary>
        /// 量化策咯止盈止损公共库
        /// </summary>
        /// <param name="type"></param>
        /// <param name="stockCode"></param>
        /// <param name="gainRateByLow"></param>
        /// <param name="gainRateByCost"></param>
        /// <param name="gainRateByMean"></param>
        /// <param name="premiumPriceMean"></param>
        /// <param name="gainAmountRate"></param>
        /// <param name="gainOrderType"></param>
        /// <param name="gainPremiumPrice"></param>
        /// <param name="lossRateByLow"></param>
        /// <param name="lossRateByCost"></param>
        /// <param name="lossRateByMean"></param>
        /// <param name="lossAmountRate"></param>
        /// <param name="lossOrderType"></param>
        /// <param name="lossPremiumPrice"></param>
        /// <returns></returns>
        public QuantizationApiResult MASELLTemplateParamsAdd(string type, string stockCode, string gainRateByLow, string gainRateByCost, string gainRateByMean, string premiumPriceMean, string gainAmountRate, string gainOrderType, string gainPremiumPrice, string lossRateByLow, string lossRateByCost, string lossRateByMean, string lossAmountRate, string lossOrderType, string lossPremiumPrice)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsAddResource,
                    Method = Method.POST
                };

                // Sends one params record whose gain and loss settings are passed as the given
                // strings.
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);
                request.AddParameters("module", "params");
                request.AddParameters("stock", stockCode);
                // status is fixed to 未触发 for every record this method adds.
                request.AddParameters("status", "未触发");
                request.AddParameters("gain_rate_by_low", gainRateByLow);
                request.AddParameters("gain_rate_by_cost", gainRateByCost);
                request.AddParameters("gain_rate_by_mean", gainRateByMean);
                request.AddParameters("premium_price_by_mean", premiumPriceMean);
                request.AddParameters("gain_amount_rate", gainAmountRate);
                request.AddParameters("gain_order_type", gainOrderType);
                request.AddParameters("gain_premium_price", gainPremiumPrice);
                request.AddParameters("loss_rate_by_low", lossRateByLow);
                request.AddParameters("loss_rate_by_cost", lossRateByCost);
                request.AddParameters("loss_amount_rate", lossAmountRate);
                request.AddParameters("loss_order_type", lossOrderType);
                request.AddParameters("loss_premium_price", lossPremiumPrice);

                IGlobal iGlobal = IoC.Get<IGlobal>();
                Global global = (Global)iGlobal;
                string zalbelixVersion = global.SystemConfig.GetItem(ZALBELIX_VERSION_PATH)?.Value;
                request.AddParameters("zalbelix_version", zalbelixVersion);

                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    // HTTP failures here carry 服务器返回状态码 text with -1, while empty content and
                    // exceptions give ERROR_PARSE_EXCEPTION.
                    return new QuantizationApiResult(-1, "服务器返回状态码：" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsAddResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 量化策咯止盈止损公共库
        /// </summary>
        /// <param name="type"></param>
        /// <param name="stockCode"></param>
        /// <param name="ThreeValueRate"></param>
        /// <param name="ThreeValuePrice"></param>
        /// <param name="amTime"></param>
        /// <param name="pmTime"></param>
        /// <param name="SellRate"></param>
        /// <returns></returns>
        public QuantizationApiResult JHJJSELLTemplateParamsAdd(string type, string stockCode, string ThreeValueRate, string ThreeValuePrice,string amTime, string pmTime, string SellRate)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsAddResource,
                    Method = Method.POST
                };

                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);
                request.AddParameters("module", "params");
                // stockCode is sent under stocks, plural, unlike the stock key used by the MA_SELL
                // record. status is again fixed to 未触发.
                request.AddParameters("stocks", stockCode);
                request.AddParameters("status", "未触发");
                request.AddParameters("jhjj_value_rate_info", ThreeValueRate);
                request.AddParameters("jhjj_sell_premium_price", ThreeValuePrice);
                request.AddParameters("jhjj_sell_am_time", amTime);
                request.AddParameters("jhjj_sell_pm_time", pmTime);
                request.AddParameters("jhjj_sell_rate", SellRate);

                IGlobal iGlobal = IoC.Get<IGlobal>();
                Global global = (Global)iGlobal;
                string zalbelixVersion = global.SystemConfig.GetItem(ZALBELIX_VERSION_PATH)?.Value;
                request.AddParameters("zalbelix_version", zalbelixVersion);

                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsAddResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 删除量化参数模板
        /// </summary>
        /// <param name="type"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public QuantizationApiResult MATemplateParamsDelete(string type, string id)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsDeleteResource,
                    Method = Method.POST
                };

                // Deletes by type and id without zalbelix_version. HTTP failures give -1, and
                // empty or unparsable replies give ERROR_PARSE_EXCEPTION.
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);
                request.AddParameters("id", id);

                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsDeleteResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 添加交易模板标的
        /// </summary>
        /// <param name="type"></param>
        /// <param name="stocks"></param>
        /// <returns></returns>
        public QuantizationApiResult TemplateTradeParamsAdd(string type, string stocks = "[]")
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsAddResource,
                    Method = Method.POST
                };

                // Adds the trade module for type with stocks passed unchanged. The default "[]"
                // sends the text of an empty array.
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);
                request.AddParameters("module", "trade");
                request.AddParameters("stocks", stocks);

                IGlobal iGlobal = IoC.Get<IGlobal>();
                Global global = (Global)iGlobal;
                string zalbelixVersion = global.SystemConfig.GetItem(ZALBELIX_VERSION_PATH)?.Value;
                request.AddParameters("zalbelix_version", zalbelixVersion);

                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsAddResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 查询量化参数模板信息 通用
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <returns></returns>
        public QuantizationApiResult<QuareLioMonitorInfo> TemplateParamsQuery(string type, string module)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsQueryResource,
                    Method = Method.POST
                };

                // Queries one type/module pair and wraps data under a key chosen by that pair, so
                // it fills the matching list in QuareLioMonitorInfo.
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);
                request.AddParameters("module", module);

                IGlobal iGlobal = IoC.Get<IGlobal>();
                Global global = (Global)iGlobal;
                string zalbelixVersion = global.SystemConfig.GetItem(ZALBELIX_VERSION_PATH)?.Value;
                request.AddParameters("zalbelix_version", zalbelixVersion);

                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<QuareLioMonitorInfo>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult<QuareLioMonitorInfo>(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsQueryResource);
                }

                QuantizationApiResult<QuareLioMonitorInfo> quantizationApiResult = new QuantizationApiResult<QuareLioMonitorInfo>();
                JObject jsonObj = JObject.Parse(result);
                quantizationApiResult.ErrorNo = jsonObj.GetValue("error_no").Value<int>();
                quantizationApiResult.ErrorInfo = jsonObj.GetValue("error_info").Value<string>();

                // Any non-zero error_no returns before data is read, so a positive value such as 2
                // also ends here with Result null.
                if(quantizationApiResult.ErrorNo != 0)
                {
                    return quantizationApiResult;
                }

                //服务器返回的策略信息格式不正常，需要自己加一下
                string jsonResult = jsonObj.GetValue("data").ToString();

                // Example: type MA with module stock and data [{...}] becomes {"ma_stock_list":
                // [{...}]} and fills ma_stock_list; the other branches differ only in the key
                // name. A pair not listed returns ErrorNo 0 with Result null.
                if (type == "MA" && module == "stock")
                {
                    jsonResult = "{\r\n" +
                                    "  \"ma_stock_list\": " + jsonResult +
                                "}";
                    quantizationApiResult.Result = JsonConvert.DeserializeObject<QuareLioMonitorInfo>(jsonResult);
                }
                else if (type == "MA_SELL" && module == "params")
                {
                    jsonResult = "{\r\n" +
                                    "  \"ma_sell_params_list\": " + jsonResult +
                                "}";
                    quantizationApiResult.Result = JsonConvert.DeserializeObject<QuareLioMonitorInfo>(jsonResult);
                }
                else if (type == "XGCL" && module == "stocks")
                {
                    jsonResult = "{\r\n" +
                                    "  \"params_chose_stock_list\": " + jsonResult +
                                "}";
                    quantizationApiResult.Result = JsonConvert.DeserializeObject<QuareLioMonitorInfo>(jsonResult);
                }
                else if (type == "XGCL" && module == "strategy")
                {
                    jsonResult = "{\r\n" +
                                    "  \"params_chose_strategy_list\": " + jsonResult +
                                "}";
                    quantizationApiResult.Result = JsonConvert.DeserializeObject<QuareLioMonitorInfo>(jsonResult);
                }
                else if (type == "JHJJ_SELL" && module == "params")
                {
                    jsonResult = "{\r\n" +
                                    "  \"jhjj_sell_params_list\": " + jsonResult +
                                "}";
                    quantizationApiResult.Result = JsonConvert.DeserializeObject<QuareLioMonitorInfo>(jsonResult);
                }

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuareLioMonitorInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 财务分析参数模板
        /// </summary>
        /// <param name="type"></param>
        /// <param name="reportQ"></param>
        /// <param name="publRate"></param>
        /// <returns></returns>
        public QuantizationApiResult FinanceAnalysisTemplateParamsAdd(string type, string reportQ, string publRate)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsAddResource,
                    Method = Method.POST
                };

                // Sends report_Q_info and publ_rate for type with no module parameter, plus
                // zalbelix_version; the reply is judged by error_no.
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);
                request.AddParameters("report_Q_info", reportQ);
                request.AddParameters("publ_rate", publRate);

                IGlobal iGlobal = IoC.Get<IGlobal>();
                Global global = (Global)iGlobal;
                string zalbelixVersion = global.SystemConfig.GetItem(ZALBELIX_VERSION_PATH)?.Value;
                request.AddParameters("zalbelix_version", zalbelixVersion);

                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsAddResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 财务分析查询
        /// </summary>
        /// <param name="type"></param>
        /// <param name="rankType"></param>
        /// <param name="rankNum"></param>
        /// <returns></returns>
        public QuantizationApiResult<FinanceAnalysisInfos> FinanceAnalysisInfoQuery(string type, string yq = null, string rankType = null, string rankNum = null)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = FinanceAnalysisInfoQueryResource,
                    Method = Method.POST
                };

                // yq, rankType and rankNum are each sent only when non-null, and yq goes out as
                // report_Q_info.
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);

                if (rankType != null)
                {
                    request.AddParameters("rank_type", rankType);
                }

                if (rankNum != null)
                {
                    request.AddParameters("rank_num", rankNum);
                }

                if (yq != null)
                {
                    request.AddParameters("report_Q_info", yq);
                }

                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<FinanceAnalysisInfos>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult<FinanceAnalysisInfos>(ERROR_PARSE_EXCEPTION, "Web Request error：" + FinanceAnalysisInfoQueryResource);
                }

                QuantizationApiResult<FinanceAnalysisInfos> quantizationApiResult = new QuantizationApiResult<FinanceAnalysisInfos>();
                JObject jsonObj = JObject.Parse(result);
                quantizationApiResult.ErrorNo = jsonObj.GetValue("error_no").Value<int>();
                quantizationApiResult.ErrorInfo = jsonObj.GetValue("error_info").Value<string>();

                // A non-zero error_no returns without data. Otherwise data is deserialized
                // directly into FinanceAnalysisInfos, and a missing data field throws into the
                // catch.
                if (quantizationApiResult.ErrorNo != 0)
                {
                    return quantizationApiResult;
                }

                string jsonResult = jsonObj.GetValue("data").ToString();
                quantizationApiResult.Result = JsonConvert.DeserializeObject<FinanceAnalysisInfos>(jsonResult);

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<FinanceAnalysisInfos>(ERROR_PARSE_EXCEPTION, ex.Message);
            }

        }

        /// <summary>
        /// 添加策略超市参数模板
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="strategyId"></param>
        /// <returns></returns>
        public QuantizationApiResult StrategyMallParamsAdd(string type, string module, string strategyId)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsAddResource,
                    Method = Method.POST
                };

                // Adds a record for strategyId under type and module with no extra fields; the
                // overload below also sends caller-supplied pairs.
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                request.AddParameters("strategyId", strategyId);

                IGlobal iGlobal = IoC.Get<IGlobal>();
                Global global = (Global)iGlobal;
                string zalbelixVersion = global.SystemConfig.GetItem(ZALBELIX_VERSION_PATH)?.Value;
                request.AddParameters("zalbelix_version", zalbelixVersion);

                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsAddResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 添加策略超市参数模板-自定义
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="strategyId"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public QuantizationApiResult StrategyMallParamsAdd(string type, string module, string strategyId, IList<KeyValuePair<string, string>> list)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsAddResource,
                    Method = Method.POST
                };

                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                request.AddParameters("strategyId", strategyId);

                // Each pair in list is added as its own parameter after the fixed ones, and a null
                // list sends only the fixed ones. Duplicate keys are added as given, and Request
                // decides how they go out.
                if (list != null)
                {
                    foreach (var pair in list)
                    {
                        request.AddParameters(pair.Key, pair.Value);
                    }
                }

                IGlobal iGlobal = IoC.Get<IGlobal>();
                Global global = (Global)iGlobal;
                string zalbelixVersion = global.SystemConfig.GetItem(ZALBELIX_VERSION_PATH)?.Value;
                request.AddParameters("zalbelix_version", zalbelixVersion);

                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsAddResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 查询策略超市量化参数模板信息 通用
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="strategyId"></param>
        /// <returns></returns>
        public QuantizationApiResult<StrategyMallInfo> StrategyMallTemplateParamsQuery(string type, string module, string strategyId, string strategyType)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsQueryResource,
                    Method = Method.POST
                };

                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                request.AddParameters("strategyId", strategyId);

                request.AddParameters("strategy_type", strategyType);

                // The file name is built as strategyType_strategyId_params.json; for example
                // HACLSC and 12 give HACLSC_12_params.json.
                string file_name = strategyType + "_" + strategyId + "_params.json";

                request.AddParameters("file_name", file_name);

                IGlobal iGlobal = IoC.Get<IGlobal>();
                Global global = (Global)iGlobal;
                string zalbelixVersion = global.SystemConfig.GetItem(ZALBELIX_VERSION_PATH)?.Value;
                request.AddParameters("zalbelix_version", zalbelixVersion);

                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<StrategyMallInfo>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult<StrategyMallInfo>(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsQueryResource);
                }

                QuantizationApiResult<StrategyMallInfo> quantizationApiResult = new QuantizationApiResult<StrategyMallInfo>();
                JObject jsonObj = JObject.Parse(result);
                quantizationApiResult.ErrorNo = jsonObj.GetValue("error_no").Value<int>();
                quantizationApiResult.ErrorInfo = jsonObj.GetValue("error_info").Value<string>();

                // A non-zero error_no returns early. Otherwise data is wrapped under
                // sm_params_list, sm_common_list or sm_notebook_list for the three known
                // type/module pairs, and any other pair leaves Result null with ErrorNo 0.
                if (quantizationApiResult.ErrorNo != 0)
                {
                    return quantizationApiResult;
                }

                //服务端返回的策略信息格式不正常，需要自己加一下
                string jsonResult = jsonObj.GetValue("data").ToString();
                if (type == "HACLSC" && module == "params")
                {
                    jsonResult = "{\r\n" +
                                    "  \"sm_params_list\": " + jsonResult +
                                "}";
                    quantizationApiResult.Result = JsonConvert.DeserializeObject<StrategyMallInfo>(jsonResult);
                }
                else if(type == "HACLSC" && module == "common")
                {
                    jsonResult = "{\r\n" +
                                    "  \"sm_common_list\": " + jsonResult +
                                "}";
                    quantizationApiResult.Result = JsonConvert.DeserializeObject<StrategyMallInfo>(jsonResult);
                }
                else if (type == "COMMON" && module == "notebook")
                {
                    jsonResult = "{\r\n" +
                                    "  \"sm_notebook_list\": " + jsonResult +
                                "}";
                    quantizationApiResult.Result = JsonConvert.DeserializeObject<StrategyMallInfo>(jsonResult);
                }

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<StrategyMallInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 查询策略超市量化参数删除
        /// </summary>
        /// <param name="module"></param>
        /// <returns></returns>
        public QuantizationApiResult StrategyMallTemplateParamsDelete(string type, string module, string strategyId, string createTime)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsDeleteResource,
                    Method = Method.POST
                };

                // Deletes the record identified by type, module, strategyId and create_time, with
                // createTime passed through unchanged.
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                request.AddParameters("strategyId", strategyId);
                request.AddParameters("create_time", createTime);

                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsDeleteResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 量化超市新建交易
        /// </summary>
        /// <param name="strategyType"></param>
        /// <param name="strategyId"></param>
        /// <param name="strategyData"></param>
        /// <returns></returns>
        public QuantizationApiResultEx StrategyMallAddTrade(string strategyType ,string strategyId , string strategyData)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = AddTradeResource,
                    Method = Method.POST
                };

                request.AddParameters("user_id", UserName);
                request.AddParameters("type", strategyType);
                // The trade name joins type, id and DateTime.Now.ToString(), so its date part
                // follows the current culture's format.
                string tradeName = strategyType + "_" + strategyId + "_" + System.DateTime.Now.ToString();
                request.AddParameters("name", tradeName);
                // frequency is fixed to minute. The strategy data goes out as file_data, and
                // strategyId also goes out as strategy_lv2_name.
                request.AddParameters("frequency", "minute");
                string file_name = strategyType + "_" + strategyId + "_params.json";
                request.AddParameters("file_name", file_name);
                request.AddParameters("file_data", strategyData);
                request.AddParameters("strategy_lv2_name", strategyId);

                request.CookieContainer = svrContainer;
                
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResultEx("failed", "服务器返回状态码：" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResultEx("failed", "Web Request error：" + AddTradeResource);
                }

                QuantizationApiResultEx quantizationApiResultEx = new QuantizationApiResultEx();
                JObject jsonObj = JObject.Parse(result);
                
                // Reply handling matches AddTrade: status success puts backtestId in Message, and
                // any other status puts the server's message there.
                quantizationApiResultEx.Status = jsonObj.GetValue("status").Value<string>();
                if (quantizationApiResultEx.Status == "success")
                {
                    quantizationApiResultEx.Message = jsonObj.GetValue("backtestId").Value<string>();
                }
                else
                {
                    quantizationApiResultEx.Message = jsonObj.GetValue("message").Value<string>();
                }
                return quantizationApiResultEx;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResultEx("failed", ex.Message);
            }
        }

        /// <summary>
        /// 量化超市新建交易参数查询自定义内容
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="tradeId"></param>
        /// <param name="strategyId"></param>
        /// <param name="strategyType"></param>
        /// <returns></returns>
        public QuantizationApiResult<StrategyMallInfo> StrategyMallTradeParamsQuery(string type, string module, string tradeId, string strategyId, string strategyType)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsQueryResource,
                    Method = Method.POST
                };

                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                // Keyed by trade_id. strategyId appears only inside file_name and is not sent as a
                // parameter of its own.
                request.AddParameters("trade_id", tradeId);

                request.AddParameters("strategy_type", strategyType);

                string file_name = strategyType + "_" + strategyId + "_params.json";

                request.AddParameters("file_name", file_name);

                IGlobal iGlobal = IoC.Get<IGlobal>();
                Global global = (Global)iGlobal;
                string zalbelixVersion = global.SystemConfig.GetItem(ZALBELIX_VERSION_PATH)?.Value;
                request.AddParameters("zalbelix_version", zalbelixVersion);

                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<StrategyMallInfo>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult<StrategyMallInfo>(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsQueryResource);
                }

                QuantizationApiResult<StrategyMallInfo> quantizationApiResult = new QuantizationApiResult<StrategyMallInfo>();
                JObject jsonObj = JObject.Parse(result);
                quantizationApiResult.ErrorNo = jsonObj.GetValue("error_no").Value<int>();
                quantizationApiResult.ErrorInfo = jsonObj.GetValue("error_info").Value<string>();

                if (quantizationApiResult.ErrorNo != 0)
                {
                    return quantizationApiResult;
                }

                string jsonResult = jsonObj.GetValue("data").ToString();
                // Data is always wrapped under sm_notebook_list here, whatever type and module
                // are, so Result always fills that one list.
                jsonResult = "{\r\n" +
                                "  \"sm_notebook_list\": " + jsonResult +
                            "}";
                quantizationApiResult.Result = JsonConvert.DeserializeObject<StrategyMallInfo>(jsonResult);
                

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<StrategyMallInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 超市模板信息修改
        /// </summary>
        /// <param name="type"></param>
        /// <param name="strategyType"></param>
        /// <param name="strategyId"></param>
        /// <param name="strategyData"></param>
        /// <returns></returns>
        public QuantizationApiResult StrategyMallTemplateParamsModify(string type,string strategyType, string strategyId, string strategyData)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsModifyResource,
                    Method = Method.POST
                };

                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);
                request.AddParameters("strategy_type", strategyType);
                request.AddParameters("file_data", strategyData);
                // The file name is built the same way as in the queries, from strategyType and
                // strategyId. The raw Response goes to ParseResult(Response) for the status, empty
                // and error_no checks.
                string file_name = strategyType + "_" + strategyId + "_params.json";

                request.AddParameters("file_name", file_name);
                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();
                return ParseResult(response);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 交易模块模板信息
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public QuantizationApiResult TradeTemplateParamsAdd(string type, string module, IList<KeyValuePair<string, string>> list = null)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsAddResource,
                    Method = Method.POST
                };

                // Sends type, module, any caller pairs and zalbelix_version, then hands the raw
                // Response to ParseResult(Response).
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);
                request.AddParameters("module", module);

                if (list != null)
                {
                    foreach (var pair in list)
                    {
                        request.AddParameters(pair.Key, pair.Value);
                    }
                }

                IGlobal iGlobal = IoC.Get<IGlobal>();
                Global global = (Global)iGlobal;
                string zalbelixVersion = global.SystemConfig.GetItem(ZALBELIX_VERSION_PATH)?.Value;
                request.AddParameters("zalbelix_version", zalbelixVersion);

                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();
                return ParseResult(response);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 交易模块模板信息修改
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public QuantizationApiResult TradeTemplateParamsModify(string type, string module, IList<KeyValuePair<string, string>> list = null)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsModifyResource,
                    Method = Method.POST
                };

                // Same as TradeTemplateParamsAdd on the modify path, but without zalbelix_version.
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);
                request.AddParameters("module", module);

                if ( list != null)
                {
                    foreach(var pair in list)
                    {
                        request.AddParameters(pair.Key, pair.Value);
                    }
                }
                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();
                return ParseResult(response);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 交易模块模板信息删除
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public QuantizationApiResult TradeTemplateParamsDel(string type, string module, IList<KeyValuePair<string, string>> list = null)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsDeleteResource,
                    Method = Method.POST
                };

                // Delete counterpart with the same parameter building and no zalbelix_version.
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);
                request.AddParameters("module", module);

                if (list != null)
                {
                    foreach (var pair in list)
                    {
                        request.AddParameters(pair.Key, pair.Value);
                    }
                }
                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();
                return ParseResult(response);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 交易模块模板参数查询
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="qryType"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public QuantizationApiResult<TradeTemplateInfo> TradeTemplateParamsQuery(string type, string module, string qryType = null, IList<KeyValuePair<string, string>> list = null, string flag = null)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsQueryResource,
                    Method = Method.POST
                };

                // Queries one template slice and wraps data under a key chosen by type, module,
                // qryType and flag before deserializing into TradeTemplateInfo. A non-zero
                // error_no, a missing data field or an unmatched combination all leave Result
                // null.
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);
                request.AddParameters("module", module);

                if (qryType != null)
                {
                    request.AddParameters("qry_type", qryType);
                }

                if (list != null)
                {
                    foreach (var pair in list)
                    {
                        request.AddParameters(pair.Key, pair.Value);
                    }
                }

                IGlobal iGlobal = IoC.Get<IGlobal>();
                Global global = (Global)iGlobal;
                string zalbelixVersion = global.SystemConfig.GetItem(ZALBELIX_VERSION_PATH)?.Value;
                request.AddParameters("zalbelix_version", zalbelixVersion);

                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<TradeTemplateInfo>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult<TradeTemplateInfo>(ERROR_PARSE_EXCEPTION, "返回结果为空");
                }

                QuantizationApiResult<TradeTemplateInfo> quantizationApiResult = new QuantizationApiResult<TradeTemplateInfo>();
                JObject jsonObj = JObject.Parse(result);
                quantizationApiResult.ErrorNo = jsonObj.GetValue("error_no").Value<int>();
                quantizationApiResult.ErrorInfo = jsonObj.GetValue("error_info").Value<string>();

                if (quantizationApiResult.ErrorNo != 0)
                {
                    return quantizationApiResult;
                }

                // The null-conditional turns a missing data field into a normal return with Result
                // null instead of an exception.
                string jsonResult = jsonObj.GetValue("data")?.ToString();

                if (jsonResult == null)
                {
                    return quantizationApiResult;
                }

                // The branches are tested in order. For example, module trade with qryType
                // transac_params skips the first branch, because trade matches only the three
                // stock qry types, and lands in the transac_params branch.
                if (type == "ZALBELIX")
                {
                    if (module == "trade" && (qryType == "trade_stocks" || qryType == "trade_handle_stocks" || qryType == "trade_add_stocks"))
                    {
                        jsonResult = "{\r\n" +
                                        "  \"zalbelix_trade_stock_list\": " + jsonResult +
                                    "}";
                        quantizationApiResult.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(jsonResult);
                    }
                    else if (module == "common" && qryType == "strategy_info")
                    {
                        jsonResult = "{\r\n" +
                                        "  \"zalbelix_common_strategy_list\": " + jsonResult +
                                    "}";
                        quantizationApiResult.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(jsonResult);
                    }
                    else if (module == "common" && qryType == "all_factor")
                    {
                        jsonResult = "{\r\n" +
                                        "  \"zalbelix_common_custom_factor\": " + jsonResult +
                                    "}";
                        quantizationApiResult.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(jsonResult);
                    }
                    else if (qryType == "transac_params")  //买卖参数设置
                    {
                        jsonResult = "{\r\n" +
                                        "  \"zalbelix_bs_params\": " + jsonResult +
                                    "}";
                        quantizationApiResult.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(jsonResult);
                    }
                    else if (qryType == "factor_params")  //因子参数设置
                    {
                        jsonResult = "{\r\n" +
                                        "  \"zalbelix_factor_params\": " + jsonResult +
                                    "}";
                        quantizationApiResult.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(jsonResult);
                    }
                    else if (qryType == "index_type" || qryType == "black_index_type" || qryType == "index_params" || qryType == "black_index_params"
                                || qryType == "gn_type" || qryType == "hy_type" || qryType == "dy_type")
                    {
                        // flag KSAIV1 selects the _v1 key; any other flag, null included, selects
                        // the plain exchange factor key for the seven listed qryType values.
                        if (flag == "KSAIV1")
                        {
                            jsonResult = "{\r\n" +
                                       "  \"zalbelix_common_exchange_factor_v1\": " + jsonResult +
                                   "}";
                            quantizationApiResult.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(jsonResult);
                        }
                        else
                        {
                            jsonResult = "{\r\n" +
                                     "  \"zalbelix_common_exchange_factor\": " + jsonResult +
                                 "}";
                            quantizationApiResult.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(jsonResult);
                        }

                    }
                    else if (qryType == "wizard_factor")
                    {
                        jsonResult = "{\r\n" +
                                        "  \"zalbelix_wizard_factor_init\": " + jsonResult +
                                    "}";
                        quantizationApiResult.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(jsonResult);
                    }
                    else if(qryType == "trade_black_stocks")
                    {
                        jsonResult = "{\r\n" +
                                        "  \"black_stock_list\": " + jsonResult +
                                    "}";
                        quantizationApiResult.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(jsonResult);
                    }
                }
                else if (type == "RSI_system")
                {
                    //RSI等权
                    if (module == "strategy_stock" || module == "target_stock" || module == "init_stock")
                    {
                        // For RSI_system only module picks the key; qryType and flag are not
                        // consulted.
                        jsonResult = "{\r\n" +
                                        "  \"rsi_stock_list\": " + jsonResult +
                                    "}";
                        quantizationApiResult.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(jsonResult);
                    }
                    else if (module == "create_stock_params")
                    {
                        jsonResult = "{\r\n" +
                                        "  \"rsi_stock_params\": " + jsonResult +
                                    "}";
                        quantizationApiResult.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(jsonResult);
                    }
                    else if (module == "stock_trade_params")
                    {
                        jsonResult = "{\r\n" +
                                        "  \"rsi_trade_params\": " + jsonResult +
                                    "}";
                        quantizationApiResult.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(jsonResult);
                    }
                }

                return quantizationApiResult;
            }
            catch
            {
                // Any exception here gives ERROR_PARSE_EXCEPTION with a fixed message instead of
                // the exception text.
                return new QuantizationApiResult<TradeTemplateInfo>(ERROR_PARSE_EXCEPTION, "服务端返回数据解析失败");
            }
        }

        /// <summary>
        /// 生成策略
        /// </summary>
        /// <param name="strategyName"></param>
        /// <returns></returns>
        public QuantizationApiResult<TradeTemplateIdInfo> TradeTemplateStrategyAdd(string strategyName)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateStrategyAddResource,
                    Method = Method.POST
                };

                // Creates a stock strategy named strategyName.
                request.AddParameters("user_id", UserName);
                request.AddParameters("business_type", "stock");
                request.AddParameters("strategy_name", strategyName);

                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<TradeTemplateIdInfo>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult<TradeTemplateIdInfo>(ERROR_PARSE_EXCEPTION, "返回结果为空");
                }

                QuantizationApiResult<TradeTemplateIdInfo> quantizationApiResult = new QuantizationApiResult<TradeTemplateIdInfo>();
                JObject jsonObj = JObject.Parse(result);
                quantizationApiResult.ErrorNo = jsonObj.GetValue("error_no").Value<int>();
                quantizationApiResult.ErrorInfo = jsonObj.GetValue("error_info").Value<string>();

                if (quantizationApiResult.ErrorNo != 0)
                {
                    return quantizationApiResult;
                }

                quantizationApiResult.Result = new TradeTemplateIdInfo();
                // On error_no 0 the new id is read from the top-level strategy_id field, not from
                // data, and a missing field throws into the catch.
                quantizationApiResult.Result.strategy_id = jsonObj.GetValue("strategy_id").Value<string>();

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TradeTemplateIdInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 量化配置交易状态查询
        /// </summary>
        /// <param name="type"></param>
        /// <param name="tradeId"></param>
        /// <returns></returns>
        public QuantizationApiResult<TradeTemplateStatusInfo> TradeTemplateStatusQuery(string type, string tradeId)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateTradeStatusQueryResource,
                    Method = Method.POST
                };

                request.AddParameters("user_id", UserName);

                // type and tradeId are each sent only when non-null.
                if (type != null)
                {
                    request.AddParameters("type", type);
                }

                if (tradeId != null)
                {
                    request.AddParameters("trade_id", tradeId);
                }

                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<TradeTemplateStatusInfo>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult<TradeTemplateStatusInfo>(ERROR_PARSE_EXCEPTION, "返回结果为空");
                }

                QuantizationApiResult<TradeTemplateStatusInfo> quantizationApiResult = new QuantizationApiResult<TradeTemplateStatusInfo>();
                JObject jsonObj = JObject.Parse(result);
                quantizationApiResult.ErrorNo = jsonObj.GetValue("error_no").Value<int>();
                quantizationApiResult.ErrorInfo = jsonObj.GetValue("error_info").Value<string>();

                if (quantizationApiResult.ErrorNo != 0)
                {
                    return quantizationApiResult;
                }

                quantizationApiResult.Result = new TradeTemplateStatusInfo();
                quantizationApiResult.Result.trade_status = jsonObj.GetValue("trade_status").Value<string>();

                // trade_status is always read on success, but trade_id and trade_name are read
                // only when it equals "0"; for any other status they stay unset.
                if(quantizationApiResult.Result.trade_status =="0")
                {
                    quantizationApiResult.Result.trade_id = jsonObj.GetValue("trade_id").Value<string>();
                    quantizationApiResult.Result.trade_name = jsonObj.GetValue("trade_name").Value<string>();
                }

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TradeTemplateStatusInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 生成交易模块参数模板
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public QuantizationApiResult<string> TemplateTradeParamsInfoCreate(string type)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateTradeParamsInfoCreateResource,
                    Method = Method.POST
                };

                // Creates trade params for type and returns the new trade_id taken from inside
                // data.
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);

                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<string>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (string.IsNullOrEmpty(result))
                {
                    return new QuantizationApiResult<string>(ERROR_PARSE_EXCEPTION, "服务端返回空");
                }

                QuantizationApiResult<string> quantizationApiResult = new QuantizationApiResult<string>();

                JObject jsonObj = JObject.Parse(result);
                quantizationApiResult.ErrorNo = jsonObj.GetValue("error_no").Value<int>();
                quantizationApiResult.ErrorInfo = jsonObj.GetValue("error_info").Value<string>();
                // Only a negative error_no returns early. Zero or positive values go on, so data
                // must then be an object holding trade_id, or the parse throws into the catch.
                if (quantizationApiResult.ErrorNo < 0)
                {
                    return quantizationApiResult;
                }

                // data is converted to text and parsed again as a JObject, so an array or a
                // missing data field throws here.
                JObject jsonData = JObject.Parse(jsonObj.GetValue("data").ToString());

                quantizationApiResult.Result = jsonData.GetValue("trade_id").Value<string>();

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<string>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 投资指导书查询
        /// </summary>
        /// <param name="strategyId"></param>
        /// <returns></returns>
        public QuantizationApiResult<TemplateStrategyInfo> TemplateStrategyInfoQuery(string strategyId)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateStrategyInfoQueryResource,
                    Method = Method.POST
                };

                request.AddParameters("user_id", UserName);
                // The strategyId argument is sent as backtestContentId. ParseResult<T>(string)
                // reports empty content, a negative error_no, an error_no of 2 and empty data as
                // errors.
                request.AddParameters("backtestContentId", strategyId);

                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<TemplateStrategyInfo>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                return ParseResult<TemplateStrategyInfo>(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TemplateStrategyInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 生成回测模块参数模板
        /// </summary>
        /// <param name="type"></param>
        /// <param name="backTestId"></param>
        /// <returns></returns>
        public QuantizationApiResult TemplateBackTestParamsInfoCreate(string type, string backTestId)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateBackTestParamsInfoCreateResource,
                    Method = Method.POST
                };

                // Sends type and backtest_id. Only error_no and error_info of the reply matter,
                // via ParseResult(string), which also handles empty content.
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);
                request.AddParameters("backtest_id", backTestId);

                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 回测构建
        /// </summary>
        /// <param name="backTestType"></param>
        /// <param name="backTestId"></param>
        /// <param name="frequency"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="baseCapital"></param>
        /// <param name="code"></param>
        /// <param name="strategyId"></param>
        /// <param name="stockName"></param>
        /// <returns></returns>
        public QuantizationApiResult<TemplateBackTestIdInfo> TemplateBackTestBuild(string backTestType, string backTestId, string frequency, string startTime, string endTime, string baseCapital, string code, string strategyId, string stockName)
        {
            try
            {
                // An empty or null stockName is replaced with the default benchmark 000300.SS
                // before anything is sent.
                if (string.IsNullOrEmpty(stockName))
                {
                    stockName = "000300.SS";
                }

                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateBackTestBuildResource,
                    Method = Method.POST
                };

                request.AddParameters("user_id", UserName);
                request.AddParameters("backtest_type", backTestType);
                request.AddParameters("backtest_id", backTestId);
                request.AddParameters("frequency", frequency);
                request.AddParameters("startTime", startTime);
                request.AddParameters("endTime", endTime);
                request.AddParameters("baseCapital", baseCapital);
                request.AddParameters("code", code);
                request.AddParameters("algorithmId", strategyId);
                request.AddParameters("benchmark", stockName);
                request.AddParameters("business_type", "stock");
                // price_impact and volume_limit are fixed values, and business_type is always
                // stock.
                request.AddParameters("price_impact", "0.1");
                request.AddParameters("volume_limit", "25");

                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<TemplateBackTestIdInfo>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult<TemplateBackTestIdInfo>(ERROR_PARSE_EXCEPTION, "返回结果为空");
                }

                QuantizationApiResult<TemplateBackTestIdInfo> quantizationApiResult = new QuantizationApiResult<TemplateBackTestIdInfo>();

                JObject jsonObj = JObject.Parse(result);
                // This endpoint answers with code and message rather than error_no. Any code other
                // than "1" gives ERROR_PARSE_EXCEPTION with the server's message, and a missing
                // code throws into the catch.
                string error_code = jsonObj.GetValue("code").Value<string>();
                if (error_code != "1")
                {
                    quantizationApiResult.ErrorNo = ERROR_PARSE_EXCEPTION;
                    quantizationApiResult.ErrorInfo = jsonObj.GetValue("message").Value<string>();
                    return quantizationApiResult;
                }

                string jsonResult = jsonObj.GetValue("data").ToString();
                // data [] gives -1 with 应答结果为[]; any other data is deserialized into
                // TemplateBackTestIdInfo.
                if (jsonResult == "[]")
                {
                    quantizationApiResult.ErrorNo = -1;
                    quantizationApiResult.ErrorInfo = "应答结果为[]";
                    return quantizationApiResult;
                }

                quantizationApiResult.Result = JsonConvert.DeserializeObject<TemplateBackTestIdInfo>(jsonResult);

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TemplateBackTestIdInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 回测构建终止
        /// </summary>
        /// <param name="backtestId"></param>
        /// <returns></returns>
        public QuantizationApiResult TemplateBackTestTerminate(string backtestId)
        {
            Request request = new Request()
            {
                Domain = server,
                Resource = TemplateBackTestTerminateResource,
                Method = Method.POST
            };

            // Only the HTTP status is checked, and there is no catch, so an exception from
            // GetResponse reaches the caller.
            request.AddParameters("user_id", UserName);
            request.AddParameters("backtest_id", backtestId);

            request.CookieContainer = svrContainer;

            Response response = request.GetResponse();

            //检查HTTP应答状态码
            int statusCode = (int)response.Status;
            if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
            {
                return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
            }

            // Any status below 400 is reported as 0 with 停止成功, without reading the body.
            return new QuantizationApiResult(0, "停止成功");
        }

        /// <summary>
        /// 回测详情查询
        /// </summary>
        /// <param name="backtestId"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public QuantizationApiResult<TemplateBackTestDetailInfo> TemplateBackTestDetailQuery(string backtestId, string offset)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateBackTestDetailQueryResource,
                    Method = Method.POST,
                    TimeOut = 60000//60秒
                };

                // Detail query with a 60000 timeout and offset passed as text. HTTP failures give
                // -1, and ParseResult<T>(string) applies its body rules.
                request.AddParameters("user_id", UserName);
                request.AddParameters("backtest_id", backtestId);
                request.AddParameters("offset", offset);

                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<TemplateBackTestDetailInfo>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                return ParseResult<TemplateBackTestDetailInfo>(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TemplateBackTestDetailInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 回测详情新接口查询
        /// </summary>
        /// <param name="backtestId"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public QuantizationApiResult<TemplateBackTestDetailInfo> TemplateBackTestDetailQueryNew(string backtestId, string offset)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateBackTestDetailQueryResourceNew,
                    Method = Method.POST,
                    TimeOut = 60000//60秒
                };

                request.AddParameters("user_id", UserName);
                // Same as TemplateBackTestDetailQuery, except the backtestId argument is sent as
                // strategy_id to the newer path; the result uses the same
                // TemplateBackTestDetailInfo model.
                request.AddParameters("strategy_id", backtestId);
                request.AddParameters("offset", offset);

                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<TemplateBackTestDetailInfo>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                return ParseResult<TemplateBackTestDetailInfo>(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TemplateBackTestDetailInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        ///  回测详情统计查询
        /// </summary>
        /// <param name="strategyid"></param>
        /// <returns></returns>
        public QuantizationApiResult<TemplateBackTestSummaryInfo> TemplateGetBacktestSummaryQuery(string strategyid)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateGetBackTestSummaryQueryResource,
                    Method = Method.POST,
                    TimeOut = 60000//60秒
                };

                // Summary for strategyid with a 60000 timeout; data goes into
                // TemplateBackTestSummaryInfo through ParseResult<T>(string).
                request.AddParameters("user_id", UserName);
                request.AddParameters("strategy_id", strategyid);

                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<TemplateBackTestSummaryInfo>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                return ParseResult<TemplateBackTestSummaryInfo>(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TemplateBackTestSummaryInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 回测日志查询
        /// </summary>
        /// <param name="logType"></param>
        /// <param name="backtestId"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public QuantizationApiResult<BackTestLogInfo> GetStrategyBacktestLog(string logType, string backtestId, string offset)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateBackTestLogGetResource,
                    Method = Method.POST,
                    TimeOut = 60000//60秒
                };

                // Sends the backtest id with log_type and offset. Empty data [] or {} comes back
                // as ErrorNo -1 with the server's error_info.
                request.AddParameters("user_id", UserName);
                request.AddParameters("backtest_id", backtestId);
                request.AddParameters("log_type", logType);
                request.AddParameters("offset", offset);

                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<BackTestLogInfo>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                return ParseResult<BackTestLogInfo>(result);
            }
            catch (Exception ex)
            { 
                return new QuantizationApiResult<BackTestLogInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 回测列表查询
        /// </summary>
        /// <param name="backtestType"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public QuantizationApiResult<TemplateBackTestListInfo> TemplateBackTestListQuery(string backtestType, string offset)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateBackTestListQueryResource,
                    Method = Method.POST
                };

                // Lists backtests of backtestType starting at offset, with no timeout override.
                request.AddParameters("user_id", UserName);
                request.AddParameters("backtest_type", backtestType);
                request.AddParameters("offset", offset);

                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<TemplateBackTestListInfo>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                return ParseResult<TemplateBackTestListInfo>(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TemplateBackTestListInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 回测记录删除
        /// </summary>
        /// <param name="backTestId"></param>
        /// <returns></returns>
        public QuantizationApiResult TemplateBackTestDelete(string backTestId)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateBackTestDeleteResource,
                    Method = Method.POST
                };

                // Deletes one backtest by id. The reply's error_no is returned unchanged, and
                // empty or non-JSON replies give ERROR_PARSE_EXCEPTION.
                request.AddParameters("user_id", UserName);
                request.AddParameters("backtest_id", backTestId);

                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        ///  回测记录更名
        /// </summary>
        /// <param name="backTestId"></param>
        /// <param name="backTestName"></param>
        /// <returns></returns>
        public QuantizationApiResult TemplateBackTestReName(string backTestId, string backTestName)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateBackTestReNameResource,
                    Method = Method.POST
                };

                // Renames a backtest, with the same status, empty and error_no handling as
                // TemplateBackTestDelete.
                request.AddParameters("user_id", UserName);
                request.AddParameters("backtest_id", backTestId);
                request.AddParameters("backtest_name", backTestName);

                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        ///  回测记录导出
        /// </summary>
        /// <param name="backTestId"></param>
        /// <param name="fileSavePath"></param>
        /// <param name="errorInfo"></param>
        public void TemplateBackTestExport(string backTestId, string fileSavePath, out string errorInfo)
        {
            try
            {
                // Posts user_id and backtest_id with WebClient, then either saves the returned
                // bytes as a file in fileSavePath or reports a server error. errorInfo is empty
                // when a file was saved and holds the error text otherwise.
                string url = string.Format("{0}{1}", this.server.TrimEnd(new char[] { '/' }), TemplateBackTestExportResource);
                WebClient webClient = new WebClient();
                List<Cookie> cookies = GetAllCookies(svrContainer);

                webClient.Headers.Add(HttpRequestHeader.Cookie, string.Join(";", cookies.Select(a => string.Format("{0} = {1}", a.Name, a.Value))));

                NameValueCollection postValues = new NameValueCollection()
                {
                    { "user_id", UserName},
                    { "backtest_id", backTestId}
                };

                byte[] responseArray = webClient.UploadValues(url, postValues);
                // The bytes are decoded as UTF-8 only to look for error_no. Any reply whose
                // decoded text contains that word is taken as a JSON error, and nothing is
                // written.
                string result = Encoding.UTF8.GetString(responseArray);
                if (result.Contains("error_no"))
                {
                    QuantizationApiResult quantizationApiResult = ParseResult(result);
                    errorInfo = string.Format("error_no：{0}，error_info：{1}", quantizationApiResult.ErrorNo, quantizationApiResult.ErrorInfo);
                }
                else
                {
                    string fileName = "unknown";
                    // Example: the header attachment; filename=r.zip splits on ; into parts, the
                    // trimmed part filename=r.zip matches, and the name becomes r.zip. Without the
                    // header or a filename part, the name stays unknown.
                    string contentDisposition = webClient.ResponseHeaders["Content-Disposition"];
                    if (!string.IsNullOrEmpty(contentDisposition))
                    {
                        string[] headItems = contentDisposition.Split(new char[] {';'});
                        foreach (var item in headItems)
                        {
                            if (item.Trim().StartsWith("filename="))
                            {
                                fileName = item.Trim().Substring("filename=".Length);
                                break;
                            }
                        }
                    }

                    // Path.GetFileName keeps only the last path segment, so a header name like
                    // ../x.zip or dir/x.zip becomes x.zip and the file stays in fileSavePath. An
                    // empty, . or .. result falls back to unknown.
                    fileName = Path.GetFileName(fileName);
                    if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
                    {
                        fileName = "unknown";
                    }


                    // The path joins fileSavePath and the name with /, and File.WriteAllBytes
                    // overwrites any existing file of that name.
                    File.WriteAllBytes(string.Format("{0}/{1}", fileSavePath, fileName), responseArray);
                    errorInfo = string.Empty;
                }

                webClient.Dispose();
            }
            catch (Exception ex)
            {
                errorInfo = ex.Message;
            }
        }


        /// <summary>
        /// 融资融券登录
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="isSignAppropriateness"></param>
        /// <returns></returns>
        public QuantizationApiResult LoginRZRQ(string username, string password, string isSignAppropriateness)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = RZRQLoginResource,
                    Method = Method.POST
                };
                // Posts username, password and issignappropriateness unchanged, with no encryption
                // step, and judges the reply by error_no. OtherLogin also calls this method when
                // the new login path answers 405.
                request.AddParameters("username", username);
                request.AddParameters("password", password);
                request.AddParameters("issignappropriateness", isSignAppropriateness);
                request.CookieContainer = svrContainer;
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + RZRQLoginResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 登录QT
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="businessType"></param>
        /// <returns></returns>
        public QuantizationApiResult OtherLogin(string username, string password, string businessType, string isSignAppropriateness, string nodeType)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = OtherLoginResource,
                    Method = Method.POST
                };

                // Credentials go through SM34Helper when the IS_ENABLE_SM34_ENCRYPT setting is
                // true. encrypt_type is then 2, and 0 otherwise, matching how username and
                // password are sent.
                bool isEncrypt = SettingService.Read<bool>(IS_ENABLE_SM34_ENCRYPT);
                request.AddParameters("encrypt_type", isEncrypt ? "2" : "0");
                request.AddParameters("username", isEncrypt ? SM34Helper.Encrypt(username, SM34_ENCRYPT_KEY) : username);
                request.AddParameters("password", isEncrypt ? SM34Helper.Encrypt(password, SM34_ENCRYPT_KEY) : password);
                request.AddParameters("issignappropriateness", isSignAppropriateness);

                // account_type, and every field added under it, is sent only when businessType is
                // non-empty.
                if (!string.IsNullOrEmpty(businessType))
                {
                    request.AddParameters("account_type", businessType);
                    if (businessType == "PTRADE_FUTURE_INTERFACE")
                    {
                        var global = (Global)IoC.Get<IGlobal>();
                        // The client info fields are added only when FutuUser is set.
                        // AppAbnormalType is sent as its ToString text.
                        if (global.FutuUser != null)
                        {
                            var futuUser = global.FutuUser;
                            request.AddParameters("app_sys_info", futuUser.AppSysInfo);
                            request.AddParameters("app_sys_info_integrity", futuUser.AppSysInfoIntegrity);
                            request.AddParameters("app_abnormal_type", futuUser.AppAbnormalType.ToString());
                            request.AddParameters("app_id", futuUser.AppId);
                            request.AddParameters("future_counter_type", futuUser.FutureCounterType);
                        }

                        //ka模式时支持客户指定服务器
                        bool? isKaMode = global.QuantizationContext.IsLocalMode;
                        // Station settings are added only when IsLocalMode is true; null or false
                        // skips them. Each attribute is sent only when non-empty.
                        if (isKaMode != null && isKaMode == true)
                        {
                            var configItem = SettingService.ReadCurrentFutureStation();
                            if (configItem != null)
                            {
                                if (!string.IsNullOrEmpty(configItem.GetAttribute("auth_code")))
                                {
                                    request.AddParameters("auth_code", configItem.GetAttribute("auth_code"));
                                }
                                // servers needs both address and port, joined as address:port; for
                                // example host and 9000 give host:9000. If either is empty,
                                // servers is omitted.
                                if (!string.IsNullOrEmpty(configItem.GetAttribute("address")) && !string.IsNullOrEmpty(configItem.GetAttribute("port")))
                                {
                                    request.AddParameters("servers", string.Format("{0}:{1}", configItem.GetAttribute("address"), configItem.GetAttribute("port")));
                                }
                                if (!string.IsNullOrEmpty(configItem.GetAttribute("license_file")))
                                {
                                    // license_file is expanded with Path.GetFullPath, so a
                                    // relative path is resolved against the process's current
                                    // directory before it is sent.
                                    request.AddParameters("license_file", Path.GetFullPath(configItem.GetAttribute("license_file")));
                                }
                                if (!string.IsNullOrEmpty(configItem.GetAttribute("broker_id")))
                                {
                                    request.AddParameters("broker_id", configItem.GetAttribute("broker_id"));
                                }
                            }
                        }
                    }
                }
                request.CookieContainer = svrContainer;

                //如果用户自定义开通权限则传channelType
                char channelType = TradeHelper.GetUserDefinedOpEntrustWay(SettingService.Read<string>(QT_LOGIN_OP_ENTRUST_WAY), nodeType);

                // '\0' means no user-defined entrust way, and then op_entrust_way is left out.
                if (channelType != '\0')
                {
                    request.AddParameters("op_entrust_way", channelType.ToString());
                }

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    // A 405 is the only status retried, through LoginRZRQ with the original
                    // arguments, so the fallback gets the unencrypted username and password. Every
                    // other status of 400 or more ends as -1.
                    if (statusCode == 405)
                    {
                        return LoginRZRQ(username, password, isSignAppropriateness);
                    }
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + OtherLoginResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 量化配置账户资金查询
        /// </summary>
        /// <returns></returns>
        public QuantizationApiResult<TemplateAccountFundInfo> TemplateQueryAccountFund()
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateAccountFundQueryResource,
                    Method = Method.POST
                };

                // Posts type=MA and, on error_no 0, reads enable_balance and total_asset from the
                // top level of the reply rather than from data.
                request.AddParameters("type","MA");
                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<TemplateAccountFundInfo>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult<TemplateAccountFundInfo>(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateAccountFundQueryResource);
                }

                QuantizationApiResult<TemplateAccountFundInfo> quantizationApiResult = new QuantizationApiResult<TemplateAccountFundInfo>();
                JObject jsonObj = JObject.Parse(result);
                quantizationApiResult.ErrorNo = jsonObj.GetValue("error_no").Value<int>();
                quantizationApiResult.ErrorInfo = jsonObj.GetValue("error_info").Value<string>();

                if (quantizationApiResult.ErrorNo != 0)
                {
                    return quantizationApiResult;
                }

                quantizationApiResult.Result = new TemplateAccountFundInfo();
                // Value<double?> turns a JSON null into null, while a missing field throws into
                // the catch.
                quantizationApiResult.Result.enable_balance = jsonObj.GetValue("enable_balance").Value<double?>();
                quantizationApiResult.Result.total_asset = jsonObj.GetValue("total_asset").Value<double?>();

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TemplateAccountFundInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 量化配置账户持仓查询
        /// </summary>
        /// <returns></returns>
        public QuantizationApiResult<TemplateAccountHoldInfos> TemplateQueryAccountHold(bool bQuery = true)
        {
            // With bQuery false and a cached result, the cache is returned without a request. The
            // default true always queries.
            if (!bQuery && templateAccountHoldInfo != null)
            {
                return templateAccountHoldInfo;
            }

            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateAccountHoldQueryResource,
                    Method = Method.POST
                };

                request.AddParameters("type", "MA_SELL");
                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<TemplateAccountHoldInfos>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult<TemplateAccountHoldInfos>(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateAccountHoldQueryResource);
                }

                QuantizationApiResult<TemplateAccountHoldInfos> quantizationApiResult = new QuantizationApiResult<TemplateAccountHoldInfos>();
                JObject jsonObj = JObject.Parse(result);
                quantizationApiResult.ErrorNo = jsonObj.GetValue("error_no").Value<int>();
                quantizationApiResult.ErrorInfo = jsonObj.GetValue("error_info").Value<string>();

                if (quantizationApiResult.ErrorNo != 0)
                {
                    return quantizationApiResult;
                }

                // data is wrapped under ma_hold_list so it fills that list of
                // TemplateAccountHoldInfos; for example data [{...},{...}] gives two holds.
                string jsonResult = jsonObj.GetValue("data").ToString();

                //服务器返回的策略信息格式不正常，需要自己加一下
                jsonResult = "{\r\n" +
                                "  \"ma_hold_list\": " + jsonResult +
                            "}";

                quantizationApiResult.Result = JsonConvert.DeserializeObject<TemplateAccountHoldInfos>(jsonResult);

                // Only a result that got this far, with ErrorNo 0 and deserialized data, is
                // cached. The failures above return without touching the cache.
                templateAccountHoldInfo = quantizationApiResult;

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TemplateAccountHoldInfos>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 快捷交易委托
        /// </summary>
        /// <param name="type">买：buy 卖：sell </param>
        /// <param name="stockCode">标的代码</param>
        /// <param name="price">委托价格</param>
        /// <param name="amount">委托数量</param>
        /// <returns></returns>
        public QuantizationApiResult QuickTradeEntrust(string type, string stockCode, string price,string amount)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateQuickTradeEntrustResource,
                    Method = Method.POST
                };

                // Posts type, stock, price and amount as the given text, without user_id. All
                // failures before parsing, and all exceptions, give -1.
                request.AddParameters("type", type);
                request.AddParameters("stock", stockCode);
                request.AddParameters("price", price);
                request.AddParameters("amount", amount);
                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(-1, "服务器返回空");
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }

        /// <summary>
        /// 查询量化中台时间
        /// </summary>
        /// <returns></returns>
        public string GetQuantizationServerTime()
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = QuantizationServerTimeQueryResource,
                    Method = Method.POST,
                    CookieContainer = svrContainer
                };

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    // null is the only failure signal. HTTP failure, empty content, a missing
                    // current_time field and any exception all return null, so callers must check
                    // for it before using the time.
                    return null;
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return null;
                }

                JObject jsonObj = JObject.Parse(result);
                // On success the current_time text is returned unchanged, with no parsing into a
                // date.
                string currentTime = jsonObj.GetValue("current_time").Value<string>();

                return currentTime;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 释放量化环境
        /// </summary>
        /// <returns></returns>
        public QuantizationApiResult CloseEnvironment()
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = StopUserDockerResource,
                    Method = Method.POST,
                    CookieContainer = svrContainer
                };

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                // Posts to the user docker stop path with only the session cookies. HTTP failures
                // give -1, and empty or bad replies give ERROR_PARSE_EXCEPTION.
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + StopUserDockerResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 启动量化环境
        /// </summary>
        /// <returns></returns>
        public bool OpenEnvironment()
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = string.Format("/hub/user/{0}", UserName),
                    Method = Method.GET,
                    CookieContainer = svrContainer
                };

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                // The body is ignored. Only a status of 500 or more, or an exception, gives false,
                // so 4xx statuses still return true.
                if (statusCode >= 500)
                {
                    return false;
                }

                return true;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 停止docker
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public QuantizationApiResult StopDocker(string userId)
        {
            try
            {
                Request request = new Request() { Domain = server, Resource = StopDockerResource, Method = Method.POST };
                // Stops the docker for the userId argument rather than UserName, and the reply is
                // judged by error_no.
                request.AddParameters("user_id", userId);
                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + StopUserDockerResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 启动docker
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public QuantizationApiResult StartDocker(string userId)
        {
            try
            {
                Request request = new Request() { Domain = server, Resource = StartDockerResource, Method = Method.POST };
                // Sends userId as user, not user_id. The empty-content message names
                // StopUserDockerResource, and the other handling matches StopDocker.
                request.AddParameters("user", userId);
                request.CookieContainer = svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + StopUserDockerResource);
                }

                return ParseResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }
        
        /// <summary>
        /// 检查docker状态
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public int CheckDocker(string userId, string serverAddress = null, CookieContainer cookieContainer = null)
        {
            try
            {
                // When given, serverAddress and cookieContainer replace the instance's server and
                // container for this call only; the fields themselves are not changed.
                Request request = new Request() { Domain = !string.IsNullOrEmpty(serverAddress)  ? serverAddress : server, Resource = CheckDockerResource, Method = Method.POST };
                request.AddParameters("user_id", userId);
                request.CookieContainer = (cookieContainer != null) ? cookieContainer : svrContainer;

                //发起请求
                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    // Every failure returns 0, so a docker_status of 0 cannot be told apart from a
                    // failed request.
                    return 0;
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return 0;
                }

                JObject jsonObj = JObject.Parse(result);
                // A missing docker_status throws and ends in the catch, which also returns 0.
                int status = jsonObj.GetValue("docker_status").Value<int>();

                return status;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// 期权因子结算器参数查询
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="qryType"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public QuantizationApiResult<List<ZALBELIXFactorSaveInfo>> ZALBELIXOptionFactorQuery(string type, string module, string qryType = null, string qryType2 = null, IList<KeyValuePair<string, string>> list = null)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsQueryResource,
                    Method = Method.POST
                };

                // Sends type, module, an optional qry_type and any caller pairs. qryType2 is not
                // sent; it only picks which property of the returned data object to deserialize.
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);
                request.AddParameters("module", module);

                if (qryType != null)
                {
                    request.AddParameters("qry_type", qryType);
                }

                if (list != null)
                {
                    foreach (var pair in list)
                    {
                        request.AddParameters(pair.Key, pair.Value);
                    }
                }

                IGlobal iGlobal = IoC.Get<IGlobal>();
                Global global = (Global)iGlobal;
                string zalbelixVersion = global.SystemConfig.GetItem(ZALBELIX_VERSION_PATH)?.Value;
                request.AddParameters("zalbelix_version", zalbelixVersion);

                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<List<ZALBELIXFactorSaveInfo>>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (result == null || result == "")
                {
                    return new QuantizationApiResult<List<ZALBELIXFactorSaveInfo>>(ERROR_PARSE_EXCEPTION, "返回结果为空");
                }

                QuantizationApiResult<List<ZALBELIXFactorSaveInfo>> quantizationApiResult = new QuantizationApiResult<List<ZALBELIXFactorSaveInfo>>();
                JObject jsonObj = JObject.Parse(result);
                quantizationApiResult.ErrorNo = jsonObj.GetValue("error_no").Value<int>();
                quantizationApiResult.ErrorInfo = jsonObj.GetValue("error_info").Value<string>();

                if (quantizationApiResult.ErrorNo != 0)
                {
                    return quantizationApiResult;
                }

                string jsonResult = jsonObj.GetValue("data")?.ToString();
                if (!string.IsNullOrEmpty(jsonResult))
                {
                    // data must be a JSON object here. An array makes JObject.Parse throw, and the
                    // catch returns the fixed parse-failure message.
                    JObject jsonData = JObject.Parse(jsonResult);

                    if (qryType2 != null)
                    {
                        // Example: data {"f1":[...],"f2":[...]} with qryType2 f2 deserializes only
                        // the f2 array. A null qryType2, empty data or a missing property leave
                        // Result null with ErrorNo 0.
                        string jsonResult1 = jsonData.GetValue(qryType2)?.ToString();
                        if (jsonResult1 != null)
                        {
                            quantizationApiResult.Result = JsonConvert.DeserializeObject<List<ZALBELIXFactorSaveInfo>>(jsonResult1);
                        }
                    }
                }

                return quantizationApiResult;
            }
            catch
            {
                return new QuantizationApiResult<List<ZALBELIXFactorSaveInfo>>(ERROR_PARSE_EXCEPTION, "服务端返回数据解析失败");
            }
        }

        /// <summary>
        /// KSAI交易股票池查询
        /// </summary>
        /// <param name="strType"></param>
        /// <param name="strModule"></param>
        /// <param name="strQryType"></param>
        /// <returns></returns>
        public QuantizationApiResult<ZALBELIXTradeStockPoolInfo> ZALBELIXTemplateParamsQuery(string strType, string strModule, string strQryType)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsQueryResource,
                    Method = Method.POST
                };

                // Sends type, module and qry_type and leaves every check to
                // ParseResult<T>(Response). data [] returns -1, while {} is deserialized.
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", strType);
                request.AddParameters("module", strModule);
                request.AddParameters("qry_type", strQryType);

                IGlobal iGlobal = IoC.Get<IGlobal>();
                Global global = (Global)iGlobal;
                string zalbelixVersion = global.SystemConfig.GetItem(ZALBELIX_VERSION_PATH)?.Value;
                request.AddParameters("zalbelix_version", zalbelixVersion);

                request.CookieContainer = svrContainer;

                return ParseResult<ZALBELIXTradeStockPoolInfo>(request.GetResponse());
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<ZALBELIXTradeStockPoolInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// KSAI市场实时风险查询接口
        /// </summary>
        /// <param name="strType"></param>
        /// <param name="strModule"></param>
        /// <param name="strQryType"></param>
        /// <returns></returns>
        public QuantizationApiResult<ZALBELIXMarketRiskParamInfo> ZALBELIXMarketRiskQuery(string strType, string strModule, string strQryType)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsQueryResource,
                    Method = Method.POST
                };

                // Same request shape as ZALBELIXTemplateParamsQuery, read into
                // ZALBELIXMarketRiskParamInfo.
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", strType);
                request.AddParameters("module", strModule);
                request.AddParameters("qry_type", strQryType);

                IGlobal iGlobal = IoC.Get<IGlobal>();
                Global global = (Global)iGlobal;
                string zalbelixVersion = global.SystemConfig.GetItem(ZALBELIX_VERSION_PATH)?.Value;
                request.AddParameters("zalbelix_version", zalbelixVersion);

                request.CookieContainer = svrContainer;

                return ParseResult<ZALBELIXMarketRiskParamInfo>(request.GetResponse());
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<ZALBELIXMarketRiskParamInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// KSAI参数添加接口
        /// </summary>
        /// <param name="strType"></param>
        /// <param name="strModule"></param>
        /// <param name="strJsonName"></param>
        /// <param name="strJsonValue"></param>
        /// <returns></returns>
        public QuantizationApiResult ZALBELIXTemplateParamsAdd(string strType, string strModule, string strJsonName, string strJsonValue)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsAddResource,
                    Method = Method.POST
                };

                request.AddParameters("user_id", UserName);
                request.AddParameters("type", strType);
                request.AddParameters("module", strModule);
                // The value goes out under a parameter name chosen by the caller, so the same
                // method can store any single field. The reply goes to ParseResult(Response).
                request.AddParameters(strJsonName, strJsonValue);

                IGlobal iGlobal = IoC.Get<IGlobal>();
                Global global = (Global)iGlobal;
                string zalbelixVersion = global.SystemConfig.GetItem(ZALBELIX_VERSION_PATH)?.Value;
                request.AddParameters("zalbelix_version", zalbelixVersion);

                request.CookieContainer = svrContainer;

                return ParseResult(request.GetResponse());
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 无源码参数查询公共接口
        /// </summary>
        /// <param name="strType"></param>
        /// <param name="strModule"></param>
        /// <param name="strStrategyType"></param>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        public QuantizationApiResult<string> CodelessCommonQuery(string strType, string strModule, string strStrategyType, string strFileName)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsQueryResource,
                    Method = Method.POST
                };

                // Returns data as raw JSON text through ParseJson for the given strategy_type and
                // file_name, and callers deserialize it themselves.
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", strType);
                request.AddParameters("module", strModule);
                request.AddParameters("strategy_type", strStrategyType);
                request.AddParameters("file_name", strFileName);

                IGlobal iGlobal = IoC.Get<IGlobal>();
                Global global = (Global)iGlobal;
                string zalbelixVersion = global.SystemConfig.GetItem(ZALBELIX_VERSION_PATH)?.Value;
                request.AddParameters("zalbelix_version", zalbelixVersion);

                request.CookieContainer = svrContainer;

                return ParseJson(request.GetResponse());
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<string>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 无源码参数更新公共接口
        /// </summary>
        /// <param name="strType"></param>
        /// <param name="strStrategyType"></param>
        /// <param name="strFileName"></param>
        /// <param name="strFileData"></param>
        /// <returns></returns>
        public QuantizationApiResult CodelessCommonModify(string strType, string strStrategyType, string strFileName, string strFileData)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsModifyResource,
                    Method = Method.POST
                };

                // Writes strFileData under strFileName with no module or zalbelix_version. The
                // status and error_no are checked by ParseResult(Response).
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", strType);
                request.AddParameters("strategy_type", strStrategyType);
                request.AddParameters("file_name", strFileName);
                request.AddParameters("file_data", strFileData);

                request.CookieContainer = svrContainer;

                return ParseResult(request.GetResponse());
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 向导工具查询接口
        /// </summary>
        /// <param name="strModule"></param>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        public QuantizationApiResult<string> WQuantQuery(string strModule, string strFileName, string strID = null)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsQueryResource,
                    Method = Method.POST
                };

                request.AddParameters("user_id", UserName);
                // type is fixed to COMMON and strategy_type to WIZARD_QUANT, and data comes back
                // as raw JSON text.
                request.AddParameters("type", "COMMON");
                request.AddParameters("module", strModule);
                request.AddParameters("strategy_type", "WIZARD_QUANT");
                request.AddParameters("file_name", strFileName);

                // A non-empty strID is sent as trade_id when strModule is trade and as backtest_id
                // for any other module; a null or empty strID sends neither.
                if (!string.IsNullOrEmpty(strID))
                {
                    if (strModule == "trade")
                    {
                        request.AddParameters("trade_id", strID);
                    }
                    else
                    {
                        request.AddParameters("backtest_id", strID);
                    }
                }

                IGlobal iGlobal = IoC.Get<IGlobal>();
                Global global = (Global)iGlobal;
                string zalbelixVersion = global.SystemConfig.GetItem(ZALBELIX_VERSION_PATH)?.Value;
                request.AddParameters("zalbelix_version", zalbelixVersion);

                request.CookieContainer = svrContainer;

                return ParseJson(request.GetResponse());
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<string>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 向导工具更新接口
        /// </summary>
        /// <param name="strFileName"></param>
        /// <param name="strFileData"></param>
        /// <returns></returns>
        public QuantizationApiResult WQuantModify(string strFileName, string strFileData)
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsModifyResource,
                    Method = Method.POST
                };

                request.AddParameters("user_id", UserName);
                // Writes the wizard file under the fixed type COMMON and strategy_type
                // WIZARD_QUANT.
                request.AddParameters("type", "COMMON");
                request.AddParameters("strategy_type", "WIZARD_QUANT");
                request.AddParameters("file_name", strFileName);
                request.AddParameters("file_data", strFileData);

                request.CookieContainer = svrContainer;

                return ParseResult(request.GetResponse());
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        ///  生成交易模块参数模板
        /// </summary>
        /// <returns></returns>
        public QuantizationApiResult<string> WQuantCreateTrade()
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                  TimeOut= 2*60*1000,
                    Resource = TemplateTradeParamsInfoCreateResource,
                    Method = Method.POST
                };

                // The timeout is 2*60*1000 = 120000, four times the 30000 used by the upload
                // calls.
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", "COMMON");
                request.AddParameters("strategy_type", "WIZARD_QUANT");
                request.AddParameters("module", "init");

                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<string>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (string.IsNullOrEmpty(result))
                {
                    return new QuantizationApiResult<string>(ERROR_PARSE_EXCEPTION, "服务端返回空");
                }

                QuantizationApiResult<string> quantizationApiResult = new QuantizationApiResult<string>();

                JObject jsonObj = JObject.Parse(result);
                quantizationApiResult.ErrorNo = jsonObj.GetValue("error_no").Value<int>();
                quantizationApiResult.ErrorInfo = jsonObj.GetValue("error_info").Value<string>();
                // Only a negative error_no returns early. The new trade_id is read from inside
                // data, which must then be an object.
                if (quantizationApiResult.ErrorNo < 0)
                {
                    return quantizationApiResult;
                }

                JObject jsonData = JObject.Parse(jsonObj.GetValue("data").ToString());

                quantizationApiResult.Result = jsonData.GetValue("trade_id").Value<string>();

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<string>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 生成回测模块参数模板
        /// </summary>
        /// <returns></returns>
        public QuantizationApiResult<string> WQuantCreateBackTest()
        {
            try
            {
                Request request = new Request()
                {
                    Domain = server,
                    Resource = TemplateBackTestParamsInfoCreateResource,
                    TimeOut = 2*60*1000,
                    Method = Method.POST
                };

                // Same as WQuantCreateTrade on the backtest create path, with the same 120000
                // timeout.
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", "COMMON");
                request.AddParameters("strategy_type", "WIZARD_QUANT");
                request.AddParameters("module", "init");

                request.CookieContainer = svrContainer;

                Response response = request.GetResponse();

                //检查HTTP应答状态码
                int statusCode = (int)response.Status;
                if (statusCode >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<string>(-1, "HTTP错误-" + statusCode);
                }

                string result = response.Content;
                if (string.IsNullOrEmpty(result))
                {
                    return new QuantizationApiResult<string>(ERROR_PARSE_EXCEPTION, "服务端返回空");
                }

                QuantizationApiResult<string> quantizationApiResult = new QuantizationApiResult<string>();

                JObject jsonObj = JObject.Parse(result);
                quantizationApiResult.ErrorNo = jsonObj.GetValue("error_no").Value<int>();
                quantizationApiResult.ErrorInfo = jsonObj.GetValue("error_info").Value<string>();
                if (quantizationApiResult.ErrorNo < 0)
                {
                    return quantizationApiResult;
                }

                JObject jsonData = JObject.Parse(jsonObj.GetValue("data").ToString());

                // Reads backtest_id instead of trade_id from the data object, and a missing key
                // throws into the catch.
                quantizationApiResult.Result = jsonData.GetValue("backtest_id").Value<string>();

                return quantizationApiResult;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<string>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }
        #endregion
    }
}
