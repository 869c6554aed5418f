/*
 * Wraps the server's trade-template endpoints as blocking calls. Each call builds a POST request,
 * sends it with the shared session cookies and turns the reply into a QuantizationApiResult. Every
 * request sends UserId as "sess" and uses ServerDomain and SessionCookies from the rest of the
 * partial class. The modify, add and delete calls pass the raw response to GetResult. The data
 * queries check the HTTP status themselves, reject an empty body and read error_no and error_info;
 * only when error_no is 0 do they deserialize the payload. Every method catches any exception and
 * returns it as code -1024 instead of throwing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using Bribebex.PTrade.Quantization.Models;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// 量化模块Http请求实现
    /// </summary>
    public partial class QuantizationHttpRequestApiV2 : IHttpRequestApi
    {
        #region IHttpRequestApi接口成员

        /// <summary>
        /// 查询交易策略参数
        /// </summary>
        /// <param name="type">交易策略类型: type为“StockTrade”返回A股交易参数;为“FuturesTrade”返回期货交易参数</param>
        /// <param name="module">策略配置所属模块: module为“Strategy”返回策略配置参数;为“Trade”返回交易配置参数</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<StrategyMallInfo> StrategyMallTradeParamsQuery(string type, string module, string tradeId, string strategyId, string strategyType)
        {
            try
            {
                // This is the same query resource that TradeTemplateParamsQuery posts to. Here the
                // request also names a per-strategy table, and the reply always goes into
                // StrategyMallInfo.
                Request request = new Request() { Domain = ServerDomain, Resource = "api/v2/stock_quant/trade_template_params/query", Method = Method.POST };
                request.AddParameters("sess", UserId);
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                request.AddParameters("trade_id", tradeId);
                request.AddParameters("strategy_type", strategyType);
                // The table name is built from the strategy type and id. For example, strategyType
                // "rsrs" and strategyId "12" give "rsrs_12_trade_config". strategyId reaches the
                // server only through this name. A null part concatenates as empty text, so a null
                // id gives "rsrs__trade_config".
                var str = strategyType + "_" + strategyId + "_trade_config";
                request.AddParameters("table_name", str);

                // The cookies must be attached before GetResponse sends the request, or the call
                // goes out without the logged-in session.
                request.CookieContainer = SessionCookies;
                var response = request.GetResponse();
                int status = (int)response.Status;
                // Any status of 400 or above ends the call with code -1 and the numeric status in
                // the message, before the body is read.
                if (status >= 400)
                {
                    return new QuantizationApiResult<StrategyMallInfo>(-1, "http status: " + status.ToString());
                }

                var strResult = response.Content;
                // A null or empty body is reported as -1024, the same code the catch block uses.
                // The code alone does not tell the two cases apart.
                if (strResult == null || strResult == "")
                {
                    return new QuantizationApiResult<StrategyMallInfo>(-1024, "返回的数据为;");
                }

                QuantizationApiResult<StrategyMallInfo> result = new QuantizationApiResult<StrategyMallInfo>();

                // A body that is not a JSON object makes Parse throw, and the catch block turns
                // that into -1024 with the parser's message.
                JObject jResult = JObject.Parse(strResult);
                result.ErrorNo = jResult.GetValue("error_no").Value<int>();
                result.ErrorInfo = jResult.GetValue("error_info").Value<string>();
                // A non-zero error_no is returned as it is, with the server's error_info and no
                // Result.
                if (result.ErrorNo != 0)
                    return result;

                // Here the missing-member case is not checked. If the reply has no result member,
                // ToString is called on null, and the exception comes back through the catch block
                // as -1024.
                var context = jResult.GetValue("result").ToString();
                // The payload is wrapped so that JsonConvert fills the templates member of
                // StrategyMallInfo. For example, a result of [{...}] becomes
                // {"templates":[{...}]}.
                context = "{\"templates\"" + ":" + context + "}";

                result.Result = JsonConvert.DeserializeObject<StrategyMallInfo>(context);

                return result;
            }
            catch (Exception ex)
            {
                // The exception's message becomes ErrorInfo, so transport, parse and missing-field
                // failures all return code -1024 and differ only in their text.
                return new QuantizationApiResult<StrategyMallInfo>(-1024, ex.Message);
            }
        }

        /// <summary>
        /// 修改交易策略参数模板
        /// </summary>
        /// <param name="type">交易策略类型: type为“StockTrade”返回A股交易参数;为“FuturesTrade”返回期货交易参数</param>
        /// <param name="strategyType">策略类型: "dual_moving_average",  "break_through_platform",    "rsrs" </param>
        /// <param name="strategyId">策略类型id</param>
        /// <param name="strategyData">传入的数据</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult StrategyMallTemplateParamsModify(string type, string strategyType, string strategyId, string strategyData)
        {
            try
            {
                // This posts to the same modify resource as TradeTemplateParamsModify. Instead of
                // a module, it addresses the per-strategy table built from strategyType and
                // strategyId. strategyData is sent as-is.
                Request request = new Request() { Domain = ServerDomain, Resource = "api/v2/stock_quant/trade_template_params/modify", Method = Method.POST };
                request.AddParameters("sess", UserId);
                request.AddParameters("type", type);
                request.AddParameters("strategy_type", strategyType);
                request.AddParameters("strategy_data", strategyData);

                // The table name is built the same way as in StrategyMallTradeParamsQuery, e.g.
                // "rsrs_12_trade_config".
                var str = strategyType + "_" + strategyId + "_trade_config";
                request.AddParameters("table_name", str);

                request.CookieContainer = SessionCookies;
                var response = request.GetResponse();

                // GetResult turns the response into a status-only result, so this method returns
                // no payload.
                return GetResult(response);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }

        /// <summary>
        /// 增加用户配置模板
        /// </summary>
        /// <param name="type">交易策略类型: type为“StockTrade”返回A股交易参数;为“FuturesTrade”返回期货交易参数</param>
        /// <param name="module">交易配置类型: "Strategy": 策略交易配置  ,"Trade":  交易配置</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult TradeTemplateParamsAdd(string type, string module, IList<KeyValuePair<string, string>> list = null)
        {
            try
            {
                Request request = new Request() { Domain = ServerDomain, Resource = "api/v2/stock_quant/trade_template_params/add", Method = Method.POST };
                request.AddParameters("sess", UserId);
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                // The caller's key/value pairs are added after sess, type and module, in list
                // order. A null list sends only the three fixed parameters.
                if (list != null)
                {
                    foreach (KeyValuePair<string, string> item in list)
                        request.AddParameters(item.Key, item.Value);
                }
                request.CookieContainer = SessionCookies;
                var response = request.GetResponse();

                return GetResult(response);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }

        /// <summary>
        /// 修改交易策略参数模板
        /// </summary>
        /// <param name="type">交易策略类型: "StockTrade": A股交易 ,"FuturesTrade":  期货交易</param>
        /// <param name="module">交易配置类型: "Strategy": 策略交易配置  ,"Trade":  交易配置</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult TradeTemplateParamsModify(string type, string module, IList<KeyValuePair<string, string>> list = null)
        {
            try
            {
                Request request = new Request() { Domain = ServerDomain, Resource = "api/v2/stock_quant/trade_template_params/modify", Method = Method.POST };
                request.AddParameters("sess", UserId);
                request.AddParameters("type", type);
                request.AddParameters("module", module);

                // The optional pairs are added after the fixed parameters in list order; they
                // carry whatever fields the modified template needs.
                if (list != null)
                {
                    foreach (KeyValuePair<string, string> item in list)
                        request.AddParameters(item.Key, item.Value);
                }

                request.CookieContainer = SessionCookies;
                var response = request.GetResponse();

                return GetResult(response);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }

        /// <summary>
        /// 删除交易策略参数模板
        /// </summary>
        /// <param name="type">交易策略类型: "StockTrade": A股交易 ,"FuturesTrade":  期货交易</param>
        /// <param name="module">交易配置类型: "Strategy": 策略交易配置  ,"Trade":  交易配置</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult TradeTemplateParamsDel(string type, string module, IList<KeyValuePair<string, string>> list = null)
        {
            try
            {
                Request request = new Request() { Domain = ServerDomain, Resource = "api/v2/stock_quant/trade_template_params/del", Method = Method.POST };
                request.AddParameters("sess", UserId);
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                // The optional pairs name the template or templates to delete; with a null list
                // only sess, type and module are sent.
                if (list != null)
                {
                    foreach (KeyValuePair<string, string> item in list)
                        request.AddParameters(item.Key, item.Value);
                }

                request.CookieContainer = SessionCookies;
                var response = request.GetResponse();

                return GetResult(response);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }

        /// <summary>
        /// 查询交易策略参数
        /// </summary>
        /// <param name="type">交易策略类型: type为“StockTrade”返回A股交易参数;为“FuturesTrade”返回期货交易参数</param>
        /// <param name="module">交易配置类型: module为“Strategy”返回策略配置参数;为“Trade”返回交易配置参数</param>
        /// <param name="qryType">查询类型: qryType为“0”返回用户模板和推荐模板;为“1”返回仅用户模板;为“3”返回交易多空模式参</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<TradeTemplateInfo> TradeTemplateParamsQuery(string type, string module, string qryType = null, IList<KeyValuePair<string, string>> list = null, string flag = null)
        {
            try
            {
                Request request = new Request() { Domain = ServerDomain, Resource = "api/v2/stock_quant/trade_template_params/query", Method = Method.POST };
                request.AddParameters("sess", UserId);
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                // qry_type is sent only when given. The same value later picks the JSON member
                // that the payload is wrapped under.
                if (qryType != null)
                {
                    request.AddParameters("qry_type", qryType);
                }
                if (list != null)
                {
                    foreach (KeyValuePair<string, string> item in list)
                        request.AddParameters(item.Key, item.Value);
                }

                request.CookieContainer = SessionCookies;
                var response = request.GetResponse();
                int status = (int)response.Status;
                if (status >= 400)
                {
                    return new QuantizationApiResult<TradeTemplateInfo>(-1, "http status: " + status.ToString());
                }

                var strResult = response.Content;
                if (strResult == null || strResult == "")
                {
                    return new QuantizationApiResult<TradeTemplateInfo>(-1024, "返回的数据为;");
                }

                QuantizationApiResult<TradeTemplateInfo> result = new QuantizationApiResult<TradeTemplateInfo>();

                JObject jResult = JObject.Parse(strResult);
                result.ErrorNo = jResult.GetValue("error_no").Value<int>();
                result.ErrorInfo = jResult.GetValue("error_info").Value<string>();
                if (result.ErrorNo != 0)
                    return result;

                // The null-conditional lets a successful reply without a result member return
                // ErrorNo 0 with Result unset, instead of throwing.
                var context = jResult.GetValue("result")?.ToString();
                if (context == null)
                {
                    return result;
                }

                // The wrapping member depends on type, module, qryType and flag. Each combination
                // puts the payload under the TradeTemplateInfo member that matches its shape. For
                // example, type "RunMode", module "Basic" and qryType "2" turn {...} into
                // {"template":{...}}. Any combination not listed leaves Result unset while ErrorNo
                // stays 0.
                if (type == "RunMode")
                {
                    // qryType "9", "10" and "16" under module "StrategyTrade" return lists that
                    // are read into templates.
                    if (module == "StrategyTrade" && (qryType == "9" || qryType == "10" || qryType == "16"))
                    {
                        context = "{\"templates\"" + ":" + context + "}";

                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(context);
                    }
                    else if (module == "Basic" && qryType == "2")
                    {
                        context = "{\"template\"" + ":" + context + "}";

                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(context);
                    }
                    else if (module == "Basic" && qryType == "0x20")
                    {
                        context = "{\"template\"" + ":" + context + "}";

                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(context);
                    }
                    else if (qryType == "one_task")
                    {
                        context = "{\"one_task\"" + ":" + context + "}";
                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(context);
                    }
                    else if (qryType == "recurring_task")
                    {
                        context = "{\"recurring_task\"" + ":" + context + "}";
                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(context);
                    }
                    else if (qryType == "reay_task" || qryType == "stock_paper_real" || qryType == "stock_real"
                        || qryType == "stock_paper" || qryType == "cta_paper" || qryType == "cfa_paper"
                        || qryType == "cfa_real")
                    {
                        // Only flag "runtask_view_query" selects view_query. Any other flag,
                        // including null, puts the same payload into template.
                        if (flag == "runtask_view_query")
                        {
                            context = "{\"view_query\"" + ":" + context + "}";
                            result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(context);
                        }
                        else
                        {
                            context = "{\"template\"" + ":" + context + "}";
                            result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(context);
                        }
                    }
                    else if (qryType == "futures_spread")
                    {
                        context = "{\"futures_spread\"" + ":" + context + "}";
                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(context);
                    } 
                    else if (qryType == "condition_order")
                    {
                        context = "{\"condition_order\"" + ":" + context + "}";
                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(context);
                    }
                }
                else if (type == "StrategyMall")
                {
                    // For StrategyMall, the version list, strategy list and markdown_info all go
                    // into templates.
                    if (module == "strategy_version" || module == "strategy" || module == "markdown_info")
                    {
                        context = "{\"templates\"" + ":" + context + "}";

                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(context);
                    }
                    else if (module == "strategy_update_log")
                    {
                        context = "{\"info\"" + ":" + context + "}";

                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(context);
                    }
                    else if (module == "strategy_info")
                    {
                        context = "{\"info\"" + ":" + context + "}";

                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(context);
                    }
                }
                else
                {
                    // The ZALBELIX pools' queries (strategy pool: the strategy list and the user's
                    // checked strategies; stock pool: its stocks), wrapped under the member each
                    // screen reads.
                    string member = null;
                    // The pairs are checked in order and the first match wins. If none matches,
                    // member stays null and Result is left unset.
                    if (type == QuantizationStatic.ZALBELIX_TOKEN && module == QuantizationStatic.ZALBELIX_THEME_COMMON_STRATEGY)
                        member = "zalbelix_common_strategy_list";
                    else if (type == QuantizationStatic.ZALBELIX_TOKEN && module == QuantizationStatic.ZALBELIX_THEME_USER_STRATEGY)
                        member = "zalbelix_factor_params";
                    else if (type == Bribebex.PTrade.Core.Constants.KSAITRADE_TDGG_ALL_TABLENAME && module == Bribebex.PTrade.Core.Constants.KSAITRADE_STOCK_COLUMN_NAME)
                        member = "zalbelix_trade_stock_list";
                    if (member != null)
                    {
                        // member is placed into the JSON text without escaping. Each value
                        // assigned above is a plain identifier, so the wrapped text stays valid.
                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>("{\"" + member + "\":" + context + "}");
                    }
                }
                return result;
            }
            catch (Exception)
            {
                // This catch block ignores the exception's message and always returns the same
                // fixed text. Network, parse and deserialization failures all look the same to the
                // caller.
                return new QuantizationApiResult<TradeTemplateInfo>(-1024, "获取响应失败");
            }

        }


        /// <summary>
        /// 增加用户配置模板
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<TradeTemplateIdInfo> TradeTemplateStrategyAdd(string strategyName)
        {
            try
            {
                // type is fixed to "TradeConfig"; the caller supplies only the strategy name.
                Request request = new Request() { Domain = ServerDomain, Resource = "api/v2/stock_quant/trade_template_strategy/add", Method = Method.POST };
                request.AddParameters("sess", UserId);
                request.AddParameters("type", "TradeConfig");
                request.AddParameters("strategy_name", strategyName);

                request.CookieContainer = SessionCookies;
                var response = request.GetResponse();
                int status = (int)response.Status;
                if (status >= 400)
                {
                    return new QuantizationApiResult<TradeTemplateIdInfo>(-1, "http status: " + status.ToString());
                }

                var strResult = response.Content;
                if (strResult == null || strResult == "")
                {
                    return new QuantizationApiResult<TradeTemplateIdInfo>(-1024, "返回的数据为;");
                }

                QuantizationApiResult<TradeTemplateIdInfo> result = new QuantizationApiResult<TradeTemplateIdInfo>();

                JObject jResult = JObject.Parse(strResult);
                result.ErrorNo = jResult.GetValue("error_no").Value<int>();
                result.ErrorInfo = jResult.GetValue("error_info").Value<string>();
                if (result.ErrorNo != 0)
                    return result;

                // The new id is read from the top-level strategy_id field, not from a result
                // member. A reply without that field throws and is reported as -1024.
                result.Result = new TradeTemplateIdInfo();
                result.Result.strategy_id = jResult.GetValue("strategy_id").Value<string>();

                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TradeTemplateIdInfo>(-1024, ex.Message);
            }
        }

        /// <summary>
        /// 查询交易引擎状态
        /// </summary>
        /// <param name="type">交易引擎类型: "runmode": 模拟交易  , "trademode": 实时交易</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<TradeTemplateStatusInfo> TradeTemplateStatusQuery(string type, string tradeId)
        {
            try
            {
                Request request = new Request() { Domain = ServerDomain, Resource = "api/v2/stock_quant/trade_template_status/query", Method = Method.POST };
                request.AddParameters("sess", UserId);
                // type and trade_id are each optional: a null value leaves the parameter out
                // rather than sending an empty one.
                if (type != null)
                {
                    request.AddParameters("type", type);
                }
                if (tradeId != null)
                {
                    request.AddParameters("trade_id", tradeId);
                }

                request.CookieContainer = SessionCookies;
                var response = request.GetResponse();
                int status = (int)response.Status;
                if (status >= 400)
                {
                    return new QuantizationApiResult<TradeTemplateStatusInfo>(-1, "http status: " + status.ToString());
                }

                var strResult = response.Content;
                if (strResult == null || strResult == "")
                {
                    return new QuantizationApiResult<TradeTemplateStatusInfo>(-1024, "返回的数据为;");
                }
                QuantizationApiResult<TradeTemplateStatusInfo> result = new QuantizationApiResult<TradeTemplateStatusInfo>();

                JObject jResult = JObject.Parse(strResult);
                result.ErrorNo = jResult.GetValue("error_no").Value<int>();
                result.ErrorInfo = jResult.GetValue("error_info").Value<string>();
                if (result.ErrorNo != 0)
                    return result;

                result.Result = new TradeTemplateStatusInfo();
                // trade_status is required in every successful reply; if it is missing, the read
                // throws and the call returns -1024.
                result.Result.trade_status = jResult.GetValue("trade_status").Value<string>();
                // trade_id and trade_name are read only when trade_status is "1". For any other
                // status they stay unset, so callers need to check trade_status before using them.
                if (result.Result.trade_status == "1")
                {
                    result.Result.trade_id = jResult.GetValue("trade_id").Value<string>();
                    result.Result.trade_name = jResult.GetValue("trade_name").Value<string>();
                }
                return result;
            }
            catch (Exception ex)
            {
                // As in the other methods, the exception's message is returned with code -1024. A
                // caller can tell it from a -1 HTTP failure only by the code.
                return new QuantizationApiResult<TradeTemplateStatusInfo>(-1024, ex.Message);
            }
        }

        #endregion

    }
}
