/*
 * Wraps a quantization server's HTTP interface. Each public method builds a Request from the
 * current server domain and one resource path below, attaches the shared cookie container, calls
 * GetResponse synchronously, and turns the reply into a result object, string, number or byte
 * array. Most methods catch exceptions and report them as error codes instead of throwing. Replies
 * come in two envelopes: error_no/error_info/data, read by ParseResult and ParseJson, or a
 * state/status string, read by ParseResultEx and by inline code. The server and cookie container
 * start from QuantizationStatic and are replaced by login events subscribed in the constructor, so
 * each call uses the latest announced login.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Bribebex.PTrade.Core.Quantization;
using Bribebex.PTrade.Core.Quantization.Models;
using Bribebex.TradeApi;
using System.IO;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    /// <summary>
    /// One instance carries mutable state in server, svrContainer and templateAccountHoldInfo.
    /// Every method builds a new Request and reads server and svrContainer when it runs. A login
    /// event between two calls therefore sends the second call to the new server with the new
    /// cookies.
    /// </summary>
    public class QuantizationHttpRequestApi : IHttpRequestApi
    {
        /// <summary>
        /// Each resource is a path that the Request appends to the server domain. Several paths are
        /// shared: the position and entrust paths each serve three methods, and the template params
        /// add, query, modify and delete paths serve most template calls. Those calls are then told
        /// apart only by the form parameters they send.
        /// </summary>
        private const string QueryTradeInfosResource = "/ptrade/trades"; //策略管理模块的资源与方法映射

        private const string ModifyTradeNameResource = "/services/trade/modify"; //修改量化任务的名称

        private const string QueryStrategyInfosResource = "/api/strategy/list"; //查询策略管理模块

        private const string AddTradeResource = "/services/trade/add"; //添加策略

        private const string DeleteTradeResource = "/api/trade/delete"; //删除策略

        private const string StartTradeResource = "/trade/start"; //开始策略

        private const string PauseTradeResource = "/trade/pause"; //暂定策略

        private const string StopTradeResource = "/trade/stop"; //停止策略

        private const string QueryTradeLogResource = "/trade/log/get"; //获得策略日志

        /// <summary>
        /// Shared by QueryTradePosition, QueryTradeFuturePosition and QueryTradeOptionPosition. The
        /// stock and future calls send identical parameters and differ only in the type the data is
        /// deserialized into. The option call adds business_type=option.
        /// </summary>
        private const string QueryTradePositionResource = "/position/detail"; //获取策略持仓

        /// <summary>
        /// Shared by the stock, future and option entrust queries. The stock query sends qry_type
        /// and a date range. The future and option queries are built identically, with one date
        /// sent as both date_start and date_end.
        /// </summary>
        private const string QueryTradeEntrustResource = "/order/detail"; //查询策略当日委托

        /// <summary>
        /// QueryTradeResult and QueryTradeStat both send their offset argument under the key
        /// position, not offset.
        /// </summary>
        private const string QueryTradeResultResource = "/trade/backtest/result"; //获取结果统计

        private const string QueryTradeStatResource = "/trade/all/stat"; //查询收益统计

        /// <summary>
        /// QueryTradeUnit posts business_type here and deserializes the whole reply, not a data
        /// member.
        /// </summary>
        private const string QueryTradeUnitResource = "/services/pbox/identify"; //获取策略所属组合

        private const string CancelTradeEntrustResource = "/services/order/cancel"; //撤销委托

        private const string UpLoadStrategyFileResource = "/services/uploadusercode"; //上传策略文件

        /// <summary>
        /// OtherLogin posts here first; only an HTTP 405 reply makes it retry once through
        /// LoginRZRQ at RZRQLoginResource.
        /// </summary>
        private const string OtherLoginResource = "/services/new_login"; //登录

        private const string RZRQLoginResource = "/services/rzrq/login"; //登录

        private const string StopUserDockerResource = "/services/userdockerstop"; //关闭服务器

        private const string TemplateAccountFundQueryResource = "/services/trade/account/qry"; //模板-查询账户资金

        /// <summary>
        /// Same path as the fund query above. TemplateQueryAccountFund sends type=MA and
        /// TemplateQueryAccountHold sends type=MA_SELL, and that parameter alone tells the two
        /// replies apart.
        /// </summary>
        private const string TemplateAccountHoldQueryResource = "/services/trade/account/qry"; //模板-查询账户资金

        private const string TemplateQuickTradeEntrustResource = "/services/sellall"; //模板-一键卖出委托

        /// <summary>
        /// Not used through Request: QueryHistoryTradeLog appends it to the server with a
        /// hand-built query string and downloads the raw bytes with WebClient.
        /// </summary>
        private const string QueryHistoryTradeLogResource = "/trade/log/historyget"; //获取历史交易日的交易日志

        /// <summary>
        /// QueryTradeInfosEx uses this path with user_id added, while QueryTradeInfos uses
        /// QueryTradeInfosResource without it.
        /// </summary>
        private const string QueryTradeListResource = "/ptrade/trade/getlist"; //影子委托

        private const string QueryTradeStrategyResource = "/ptrade/trade/getstrategy"; //量化中心-实盘，获取某个交易的详细信息

        /// <summary>
        /// Target of every add call for template parameters, from MATemplateParamsAdd to
        /// ZALBELIXTemplateParamsAdd. The module value (params, common, trade and others) and the
        /// remaining keys decide what the server stores.
        /// </summary>
        private const string TemplateParamsAddResource = "/services/template/params/add";

        private const string TemplateParamsDeleteResource = "/services/template/params/del";

        /// <summary>
        /// Target of every template query, and callers reshape the reply differently.
        /// TemplateParamsQuery and TradeTemplateParamsQuery wrap data under a property name,
        /// ZALBELIXOptionFactorQuery picks a sub-key, and CodelessCommonQuery and WQuantQuery
        /// return data as raw JSON text.
        /// </summary>
        private const string TemplateParamsQueryResource = "/services/template/params/qry";

        private const string TemplateParamsModifyResource = "/services/template/params/modify";

        /// <summary>
        /// Used by TemplateTradeParamsInfoCreate and WQuantCreateTrade; both read trade_id from
        /// inside the data object of the reply.
        /// </summary>
        private const string TemplateTradeParamsInfoCreateResource = "/services/trade/create_trade_params_info";

        private const string TemplateStrategyAddResource = "/services/strategy/add";

        private const string TemplateTradeStatusQueryResource = "/services/trade/status/qry";

        /// <summary>
        /// Used by WQuantCreateBackTest, which reads backtest_id from the data object;
        /// TemplateBackTestParamsInfoCreate posts to TemplateBackTestParamsInfoCreateResource
        /// instead.
        /// </summary>
        private const string TemplateBackTestCreateResource = "/services/backtest/creat_backtest_params_info";

        /// <summary>
        /// TemplateStrategyInfoQuery posts the strategy id to this path under the key
        /// backtestContentId.
        /// </summary>
        private const string TemplateStrategyInfoQueryResource = "/services/backtest/query_strategy_info";

        private const string TemplateBackTestParamsInfoCreateResource = "services/backtest/creat_backtest_params_info";

        /// <summary>
        /// TemplateBackTestBuild posts here; its reply is judged by a code key equal to 1 rather
        /// than by error_no.
        /// </summary>
        private const string TemplateBackTestBuildResource = "/services/backtest/build";

        /// <summary>
        /// 查询回测的回测内容
        /// </summary>
        private const string TemplateBackTestDetailQueryResource = "/services/hgsvr/strategybacktestqry";

        /// <summary>
        /// TemplateBackTestListQuery pages through this list with backtest_type and offset.
        /// </summary>
        private const string TemplateBackTestListQueryResource = "/services/backtest/getcustombacktestinfoqry";

        /// <summary>
        /// TemplateBackTestTerminate posts here and treats any status below 400 as success without
        /// reading the body.
        /// </summary>
        private const string TemplateBackTestTerminateResource = "/services/backtest/terminate";

        private const string TemplateBackTestLogGetResource = "/services/hgsvr/getbacktestlog";

        private const string TemplateBackTestDeleteResource = "/services/hgsvr/strategybacktestdel";

        /// <summary>
        /// 重命名回测名称
        /// </summary>
        private const string TemplateBackTestReNameResource = "/services/backtest/custombacktestinfomodify";

        /// <summary>
        /// Shared by UpLoadSearchFile, which posts a file, and GetUpLoadStrategySetting, which
        /// posts model=query to read the upload settings.
        /// </summary>
        private const string QueryFileUploadResource = "/services/file_upload/qry";

        private const string GetClientConfigResource = "/services/clientconfig/get";

        /// <summary>
        /// 上传策略参数文件
        /// </summary>
        private const string UploadStrategyParamsConfigFileResource = "/services/upload/strategy_params_config_file";

        /// <summary>
        /// 上传交易参数文件
        /// </summary>
        private const string UploadTradeParamsConfigFileResource = "/services/upload/trade_params_config_file";

        /// <summary>
        /// 下载参数文件
        /// </summary>
        private const string DownloadParamsConfigFileResource = "/services/download/params_config_file";

        /// <summary>
        /// 资讯查询
        /// </summary>
        private const string FinanceAnalysisInfoQueryResource = "/services/fundament_info/qry";

        /// <summary>
        /// GetQuantizationServerTime reads the top-level current_time key from this reply and
        /// returns null on any failure.
        /// </summary>
        private const string QuantizationServerTimeQueryResource = "/services/currenttimeqry";
        
        /// <summary>
        /// StartDocker, StopDocker and CheckDocker use these three paths, which sit outside the
        /// /services tree. CheckDocker can also send to a server and cookie container passed by its
        /// caller.
        /// </summary>
        private const string StartDockerResource = "/hub/startdocker";

        private const string StopDockerResource = "/stop_docker";

        private const string CheckDockerResource = "/check_docker";

        /// <summary>
        /// The ex_strategy start, stop, delete and logs calls all post user_id,
        /// strategy_provider_id and strategy_uuid; the providers call posts only user_id.
        /// </summary>
        private const string StartExStrategyResource = "/query_server/ex_strategy/start";

        private const string StopExStrategyResource = "/query_server/ex_strategy/stop";

        private const string DeleteExStrategyResource = "/query_server/ex_strategy/delete";

        private const string QueryExStrategyLogsResource = "/query_server/ex_strategy/logs";

        private const string QueryExStrategyProvidersResource = "/query_server/ex_strategy/providers";
        
        /// <summary>
        /// Error number for failures found on the client side: an empty body, JSON that does not
        /// parse or lacks an expected key, or an exception from GetResponse. Several methods report
        /// the same cases with -1 instead, so the two codes do not reliably separate HTTP failures
        /// from parsing failures.
        /// </summary>
        private const int ERROR_PARSE_EXCEPTION = -1024;
        
        /// <summary>
        /// Statuses at or above this value count as HTTP failures; most methods compare with the
        /// literal 400 instead, which is the same test.
        /// </summary>
        private const int HTTP_ERROR_STATUS_THRESHOLD = 400;

        /// <summary>
        /// Base domain for each Request. It is taken from QuantizationStatic when the instance is
        /// built and replaced only by the relogin handler in the constructor.
        /// </summary>
        private string server = QuantizationStatic.Server;

        /// <summary>
        /// Cookie container attached to each request so the server sees the logged-in session. Both
        /// constructor handlers can replace it, and GetAllCookies copies it into a header for the
        /// WebClient downloads.
        /// </summary>
        private CookieContainer svrContainer = QuantizationStatic.SvrContainer;

        /// <summary>
        /// Sent as user_id by many calls and placed in the OpenEnvironment path. It is read from
        /// QuantizationStatic once when the instance is built, and neither login handler updates
        /// it.
        /// </summary>
        private string UserName = QuantizationStatic.UserName;
        

        /// <summary>
        /// Only subscribes to two login events; no request is sent. Until one of them arrives, the
        /// QuantizationStatic values from the field initializers stay in use.
        /// </summary>
        public QuantizationHttpRequestApi()
        {
            //跨域通信，首次连接监听
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<Bribebex.PBOXFAST.Infrastructure.QuantizationReLoginMessage>>()
                .Subscribe(msg =>
                {
                    // Backtest relogins are ignored, so only a successful non-backtest relogin
                    // changes where trading requests go.
                    if (!msg.IsBackTest)
                    {
                        if (msg.IsSucceed)
                        {
                            var global = (Bribebex.PBOXFAST.Infrastructure.Global)IoC.Get<IGlobal>();
                            // Server and cookie container come from the same QuantizationContext
                            // and are replaced together, so the next request pairs the new domain
                            // with its matching session.
                            server = global.QuantizationContext.Server;
                            svrContainer = global.QuantizationContext.CookieContainer;
                        }
                    }
                });

            //本地调试模式下单登录后监听
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<Bribebex.PBOXFAST.Infrastructure.QuantLocalLoginMessage>>()
                .Subscribe(msg =>
                {
                    //登录成功则重新更新cookie
                    if (msg.IsLogin)
                    {
                        var global = (Bribebex.PBOXFAST.Infrastructure.Global)IoC.Get<IGlobal>();
                        // Replaces only the cookie container, with LocalCookieContainer. Server
                        // keeps its value, so later requests reach the same domain carrying the
                        // local login's session.
                        svrContainer = global.QuantizationContext.LocalCookieContainer;
                    }
                });
        }
        #region Http请求

        /// <summary>解析Response对象，返回通用结果</summary>
        /// <param name="content">服务器返回的内容</param>
        /// <returns>返回通用结果</returns>
        private QuantizationApiResult ParseResult(string content)
        {
            // Null or empty text is rejected before parsing because JObject.Parse would throw on
            // it; the reply is reported as ERROR_PARSE_EXCEPTION with a fixed message.
            if (content == null || content == "")
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "服务端返回空");
            }
            // The result is filled field by field, but if parsing throws part-way the catch
            // returns a new object, so a half-filled result is never handed back.
            var result = new QuantizationApiResult();
            try
            {
                var json = JObject.Parse(content);
                // Both error_no and error_info must be present. A missing key makes GetValue
                // return null, the Value call then throws, and the catch reports
                // ERROR_PARSE_EXCEPTION with the exception text. Any data member is ignored, so
                // this overload suits replies that carry only a status.
                result.ErrorNo = json.GetValue("error_no").Value<Int32>();
                result.ErrorInfo = json.GetValue("error_info").Value<String>();

                // A nonzero error_no is passed back as received, so callers test ErrorNo
                // themselves.
                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>解析Response对象，返回通用结果</summary>
        /// <param name="content">服务器返回的内容</param>
        /// <returns>返回通用结果</returns>
        private QuantizationApiResultEx ParseResultEx(string content)
        {
            // Reads the other envelope, used by the trade start, pause and stop calls, which
            // carries a state string instead of error_no; null or empty text becomes status
            // failed.
            if (content == null || content == "")
            {
                return new QuantizationApiResultEx("failed", "服务端返回空");
            }
            var result = new QuantizationApiResultEx();
            try
            {
                var json = JObject.Parse(content);
                result.Status = json.GetValue("state").Value<String>();
                // Any state other than success is also copied into Message, so callers can display
                // Message without checking Status. For example, a reply with state stopped gives
                // Status stopped and Message stopped. On success Message is left unset here.
                if (result.Status != "success")
                    result.Message = result.Status;
                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResultEx("failed", ex.Message);
            }
        }

        /// <summary>解析Response对象，返回通用结果</summary>
        /// <param name="response">Response对象</param>
        /// <returns>返回通用结果</returns>
        private QuantizationApiResult ParseResult(Response response)
        {
            // Same parsing as the string overload, preceded by an HTTP check. A status of 400 or
            // above returns -1 and the status number without reading the body, so a 404 gives
            // ErrorNo -1 and ErrorInfo HTTP错误-404.
            var httpStatus = (int) response.Status;
            if (httpStatus >= 400)
            {
                return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
            }

            var content = response.Content;

            // The empty-body text differs from the string overload's, which lets a reader of the
            // message tell which parser rejected the reply.
            if (content == null || content == "")
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "应答结果为空");
            }

            var result = new QuantizationApiResult();
            try
            {
                var json = JObject.Parse(content);
                result.ErrorNo = json.GetValue("error_no").Value<Int32>();
                result.ErrorInfo = json.GetValue("error_info").Value<String>();

                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>解析Response对象，返回通用结果，结果是集合</summary>
        /// <param name="content">服务器返回的内容</param>
        /// <returns>返回通用结果</returns>
        private QuantizationApiResult<T> ParseResult<T>(string content)
        {
            if (content == null || content == "")
            {
                return new QuantizationApiResult<T>(ERROR_PARSE_EXCEPTION, "服务端返回空");
            }
            var result = new QuantizationApiResult<T>();

            try
            {
                var json = JObject.Parse(content);
                result.ErrorNo = json.GetValue("error_no").Value<Int32>();
                result.ErrorInfo = json.GetValue("error_info").Value<String>();
                // Negative codes and code 2 return before data is read, leaving Result at its
                // default. Any other code, including 0 and positive codes other than 2, goes on to
                // read data. For example, error_no 2 returns at once, while error_no 1 still
                // deserializes data.
                if (result.ErrorNo < 0 || result.ErrorNo == 2)
                {
                    return result;
                }
                // A missing data key makes GetValue return null and ToString throw, which the
                // catch reports as ERROR_PARSE_EXCEPTION. ToString prints the token as JSON, so an
                // empty array or object comes out as [] or {}.
                String data = json.GetValue("data").ToString();
                // An empty array or object sets ErrorNo to -1 but keeps the server's ErrorInfo. An
                // otherwise successful reply with no rows therefore reads as a failure to callers
                // that test ErrorNo.
                if (data == "[]" || data == "{}")
                {
                    result.ErrorNo = -1;
                }
                else
                {
                    // The printed JSON text of data is deserialized again into T, so T's
                    // properties must match the server's keys as Json.NET maps them; a type
                    // mismatch throws into the catch.
                    result.Result = JsonConvert.DeserializeObject<T>(data);
                }
                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<T>(ERROR_PARSE_EXCEPTION, ex.Message);
            }

        }

        /// <summary>解析Response对象，返回通用结果，结果是集合</summary>
        /// <param name="response">Response对象</param>
        /// <returns>返回通用结果</returns>
        private QuantizationApiResult<T> ParseResult<T>(Response response)
        {
            // Like the string overload, but with its own HTTP check; used by calls that hand over
            // the whole Response.
            var httpStatus = (int) response.Status;
            if (httpStatus >= 400)
            {
                return new QuantizationApiResult<T>(-1, "HTTP错误-" + httpStatus);
            }

            var content = response.Content;

            if (content == null || content == "")
            {
                return new QuantizationApiResult<T>(ERROR_PARSE_EXCEPTION, "应答结果为空");
            }

            var result = new QuantizationApiResult<T>();
            try
            {
                var json = JObject.Parse(content);
                result.ErrorNo = json.GetValue("error_no").Value<Int32>();
                result.ErrorInfo = json.GetValue("error_info").Value<String>();
                // Only negative codes return early here, so error_no 2, on which the string
                // overload stops, continues into data.
                if (result.ErrorNo < 0)
                {
                    return result;
                }

                var data = json.GetValue("data").ToString();
                // Only [] counts as empty; an empty object {} is deserialized into T. The empty
                // case also replaces ErrorInfo with 应答结果为空, unlike the string overload, which
                // keeps the server text.
                if (data == "[]")
                {
                    result.ErrorNo = -1;
                    result.ErrorInfo = "应答结果为空";
                }
                else
                {
                    result.Result = JsonConvert.DeserializeObject<T>(data);
                }

                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<T>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>解析Response对象，返回通用结果，结果是字符串</summary>
        /// <param name="response">Response对象</param>
        /// <returns>返回通用结果</returns>
        private QuantizationApiResult<String> ParseJson(Response response)
        {
            // Parses the error_no envelope but hands data back as JSON text instead of
            // deserializing it. It serves callers such as CodelessCommonQuery and WQuantQuery,
            // which interpret the document themselves.
            var httpStatus = (int) response.Status;
            if (httpStatus >= 400)
            {
                return new QuantizationApiResult<string>(-1, "HTTP错误-" + httpStatus);
            }

            var content = response.Content;

            if (content == null || content == "")
            {
                return new QuantizationApiResult<string>(ERROR_PARSE_EXCEPTION, "服务端返回空");
            }

            var result = new QuantizationApiResult<String>();
            try
            {
                var json = JObject.Parse(content);
                result.ErrorNo = json.GetValue("error_no").Value<Int32>();
                result.ErrorInfo = json.GetValue("error_info").Value<String>();
                if (result.ErrorNo < 0)
                {
                    return result;
                }

                // A missing data key throws into the catch. An empty array comes back as the text
                // [] with the server's error_no, not as an error.
                result.Result = json.GetValue("data").ToString();

                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<String>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 查询交易信息
        /// </summary>
        /// <returns></returns>
        public QuantizationApiResult<QuantizationTradeListInfo> QueryTradeInfos(string strategyType = "") //查询交易列表接口
        {
            // Checks the HTTP status itself and then uses ParseResult<T>(string), so it inherits
            // that overload's rules: error_no 2 skips data, and [] or {} becomes ErrorNo -1.
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = QueryTradeInfosResource, //API地址
                    Method = Method.GET, //调用方法名
                };

                // The cookie container is attached after construction, so a login event that
                // replaced svrContainer before this line changes which session the request
                // carries.
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                // strategy_type is added only when non-empty, so the default empty argument sends
                // the request without that filter.
                if (!string.IsNullOrEmpty(strategyType))
                {
                    request.AddParameters("strategy_type", strategyType);
                }

                var response = request.GetResponse(); //获取服务器返回的数据

                var httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    // HTTP failures are reported with ERROR_PARSE_EXCEPTION here, whereas
                    // ParseResult(Response) would report -1 for the same status.
                    return new QuantizationApiResult<QuantizationTradeListInfo>(ERROR_PARSE_EXCEPTION, "服务器返回状态码：" + httpStatus);
                }

                var content = response.Content;

                return ParseResult<QuantizationTradeListInfo>(content); //解析返回结果
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeListInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
      
        }

        /// <summary>
        /// Has no try block, so an exception from GetResponse reaches the caller. Status and body
        /// checks come from ParseResult&lt;T&gt;(Response), where error_no 2 still reads data and
        /// only [] counts as empty. Unlike QueryTradeInfos, it sends user_id to the trade list
        /// path.
        /// </summary>
        public QuantizationApiResult<QuantizationTradeListInfo> QueryTradeInfosEx(string strategyType = "")//查询交易列表接口
        {
            var request = new Request
            {
                Domain = server,
                Resource = QueryTradeListResource,//API地址
                Method = Method.GET,//调用方法名
            };
            request.CookieContainer = svrContainer;//告诉服务器我是谁

            // user_id comes from UserName, fixed when the instance was built, not from the latest
            // login event.
            request.AddParameters("user_id", this.UserName);

            if (!string.IsNullOrEmpty(strategyType))
            {
                request.AddParameters("strategy_type", strategyType);
            }

            var response = request.GetResponse();//获取服务器返回的数据

            return ParseResult<QuantizationTradeListInfo>(response);//解析返回结果
        }

        /// <summary>
        /// Has no try block, so exceptions from GetResponse reach the caller. It sends user_id and
        /// trade_id and returns the StrategyInfo built from data by ParseResult&lt;T&gt;(Response).
        /// </summary>
        public QuantizationApiResult<StrategyInfo> QueryTradeStrategyByTradeId(String tradeId, String strategyProviderId)
        {
            var request = new Request
            {
                Domain = server,
                Resource = QueryTradeStrategyResource, //API地址
                Method = Method.GET, //调用方法名
            };
            request.AddParameters("user_id", this.UserName);
            request.AddParameters("trade_id", tradeId);
            request.CookieContainer = svrContainer; //告诉服务器我是谁
            var response = request.GetResponse(); //获取服务器返回的数据
            return ParseResult<StrategyInfo>(response); //解析返回结果
        }

        /// <summary>
        /// 修改量化任务的名称
        /// </summary>
        /// <param name="id">量化任务标识</param>
        /// <param name="newName">量化任务的新名称</param>
        /// <returns>修改策略返回信息</returns>
        public QuantizationApiResultEx ModifyTradeName(String id, String newName, String strategyProviderId) //修改交易名称，任务名称唯一
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = ModifyTradeNameResource, //API地址
                    Method = Method.POST, //调用方法名
                };
                request.AddParameters("id", id);
                request.AddParameters("name", newName);
                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResultEx("failed", "服务器返回状态码：" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResultEx("failed", "Web Request error：" + ModifyTradeNameResource);
                }

                // Reads state directly instead of calling ParseResultEx, so a failed state is
                // returned without a Message. A reply without state throws, and the catch reports
                // status failed with the exception text.
                QuantizationApiResultEx result = new QuantizationApiResultEx();
                var json = JObject.Parse(content);
                result.Status = json.GetValue("state").Value<String>();

                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResultEx("failed", ex.Message);
            }
        }

        /// <summary>
        /// 查询策略管理模块
        /// </summary>
        /// <param name="userId">用户名（现暂用邮箱）</param>
        /// <returns>返回信息</returns>
        public QuantizationApiResult<QuantizationStrategyInfo> QueryStrategyInfos(String userId) //查询策略列表
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = QueryStrategyInfosResource, //API地址
                    Method = Method.GET, //调用方法名
                };
                // The user id comes from the caller here rather than from UserName.
                request.AddParameters("user_id", userId);
                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<QuantizationStrategyInfo>(ERROR_PARSE_EXCEPTION, "服务器返回状态码：" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResult<QuantizationStrategyInfo>(ERROR_PARSE_EXCEPTION, "Web Request error：" + QueryStrategyInfosResource);
                }

                // error_no is never read: any reply that parses and contains data is reported with
                // ErrorNo 0.
                var resultInfo = new QuantizationApiResult<QuantizationStrategyInfo>();
                var json = JObject.Parse(content);
                var data = json.GetValue("data").ToString();

                // The bare data array is wrapped as an object with a custom_strategy_list property
                // so it fits the QuantizationStrategyInfo container; for example, [ {...} ]
                // becomes { "custom_strategy_list": [ {...} ] }. The inserted line break and
                // spaces do not affect parsing.
                data = "{\r\n  \"custom_strategy_list\": " + data + "}";

                resultInfo.ErrorNo = 0;
                // A data shape that does not fit the container throws here and is reported as
                // ERROR_PARSE_EXCEPTION by the catch.
                resultInfo.Result = JsonConvert.DeserializeObject<QuantizationStrategyInfo>(data);

                return resultInfo;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationStrategyInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 添加操作
        /// </summary>
        /// <param name="name">策略名称</param>
        /// <param name="type">策略类型</param>
        /// <param name="id">回测策略id</param>
        /// <param name="businessType"></param>
        /// <param name="frequency"></param>
        /// <param name="stockTradeUnit"></param>
        /// <param name="futureTradeUnit"></param>
        /// <param name="businessMode"></param>
        /// <returns>添加返回信息</returns>
        /// 
        public QuantizationApiResultEx AddTrade(string name, string type, string id, string businessType, string frequency, string stockTradeUnit, string futureTradeUnit, string businessMode, string tradeId = null, String isRebuild = "0", string isDeleteTradeData = "0", string restartTime = null) //添加交易接口
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = AddTradeResource, //API地址
                    Method = Method.POST,
                }; //调用方法名
                request.AddParameters("user_id", UserName);
                // Trade units are chosen by which arguments are non-null. With both,
                // stock_trade_unit and future_trade_unit are sent. With only stockTradeUnit or
                // only futureTradeUnit, that value goes out under the single key trade_unit. With
                // neither, no unit key is sent.
                if (stockTradeUnit != null && futureTradeUnit != null)
                {
                    request.AddParameters("stock_trade_unit", stockTradeUnit);
                    request.AddParameters("future_trade_unit", futureTradeUnit);
                }
                else if (stockTradeUnit != null)
                {
                    request.AddParameters("trade_unit", stockTradeUnit);
                }
                else if (futureTradeUnit != null)
                {
                    request.AddParameters("trade_unit", futureTradeUnit);
                }
                // name, type and trade_id are skipped when null, but backtestContentId,
                // business_type, business_mode and frequency are added whatever their value.
                if (name != null) request.AddParameters("name", name);
                if (type != null) request.AddParameters("type", type);
                request.AddParameters("backtestContentId", id);
                request.AddParameters("business_type", businessType);
                request.AddParameters("business_mode", businessMode);
                request.AddParameters("frequency", frequency);
                if (tradeId != null) request.AddParameters("trade_id", tradeId);
                request.AddParameters("is_rebuild", isRebuild);

                // is_rebuild is always sent. rebuild_time and rebuild_delete_persist follow only
                // when isRebuild is exactly "1", so with the default "0" restartTime and
                // isDeleteTradeData are not sent.
                if (isRebuild == "1")
                {
                    request.AddParameters("rebuild_time", restartTime);
                    request.AddParameters("rebuild_delete_persist", isDeleteTradeData);
                }

                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    // Every failure in AddTrade is reported as status failed with the reason in
                    // Message, the same field that carries the new id on success.
                    return new QuantizationApiResultEx("failed", "服务器返回状态码：" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResultEx("failed", "Web Request error：" + AddTradeResource);
                }

                QuantizationApiResultEx result = new QuantizationApiResultEx();
                var json = JObject.Parse(content);
                // This reply uses a status key, not state. On success the new id in backtestId is
                // returned in Message; otherwise Message carries the server's message text. A
                // missing backtestId or message key throws, and the catch reports status failed.
                result.Status = json.GetValue("status").Value<String>();
                if (result.Status == "success")
                {
                    result.Message = json.GetValue("backtestId").Value<String>();
                }
                else
                {
                    result.Message = json.GetValue("message").Value<String>();
                }

                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResultEx("failed", ex.Message);
            }
        }

        /// <summary>
        /// 删除量化交易任务
        /// </summary>
        /// <param name="Ids">量化交易任务的ID</param>
        /// <returns>删除策略返回信息</returns>
        /// 
        public QuantizationApiResult<QuantizationTradeDeleteInfo> DeleteTrade(String Ids) //删除交易接口，可以删除多个
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = DeleteTradeResource, //API地址
                    Method = Method.GET, //调用方法名
                };

                // Ids is sent unchanged as one id parameter, so a list of several ids must already
                // be in the form the server accepts.
                request.AddParameters("id", Ids);
                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    // HTTP and empty-body failures use -1 here, while parsing failures and
                    // exceptions use ERROR_PARSE_EXCEPTION.
                    return new QuantizationApiResult<QuantizationTradeDeleteInfo>(-1, "服务器返回状态码：" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResult<QuantizationTradeDeleteInfo>(-1, "Web Request error：" + DeleteTradeResource);
                }

                QuantizationApiResult<QuantizationTradeDeleteInfo> deleteResult = new QuantizationApiResult<QuantizationTradeDeleteInfo>();
                // ErrorNo starts at ERROR_PARSE_EXCEPTION and becomes 0 only when state is
                // success, which is also the only case that sets ErrorInfo; any other state keeps
                // -1024 with no message.
                deleteResult.ErrorNo = ERROR_PARSE_EXCEPTION;
                var json = JObject.Parse(content);
                String state = json.GetValue("state").Value<String>();
                if (state == "success")
                {
                    deleteResult.ErrorInfo = state;
                    deleteResult.ErrorNo = 0;
                }
                // The whole reply, not a data member, is deserialized into
                // QuantizationTradeDeleteInfo. This also runs for failed states, so Result can
                // carry details even when ErrorNo is -1024.
                deleteResult.Result = JsonConvert.DeserializeObject<QuantizationTradeDeleteInfo>(content);

                return deleteResult;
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
        /// 启动量化交易任务
        /// </summary>
        /// <param name="Ids">量化交易任务的ID</param>
        /// <returns></returns>
        public QuantizationApiResultEx StartTrade(String Ids) //交易开始接口
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = StartTradeResource, //API地址
                    Method = Method.GET, //调用方法名
                };

                // Sends a GET with id. An empty body is caught before ParseResultEx so the failure
                // message names the resource; ParseResultEx then reads state and copies any
                // non-success state into Message.
                request.AddParameters("id", Ids);
                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResultEx("failed", "服务器返回状态码：" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResultEx("failed", "Web Request error：" + StartTradeResource);
                }

                return ParseResultEx(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResultEx("failed", ex.Message);
            }
        }

        /// <summary>
        /// 暂定量化交易任务
        /// </summary>
        /// <param name="Ids">量化交易任务的ID</param>
        /// <returns></returns>
        public QuantizationApiResultEx PauseTrade(String Ids) //交易暂停
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = PauseTradeResource, //API地址
                    Method = Method.GET, //调用方法名
                };

                // Same flow as StartTrade on the pause path: GET with id, HTTP check, empty check,
                // then ParseResultEx.
                request.AddParameters("id", Ids);
                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResultEx("failed", "服务器返回状态码：" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResultEx("failed", "Web Request error：" + PauseTradeResource);
                }

                return ParseResultEx(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResultEx("failed", ex.Message);
            }
        }

        /// <summary>
        /// 停止量化交易任务
        /// </summary>
        /// <param name="Ids">量化交易任务的ID</param>
        /// <returns></returns>
        public QuantizationApiResultEx StopTrade(String Ids) //交易停止
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = StopTradeResource, //API地址
                    Method = Method.GET, //调用方法名
                };

                // Same flow as StartTrade on the stop path.
                request.AddParameters("id", Ids);
                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResultEx("failed", "服务器返回状态码：" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResultEx("failed", "Web Request error：" + StopTradeResource);
                }

                return ParseResultEx(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResultEx("failed", ex.Message);
            }
        }

        /// <summary>
        /// 查询交易日志
        /// </summary>
        /// <param name="id">量化交易/回测交易标识</param>
        /// <param name="offset">偏移量</param>
        /// <param name="date">交易日志查询日期</param>
        /// <returns>交易日志</returns>
        /// 
        public QuantizationApiResult<QuantizationTradeLogInfo> QueryTradeLog(string id, int offset, string date) //获取交易日志接口
        {
            try
            {
                // The result starts at ERROR_PARSE_EXCEPTION and is returned unchanged, with no
                // ErrorInfo, when the body is empty.
                var result = new QuantizationApiResult<QuantizationTradeLogInfo> {ErrorNo = ERROR_PARSE_EXCEPTION,};
                var request = new Request
                {
                    Domain = server,
                    Resource = QueryTradeLogResource, //API地址
                    Method = Method.GET, //调用方法名
                }; request.AddParameters("user_id", this.UserName);
                request.AddParameters("backtestId", id);
                // offset goes out as decimal text; for example, 20 is sent as the string 20.
                request.AddParameters("offset", offset.ToString());
                request.AddParameters("date", date);

                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<QuantizationTradeLogInfo>(-1, "服务器返回状态码：" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return result;
                }

                var json = JObject.Parse(content);
                var data = json.GetValue("data").ToString();

                // error_no is not consulted: once data exists and deserializes, ErrorNo is forced
                // to 0. A missing data key throws, and the catch reports ERROR_PARSE_EXCEPTION.
                result.ErrorNo = 0;
                result.Result = JsonConvert.DeserializeObject<QuantizationTradeLogInfo>(data);

                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeLogInfo>
                {
                    ErrorNo = ERROR_PARSE_EXCEPTION,
                    ErrorInfo = ex.Message
                };
            }
        }

        //**********************************************
        //获取持仓
        /// <summary>
        /// 查询交易持仓
        /// </summary>
        /// <param name="id">量化交易/回测交易标识</param>
        /// <param name="date">交易日期</param>
        /// <returns></returns>
        public QuantizationApiResult<QuantizationTradePositionInfos> QueryTradePosition(string id, string date) //获取股票交易持仓接口
        {
            try
            {
                // Follows QueryTradeLog: -1024 with no text on an empty body, and ErrorNo 0
                // whenever data deserializes, whatever error_no the server sent.
                var result = new QuantizationApiResult<QuantizationTradePositionInfos>();
                result.ErrorNo = ERROR_PARSE_EXCEPTION;
                var request = new Request
                {
                    Domain = server,
                    Resource = QueryTradePositionResource, //API地址
                    Method = Method.GET, //调用方法名
                }; request.AddParameters("user_id", this.UserName);
                request.AddParameters("backtestId", id);
                request.AddParameters("date", date);

                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<QuantizationTradePositionInfos>(-1, "服务器返回状态码：" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return result;
                }

                var json = JObject.Parse(content);
                var data = json.GetValue("data").ToString();

                result.ErrorNo = 0;
                result.Result = JsonConvert.DeserializeObject<QuantizationTradePositionInfos>(data);

                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradePositionInfos>
                {
                    ErrorNo = ERROR_PARSE_EXCEPTION,
                    ErrorInfo = ex.Message
                };
            }
        }

        /// <summary>
        /// Sends exactly the parameters of QueryTradePosition to the same path, and only the target
        /// type differs. The reply for this id has to match QuantizationTradeFuturePositionInfos,
        /// or deserialization throws into the catch.
        /// </summary>
        public QuantizationApiResult<QuantizationTradeFuturePositionInfos> QueryTradeFuturePosition(string id, string date) //获取期货交易持仓接口
        {
            try
            {
                var result = new QuantizationApiResult<QuantizationTradeFuturePositionInfos>();
                result.ErrorNo = ERROR_PARSE_EXCEPTION;
                var request = new Request
                {
                    Domain = server,
                    Resource = QueryTradePositionResource, //API地址
                    Method = Method.GET, //调用方法名
                }; request.AddParameters("user_id", this.UserName);
                request.AddParameters("backtestId", id);
                request.AddParameters("date", date);

                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<QuantizationTradeFuturePositionInfos>(-1, "服务器返回状态码：" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return result;
                }

                var json = JObject.Parse(content);
                var data = json.GetValue("data").ToString();

                result.ErrorNo = 0;
                result.Result = JsonConvert.DeserializeObject<QuantizationTradeFuturePositionInfos>(data);

                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeFuturePositionInfos>
                {
                    ErrorNo = ERROR_PARSE_EXCEPTION,
                    ErrorInfo = ex.Message
                };
            }
        }

        public QuantizationApiResult<QuantizationTradeOptionPositionInfos> QueryTradeOptionPosition(string id, string date) //获取期权交易持仓接口
        {
            try
            {
                var result = new QuantizationApiResult<QuantizationTradeOptionPositionInfos>();
                result.ErrorNo = ERROR_PARSE_EXCEPTION;
                var request = new Request
                {
                    Domain = server,
                    Resource = QueryTradePositionResource, //API地址
                    Method = Method.GET, //调用方法名
                }; request.AddParameters("user_id", this.UserName);
                request.AddParameters("backtestId", id);
                // The only position query that names its business type; the stock and future
                // queries send none.
                request.AddParameters("business_type", "option");
                request.AddParameters("date", date);

                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<QuantizationTradeOptionPositionInfos>(-1, "服务器返回状态码：" + httpStatus);
                }

                var content = response.Content;

                // An empty body returns the prepared -1024 result without text, like the stock and
                // future position queries.
                if (content == null || content == "")
                {
                    return result;
                }

                var json = JObject.Parse(content);
                var data = json.GetValue("data").ToString();

                result.ErrorNo = 0;
                result.Result = JsonConvert.DeserializeObject<QuantizationTradeOptionPositionInfos>(data);

                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeOptionPositionInfos>
                {
                    ErrorNo = ERROR_PARSE_EXCEPTION,
                    ErrorInfo = ex.Message
                };
            }
        }
        //***********************************************
        //查询当日委托
        /// <summary>
        /// 查询当日委托
        /// </summary>
        /// <param name="id">量化交易/回测交易标识</param>
        /// <param name="qryType">委托类别-0:全部，1：未完成，2：已完成</param>
        /// <param name="offset">偏移量</param>
        /// <param name="startDate">查询开始日期</param>
        /// <param name="endDate">查询结束日期</param>
        /// <returns></returns>
        public QuantizationApiResult<QuantizationTradeEntrustInfos> QueryTradeEntrust(String id, String qryType, int offset, String startDate, String endDate) //获取股票当日委托接口
        {
            // Same parsing as QueryTradeLog: ErrorNo 0 once data deserializes, -1024 without text
            // on an empty body.
            try
            {
                var result = new QuantizationApiResult<QuantizationTradeEntrustInfos>();
                result.ErrorNo = ERROR_PARSE_EXCEPTION;
                var request = new Request
                {
                    Domain = server,
                    Resource = QueryTradeEntrustResource, //API地址
                    Method = Method.GET, //调用方法名
                }; request.AddParameters("user_id", this.UserName);
                request.AddParameters("backtestId", id);
                // The stock query is the only entrust query that sends qry_type and separate start
                // and end dates.
                request.AddParameters("qry_type", qryType);
                request.AddParameters("date_start", startDate);
                request.AddParameters("date_end", endDate);
                // offset is sent as decimal text after the dates; the server pages from it.
                request.AddParameters("offset", offset.ToString());

                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<QuantizationTradeEntrustInfos>(-1, "服务器返回状态码：" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return result;
                }

                var json = JObject.Parse(content);
                var data = json.GetValue("data").ToString();

                result.ErrorNo = 0;
                result.Result = JsonConvert.DeserializeObject<QuantizationTradeEntrustInfos>(data);

                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeEntrustInfos>
                {
                    ErrorNo = ERROR_PARSE_EXCEPTION,
                    ErrorInfo = ex.Message
                };
            }
        }

        public QuantizationApiResult<QuantizationTradeFutureEntrustInfos> QueryTradeFutureEntrust(String id, int offset, String date) //获取期货当日委托接口
        {
            try
            {
                var result = new QuantizationApiResult<QuantizationTradeFutureEntrustInfos>();
                result.ErrorNo = ERROR_PARSE_EXCEPTION;
                var request = new Request
                {
                    Domain = server,
                    Resource = QueryTradeEntrustResource, //API地址
                    Method = Method.GET, //调用方法名
                }; request.AddParameters("user_id", this.UserName);
                request.AddParameters("backtestId", id);
                // The single date is sent as both ends of the range, so the query covers one day;
                // no qry_type is sent.
                request.AddParameters("date_start", date);
                request.AddParameters("date_end", date);
                request.AddParameters("offset", offset.ToString());

                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<QuantizationTradeFutureEntrustInfos>(-1, "服务器返回状态码：" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return result;
                }

                var json = JObject.Parse(content);
                var data = json.GetValue("data").ToString();

                result.ErrorNo = 0;
                result.Result = JsonConvert.DeserializeObject<QuantizationTradeFutureEntrustInfos>(data);

                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeFutureEntrustInfos>
                {
                    ErrorNo = ERROR_PARSE_EXCEPTION,
                    ErrorInfo = ex.Message
                };
            }
        }

        /// <summary>
        /// Builds the same request as QueryTradeFutureEntrust, with no business_type to mark
        /// options; only the deserialization target differs.
        /// </summary>
        public QuantizationApiResult<QuantizationTradeOptionEntrustInfos> QueryTradeOptionEntrust(String id, int offset, String date) //获取期权当日委托接口
        {
            try
            {
                var result = new QuantizationApiResult<QuantizationTradeOptionEntrustInfos>();
                result.ErrorNo = ERROR_PARSE_EXCEPTION;
                var request = new Request
                {
                    Domain = server,
                    Resource = QueryTradeEntrustResource, //API地址
                    Method = Method.GET, //调用方法名
                }; request.AddParameters("user_id", this.UserName);
                request.AddParameters("backtestId", id);
                request.AddParameters("date_start", date);
                request.AddParameters("date_end", date);
                request.AddParameters("offset", offset.ToString());

                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<QuantizationTradeOptionEntrustInfos>(-1, "服务器返回状态码：" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return result;
                }

                var json = JObject.Parse(content);
                var data = json.GetValue("data").ToString();

                result.ErrorNo = 0;
                result.Result = JsonConvert.DeserializeObject<QuantizationTradeOptionEntrustInfos>(data);

                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeOptionEntrustInfos>
                {
                    ErrorNo = ERROR_PARSE_EXCEPTION,
                    ErrorInfo = ex.Message
                };
            }
        }
        //*************************************************

        /// <summary>
        /// 查询交易结果统计
        /// </summary>
        /// <param name="id">量化交易/回测交易标识</param>
        /// <param name="offset">偏移量</param>
        /// <returns></returns>
        public QuantizationApiResult<QuantizationTradeResultInfos> QueryTradeResult(String id, int offset) //获取交易结果统计接口
        {
            try
            {
                var result = new QuantizationApiResult<QuantizationTradeResultInfos>();
                result.ErrorNo = ERROR_PARSE_EXCEPTION;
                var request = new Request
                {
                    Domain = server,
                    Resource = QueryTradeResultResource, //API地址
                    Method = Method.GET, //调用方法名
                }; request.AddParameters("backtestId", id);
                // The offset goes out under the key position.
                request.AddParameters("position", offset.ToString());

                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<QuantizationTradeResultInfos>(-1, "服务器返回状态码：" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return result;
                }

                var json = JObject.Parse(content);
                var data = json.GetValue("data").ToString();

                result.ErrorNo = 0;
                result.Result = JsonConvert.DeserializeObject<QuantizationTradeResultInfos>(data);

                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeResultInfos>
                {
                    ErrorNo = ERROR_PARSE_EXCEPTION,
                    ErrorInfo = ex.Message
                };
            }
        }

        /// <summary>
        /// 查询交易收益统计
        /// </summary>
        /// <param name="id">量化交易/回测交易标识</param>
        /// <param name="offset">偏移量</param>
        /// <returns></returns>
        public QuantizationApiResult<QuantizationTradeStatInfos> QueryTradeStat(String id, int offset) //获取交易收益统计接口
        {
            try
            {
                var result = new QuantizationApiResult<QuantizationTradeStatInfos>();
                result.ErrorNo = ERROR_PARSE_EXCEPTION;
                var request = new Request
                {
                    Domain = server,
                    Resource = QueryTradeStatResource, //API地址
                    Method = Method.GET, //调用方法名
                }; request.AddParameters("backtestId", id);
                request.AddParameters("position", offset.ToString());

                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<QuantizationTradeStatInfos>(-1, "HTTP错误-" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return result;
                }

                var json = JObject.Parse(content);
                var data = json.GetValue("data").ToString();

                result.ErrorNo = 0;
                result.Result = JsonConvert.DeserializeObject<QuantizationTradeStatInfos>(data);

                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeStatInfos>
                {
                    ErrorNo = ERROR_PARSE_EXCEPTION,
                    ErrorInfo = ex.Message
                };
            }
        }

        /// <summary>
        /// 查询交易所属组合
        /// </summary>
        /// <param name="businessType">业务类型(stock, future, option)</param>
        /// <returns></returns>
        public QuantizationApiResult<QuantizationTradeUnitListInfo> QueryTradeUnit(string businessType) //获取交易使用组合信息
        {
            // Posts business_type and, like the queries above, starts at -1024, which it returns
            // unchanged on an empty body.
            try
            {
                var result = new QuantizationApiResult<QuantizationTradeUnitListInfo>();
                result.ErrorNo = ERROR_PARSE_EXCEPTION;
                var request = new Request
                {
                    Domain = server,
                    Resource = QueryTradeUnitResource, //API地址
                    Method = Method.POST, //调用方法名
                }; request.AddParameters("business_type", businessType);

                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<QuantizationTradeUnitListInfo>(-1, "HTTP错误-" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return result;
                }

                result.ErrorNo = 0;
                // The entire body is deserialized, not a data member, and error_no is never read.
                // An error reply is therefore still reported with ErrorNo 0 and whatever fields
                // match.
                result.Result = JsonConvert.DeserializeObject<QuantizationTradeUnitListInfo>(content);

                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationTradeUnitListInfo>
                {
                    ErrorNo = ERROR_PARSE_EXCEPTION,
                    ErrorInfo = ex.Message
                };
            }
        }

        /// <summary>
        /// 撤销交易委托
        /// </summary>
        /// <param name="tradeId">量化交易/回测交易标识</param>
        /// <param name="entrustNo">委托合同号</param>
        /// <param name="businessType">业务类型</param>
        /// <returns></returns>
        public QuantizationApiResult CancelTradeEntrust(string tradeId, String entrustNo, String businessType, string exchangeType = null) //撤销委托
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = CancelTradeEntrustResource, //API地址
                    Method = Method.POST, //调用方法名
                }; request.AddParameters("tradeId", tradeId);
                request.AddParameters("entrust_no", entrustNo);
                request.AddParameters("business_type", businessType);

                // exchange_type is added only when supplied. The trade goes out under the
                // camel-case key tradeId, unlike the trade_id used by other calls.
                if (exchangeType != null)
                {
                    request.AddParameters("exchange_type", exchangeType);
                }

                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResult(-1, "Web Request error：" + CancelTradeEntrustResource);
                }
                // A non-empty body goes to ParseResult(string), so a missing error_no or
                // error_info ends as ERROR_PARSE_EXCEPTION, while request failures here use -1.
                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }

  
        /// <summary>
        /// 查询历史交易日日志文件
        /// </summary>
        /// <param name="tradeId">量化交易/回测交易标识</param>
        /// <param name="queryDate">交易日期，格式为yyyy-MM-dd</param>
        /// <param name="errorNo">错误码</param>
        /// <returns>返回日志文件字节码</returns>
        public byte[] QueryHistoryTradeLog(string tradeId, string queryDate, out int errorNo)
        {
            try
            {
                // The URL is built by hand. A trailing / is trimmed from server so the resource's
                // leading / is not doubled. The user, trade id and date are inserted as given, so
                // they must already be valid in a query string, as a yyyy-MM-dd date is.
                string url = string.Format("{0}{1}?user_id={2}&trade_id={3}&qry_date={4}", server.TrimEnd('/'), QueryHistoryTradeLogResource, UserName, tradeId, queryDate);
                using (System.Net.WebClient client = new System.Net.WebClient())
                {
                    // WebClient takes no cookie container, so the session cookies are copied into
                    // a Cookie header, each written as name = value, with the pairs joined by ;.
                    var cookies = GetAllCookies(svrContainer);
                    client.Headers.Add(HttpRequestHeader.Cookie, string.Join(";", cookies.Select(a => string.Format("{0} = {1}", a.Name, a.Value))));
                    // DownloadData throws a WebException on an HTTP error status, so such failures
                    // reach the catch rather than being checked here.
                    var data = client.DownloadData(url);
                    errorNo = 0;
                    client.Dispose();
                    return data;
                }
            }
            catch (Exception ex)
            {
                // On failure the exception message is returned as bytes in Encoding.Default with
                // errorNo -1, so callers must check errorNo before treating the bytes as log
                // content.
                errorNo = -1;
                return Encoding.Default.GetBytes(ex.Message);
            }
        }

        public QuantizationApiResult<QuantizationStrategyProvidersInfo> QueryStrategyProvidersInfo()
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = QueryExStrategyProvidersResource, //API地址
                    Method = Method.POST, //调用方法名
                    CookieContainer = svrContainer, //告诉服务器我是谁
                };
                // Only user_id is posted; the cookie container is set in the initializer rather
                // than afterwards, which has the same effect.
                request.AddParameters("user_id", UserName);
                var response = request.GetResponse(); //获取服务器返回的数据
                var httpStatus = (int) response.Status;
                if (httpStatus >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    // HTTP failures use ERROR_PARSE_EXCEPTION here, matching the later parse
                    // failures.
                    return new QuantizationApiResult<QuantizationStrategyProvidersInfo>(ERROR_PARSE_EXCEPTION, "服务器返回状态码：" + httpStatus);
                }
                var content = response.Content;
                // The body, even when null, goes to ParseResult<T>(string), which reports null or
                // empty as ERROR_PARSE_EXCEPTION and stops before data on error_no 2.
                return ParseResult<QuantizationStrategyProvidersInfo>(content); //解析返回结果
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationStrategyProvidersInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 启动第三方进程
        /// </summary>
        /// <param name="strategyProviderId">策略提供商ID</param>
        /// <param name="strategyUuid">策略uuid</param>
        /// <returns>返回结果，错误号=0表示正常</returns>
        public QuantizationApiResult StartExStrategy(int strategyProviderId, String strategyUuid)
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = StartExStrategyResource, //API地址
                    Method = Method.POST, //调用方法名
                };
                request.AddParameters("user_id", UserName);
                // The provider id is sent as decimal text; for example, 7 is sent as the string 7.
                request.AddParameters("strategy_provider_id", strategyProviderId.ToString());
                request.AddParameters("strategy_uuid", strategyUuid);
                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResult(-1, "Web Request error：" + CancelTradeEntrustResource);
                }

                // Failures before parsing use -1 here, while ParseResult(string) uses
                // ERROR_PARSE_EXCEPTION for unparsable bodies.
                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }

        /// <summary>
        /// 停止第三方进程
        /// </summary>
        /// <param name="strategyProviderId">策略提供商ID</param>
        /// <param name="strategyUuid">策略uuid</param>
        /// <returns></returns>
        public QuantizationApiResult StopExStrategy(int strategyProviderId, String strategyUuid)
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = StopExStrategyResource, //API地址
                    Method = Method.POST, //调用方法名
                };
                // Same request shape as StartExStrategy, on the stop path.
                request.AddParameters("user_id", UserName);
                request.AddParameters("strategy_provider_id", strategyProviderId.ToString());
                request.AddParameters("strategy_uuid", strategyUuid);
                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResult(-1, "Web Request error：" + CancelTradeEntrustResource);
                }

                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }

        /// <summary>
        /// 删除第三方进程
        /// </summary>
        /// <param name="strategyProviderId">策略提供商ID</param>
        /// <param name="strategyUuid">策略uuid</param>
        /// <returns></returns>
        public QuantizationApiResult DeleteExStrategy(int strategyProviderId, String strategyUuid)
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = DeleteExStrategyResource, //API地址
                    Method = Method.POST, //调用方法名
                };
                // Same request shape as StartExStrategy, on the delete path.
                request.AddParameters("user_id", UserName);
                request.AddParameters("strategy_provider_id", strategyProviderId.ToString());
                request.AddParameters("strategy_uuid", strategyUuid);
                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResult(-1, "Web Request error：" + CancelTradeEntrustResource);
                }

                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }

        /// <summary>
        /// 查询第三方进程的日志
        /// </summary>
        /// <param name="strategyProviderId">策略提供商ID</param>
        /// <param name="strategyUuid">策略uuid</param>
        /// <returns></returns>
        public QuantizationApiResult<QuantizationStrategyLogsInfo> QueryStrategyLogsInfo(int strategyProviderId, String strategyUuid) 
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = QueryExStrategyLogsResource, //API地址
                    Method = Method.POST, //调用方法名
                    CookieContainer = svrContainer, //告诉服务器我是谁
                };
                // Same three parameters as the start and stop calls; the logs come back in data
                // through ParseResult<T>(string).
                request.AddParameters("user_id", UserName);
                request.AddParameters("strategy_provider_id", strategyProviderId.ToString());
                request.AddParameters("strategy_uuid", strategyUuid);
                var response = request.GetResponse(); //获取服务器返回的数据
                var httpStatus = (int)response.Status;
                if (httpStatus >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult<QuantizationStrategyLogsInfo>(ERROR_PARSE_EXCEPTION, "服务器返回状态码：" + httpStatus);
                }
                var content = response.Content;
                return ParseResult<QuantizationStrategyLogsInfo>(content); //解析返回结果
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuantizationStrategyLogsInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }


        /// <summary>
        /// 策略文件上传得接口
        /// </summary>
        /// <param name="key">策略文件上传接口的文件名</param>
        /// <param name="path">策略文件上传接口的文件路径</param>
        /// <param name="strategyProviderId">策略提供商ID</param>
        /// <param name="strategyName">策略文件名</param>
        /// <returns>服务端返回的结果</returns>
        public QuantizationApiResult UpLoadStrategyFile(string key, string path, string strategyProviderId, string strategyName)
        {
            // Posts only the file, with a 30 second timeout. No user_id is sent, so the session
            // cookie is what ties the upload to the user.
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = UpLoadStrategyFileResource, //API地址
                    Method = Method.POST, //调用方法名
                    TimeOut = 30 * 1000,
                };
                // AddFiles attaches the local file at path under the form field named key.
                request.AddFiles(key, path);
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResult(-1, "Web Request error：" + UpLoadStrategyFileResource);
                }
                return ParseResult(content); //解析返回结果
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }

        /// <summary>
        /// 数据文件上传得接口
        /// </summary>
        /// <param name="key">文件上传接口的文件名</param>
        /// <param name="path">文件上传接口的文件路径</param>
        /// <returns>服务端返回的结果</returns>
        public QuantizationApiResult UpLoadSearchFile(string key, string path)
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = QueryFileUploadResource, //API地址
                    Method = Method.POST, //调用方法名
                    TimeOut = 30 * 1000,
                };
                // Posts a file to the shared upload path; GetUpLoadStrategySetting posts to the
                // same path with model=query instead of a file.
                request.AddFiles(key, path);
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResult(-1, "Web Request error：" + QueryFileUploadResource);
                }

                return ParseResult(content); //解析返回结果
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }

        /// <summary>
        /// 获取文件上传配置信息，包括支持文件类型和最大文件容量
        /// </summary>
        /// <returns>返回通用结果，包括错误码，错误描述，配置结果</returns>
        public QuantizationApiResult<UpLoadStrategySettingInfo> GetUpLoadStrategySetting()
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = QueryFileUploadResource, //API地址
                    Method = Method.POST, //调用方法名
                    TimeOut = 30 * 1000,
                };
                // model=query makes this post a settings read rather than an upload. The reply's
                // data is deserialized into UpLoadStrategySettingInfo, and [] or {} becomes
                // ErrorNo -1.
                request.AddParameters("model", "query"); //查询模块
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int) response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<UpLoadStrategySettingInfo>(-1, "HTTP错误-" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResult<UpLoadStrategySettingInfo>(-1, "Web Request error：" + QueryFileUploadResource);
                }

                return ParseResult<UpLoadStrategySettingInfo>(content); //解析返回结果
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<UpLoadStrategySettingInfo>(-1, ex.Message);
            }
        }

        /// <summary>
        /// 获取客户端配置信息,包括默认显示模式，交易接口控制，模拟器域名设置
        /// </summary>
        /// <returns></returns>
        public QuantizationApiResult<ClientConfigInfo> GetClientConfig()
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = GetClientConfigResource, //API地址
                    Method = Method.GET, //调用方法名
                    TimeOut = 30 * 1000,
                    CookieContainer = svrContainer, //告诉服务器我是谁
                };

                var response = request.GetResponse(); //获取服务器返回的数据

                // GET with no parameters. ParseResult<T>(Response) does the HTTP and empty checks,
                // so this method only needs to catch exceptions.
                return ParseResult<ClientConfigInfo>(response);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<ClientConfigInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 下载参数文件
        /// </summary>
        /// <param name="type">模板类型，包括红利策略</param>
        /// <param name="fileName">文件名称</param>
        /// <param name="errorNo">错误码</param>
        /// <returns>文件参数字符串</returns>
        public string DownLoadStrategyConfigFile(string type, string fileName, out int errorNo)
        {
            try
            {
                // Built the same way as the history log URL: a trailing slash is trimmed from
                // server; type and file name are URL-escaped before they are inserted.
                string url = string.Format("{0}{1}?user_id={2}&type={3}&file_name={4}", server.TrimEnd('/'), DownloadParamsConfigFileResource, UserName, Uri.EscapeDataString(type ?? string.Empty), Uri.EscapeDataString(fileName ?? string.Empty));
                using (System.Net.WebClient client = new System.Net.WebClient())
                {
                    // Cookies are copied into a Cookie header the same way as in
                    // QueryHistoryTradeLog.
                    var cookies = GetAllCookies(svrContainer);
                    client.Headers.Add(HttpRequestHeader.Cookie, string.Join(";", cookies.Select(a => string.Format("{0} = {1}", a.Name, a.Value))));
                    var data = client.DownloadData(url);
                    errorNo = 0;
                    client.Dispose();
                    // The body is decoded as UTF-8 text, whereas QueryHistoryTradeLog returns the
                    // raw bytes.
                    return Encoding.UTF8.GetString(data);
                }
            }
            catch (Exception ex)
            {
                // On failure the exception text is returned in place of file content with errorNo
                // -1, so callers must check errorNo first.
                errorNo = -1;
                return ex.Message;
            }
        }
        /// <summary>
        /// 上传策略参数文件
        /// </summary>
        /// <param name="key">文件上传接口的文件名</param>
        /// <param name="path">文件上传接口的文件路径</param>
        /// <returns>服务端返回的结果</returns>
        public QuantizationApiResult UpLoadStrategyConfigFile(string key, string path)
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = UploadStrategyParamsConfigFileResource, //API地址
                    Method = Method.POST, //调用方法名
                    TimeOut = 30 * 1000,
                };
                // Same shape as UpLoadStrategyFile: the file is posted under key with a 30 second
                // timeout, and the body goes to ParseResult(string).
                request.AddFiles(key, path);
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResult(-1, "Web Request error：" + UploadStrategyParamsConfigFileResource);
                }
                return ParseResult(content); //解析返回结果
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }
        /// <summary>
        /// 上传交易参数文件
        /// </summary>
        /// <param name="key">文件上传接口的文件名</param>
        /// <param name="path">文件上传接口的文件路径</param>
        /// <returns>服务端返回的结果</returns>
        public QuantizationApiResult UpLoadTradeConfigFile(string key, string path)
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = UploadTradeParamsConfigFileResource, //API地址
                    Method = Method.POST, //调用方法名
                    TimeOut = 30 * 1000,
                };
                // Same as UpLoadStrategyConfigFile except for the trade params path.
                request.AddFiles(key, path);
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResult(-1, "Web Request error：" + UploadTradeParamsConfigFileResource);
                }
                return ParseResult(content); //解析返回结果
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }

        /// <summary>
        /// 模板类型参数添加接口
        /// </summary>
        /// <param name="type">模板类型,包括量化择时策略，红利策略，行业轮动策略，多因子选股策略</param>
        /// <param name="levelType">加仓阶数</param>
        /// <param name="tradeOb">交易标的</param>
        /// <param name="stockCode">标的名称</param>
        /// <param name="stockName">标的名称</param>
        /// <param name="triPriceGapArray">三值差范围0-50</param>
        /// <param name="prePriceArray">加仓金额0-1000000</param>
        /// <param name="overflowPrice">溢价额0-1000000</param>
        /// <param name="nowTime">当前时间</param>
        /// <returns>添加返回信息</returns>
        public QuantizationApiResult MATemplateParamsAdd(string type, int levelType, string tradeOb, string stockCode, string stockName, string[] triPriceGapArray, string[] prePriceArray, string overflowPrice, string nowTime)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsAddResource,
                    Method = Method.POST
                };
                request.AddParameters("type", type);
                // module=params marks this as one monitored entry. MATemplateModuleAdd sends
                // module=common for the shared settings, and TemplateTradeParamsAdd sends
                // module=trade.
                request.AddParameters("module", "params");
                request.AddParameters("level_type", levelType.ToString());
                request.AddParameters("trade_ob", tradeOb);
                request.AddParameters("stock", stockCode);
                request.AddParameters("stock_name", stockName);
                request.AddParameters("premium_price", overflowPrice);
                request.AddParameters("create_time", nowTime);
                // Adds one price_rate_lv and order_balance_lv pair per level, numbered from 1 and
                // read from index level minus 1; levelType 3 sends price_rate_lv1 to lv3 from
                // triPriceGapArray[0] to [2]. Both arrays need at least levelType entries, or the
                // index throws into the catch. levelType 0 or below sends no level keys.
                for (int i = 1; i <= levelType; i++)
                {
                    request.AddParameters("price_rate_lv" + i, triPriceGapArray[i - 1]);
                    request.AddParameters("order_balance_lv" + i, prePriceArray[i - 1]);
                }
                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据
                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    // For the template add calls, an empty body uses ERROR_PARSE_EXCEPTION while
                    // an HTTP failure above uses -1, so the two codes separate these cases.
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsAddResource);
                }
                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        public QuantizationApiResult MATemplateModuleAdd(string type, int positionRatio, int limitDifCount, int maxCount, string ids = "[]")
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsAddResource,
                    Method = Method.POST
                };
                request.AddParameters("type", type);
                request.AddParameters("module", "common");
                request.AddParameters("position_ratio", positionRatio.ToString());
                request.AddParameters("limit_dif_count", limitDifCount.ToString());
                request.AddParameters("max_count", maxCount.ToString());
                // ids is sent as given; its default is the JSON text [] for an empty list.
                request.AddParameters("id", ids);
                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据
                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsAddResource);
                }
                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        public QuantizationApiResult MASELLTemplateParamsAdd(string type, String stockCode, string gainRateByLow, string gainRateByCost, string gainRateByMean, string premiumPriceMean, string gainAmountRate, string gainOrderType, string gainPremiumPrice, string lossRateByLow, string lossRateByCost, string lossRateByMean, string lossAmountRate, string lossOrderType, string lossPremiumPrice)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsAddResource,
                    Method = Method.POST
                };
                request.AddParameters("type", type);
                request.AddParameters("module", "params");
                request.AddParameters("stock", stockCode);
                // status is always sent as the fixed text 未触发.
                request.AddParameters("status", "未触发");

                // Gain and loss values are added in two groups and passed through as text without
                // checks here.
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
                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据
                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "服务器返回状态码：" + httpStatus);
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsAddResource);
                }
                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        public QuantizationApiResult JHJJSELLTemplateParamsAdd(string type, String stockCode,
         string ThreeValueRate, string ThreeValuePrice, string amTime, string pmTime, string SellRate)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsAddResource,
                    Method = Method.POST
                };
                request.AddParameters("type", type);
                request.AddParameters("module", "params");
                // This type sends the code under the plural key stocks, while
                // MASELLTemplateParamsAdd uses stock.
                request.AddParameters("stocks", stockCode);
                request.AddParameters("status", "未触发");

                request.AddParameters("jhjj_value_rate_info", ThreeValueRate);
                request.AddParameters("jhjj_sell_premium_price", ThreeValuePrice);
                request.AddParameters("jhjj_sell_am_time", amTime);
                request.AddParameters("jhjj_sell_pm_time", pmTime);
                request.AddParameters("jhjj_sell_rate", SellRate);
                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据
                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsAddResource);
                }
                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }


        /// <summary>
        /// 模板类型参数删除接口
        /// </summary>
        /// <param name="type">模板类型,包括量化择时策略，红利策略，行业轮动策略，多因子选股策略</param>
        /// <param name="id">监控交易对象(股票代码)/(策略id)</param>
        /// <returns>删除返回信息</returns>
        public QuantizationApiResult MATemplateParamsDelete(string type, String id)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsDeleteResource,
                    Method = Method.POST
                };
                request.AddParameters("type", type);
                // Posts only type and id, and reads the plain envelope through
                // ParseResult(string).
                request.AddParameters("id", id);
                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据
                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsDeleteResource);
                }
                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        public QuantizationApiResult TemplateTradeParamsAdd(string type, string stocks = "[]")
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsAddResource,
                    Method = Method.POST
                };
                request.AddParameters("type", type);
                // module=trade, with stocks as JSON text, [] by default.
                request.AddParameters("module", "trade");
                request.AddParameters("stocks", stocks);
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据
                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsAddResource);
                }
                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 获取模板参数
        /// </summary>
        /// <param name="type">TZ201007;HG201007;HADP201007;DYXG201007</param>
        /// <param name="module">type=MA时为["params"];type=MA_SELL时为["params"];type=XGCL时为["stocks","strategy"];type=JHJJ_SELL时为["params"]</param>
        /// <returns></returns>
        public QuantizationApiResult<QuareLioMonitorInfo> TemplateParamsQuery(string type, string module)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsQueryResource,
                    Method = Method.POST
                };
                request.AddParameters("type", type);
                request.AddParameters("module", module);

                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<QuareLioMonitorInfo>(-1, "HTTP错误-" + httpStatus);
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult<QuareLioMonitorInfo>(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsQueryResource);
                }
                // Parsed inline instead of through ParseResult<T> because the bare data array must
                // be wrapped under a property of QuareLioMonitorInfo that depends on type and
                // module.
                QuantizationApiResult<QuareLioMonitorInfo> result = new QuantizationApiResult<QuareLioMonitorInfo>();
                var json = JObject.Parse(content);
                // error_no and error_info are read before the type check, so a missing key throws
                // into the catch whatever type and module were asked for.
                result.ErrorNo = json.GetValue("error_no").Value<Int32>();
                result.ErrorInfo = json.GetValue("error_info").Value<String>();

                // Any nonzero error_no, positive or negative, returns before data is read.
                if (result.ErrorNo != 0)
                {
                    return result;
                }
                String data = json.GetValue("data").ToString();
                // Each type and module pair wraps the bare data array under its own property of
                // QuareLioMonitorInfo. A pair not listed here returns ErrorNo 0 with a null
                // Result.
                if (type == "MA" && module == "stock")
                {
                    data = "{\r\n  \"ma_stock_list\": " + data + "}";
                    result.Result = JsonConvert.DeserializeObject<QuareLioMonitorInfo>(data);
                }
                else if (type == "MA_SELL" && module == "params")
                {
                    data = "{\r\n  \"ma_sell_params_list\": " + data + "}";
                    result.Result = JsonConvert.DeserializeObject<QuareLioMonitorInfo>(data);
                }
                else if (type == "XGCL" && module == "stocks")
                {
                    data = "{\r\n  \"params_chose_stock_list\": " + data + "}";
                    result.Result = JsonConvert.DeserializeObject<QuareLioMonitorInfo>(data);
                }
                else if (type == "XGCL" && module == "strategy")
                {
                    data = "{\r\n  \"params_chose_strategy_list\": " + data + "}";
                    result.Result = JsonConvert.DeserializeObject<QuareLioMonitorInfo>(data);
                }
                else if (type == "JHJJ_SELL" && module == "params")
                {
                    data = "{\r\n  \"jhjj_sell_params_list\": " + data + "}";
                    result.Result = JsonConvert.DeserializeObject<QuareLioMonitorInfo>(data);
                }

                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<QuareLioMonitorInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 资讯库添加
        /// </summary>
        /// <param name="type">资讯库模块：YJBG,YYBL,QZZB</param>
        /// <param name="reportQ">一级查询条件：业绩报告只有上市公司，其他都是报告类型。</param>
        /// <param name="publRate">二级查询条件：1,2,3,4（只针对业绩报告类型）</param>
        /// <returns></returns>
        public QuantizationApiResult FinanceAnalysisTemplateParamsAdd(string type, string reportQ, string publRate)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsAddResource,
                    Method = Method.POST
                };
                // No module is sent; type, report_Q_info and publ_rate are posted as given.
                request.AddParameters("type", type);
                request.AddParameters("report_Q_info", reportQ);
                request.AddParameters("publ_rate", publRate);
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsAddResource);
                }

                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 资讯库查询
        /// </summary>
        /// <param name="type">MA_TZ：量化策略类；RZDP：红绿大盘；QZZB：券种走势</param>
        /// <param name="yq"></param>
        /// <param name="rankType"></param>
        /// <param name="rankNum"></param>
        /// <returns>测试中</returns>
        public QuantizationApiResult<FinanceAnalysisInfos> FinanceAnalysisInfoQuery(string type, string yq = null, string rankType = null, string rankNum = null)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = FinanceAnalysisInfoQueryResource,
                    Method = Method.POST
                };
                request.AddParameters("type", type);
                // Each optional argument is added only when non-null, so unspecified filters are
                // left off the request.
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
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<FinanceAnalysisInfos>(-1, "HTTP错误-" + httpStatus);
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult<FinanceAnalysisInfos>(ERROR_PARSE_EXCEPTION, "Web Request error：" + FinanceAnalysisInfoQueryResource);
                }
                QuantizationApiResult<FinanceAnalysisInfos> result = new QuantizationApiResult<FinanceAnalysisInfos>();
                var json = JObject.Parse(content);
                result.ErrorNo = json.GetValue("error_no").Value<Int32>();
                result.ErrorInfo = json.GetValue("error_info").Value<String>();
                // Any nonzero error_no returns before data is read; data is then deserialized
                // directly, without wrapping.
                if (result.ErrorNo != 0)
                {
                    return result;
                }
                String data = json.GetValue("data").ToString();
                result.Result = JsonConvert.DeserializeObject<FinanceAnalysisInfos>(data);
                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<FinanceAnalysisInfos>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 策略添加
        /// </summary>
        /// <param name="type">HACLSC</param>
        /// <param name="module">模块类型:params，common</param>
        /// <param name="strategyId">模块类型:params，common</param>
        /// <returns></returns>
        /// 
        public QuantizationApiResult StrategyMallParamsAdd(string type, string module, string strategyId)//metadata在该接口弃用
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsAddResource,
                    Method = Method.POST
                };
                // Posts type, module and strategyId only; the overload below adds caller pairs
                // after these.
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                request.AddParameters("strategyId", strategyId);
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsAddResource);
                }

                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        public QuantizationApiResult StrategyMallParamsAdd(string type, string module, string strategyId, IList<KeyValuePair<string, string>> list)//metadata在该接口弃用
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsAddResource,
                    Method = Method.POST
                };
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                request.AddParameters("strategyId", strategyId);
                // Extra pairs are appended in list order after the fixed keys; a null list makes
                // this identical to the overload above.
                if (list != null)
                {
                    foreach (var item in list)
                    {
                        request.AddParameters(item.Key, item.Value);
                    }
                }
                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsAddResource);
                }

                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 模板类型参数查询接口
        /// </summary>
        /// <param name="type">HACLSC</param>
        /// <param name="module">模块类型:params，common</param>
        /// <param name="strategyId">策略Id</param>
        /// <param name="strategyType">量化策略类型</param>
        /// <returns></returns>
        /// 
        public QuantizationApiResult<StrategyMallInfo> StrategyMallTemplateParamsQuery(string type, string module, string strategyId, string strategyType)//metadata在该接口弃用
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsQueryResource,
                    Method = Method.POST
                };
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                request.AddParameters("strategyId", strategyId);

                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<StrategyMallInfo>(-1, "HTTP错误-" + httpStatus);
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult<StrategyMallInfo>(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsQueryResource);
                }
                QuantizationApiResult<StrategyMallInfo> result = new QuantizationApiResult<StrategyMallInfo>();
                var json = JObject.Parse(content);
                result.ErrorNo = json.GetValue("error_no").Value<Int32>();
                result.ErrorInfo = json.GetValue("error_info").Value<String>();
                if (result.ErrorNo != 0)
                {
                    return result;
                }
                String data = json.GetValue("data").ToString();
                // Only HACLSC with params or common is handled, wrapped as sm_params_list or
                // sm_common_list; any other pair returns ErrorNo 0 with a null Result.
                if (type == "HACLSC" && module == "params")
                {
                    data = "{\r\n  \"sm_params_list\": " + data + "}";
                    result.Result = JsonConvert.DeserializeObject<StrategyMallInfo>(data);
                }
                else if (type == "HACLSC" && module == "common")
                {
                    data = "{\r\n  \"sm_common_list\": " + data + "}";
                    result.Result = JsonConvert.DeserializeObject<StrategyMallInfo>(data);
                }
                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<StrategyMallInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 模板类型参数删除接口
        /// </summary>
        /// <param name="type">HACLSC</param>
        /// <param name="module">模块类型:params，common</param>
        /// <param name="strategyId">策略Id</param>
        /// <param name="createTime">创建时间</param>
        /// <returns></returns>
        public QuantizationApiResult StrategyMallTemplateParamsDelete(string type, string module, string strategyId, string createTime)//metadata在该接口弃用
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsDeleteResource,
                    Method = Method.POST
                };
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                request.AddParameters("strategyId", strategyId);
                // Posts type, module, strategyId and create_time; the reply is read by
                // ParseResult(string).
                request.AddParameters("create_time", createTime);
                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据
                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsDeleteResource);
                }
                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 策略增加交易
        /// </summary>
        /// <param name="strategyType">策略类型</param>
        /// <param name="strategyId">策略Id</param>
        /// <param name="strategyData">策略数据</param>
        /// <returns></returns>
        public QuantizationApiResultEx StrategyMallAddTrade(string strategyType, string strategyId, string strategyData)
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = AddTradeResource, //API地址
                    Method = Method.POST,
                }; //调用方法名
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", strategyType);
                // The trade name joins the type, the strategy id and DateTime.Now.ToString() with
                // _, so its date format follows the current culture.
                var name = strategyType + "_" + strategyId + "_" + DateTime.Now.ToString();
                request.AddParameters("name", name);
                request.AddParameters("frequency", "minute");
                // The params file name follows type_strategyId_params.json; for example, HACLSC
                // and 12 give HACLSC_12_params.json. StrategyMallTradeParamsQuery and
                // StrategyMallTemplateParamsModify build the same name to reach this file.
                var fileName = strategyType + "_" + strategyId + "_params.json";
                request.AddParameters("file_name", fileName);
                request.AddParameters("file_data", strategyData);
                request.AddParameters("strategy_lv2_name", strategyId);
                // frequency is fixed to minute and the strategy id is also sent as
                // strategy_lv2_name; the JSON text travels as file_data.
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResultEx("failed", "服务器返回状态码：" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResultEx("failed", "Web Request error：" + AddTradeResource);
                }

                QuantizationApiResultEx result = new QuantizationApiResultEx();
                var json = JObject.Parse(content);
                // Parsed like AddTrade: status key, backtestId as Message on success, otherwise
                // the server's message.
                result.Status = json.GetValue("status").Value<String>();
                if (result.Status == "success")
                {
                    result.Message = json.GetValue("backtestId").Value<String>();
                }
                else
                {
                    result.Message = json.GetValue("message").Value<String>();
                }

                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResultEx("failed", ex.Message);
            }
        }

        /// <summary>
        /// 策略交易参数查询
        /// </summary>
        /// <param name="type">HACLSC</param>
        /// <param name="module">模块类型:common</param>
        /// <param name="tradeId">交易id</param>
        /// <param name="strategyId">策略Id</param>
        /// <param name="strategyType">类型</param>
        /// <returns></returns>
        public QuantizationApiResult<StrategyMallInfo> StrategyMallTradeParamsQuery(string type, string module, string tradeId, string strategyId, string strategyType)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsQueryResource,
                    Method = Method.POST
                };
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                request.AddParameters("trade_id", tradeId);
                request.AddParameters("strategy_type", strategyType);
                // strategyId is used only to rebuild the params file name; it is not sent as its
                // own key.
                var fileName = strategyType + "_" + strategyId + "_params.json";
                request.AddParameters("file_name", fileName);
                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据
                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<StrategyMallInfo>(-1, "HTTP错误-" + httpStatus);
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult<StrategyMallInfo>(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateParamsQueryResource);
                }
                QuantizationApiResult<StrategyMallInfo> result = new QuantizationApiResult<StrategyMallInfo>();
                var json = JObject.Parse(content);
                result.ErrorNo = json.GetValue("error_no").Value<Int32>();
                result.ErrorInfo = json.GetValue("error_info").Value<String>();
                if (result.ErrorNo != 0)
                {
                    return result;
                }
                String data = json.GetValue("data").ToString();
                // data is always wrapped as sm_notebook_list, whatever type and module were
                // passed.
                data = "{\r\n  \"sm_notebook_list\": " + data + "}";
                result.Result = JsonConvert.DeserializeObject<StrategyMallInfo>(data);
                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<StrategyMallInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 策略交易参数修改
        /// </summary>
        /// <param name="type">HACLSC</param>
        /// <param name="strategyType">类型</param>
        /// <param name="strategyId">策略Id</param>
        /// <param name="strategyData">策略数据</param>
        /// <returns></returns>
        public QuantizationApiResult StrategyMallTemplateParamsModify(string type, string strategyType, string strategyId, string strategyData)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsModifyResource,
                    Method = Method.POST
                };
                request.AddParameters("user_id", UserName);
                request.AddParameters("type", type);
                request.AddParameters("strategy_type", strategyType);
                request.AddParameters("file_data", strategyData);
                var fileName = strategyType + "_" + strategyId + "_params.json";
                request.AddParameters("file_name", fileName);

                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                // ParseResult(Response) does the HTTP check, the empty check and the error_no
                // read.
                return ParseResult(response);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 模板化策略-新建交易-参数创建
        /// </summary>
        /// <param name="type">HACLSC</param>
        /// <param name="module">模块类型:all_account,not_tradeplatform</param>
        /// <param name="list">key：验证码类型:vericode，verify_phone_code，verify_email_code；type：Y/N</param>
        /// <returns></returns>
        /// 
        public QuantizationApiResult TradeTemplateParamsAdd(string type, string module, IList<KeyValuePair<string, string>> list = null)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsAddResource,
                    Method = Method.POST
                };
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                if (list != null)
                {
                    foreach (var item in list)
                    {
                        request.AddParameters(item.Key, item.Value);
                    }
                }
                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据
                // Caller pairs follow type and module in list order; HTTP, empty and envelope
                // checks all come from ParseResult(Response).
                return ParseResult(response);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 模板化策略-新建交易-参数修改
        /// </summary>
        /// <param name="type">HACLSC</param>
        /// <param name="module">模块类型:all_account</param>
        /// <param name="list">key：资金账户/交易口令：strategy_capital_account，key：type:account_type/trade_password；key：资金账户密码：strategy_capital_account_passwd,key：对应模块验证码key:module,key：对应模块验证码:verify_code</param>
        /// <returns></returns>
        public QuantizationApiResult TradeTemplateParamsModify(string type, string module, IList<KeyValuePair<string, string>> list = null)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsModifyResource,
                    Method = Method.POST
                };
                // Same shape as TradeTemplateParamsAdd, on the modify path.
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                if (list != null)
                {
                    foreach (var item in list)
                    {
                        request.AddParameters(item.Key, item.Value);
                    }
                }
                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据
                return ParseResult(response);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }


        /// <summary>
        /// 模板化策略-新建交易-参数删除
        /// </summary>
        /// <param name="type">HACLSC</param>
        /// <param name="module">模块类型:all_account</param>
        /// <param name="list">key：type:account_type/trade_password；key：资金账户密码：strategy_capital_account_passwd,key：对应模块验证码key:module,key：对应模块验证码:verify_code</param>
        /// <returns></returns>
        public QuantizationApiResult TradeTemplateParamsDel(string type, string module, IList<KeyValuePair<string, string>> list = null)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsDeleteResource,
                    Method = Method.POST
                };
                // Same shape as TradeTemplateParamsAdd, on the delete path.
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                if (list != null)
                {
                    foreach (var item in list)
                    {
                        request.AddParameters(item.Key, item.Value);
                    }
                }
                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据
                return ParseResult(response);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 模板化策略-新建交易-参数查询
        /// </summary>
        /// <param name="type">HACLSC</param>
        /// <param name="module">模块类型:all_account，verification_code，common,stocks(type为KSAI时传此参数)，not_tradeplatform</param>
        /// <param name="qryType">查询类型</param>
        /// <param name="list">key：startDt：开始时间，key：endDt：结束时间，key：条件：page</param>
        /// <param name="flag">区分TemplateFactorModel中是否含有s</param>
        /// <returns></returns>
        /// 
        public QuantizationApiResult<TradeTemplateInfo> TradeTemplateParamsQuery(string type, string module, string qryType = null, IList<KeyValuePair<string, string>> list = null, String flag = null)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsQueryResource,
                    Method = Method.POST
                };
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                if (qryType != null)
                {
                    // qry_type is sent only when non-null and also steers the local wrapping
                    // below.
                    request.AddParameters("qry_type", qryType);
                }
                if (list != null)
                {
                    foreach (var item in list)
                    {
                        request.AddParameters(item.Key, item.Value);
                    }
                }
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<TradeTemplateInfo>(-1, "HTTP错误-" + httpStatus);
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult<TradeTemplateInfo>(ERROR_PARSE_EXCEPTION, "返回结果为空");
                }
                QuantizationApiResult<TradeTemplateInfo> result = new QuantizationApiResult<TradeTemplateInfo>();
                var json = JObject.Parse(content);
                result.ErrorNo = json.GetValue("error_no").Value<Int32>();
                result.ErrorInfo = json.GetValue("error_info").Value<String>();
                // Any nonzero error_no returns before data is read, with Result left null.
                if (result.ErrorNo != 0)
                {
                    return result;
                }
                // The null-conditional read lets a reply without data return ErrorNo 0 and a null
                // Result instead of throwing.
                String data = json.GetValue("data")?.ToString();
                if (data == null)
                {
                    return result;
                }

                // Each recognised combination wraps data under its own TradeTemplateInfo property;
                // combinations not listed return ErrorNo 0 with a null Result.
                if (type == "ZALBELIX")
                {
                    // Branches are tested in order, so trade queries are matched on module and
                    // qry_type first. The later transac_params, factor_params and index branches
                    // test qry_type alone and so match any module.
                    if (module == "trade" && (qryType == "trade_stocks" || qryType == "trade_handle_stocks" || qryType == "trade_add_stocks"))
                    {
                        data = "{\r\n  \"zalbelix_trade_stock_list\": " + data + "}";
                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(data);
                    }
                    else if (module == "common" && qryType == "strategy_info")
                    {
                        data = "{\r\n  \"zalbelix_common_strategy_list\": " + data + "}";
                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(data);
                    }
                    else if (module == "common" && qryType == "all_factor")
                    {
                        data = "{\r\n  \"zalbelix_common_custom_factor\": " + data + "}";
                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(data);
                    }
                    else if (qryType == "transac_params")
                    {
                        data = "{\r\n  \"zalbelix_bs_params\": " + data + "}";
                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(data);
                    }
                    else if (qryType == "factor_params")
                    {
                        data = "{\r\n  \"zalbelix_factor_params\": " + data + "}";
                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(data);
                    }
                    else if (qryType == "index_type" || qryType == "black_index_type" || qryType == "index_params" || qryType == "black_index_params" || qryType == "gn_type" || qryType == "hy_type"  || qryType == "dy_type")
                    {
                        // flag KSAIV1 selects the v1 property; any other flag, including null,
                        // uses the plain exchange factor property.
                        if (flag == "KSAIV1")
                        {
                            data = "{\r\n  \"zalbelix_common_exchange_factor_v1\": " + data + "}";
                            result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(data);
                        }
                        else
                        {
                            data = "{\r\n  \"zalbelix_common_exchange_factor\": " + data + "}";
                            result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(data);
                        }
                    }
                    else if (qryType == "wizard_factor")
                    {
                        data = "{\r\n  \"zalbelix_wizard_factor_init\": " + data + "}";
                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(data);
                    }
                    else if (qryType == "trade_black_stocks")
                    {
                        data = "{\r\n  \"black_stock_list\": " + data + "}";
                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(data);
                    }
                }
                else if (type == "RSI_system")
                {
                    // RSI_system branches on module only; qryType is sent but not used to pick the
                    // property.
                    if (module == "strategy_stock" || module == "target_stock" || module == "init_stock")
                    {
                        data = "{\r\n  \"rsi_stock_list\": " + data + "}";
                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(data);
                    }
                    else if (module == "create_stock_params")
                    {
                        data = "{\r\n  \"rsi_stock_params\": " + data + "}";
                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(data);
                    }
                    else if (module == "stock_trade_params")
                    {
                        data = "{\r\n  \"rsi_trade_params\": " + data + "}";
                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(data);
                    }
                }
                return result;
            }
            catch
            {
                return new QuantizationApiResult<TradeTemplateInfo>(ERROR_PARSE_EXCEPTION, "服务端返回数据解析失败");
            }
        }

        /// <summary>
        /// 模板化策略创建
        /// </summary>
        /// <param name="strategyName">strategy_name:策略名称</param>
        /// <returns>val-0代表失败，val-1代表成功</returns>
        public QuantizationApiResult<TradeTemplateIdInfo> TradeTemplateStrategyAdd(string strategyName) //策略客户端新增
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateStrategyAddResource,
                    Method = Method.POST
                };
                // business_type is fixed to stock.
                request.AddParameters("business_type", "stock");
                request.AddParameters("strategy_name", strategyName);

                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<TradeTemplateIdInfo>(-1, "HTTP错误-" + httpStatus);
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult<TradeTemplateIdInfo>(ERROR_PARSE_EXCEPTION, "返回结果为空");
                }
                QuantizationApiResult<TradeTemplateIdInfo> result = new QuantizationApiResult<TradeTemplateIdInfo>();
                var json = JObject.Parse(content);
                result.ErrorNo = json.GetValue("error_no").Value<Int32>();
                result.ErrorInfo = json.GetValue("error_info").Value<String>();
                if (result.ErrorNo != 0)
                {
                    return result;
                }
                result.Result = new TradeTemplateIdInfo();
                // strategy_id is read from the top level of the reply, not from data.
                result.Result.strategy_id = json.GetValue("strategy_id").Value<String>();
                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TradeTemplateIdInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 模板化策略-查询交易是否启动
        /// </summary>
        /// <param name="type">HACLSC</param>
        /// <param name="tradeId">交易Id</param>
        /// <returns></returns>
        public QuantizationApiResult<TradeTemplateStatusInfo> TradeTemplateStatusQuery(string type, string tradeId)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateTradeStatusQueryResource,
                    Method = Method.POST
                };
                // Both arguments are optional and left off the request when null.
                if (type != null)
                {
                    request.AddParameters("type", type);
                }
                if (tradeId != null)
                {
                    request.AddParameters("trade_id", tradeId);
                }
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<TradeTemplateStatusInfo>(-1, "HTTP错误-" + httpStatus);
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult<TradeTemplateStatusInfo>(ERROR_PARSE_EXCEPTION, "返回结果为空");
                }
                QuantizationApiResult<TradeTemplateStatusInfo> result = new QuantizationApiResult<TradeTemplateStatusInfo>();
                var json = JObject.Parse(content);
                result.ErrorNo = json.GetValue("error_no").Value<Int32>();
                result.ErrorInfo = json.GetValue("error_info").Value<String>();
                if (result.ErrorNo != 0)
                {
                    return result;
                }
                result.Result = new TradeTemplateStatusInfo();
                result.Result.trade_status = json.GetValue("trade_status").Value<String>();
                // trade_id and trade_name are read only when trade_status is 0; for any other
                // status only trade_status is set.
                if (result.Result.trade_status == "0")
                {
                    result.Result.trade_id = json.GetValue("trade_id").Value<String>();
                    result.Result.trade_name = json.GetValue("trade_name").Value<String>();
                }

                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TradeTemplateStatusInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 模板化策略-创建交易-新建任务
        /// </summary>
        /// <param name="type">HACLSC</param>
        /// <returns></returns>
        public QuantizationApiResult<string> TemplateTradeParamsInfoCreate(string type)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateTradeParamsInfoCreateResource,
                    Method = Method.POST
                };
                request.AddParameters("type", type);
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<string>(-1, "HTTP错误-" + httpStatus);
                }

                var content = response.Content;

                // String.IsNullOrEmpty gives the same null-or-empty test as the explicit checks
                // elsewhere.
                if (String.IsNullOrEmpty(content))
                {
                    return new QuantizationApiResult<string>(ERROR_PARSE_EXCEPTION, "服务端返回空");
                }

                QuantizationApiResult<String> result = new QuantizationApiResult<String>();
                var json = JObject.Parse(content);
                result.ErrorNo = json.GetValue("error_no").Value<Int32>();
                result.ErrorInfo = json.GetValue("error_info").Value<String>();
                // Only negative codes return early; a positive code still reads data.
                if (result.ErrorNo < 0)
                {
                    return result;
                }
                // data is printed and re-parsed as an object to read trade_id; an array or missing
                // data throws, and the catch reports ERROR_PARSE_EXCEPTION.
                var data = JObject.Parse(json.GetValue("data").ToString());
                result.Result = data.GetValue("trade_id").Value<String>();
                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<string>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }


        /// <summary>
        /// 模板化策略-查看策略-查询
        /// </summary>
        /// <param name="strategyId">策略Id</param>
        /// <returns></returns>
        /// 
        public QuantizationApiResult<TemplateStrategyInfo> TemplateStrategyInfoQuery(string strategyId)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateStrategyInfoQueryResource,
                    Method = Method.POST
                };
                // The strategy id goes out under backtestContentId, the same key AddTrade uses for
                // its id argument.
                request.AddParameters("backtestContentId", strategyId);

                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<TemplateStrategyInfo>(-1, "HTTP错误-" + httpStatus);
                }

                var content = response.Content;
                // The body, even null, goes to ParseResult<T>(string), so error_no 2 skips data
                // and [] or {} becomes ErrorNo -1.
                return ParseResult<TemplateStrategyInfo>(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TemplateStrategyInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 创建回测中针对不同类型的参数指定信息（如大宗类型的参数，监控列表等）
        /// </summary>
        /// <param name="type">模板类型，比如KSAI，ZALBELIX_FUTURE等</param>
        /// <param name="backTestId">回测ID</param>
        /// <returns></returns>
        public QuantizationApiResult TemplateBackTestParamsInfoCreate(string type, string backTestId)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateBackTestParamsInfoCreateResource,
                    Method = Method.POST
                };
                request.AddParameters("type", type);//类型
                request.AddParameters("backtest_id", backTestId);//回测id
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }

                var content = response.Content;
                // Posts type and backtest_id and reads the plain envelope through
                // ParseResult(string), which also handles a null body.
                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 回测创建
        /// </summary>
        /// <param name="backTestType">回测类型</param>
        /// <param name="backTestId">可选参数：回测编号</param>
        /// <param name="frequency">可选参数：回测频度</param>
        /// <param name="startTime">可选参数：开始日期</param>
        /// <param name="endTime">可选参数：结束日期</param>
        /// <param name="baseCapital">可选参数：基准收益/明细，默认1000000</param>
        /// <param name="code">可选参数：指数和个股</param>
        /// <param name="strategyId">可选参数：策略性策略Id</param>
        /// <param name="stockName">沪深300大盘基准</param>
        /// <returns></returns>
        public QuantizationApiResult<TemplateBackTestIdInfo> TemplateBackTestBuild(string backTestType, string backTestId, string frequency, string startTime, string endTime, string baseCapital, string code, string strategyId, string stockName)
        {
            try
            {
                var request = new Request()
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
                // business_type stock, price_impact 0.1 and volume_limit 25 are fixed; the other
                // values come straight from the arguments.
                request.AddParameters("business_type", "stock");
                request.AddParameters("price_impact", "0.1");
                request.AddParameters("volume_limit", "25");
                request.AddParameters("benchmark", stockName);

                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<TemplateBackTestIdInfo>(-1, "HTTP错误-" + httpStatus);
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult<TemplateBackTestIdInfo>(ERROR_PARSE_EXCEPTION, "返回结果为空");
                }
                QuantizationApiResult<TemplateBackTestIdInfo> result = new QuantizationApiResult<TemplateBackTestIdInfo>();
                var json = JObject.Parse(content);
                // Success is signalled by a code key equal to 1, not by error_no. Any other code
                // returns ERROR_PARSE_EXCEPTION with the server's message, and a missing code key
                // throws into the catch.
                if (json.GetValue("code").Value<String>() != "1")
                {
                    result.ErrorNo = ERROR_PARSE_EXCEPTION;
                    result.ErrorInfo = json.GetValue("message").Value<String>();
                    return result;
                }

                string data = json.GetValue("data").ToString();
                // An empty array becomes -1; otherwise data is deserialized into
                // TemplateBackTestIdInfo.
                if (data == "[]")
                {
                    result.ErrorNo = -1;
                    result.ErrorInfo = "应答结果为[]";
                    return result;
                }

                result.Result = JsonConvert.DeserializeObject<TemplateBackTestIdInfo>(data);
                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TemplateBackTestIdInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 终止HTTP回测
        /// </summary>
        /// <param name="backtestId">回测任务ID</param>
        /// <returns></returns>
        public QuantizationApiResult TemplateBackTestTerminate(String backtestId)
        {
            // No try block: an exception from GetResponse reaches the caller.
            var request = new Request()
            {
                Domain = server,
                Resource = TemplateBackTestTerminateResource,
                Method = Method.POST
            };

            request.AddParameters("user_id", UserName);
            request.AddParameters("backtest_id", backtestId);

            request.CookieContainer = svrContainer; //告诉服务器我是谁

            var response = request.GetResponse(); //获取服务器返回的数据
            int httpStatus = (int)response.Status;
            if (httpStatus >= 400)
            {
                return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
            }
            // Any status below 400 is reported as success with ErrorNo 0, without the body being
            // read.
            return new QuantizationApiResult(0, "停止成功");
        }

        /// <summary>
        /// 模板化策略-查看回测
        /// </summary>
        /// <param name="backtestId">回测Id</param>
        /// <returns></returns>
        public QuantizationApiResult<TemplateBackTestDetailInfo> TemplateBackTestDetailQuery(string backtestId, string offset)
        {
            // Posts user_id, backtest_id and offset with a 60 second timeout; after the HTTP check
            // the body goes to ParseResult<T>(string).
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateBackTestDetailQueryResource,
                    Method = Method.POST,
                    TimeOut = 60 * 1000,
                };
                request.AddParameters("user_id", UserName);
                request.AddParameters("backtest_id", backtestId);
                request.AddParameters("offset", offset);

                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<TemplateBackTestDetailInfo>(-1, "HTTP错误-" + httpStatus);
                }

                //加载回测详情新方法
                return ParseResult<TemplateBackTestDetailInfo>(response.Content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TemplateBackTestDetailInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 模板化策略-查看回测
        /// </summary>
        /// <param name="backtestId">回测Id</param>
        /// <returns></returns>
        public QuantizationApiResult<TemplateBackTestDetailInfo> TemplateBackTestDetailQueryNew(string backtestId, string offset)
        {
            // Builds the same request and parsing as TemplateBackTestDetailQuery.
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateBackTestDetailQueryResource,
                    Method = Method.POST,
                    TimeOut = 60 * 1000,
                };
                request.AddParameters("user_id", UserName);
                request.AddParameters("backtest_id", backtestId);
                request.AddParameters("offset", offset);

                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<TemplateBackTestDetailInfo>(-1, "HTTP错误-" + httpStatus);
                }

                //加载回测详情新方法
                return ParseResult<TemplateBackTestDetailInfo>(response.Content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TemplateBackTestDetailInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 获取HTTP回测的回测日志
        /// </summary>
        /// <param name="logType">日志类型，支持How系统交易日志，算法层回测日志</param>
        /// <param name="backtestId">回测任务ID</param>
        /// <param name="offset">回测日志的偏移量</param>
        /// <returns></returns>
        public QuantizationApiResult<BackTestLogInfo> GetStrategyBacktestLog(string logType, string backtestId, string offset)
        {
            // 60 second timeout; logType, backtestId and offset are sent as given, and data is
            // parsed by ParseResult<T>(string).
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateBackTestLogGetResource,
                    Method = Method.POST,
                    TimeOut = 60 * 1000,
                };

                request.AddParameters("user_id", UserName);
                request.AddParameters("backtest_id", backtestId);
                request.AddParameters("log_type", logType);
                request.AddParameters("offset", offset);
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<BackTestLogInfo>(-1, "HTTP错误-" + httpStatus);
                }

                return ParseResult<BackTestLogInfo>(response.Content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<BackTestLogInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 模板化策略-回测列表
        /// </summary>
        /// <param name="backtestType"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        /// 
        public QuantizationApiResult<TemplateBackTestListInfo> TemplateBackTestListQuery(string backtestType, string offset)
        {
            // No user_id is sent; the session cookie identifies the user.
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateBackTestListQueryResource,
                    Method = Method.POST
                };
                request.AddParameters("backtest_type", backtestType);
                request.AddParameters("offset", offset);

                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<TemplateBackTestListInfo>(-1, "HTTP错误-" + httpStatus);
                }

                var content = response.Content;

                return ParseResult<TemplateBackTestListInfo>(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TemplateBackTestListInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 删除模板化回测
        /// </summary>
        /// <param name="backTestId">回测Id</param>
        /// <returns></returns>
        public QuantizationApiResult TemplateBackTestDelete(String backTestId)
        {
            // Posts backtest_id only; the body goes to ParseResult(string), which also handles a
            // null or empty body.
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateBackTestDeleteResource,
                    Method = Method.POST
                };
                request.AddParameters("backtest_id", backTestId);

                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }

                var content = response.Content;

                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 重命名模板化回测名称
        /// </summary>
        /// <param name="backTestId"></param>
        /// <param name="backTestName"></param>
        /// <returns></returns>
        public QuantizationApiResult TemplateBackTestReName(String backTestId, String backTestName)
        {
            // Same as TemplateBackTestDelete, but also posts backtest_name, to the rename path.
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateBackTestReNameResource,
                    Method = Method.POST
                };
                request.AddParameters("backtest_id", backTestId);
                request.AddParameters("backtest_name", backTestName);

                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }

                var content = response.Content;

                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 导出模板化回测信息
        /// </summary>
        /// <param name="backTestId"></param>
        /// <param name="fileSavePath"></param>
        /// <param name="errorInfo"></param>
        /// <returns></returns>
        public void TemplateBackTestExport(String backTestId, String fileSavePath, out String errorInfo)
        {
            // No request is made; errorInfo always receives the fixed unsupported text.
            errorInfo = "不支持的接口！";
        }



        /// <summary>登录</summary>
        /// <param name="username">用户名</param>
        /// <param name="password">密码</param>
        /// <returns>返回成功登录的信息</returns>
        /// <remarks>
        /// <para>
        /// <b>如果服务端应答的错误码为0，Response的Content是一个json字符串。</b>
        /// </para>
        /// <para></para>
        /// <para>
        /// <b>如果服务端应答的错误码非0，Response的Content通常是一段错误信息的文本。</b>
        /// </para>
        /// <para></para>
        /// <para>
        /// <b>如果与服务端的通信异常，Response的ErrorInfo包含具体的错误信息，Status是NetError</b>
        /// </para>
        /// </remarks>
        public QuantizationApiResult LoginRZRQ(string username, string password, string isSignAppropriateness) //登录接口
        {
            // Posts username, password and the appropriateness flag as given, with no encryption;
            // OtherLogin also calls this when its own path answers 405.
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = RZRQLoginResource,
                    Method = Method.POST
                }; //控制方法名
                request.AddParameters("username", username);
                request.AddParameters("password", password);
                request.AddParameters("issignappropriateness", isSignAppropriateness);
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse();

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }


                var content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + RZRQLoginResource);
                }

                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        public QuantizationApiResult OtherLogin(string username, string password, string businessType, string isSignAppropriateness, string nodeType) //登录接口
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = OtherLoginResource,
                    Method = Method.POST
                }; //控制方法名
                 // One setting chooses the encoding. When true, encrypt_type 2 is sent and
                 // username and password pass through SM34Helper.Encrypt with the key literal
                 // given here. When false, encrypt_type 0 and the plain values are sent.
                 var enableEncrypt = SettingService.Read<bool>("System/Quantization/IsEnableSM34Encrypt");
                 request.AddParameters("encrypt_type",enableEncrypt?"2":"0");
                 request.AddParameters("username",enableEncrypt?SM34Helper.Encrypt(username, "SM34_KEY_PLACEHOLDER"):username);
                 request.AddParameters("password",enableEncrypt?SM34Helper.Encrypt(password, "SM34_KEY_PLACEHOLDER"):password);
                request.AddParameters("issignappropriateness", isSignAppropriateness);

                // An empty businessType sends no account_type and skips all futures-specific keys
                // below.
                if (!string.IsNullOrEmpty(businessType))
                {
                    request.AddParameters("account_type", businessType);

                    // Only this account type adds the futures terminal keys: from FutuUser when
                    // one is set, and from the station settings in local mode.
                    if (businessType == "PTRADE_FUTURE_INTERFACE")
                    {
                        // The registered IGlobal is cast to the concrete Global to reach FutuUser
                        // and QuantizationContext. Any other implementation throws
                        // InvalidCastException, which the catch reports as ERROR_PARSE_EXCEPTION.
                        Bribebex.PBOXFAST.Infrastructure.Global global = (Bribebex.PBOXFAST.Infrastructure.Global)IoC.Get<IGlobal>();

                        if (global.FutuUser != null)
                        {
                            Bribebex.PBOXFAST.Infrastructure.FutuUser futuUser = global.FutuUser;

                            // FutuUser values are sent as stored; AppAbnormalType is converted
                            // with ToString.
                            request.AddParameters("app_sys_info", futuUser.AppSysInfo);
                            request.AddParameters("app_sys_info_integrity", futuUser.AppSysInfoIntegrity);
                            request.AddParameters("app_abnormal_type", futuUser.AppAbnormalType.ToString());
                            request.AddParameters("app_id", futuUser.AppId);
                            request.AddParameters("future_counter_type", futuUser.FutureCounterType);
                        }

                        if (global.QuantizationContext.IsLocalMode == true)
                        {
                            // ReadCurrentFutureStation may return null, in which case none of the
                            // station keys are added.
                            ConfigItem configItem = SettingService.ReadCurrentFutureStation();

                            if (configItem != null)
                            {
                                if (!string.IsNullOrEmpty(configItem.GetAttribute("auth_code")))
                                {
                                    request.AddParameters("auth_code", configItem.GetAttribute("auth_code"));
                                }

                                // Each station attribute is sent only when non-empty. servers is
                                // sent only when both address and port are present, as
                                // address:port; for example, host and 9000 give host:9000.
                                if (!string.IsNullOrEmpty(configItem.GetAttribute("address")) && !string.IsNullOrEmpty(configItem.GetAttribute("port")))
                                {
                                    request.AddParameters("servers", $"{configItem.GetAttribute("address")}:{configItem.GetAttribute("port")}");
                                }

                                // Path.GetFullPath resolves a relative license_file against the
                                // current working directory before it is sent.
                                if (!string.IsNullOrEmpty(configItem.GetAttribute("license_file")))
                                {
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
            
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                // The helper maps the configured entrust way and nodeType to a character. The null
                // character means none was chosen, and op_entrust_way is then left off.
                char opEntrustWay = TradeHelper.GetUserDefinedOpEntrustWay(SettingService.Read<string>(@"System/Quantization/QTLoginOpEntrustWay"),nodeType);
                if (opEntrustWay != '\0')
                {
                    request.AddParameters("op_entrust_way", opEntrustWay.ToString());
                }

                var response = request.GetResponse();

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    // A 405 retries once through LoginRZRQ with the original username and password
                    // arguments and returns its result; other statuses of 400 and above return -1.
                    if(httpStatus == 405)
                    return  this.LoginRZRQ(username, password, isSignAppropriateness);
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }


                var content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + OtherLoginResource);
                }

                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }


        /// <summary>
        /// 查询量化登录账户的资金
        /// </summary>
        /// <returns></returns>
        ///
        public QuantizationApiResult<TemplateAccountFundInfo> TemplateQueryAccountFund()
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = TemplateAccountFundQueryResource, //API地址
                    Method = Method.POST, //调用方法名
                };
                // type=MA makes the shared account query return funds; TemplateQueryAccountHold
                // sends MA_SELL to the same path for holdings.
                request.AddParameters("type", "MA");

                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据
                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<TemplateAccountFundInfo>(-1, "HTTP错误-" + httpStatus);
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult<TemplateAccountFundInfo>(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateAccountFundQueryResource);
                }

                QuantizationApiResult<TemplateAccountFundInfo> result = new QuantizationApiResult<TemplateAccountFundInfo>();

                var json = JObject.Parse(content);
                result.ErrorNo = json.GetValue("error_no").Value<Int32>();
                result.ErrorInfo = json.GetValue("error_info").Value<String>();

                // Any nonzero error_no returns before the balances are read.
                if (result.ErrorNo != 0)
                {
                    return result;
                }
                result.Result = new TemplateAccountFundInfo();
                // Both values are read from the top level of the reply as nullable doubles; a
                // missing key throws into the catch.
                result.Result.enable_balance = json.GetValue("enable_balance").Value<Double?>();
                result.Result.total_asset = json.GetValue("total_asset").Value<Double?>();
                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TemplateAccountFundInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Last successful holdings result, kept so that TemplateQueryAccountHold(false) can answer
        /// without a request. It is replaced on each successful refresh and never cleared here.
        /// </summary>
        private QuantizationApiResult<TemplateAccountHoldInfos> templateAccountHoldInfo;
        /// <summary>
        /// 查询量化登录账户的持仓
        /// </summary>
        /// <param name="bQuery">是否重新请求</param>
        /// <returns></returns>
        ///
        public QuantizationApiResult<TemplateAccountHoldInfos> TemplateQueryAccountHold(bool bQuery = true)
        {
            //用于控制只请求一次持仓，减轻服务器服务压力
            if (!bQuery && templateAccountHoldInfo != null)
            {
                // With bQuery false, a cached result is returned as is; if nothing is cached yet,
                // the request is made anyway.
                return templateAccountHoldInfo;
            }

            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = TemplateAccountHoldQueryResource, //API地址
                    Method = Method.POST, //调用方法名
                };
                // type=MA_SELL selects holdings on the path shared with the fund query.
                request.AddParameters("type", "MA_SELL");
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据
                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<TemplateAccountHoldInfos>(-1, "HTTP错误-" + httpStatus);
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult<TemplateAccountHoldInfos>(ERROR_PARSE_EXCEPTION, "Web Request error：" + TemplateAccountHoldQueryResource);
                }

                QuantizationApiResult<TemplateAccountHoldInfos> result = new QuantizationApiResult<TemplateAccountHoldInfos>();

                var json = JObject.Parse(content);
                result.ErrorNo = json.GetValue("error_no").Value<Int32>();
                result.ErrorInfo = json.GetValue("error_info").Value<String>();

                // A nonzero error_no returns without touching the cache, as do the HTTP and
                // empty-body failures above. A failed refresh therefore keeps serving the previous
                // holdings to later bQuery=false calls.
                if (result.ErrorNo != 0)
                {
                    return result;
                }

                String data = json.GetValue("data").ToString();
                // The bare data array is wrapped as ma_hold_list to fit TemplateAccountHoldInfos.
                data = "{\r\n  \"ma_hold_list\": " + data + "}";

                result.Result = JsonConvert.DeserializeObject<TemplateAccountHoldInfos>(data);


                //缓存到本地
                templateAccountHoldInfo = result;

                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TemplateAccountHoldInfos>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 卖出和买入交易
        /// </summary>
        /// <param name="type">MA</param>
        /// <param name="stockCode">股票编码</param>
        /// <param name="price">触发价格</param>
        /// <param name="amount">成交数量</param>
        /// <returns></returns>
        public QuantizationApiResult QuickTradeEntrust(String type, String stockCode, String price, String amount)
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = TemplateQuickTradeEntrustResource, //API地址
                    Method = Method.POST, //调用方法名
                };
                request.AddParameters("type", type);
                request.AddParameters("stock", stockCode);
                request.AddParameters("price", price);
                request.AddParameters("amount", amount);
                request.CookieContainer = svrContainer; //告诉服务器我是谁
                var response = request.GetResponse(); //获取服务器返回的数据
                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    // Failures found here and exceptions use -1 rather than ERROR_PARSE_EXCEPTION;
                    // a body that does not parse still gets ERROR_PARSE_EXCEPTION from
                    // ParseResult(string).
                    return new QuantizationApiResult(-1, "服务器返回空");
                }

                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }

        /// <summary>
        /// 获取量化服务器时间
        /// </summary>
        /// <returns></returns>
        public String GetQuantizationServerTime()
        {
            try
            {
                var request = new Request
                {
                    Domain = this.server,
                    Resource = QuantizationServerTimeQueryResource, //API地址
                    Method = Method.POST, //调用方法名
                    CookieContainer = this.svrContainer, //告诉服务器我是谁
                };

                var response = request.GetResponse(); //获取服务器返回的数据

                // Every failure (HTTP, empty body, bad JSON or exception) returns null, so callers
                // must treat null as an unknown time.
                if ((int)response.Status >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return null;
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    return null;
                }
                var json = JObject.Parse(content);
                // current_time is returned as the server's text, not parsed into a date.
                return json.GetValue("current_time").Value<String>();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 客户端主动关闭自己的环境接口
        /// </summary>
        /// <returns></returns>
        public QuantizationApiResult CloseEnvironment()
        {
            // Posts with no parameters; the session cookie alone tells the server whose
            // environment to close.
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = StopUserDockerResource,
                    Method = Method.POST,
                    CookieContainer = svrContainer
                };

                var response = request.GetResponse(); //获取服务器返回的数据
                var httpStatus = (int)response.Status;
                if (httpStatus >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }

                var content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + StopUserDockerResource);
                }
                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 打开环境
        /// </summary>
        /// <returns></returns>
        public bool OpenEnvironment()// 用于解决ubuntu下未关闭客户端时，重新使用客户端会处在未启动状态的bug
        {
            try
            {
                // GET to /hub/user/ followed by UserName, the value fixed at construction.
                var request = new Request
                {
                    Domain = server,
                    Resource = String.Format("/hub/user/{0}", UserName),
                    Method = Method.GET,
                    CookieContainer = svrContainer
                };

                var response = request.GetResponse();

                // Only statuses of 500 and above count as failure, so a 404 or 403 still returns
                // true; an exception returns false.
                if ((int)(response.Status) >= 500)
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
        /// 关停量化环境
        /// </summary>
        /// <param name="userId">用户Id，可是资金账户或者邮箱账户</param>
        /// <returns></returns>
        public QuantizationApiResult StopDocker(string userId)
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = StopDockerResource, //API地址
                    Method = Method.POST, //调用方法名
                };
                // The user id goes out under user_id here but under user in StartDocker.
                request.AddParameters("user_id", userId);
                request.CookieContainer = svrContainer;
                var response = request.GetResponse(); //获取服务器返回的数据
                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + StopUserDockerResource);
                }
                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 启动量化环境
        /// </summary>
        /// <param name="userId">用户Id，可是资金账户或者邮箱账户</param>
        /// <returns></returns>
        public QuantizationApiResult StartDocker(string userId)
        {
            try
            {
                var request = new Request
                {
                    Domain = server,
                    Resource = StartDockerResource, //API地址
                    Method = Method.POST, //调用方法名
                };

                // StartDocker posts the id under the key user.
                request.AddParameters("user", userId);
                request.CookieContainer = svrContainer;
                var response = request.GetResponse(); //获取服务器返回的数据
                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult(-1, "HTTP错误-" + httpStatus);
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, "Web Request error：" + StopUserDockerResource);
                }
                return ParseResult(content);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 查询量化环境的状态
        /// </summary>
        /// <param name="userId">用户Id，可是资金账户或者邮箱账户</param>
        /// <returns>返回1：状态开启，返回0：状态关闭</returns>
        public int CheckDocker(string userId, string serverAddress = null, CookieContainer cookieContainer = null)
        {
            try
            {
                // An empty serverAddress falls back to server and a null cookieContainer to
                // svrContainer. The status of another environment can therefore be checked without
                // changing this instance's fields.
                var request = new Request
                {
                    Domain = !string.IsNullOrEmpty(serverAddress) ? serverAddress : server,
                    Resource = CheckDockerResource, //API地址
                    Method = Method.POST, //调用方法名
                };
                request.AddParameters("user_id", userId);
                request.CookieContainer = cookieContainer ?? svrContainer;
                var response = request.GetResponse(); //获取服务器返回的数据
                if ((int)response.Status >= HTTP_ERROR_STATUS_THRESHOLD)
                {
                    return 0;
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    return 0;
                }
                var json = JObject.Parse(content);
                // docker_status is returned as read; the method's note gives 1 for running and 0
                // for stopped.
                return json.GetValue("docker_status").Value<Int32>();
            }
            catch
            {
                // Every failure also returns 0, so a 0 cannot tell a stopped environment from a
                // failed check.
                return 0;
            }
        }

        /// <summary>
        /// 查询全局配置执行速度比率服务
        /// </summary>
        /// <param name="type">ZALBELIX_OPTION</param>
        /// <param name="module">cache</param>
        /// <param name="qryType">exec_speed</param>
        /// <param name="qryType2">exec_info</param>
        /// <param name="list"></param>
        /// <returns></returns>
        public QuantizationApiResult<List<ZALBELIXFactorSaveInfo>> ZALBELIXOptionFactorQuery(string type, string module, string qryType = null, String qryType2 = null, IList<KeyValuePair<string, string>> list = null)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsQueryResource,
                    Method = Method.POST
                };
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                if (qryType != null)
                {
                    request.AddParameters("qry_type", qryType);
                }
                if (list != null)
                {
                    foreach (var item in list)
                    {
                        request.AddParameters(item.Key, item.Value);
                    }
                }
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<List<ZALBELIXFactorSaveInfo>>(-1, "HTTP错误-" + httpStatus);
                }
                var content = response.Content;
                if (content == null || content == "")
                {
                    return new QuantizationApiResult<List<ZALBELIXFactorSaveInfo>>(ERROR_PARSE_EXCEPTION, "返回结果为空");
                }
                QuantizationApiResult<List<ZALBELIXFactorSaveInfo>> result = new QuantizationApiResult<List<ZALBELIXFactorSaveInfo>>();
                var json = JObject.Parse(content);
                result.ErrorNo = json.GetValue("error_no").Value<Int32>();
                result.ErrorInfo = json.GetValue("error_info").Value<String>();
                // Any nonzero error_no returns with a null Result before data is read.
                if (result.ErrorNo != 0)
                {
                    return result;
                }
                // data is parsed as an object, and only the member named by qryType2 is
                // deserialized; qryType2 is used only here and is never sent.
                String data = json.GetValue("data")?.ToString();
                if (!string.IsNullOrEmpty(data))
                {
                    JObject obj = JObject.Parse(data);
                    // A null qryType2, an empty data or a missing sub-key all leave Result null
                    // with ErrorNo 0.
                    if (qryType2 != null)
                    {
                        String subData = obj.GetValue(qryType2)?.ToString();
                        if (subData != null)
                        {
                            result.Result = JsonConvert.DeserializeObject<List<ZALBELIXFactorSaveInfo>>(subData);
                        }
                    }
                }
                return result;
            }
            catch
            {
                return new QuantizationApiResult<List<ZALBELIXFactorSaveInfo>>(ERROR_PARSE_EXCEPTION, "服务端返回数据解析失败");
            }
        }
        
        /// <summary>
        /// 指数增强股票池选股查询
        /// </summary>
        /// <param name="strType"></param>
        /// <param name="strModule"></param>
        /// <param name="strQryType"></param>
        /// <returns></returns>
        public QuantizationApiResult<ZALBELIXTradeStockPoolInfo> ZALBELIXTemplateParamsQuery(string strType, string strModule, string strQryType)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsQueryResource,
                    Method = Method.POST
                };

                request.AddParameters("type", strType);
                request.AddParameters("module", strModule);
                request.AddParameters("qry_type", strQryType);
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据
                // ParseResult<T>(Response) does the HTTP check, reads error_no and deserializes
                // data, treating [] as ErrorNo -1.
                return ParseResult<ZALBELIXTradeStockPoolInfo>(response);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<ZALBELIXTradeStockPoolInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 指数增强步骤3大盘风控查询
        /// </summary>
        /// <param name="strType"></param>
        /// <param name="strModule"></param>
        /// <param name="strQryType"></param>
        /// <returns></returns>
        public QuantizationApiResult<ZALBELIXMarketRiskParamInfo> ZALBELIXMarketRiskQuery(string strType, string strModule, string strQryType)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsQueryResource,
                    Method = Method.POST
                };

                request.AddParameters("type", strType);
                request.AddParameters("module", strModule);
                request.AddParameters("qry_type", strQryType);
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据


                // Same request and parsing as ZALBELIXTemplateParamsQuery, deserialized into
                // ZALBELIXMarketRiskParamInfo.
                return ParseResult<ZALBELIXMarketRiskParamInfo>(response);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<ZALBELIXMarketRiskParamInfo>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 指数增强添加股票池选股参数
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
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsAddResource,
                    Method = Method.POST
                };
                request.AddParameters("type", strType);
                request.AddParameters("module", strModule);
                // The caller names the one extra key as well as its value.
                request.AddParameters(strJsonName, strJsonValue);
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据
                return ParseResult(response);

            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 无代码-通用查询接口
        /// </summary>
        /// <param name="strType"></param>
        /// <param name="strModule"></param>
        /// <param name="strStrategyType"></param>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        public QuantizationApiResult<String> CodelessCommonQuery(string strType, string strModule, string strStrategyType, string strFileName)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsQueryResource,
                    Method = Method.POST
                };
                request.AddParameters("type", strType);
                request.AddParameters("module", strModule);
                request.AddParameters("strategy_type", strStrategyType);
                request.AddParameters("file_name", strFileName);
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据
                // ParseJson returns data as raw JSON text, so the caller decides how to read it.
                return ParseJson(response);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<String>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 无代码-通用修改接口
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
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsModifyResource,
                    Method = Method.POST
                };
                // Posts the whole file content as file_data under file_name and reads the plain
                // envelope through ParseResult(Response).
                request.AddParameters("type", strType);
                request.AddParameters("strategy_type", strStrategyType);
                request.AddParameters("file_name", strFileName);
                request.AddParameters("file_data", strFileData);
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据
                return ParseResult(response);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 向导式量化-文件类型查询
        /// </summary>
        /// <param name="strModule"></param>
        /// <param name="strFileName"></param>
        /// <param name="strID"></param>
        /// <returns></returns>
        public QuantizationApiResult<String> WQuantQuery(string strModule, string strFileName, String strID = null)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsQueryResource,
                    Method = Method.POST
                };
                // type COMMON and strategy_type WIZARD_QUANT are fixed for every WQuant call; only
                // module, file name and the optional id vary.
                request.AddParameters("type", "COMMON");
                request.AddParameters("module", strModule);
                request.AddParameters("strategy_type", "WIZARD_QUANT");
                request.AddParameters("file_name", strFileName);
                // An id is attached only when non-empty: as trade_id when the module is trade, and
                // as backtest_id for any other module.
                if (!String.IsNullOrEmpty(strID))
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
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据
                return ParseJson(response);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<String>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 向导式量化-文件类型修改
        /// </summary>
        /// <param name="strFileName"></param>
        /// <param name="strFileData"></param>
        /// <returns></returns>
        public QuantizationApiResult WQuantModify(string strFileName, string strFileData)
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateParamsModifyResource,
                    Method = Method.POST
                };
                // Same fixed type and strategy_type as WQuantQuery; the file content is sent whole
                // as file_data.
                request.AddParameters("type", "COMMON");
                request.AddParameters("strategy_type", "WIZARD_QUANT");
                request.AddParameters("file_name", strFileName);
                request.AddParameters("file_data", strFileData);
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据
                return ParseResult(response);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 向导式量化-创建交易初始化
        /// </summary>
        /// <returns></returns>
        public QuantizationApiResult<String> WQuantCreateTrade()
        {
            try
            {
                // Uses a 120 second timeout, longer than the other calls, and posts module=init.
                var request = new Request()
                {
                    Domain = server,
                    TimeOut = 120 * 1000,
                    Resource = TemplateTradeParamsInfoCreateResource,
                    Method = Method.POST
                };
                request.AddParameters("type", "COMMON");
                request.AddParameters("strategy_type", "WIZARD_QUANT");
                request.AddParameters("module", "init");
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<string>(-1, "HTTP错误-" + httpStatus);
                }

                var content = response.Content;

                if (String.IsNullOrEmpty(content))
                {
                    return new QuantizationApiResult<string>(ERROR_PARSE_EXCEPTION, "服务端返回空");
                }

                QuantizationApiResult<String> result = new QuantizationApiResult<String>();
                var json = JObject.Parse(content);
                result.ErrorNo = json.GetValue("error_no").Value<Int32>();
                result.ErrorInfo = json.GetValue("error_info").Value<String>();
                // Only negative codes return early. data is then re-parsed as an object to read
                // trade_id, and missing or non-object data throws into the catch.
                if (result.ErrorNo < 0)
                {
                    return result;
                }
                var data = JObject.Parse(json.GetValue("data").ToString());
                result.Result = data.GetValue("trade_id").Value<String>();
                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<string>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// 向导式量化-回测创建初始化
        /// </summary>
        /// <returns></returns>
        public QuantizationApiResult<String> WQuantCreateBackTest()
        {
            try
            {
                var request = new Request()
                {
                    Domain = server,
                    Resource = TemplateBackTestCreateResource,
                    TimeOut = 120 * 1000,
                    Method = Method.POST
                };
                request.AddParameters("type", "COMMON");
                request.AddParameters("strategy_type", "WIZARD_QUANT");
                request.AddParameters("module", "init");
                request.CookieContainer = svrContainer; //告诉服务器我是谁

                var response = request.GetResponse(); //获取服务器返回的数据

                int httpStatus = (int)response.Status;
                if (httpStatus >= 400)
                {
                    return new QuantizationApiResult<string>(-1, "HTTP错误-" + httpStatus);
                }

                var content = response.Content;

                if (String.IsNullOrEmpty(content))
                {
                    return new QuantizationApiResult<string>(ERROR_PARSE_EXCEPTION, "服务端返回空");
                }

                QuantizationApiResult<String> result = new QuantizationApiResult<String>();
                var json = JObject.Parse(content);
                result.ErrorNo = json.GetValue("error_no").Value<Int32>();
                result.ErrorInfo = json.GetValue("error_info").Value<String>();
                if (result.ErrorNo < 0)
                {
                    return result;
                }
                var data = JObject.Parse(json.GetValue("data").ToString());
                // Same flow as WQuantCreateTrade on the backtest create path, reading backtest_id
                // instead of trade_id.
                result.Result = data.GetValue("backtest_id").Value<String>();
                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<string>(ERROR_PARSE_EXCEPTION, ex.Message);
            }
        }

        public QuantizationApiResult<TemplateBackTestSummaryInfo> TemplateGetBacktestSummaryQuery(String strategyid)
        {
            // No request is made; the call always returns ERROR_PARSE_EXCEPTION with a
            // not-supported message.
            return new QuantizationApiResult<TemplateBackTestSummaryInfo>(ERROR_PARSE_EXCEPTION, "接口未支持");
        }

        #region Private Method

        /// <summary>
        /// Flattens every cookie in the container into one list, across all domains and paths, for
        /// the WebClient downloads that need a Cookie header.
        /// </summary>
        private List<Cookie> GetAllCookies(CookieContainer container)
        {
            List<Cookie> cookieList = new List<Cookie>();

            // Reads the container's non-public m_domainTable field by reflection, a Hashtable
            // keyed by domain. If the field is absent the call throws, and the download methods
            // catch it and report errorNo -1.
            Hashtable table = (Hashtable) container.GetType().InvokeMember("m_domainTable",
                BindingFlags.NonPublic |
                BindingFlags.GetField |
                BindingFlags.Instance,
                null,
                container,
                new object[] { });

            foreach (var pathList in table.Values)
            {
                // Each domain entry holds a non-public m_list SortedList of CookieCollections
                // keyed by path; every cookie of every collection is added, so a name can appear
                // once per domain and path.
                SortedList innerList = (SortedList) pathList.GetType().InvokeMember("m_list",
                    BindingFlags.NonPublic |
                    BindingFlags.GetField |
                    BindingFlags.Instance,
                    null,
                    pathList,
                    new object[] { });

                foreach (var collection in innerList.Values)
                {
                    foreach (Cookie cookie in (CookieCollection) collection)
                    {
                        cookieList.Add(cookie);
                    }
                }
            }
            return cookieList;
        }

        #endregion
    }
}
