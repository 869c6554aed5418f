/*
 * Wraps each endpoint of a remote strategy, backtest and trading service in a method that sends
 * one synchronous HTTP request and returns an AIRobotApiResult. Every method builds a Request from
 * the shared settings in AIRobotStatic: the domain, a resource path and the user id sent as u_id.
 * Each request also gets AIRobotStatic.svrContainer, so every call shares one cookie container.
 * Most replies go through the two parseResult helpers, which read a JSON envelope of errno, errmsg
 * and, for the generic one, data; a few methods parse the body themselves. Backtest start, query
 * and stop calls are tied together only by the backtestId string the caller passes to each.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// AIRobot服务接口
    /// </summary>
    public class AIRobotLocalApi
    {
        /// <summary>
        /// Client-side error code. The parse helpers and several methods return it for a null
        /// response, an HTTP status of 400 or more, an empty body, or JSON they cannot read.
        /// Callers cannot tell these causes apart by the number, only by ErrorInfo.
        /// </summary>
        public const int ERROR_PARSE_EXCEPTION = -1024;

        #region 内部使用解析函数
        /// <summary>
        /// Used by endpoints whose reply carries only a status. It reads errno and errmsg and
        /// ignores any data field. The checks run in a fixed order, and the first failing one
        /// decides the message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private AIRobotApiResult parseResult(Response resp)
        {
            // GetResponse can hand back null, so this check must come before resp.Status or
            // resp.Content is touched.
            if (resp == null)
            {
                return new AIRobotApiResult(ERROR_PARSE_EXCEPTION, "未收到有效的服务器响应");
            }
            // The cast gives the numeric HTTP code. For example, a 404 reply gives status 404 and
            // the message "服务器传输错误:404". Codes under 400, including 3xx, fall through to the body
            // checks.
            int status = (int)resp.Status;
            if (status >= 400)
            {
                return new AIRobotApiResult(ERROR_PARSE_EXCEPTION, "服务器传输错误:" + status);
            }
            // IsEmpty is an extension method. Whatever it treats as empty is reported with the
            // same -1024 code as a transport error.
            if (resp.Content.IsEmpty())
            {
                return new AIRobotApiResult(ERROR_PARSE_EXCEPTION, "服务器响应内容为空");
            }

            // Built with the parameterless constructor, so ErrorNo and ErrorInfo hold only what
            // the try block assigns before returning.
            AIRobotApiResult result = new AIRobotApiResult();
            //解码响应内容
            try
            {
                // JObject.Parse accepts only a JSON object at the top level. A body such as a bare
                // array or an HTML error page throws here and lands in the catch.
                JObject Jsonobj = JObject.Parse(resp.Content);

                // If errno is absent, GetValue returns null and the Value<int> call on it throws.
                // A string that cannot convert to int also throws. Both cases end in the catch
                // below.
                result.ErrorNo = Jsonobj.GetValue("errno").Value<int>();
                // The server message is copied as-is. On success the caller sees whatever text the
                // server put in errmsg.
                result.ErrorInfo = Jsonobj.GetValue("errmsg").Value<string>();
                return result;
            }
            catch
            {
                return new AIRobotApiResult(ERROR_PARSE_EXCEPTION, "服务器响应解析失败");
            }


        }




        /// <summary>
        /// Generic form for endpoints that return a payload under data. The first three checks
        /// match the non-generic helper. Its extra work is deciding whether to deserialize data
        /// into T.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private AIRobotApiResult<T> parseResult<T>(Response resp)
        {
            // Same null guard as the non-generic helper; it must run before the response's fields
            // are read.
            if (resp == null)
            {
                return new AIRobotApiResult<T>(ERROR_PARSE_EXCEPTION, "未收到有效的服务器响应");
            }
            // Same numeric check as above; any status of 400 or more stops here before the body is
            // read.
            int status = (int)resp.Status;
            if (status >= 400)
            {
                return new AIRobotApiResult<T>(ERROR_PARSE_EXCEPTION, "服务器传输错误:" + status);
            }
            // An empty body would make JObject.Parse throw, and this returns the more specific
            // empty-content message instead.
            if (resp.Content.IsEmpty())
            {
                return new AIRobotApiResult<T>(ERROR_PARSE_EXCEPTION, "服务器响应内容为空");
            }

            // Result stays default(T) unless the data branch below assigns it, so callers must
            // check ErrorNo before using Result.
            AIRobotApiResult<T> result = new AIRobotApiResult<T>();
            //解码响应内容
            try
            {
                // A body that is not a JSON object throws here; the catch below turns that into
                // the parse-failure result.
                JObject Jsonobj = JObject.Parse(resp.Content);
                result.ErrorNo = Jsonobj.GetValue("errno").Value<int>();
                result.ErrorInfo = Jsonobj.GetValue("errmsg").Value<string>();
                // Only a negative errno skips the payload. Zero and positive codes both go on to
                // read data. For example, errno 5 with a valid data object still fills Result,
                // keeping ErrorNo 5 and the server's errmsg.
                if (result.ErrorNo < 0)
                    return result;


                // ToString on the data token gives its JSON text, which is then deserialized as a
                // whole. If the data key is missing, GetValue returns null and this call throws,
                // which the catch turns into a parse failure.
                string estring = Jsonobj.GetValue("data").ToString();
                // An empty JSON object prints as exactly "{}". That case sets ErrorNo to -1 and
                // leaves Result default while keeping errmsg, so a reply with errno 0 and data {}
                // reaches the caller as -1. Any other text, including "[]" or "null", goes to
                // DeserializeObject instead.
                if (estring == "{}")
                {
                    result.ErrorNo = -1;
                }
                else
                    result.Result = JsonConvert.DeserializeObject<T>(estring);

                // Reached for both the empty-object case and a successful deserialization; ErrorNo
                // tells them apart.
                return result;
            }
            catch
            {
                // Also catches JsonConvert failures when data does not fit the shape of T, so a
                // mismatched payload becomes the same -1024 parse failure.
                return new AIRobotApiResult<T>(ERROR_PARSE_EXCEPTION, "服务器响应解析失败");
            }


        }
        #endregion

        /// <summary>
        /// 获取策略方案集
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyModelInfo> QueryStrategyCollect()
        {
            // Fetches the set of strategy models. TimeOut 60000 is set here and on a few other
            // list queries; requests that leave it unset keep Request's default.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.ModelInfoCollectResource,
                Method = Method.POST,
                TimeOut = 60000,
            };
            // Each request in this class starts with the user id taken from shared static state,
            // so AIRobotStatic.USER_ID must be set before any call.
            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            // Reusing one CookieContainer means cookies returned by any earlier response are sent
            // with this request too.
            request.CookieContainer = AIRobotStatic.svrContainer;
            // Blocks until the reply arrives or the request fails; a null result is handled by
            // parseResult.
            Response resp = request.GetResponse();

            // The payload is deserialized into StrategyModelInfo; see parseResult<T> for when
            // Result stays empty.
            return parseResult<StrategyModelInfo>(resp);
        }
        /// <summary>
        /// 增加模型方案
        /// </summary>
        /// <returns></returns>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyModelIdInfo> AddStrategyModel(StrategyModelDetailInfo DetailInfo)
        {
            // Flattens every field of DetailInfo into a form parameter of the same name, 40 in all
            // counting u_id. DetailInfo must be non-null, and each field is turned to text with
            // ToString, which formats numbers with the current culture.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.ModelInfoAddResource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            // model_id is sent on add as well as on modify, so the caller decides the id value in
            // both cases.
            request.AddParameters("model_id", DetailInfo.model_id.ToString());
            request.AddParameters("change_ratio", DetailInfo.change_ratio.ToString());
            request.AddParameters("change_ratio_high", DetailInfo.change_ratio_high.ToString());
            request.AddParameters("change_ratio_low", DetailInfo.change_ratio_low.ToString());
            request.AddParameters("turnover_days", DetailInfo.turnover_days.ToString());
            request.AddParameters("turnover_avg", DetailInfo.turnover_avg.ToString());
            request.AddParameters("pe_times", DetailInfo.pe_times.ToString());
            request.AddParameters("pb_times", DetailInfo.pb_times.ToString());
            // close and the close_maN fields below come in value, _high and _low triples for the
            // 5, 10, 20, 30, 60 and 120 periods, sent in that order.
            request.AddParameters("close", DetailInfo.close.ToString());
            request.AddParameters("close_ma5", DetailInfo.close_ma5.ToString());
            request.AddParameters("close_ma5_high", DetailInfo.close_ma5_high.ToString());
            request.AddParameters("close_ma5_low", DetailInfo.close_ma5_low.ToString());
            request.AddParameters("close_ma10", DetailInfo.close_ma10.ToString());
            request.AddParameters("close_ma10_high", DetailInfo.close_ma10_high.ToString());
            request.AddParameters("close_ma10_low", DetailInfo.close_ma10_low.ToString());
            request.AddParameters("close_ma20", DetailInfo.close_ma20.ToString());
            request.AddParameters("close_ma20_high", DetailInfo.close_ma20_high.ToString());
            request.AddParameters("close_ma20_low", DetailInfo.close_ma20_low.ToString());
            request.AddParameters("close_ma30", DetailInfo.close_ma30.ToString());
            request.AddParameters("close_ma30_high", DetailInfo.close_ma30_high.ToString());
            request.AddParameters("close_ma30_low", DetailInfo.close_ma30_low.ToString());
            request.AddParameters("close_ma60", DetailInfo.close_ma60.ToString());
            request.AddParameters("close_ma60_high", DetailInfo.close_ma60_high.ToString());
            request.AddParameters("close_ma60_low", DetailInfo.close_ma60_low.ToString());
            request.AddParameters("close_ma120", DetailInfo.close_ma120.ToString());
            request.AddParameters("close_ma120_high", DetailInfo.close_ma120_high.ToString());
            request.AddParameters("close_ma120_low", DetailInfo.close_ma120_low.ToString());
            // Two families of six flags follow, indiv_maN_up and indus_maN_up, over the same six
            // periods as the close fields.
            request.AddParameters("indiv_ma5_up", DetailInfo.indiv_ma5_up.ToString());
            request.AddParameters("indiv_ma10_up", DetailInfo.indiv_ma10_up.ToString());
            request.AddParameters("indiv_ma20_up", DetailInfo.indiv_ma20_up.ToString());
            request.AddParameters("indiv_ma30_up", DetailInfo.indiv_ma30_up.ToString());
            request.AddParameters("indiv_ma60_up", DetailInfo.indiv_ma60_up.ToString());
            request.AddParameters("indiv_ma120_up", DetailInfo.indiv_ma120_up.ToString());
            request.AddParameters("indus_ma5_up", DetailInfo.indus_ma5_up.ToString());
            request.AddParameters("indus_ma10_up", DetailInfo.indus_ma10_up.ToString());
            request.AddParameters("indus_ma20_up", DetailInfo.indus_ma20_up.ToString());
            request.AddParameters("indus_ma30_up", DetailInfo.indus_ma30_up.ToString());
            request.AddParameters("indus_ma60_up", DetailInfo.indus_ma60_up.ToString());
            request.AddParameters("indus_ma120_up", DetailInfo.indus_ma120_up.ToString());


            // The shared cookie container is attached after the parameters and just before the
            // send, as in every method here.
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            // The id info of the saved model comes back through data; an empty data object becomes
            // ErrorNo -1.
            return parseResult<StrategyModelIdInfo>(resp);
        }
        /// <summary>
        /// 修改模板方案
        /// </summary>
        /// <param name="DetailInfo"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyModelIdInfo> ModStrategyModel(StrategyModelDetailInfo DetailInfo)
        {
            // Sends the same 40 parameters as AddStrategyModel, to the modify resource. A field
            // added to StrategyModelDetailInfo has to be added to both parameter lists to reach
            // the server on add and on modify.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.ModelInfoModResource,
                Method = Method.POST,
            };
            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            // model_id here selects which stored model the server changes.
            request.AddParameters("model_id", DetailInfo.model_id.ToString());
            request.AddParameters("change_ratio", DetailInfo.change_ratio.ToString());
            request.AddParameters("change_ratio_high", DetailInfo.change_ratio_high.ToString());
            request.AddParameters("change_ratio_low", DetailInfo.change_ratio_low.ToString());
            request.AddParameters("turnover_days", DetailInfo.turnover_days.ToString());
            request.AddParameters("turnover_avg", DetailInfo.turnover_avg.ToString());
            request.AddParameters("pe_times", DetailInfo.pe_times.ToString());
            request.AddParameters("pb_times", DetailInfo.pb_times.ToString());
            request.AddParameters("close", DetailInfo.close.ToString());
            request.AddParameters("close_ma5", DetailInfo.close_ma5.ToString());
            request.AddParameters("close_ma5_high", DetailInfo.close_ma5_high.ToString());
            request.AddParameters("close_ma5_low", DetailInfo.close_ma5_low.ToString());
            request.AddParameters("close_ma10", DetailInfo.close_ma10.ToString());
            request.AddParameters("close_ma10_high", DetailInfo.close_ma10_high.ToString());
            request.AddParameters("close_ma10_low", DetailInfo.close_ma10_low.ToString());
            request.AddParameters("close_ma20", DetailInfo.close_ma20.ToString());
            request.AddParameters("close_ma20_high", DetailInfo.close_ma20_high.ToString());
            request.AddParameters("close_ma20_low", DetailInfo.close_ma20_low.ToString());
            request.AddParameters("close_ma30", DetailInfo.close_ma30.ToString());
            request.AddParameters("close_ma30_high", DetailInfo.close_ma30_high.ToString());
            request.AddParameters("close_ma30_low", DetailInfo.close_ma30_low.ToString());
            request.AddParameters("close_ma60", DetailInfo.close_ma60.ToString());
            request.AddParameters("close_ma60_high", DetailInfo.close_ma60_high.ToString());
            request.AddParameters("close_ma60_low", DetailInfo.close_ma60_low.ToString());
            request.AddParameters("close_ma120", DetailInfo.close_ma120.ToString());
            request.AddParameters("close_ma120_high", DetailInfo.close_ma120_high.ToString());
            request.AddParameters("close_ma120_low", DetailInfo.close_ma120_low.ToString());
            request.AddParameters("indiv_ma5_up", DetailInfo.indiv_ma5_up.ToString());
            request.AddParameters("indiv_ma10_up", DetailInfo.indiv_ma10_up.ToString());
            request.AddParameters("indiv_ma20_up", DetailInfo.indiv_ma20_up.ToString());
            request.AddParameters("indiv_ma30_up", DetailInfo.indiv_ma30_up.ToString());
            request.AddParameters("indiv_ma60_up", DetailInfo.indiv_ma60_up.ToString());
            request.AddParameters("indiv_ma120_up", DetailInfo.indiv_ma120_up.ToString());
            request.AddParameters("indus_ma5_up", DetailInfo.indus_ma5_up.ToString());
            request.AddParameters("indus_ma10_up", DetailInfo.indus_ma10_up.ToString());
            request.AddParameters("indus_ma20_up", DetailInfo.indus_ma20_up.ToString());
            request.AddParameters("indus_ma30_up", DetailInfo.indus_ma30_up.ToString());
            request.AddParameters("indus_ma60_up", DetailInfo.indus_ma60_up.ToString());
            request.AddParameters("indus_ma120_up", DetailInfo.indus_ma120_up.ToString());


            // Same send pattern as AddStrategyModel; only the resource differs.
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            // Returns the same StrategyModelIdInfo shape as the add call.
            return parseResult<StrategyModelIdInfo>(resp);
        }

        /// <summary>
        /// 查询模板方案
        /// </summary>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyModelDetailInfo> QueryStrategyModel(string modelId)
        {
            // Looks up one model by its id string; the reply is deserialized into the same detail
            // type used to add or modify a model.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.ModelInfoQryResource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            // modelId is passed through unchanged, with no check for null or empty.
            request.AddParameters("model_id", modelId);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            return parseResult<StrategyModelDetailInfo>(resp);
        }
        /// <summary>
        /// 导出所有方案及配置信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyAllModelInfo> ExportStrategyAllModel()
        {
            // Asks for every model and its settings in one reply, deserialized into
            // StrategyAllModelInfo. Only u_id is sent.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.AllModelInfoExportResource,
                Method = Method.POST,
            };
            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            return parseResult<StrategyAllModelInfo>(resp);
        }

        /// <summary>
        /// 导入所有方案及配置信息
        /// </summary>
        /// <param name="fileHead"></param>
        /// <param name="fileList"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult ImportStrategyAllModel(string fileHead, IList<KeyValuePair<string, string>> fileList)
        {
            // Sends a file header plus any number of extra key and value pairs as form parameters.
            // The reply goes through the non-generic parseResult, so only errno and errmsg are
            // read.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.AllModelInfoImportResource,
                Method = Method.POST,
            };
            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("file_head", fileHead);
            // A null fileList is allowed and sends only u_id and file_head. Each pair's Key
            // becomes the parameter name, so the caller supplies the wire names.
            if (fileList != null)
            {
                foreach (KeyValuePair<string, string> item in fileList)
                {
                    // Keys are added in list order; a key that matches u_id or file_head is added
                    // again rather than replacing them.
                    request.AddParameters(item.Key, item.Value);
                }
            }
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();
            // Only the status envelope matters for an import, so data is not read.
            return parseResult(resp);
        }
        /// <summary>
        /// 查询回测方案
        /// </summary>
        /// <param name="factorId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyModelDetailInfo> QueryBackTestStrategyModel(string factorId)
        {
            // Same reply type as QueryStrategyModel, but the lookup key is a factor id, sent as
            // factor_id, and a different resource is used.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.BackTestModelInfoQryResource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("factor_id", factorId);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            return parseResult<StrategyModelDetailInfo>(resp);
        }
        /// <summary>
        /// 删除模型方案
        /// </summary>
        /// <param name="modelId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyModelIdInfo> DelStrategyModel(string modelId)
        {
            // Deletes one model by id. The reply is parsed as StrategyModelIdInfo, so an empty
            // data object still turns a success into ErrorNo -1.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.ModelInfoDelResource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("model_id", modelId);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            return parseResult<StrategyModelIdInfo>(resp);
        }





        /// <summary>
        /// 查询已设置策略方案集
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyFactorInfoList> QueryFactorInfoList()
        {
            // Lists the user's saved factor schemes, with the longer 60000 timeout.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.FactorInfoListQryResource,
                Method = Method.POST,
                TimeOut = 60000,
            };
            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            // Deserialized into StrategyFactorInfoList through the generic helper.
            return parseResult<StrategyFactorInfoList>(resp);
        }

        /// <summary>
        /// 新增或保存策略方案
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyFactorIdInfo> SaveFactorInfo(StrategyFactorDetailInfo DetailInfo)
        {
            // Builds one form from the three parts of DetailInfo, strategy, risk and entrust, each
            // of which must be non-null. Some entrust values are sent under two parameter names.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.FactorInfoSaveResource,
                Method = Method.POST,
            };
            request.AddParameters("u_id", AIRobotStatic.USER_ID);

            //可用策略方案
            request.AddParameters("factor_name", DetailInfo.factor_name);
            //方案id
            if (DetailInfo.model_id_list.Count > 0)
            {
                // Joined with semicolons by listTostring1. For example, ["3","7","9"] gives
                // "3;7;9". The parameter is added only when the list has items, and model_id_list
                // itself must be non-null for Count to be read.
                string idstring = listTostring1(DetailInfo.model_id_list);
                request.AddParameters("model_id_list", idstring);
            }

            //基本条件(Strategy)
            request.AddParameters("pe_times_high", DetailInfo.strategy.pe_times_high.ToString());
            // The strategy group carries paired high and low bounds for pe_times, pb_times and
            // total_value, plus single threshold values.
            request.AddParameters("pe_times_low", DetailInfo.strategy.pe_times_low.ToString());
            request.AddParameters("pb_times_high", DetailInfo.strategy.pb_times_high.ToString());
            request.AddParameters("pb_times_low", DetailInfo.strategy.pb_times_low.ToString());
            request.AddParameters("dividend_ratio", DetailInfo.strategy.dividend_ratio.ToString());
            request.AddParameters("transfer_ratio", DetailInfo.strategy.transfer_ratio.ToString());
            request.AddParameters("growing_forecast", DetailInfo.strategy.growing_forecast.ToString());
            request.AddParameters("total_value_low", DetailInfo.strategy.total_value_low.ToString());
            request.AddParameters("total_value_high", DetailInfo.strategy.total_value_high.ToString());
            request.AddParameters("float_value", DetailInfo.strategy.float_value.ToString());
            request.AddParameters("naps", DetailInfo.strategy.naps.ToString());
            request.AddParameters("roe", DetailInfo.strategy.roe.ToString());
            request.AddParameters("circulation", DetailInfo.strategy.circulation.ToString());
            request.AddParameters("circulation_low", DetailInfo.strategy.circulation_low.ToString());

            //风控条件(Risk)
            request.AddParameters("indus_ma5_up", DetailInfo.risk.indus_ma5_up.ToString());
            // The risk group repeats the six indus_maN_up flags also sent for models, read here
            // from DetailInfo.risk.
            request.AddParameters("indus_ma10_up", DetailInfo.risk.indus_ma10_up.ToString());
            request.AddParameters("indus_ma20_up", DetailInfo.risk.indus_ma20_up.ToString());
            request.AddParameters("indus_ma30_up", DetailInfo.risk.indus_ma30_up.ToString());
            request.AddParameters("indus_ma60_up", DetailInfo.risk.indus_ma60_up.ToString());
            request.AddParameters("indus_ma120_up", DetailInfo.risk.indus_ma120_up.ToString());

            //委托条件(Entrust)
            request.AddParameters("buyprice_ref", ((int)DetailInfo.entrust.buy_price_refer).ToString());
            // buy_refer_ratio is sent here and again as entr_op_bsfunc_bprice_r_t two lines down,
            // so both names always carry the same value.
            request.AddParameters("buy_ref_r", DetailInfo.entrust.buy_refer_ratio.ToString());
            // The buy price reference enum is cast to int and sent a second time under this name,
            // matching buyprice_ref. Since the enum's numeric value is what travels, reordering or
            // renumbering its members changes what the server receives.
            request.AddParameters("entr_op_bsfunc_bprice_r", ((int)DetailInfo.entrust.buy_price_refer).ToString());
            // Second copy of buy_refer_ratio, paired with buy_ref_r above.
            request.AddParameters("entr_op_bsfunc_bprice_r_t", DetailInfo.entrust.buy_refer_ratio.ToString());
            // capital_use_ratio travels under the name fund_ratio; the wire names differ from the
            // property names, so the mapping lives only in these lines.
            request.AddParameters("fund_ratio", DetailInfo.entrust.capital_use_ratio.ToString());
            // The stop-profit reference enum is sent as its integer value, with its ratio
            // following as fprt_ref_r.
            request.AddParameters("entr_op_bsfunc_fprice_ref", ((int)DetailInfo.entrust.stop_profit_refer).ToString());
            request.AddParameters("fprt_ref_r", DetailInfo.entrust.profit_refer_ratio.ToString());
            // The stop-loss reference enum is sent the same way, with its ratio following as
            // fprj_ref_r.
            request.AddParameters("entr_op_bsfunc_sprice_ref", ((int)DetailInfo.entrust.stop_loss_refer).ToString());
            request.AddParameters("fprj_ref_r", DetailInfo.entrust.loss_refer_ratio.ToString());
            // The remaining entrust values cover capital per share, maximum position, holding days
            // and capital per transaction, each sent with ToString.
            request.AddParameters("fund_share", DetailInfo.entrust.capital_of_per_share.ToString());
            request.AddParameters("entr_max_lmt", DetailInfo.entrust.max_position.ToString());
            request.AddParameters("entr_h_day", DetailInfo.entrust.hold_days.ToString());
            request.AddParameters("fund_tran", DetailInfo.entrust.capital_of_transaction.ToString());

            // The cookie container is attached only after all parameters are in place.
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            // The id of the saved scheme comes back as StrategyFactorIdInfo.
            return parseResult<StrategyFactorIdInfo>(resp);
        }
        /// <summary>
        /// 修改策略方案
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult ModFactorInfo(StrategyFactorDetailInfo DetailInfo)
        {
            // Sends the same parameter set as SaveFactorInfo plus factor_id, which names the
            // scheme to change. The reply is parsed for errno and errmsg only.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.FactorInfoModResource,
                Method = Method.POST,
            };
            request.AddParameters("u_id", AIRobotStatic.USER_ID);

            //可用策略方案
            request.AddParameters("factor_id", DetailInfo.factor_id);
            request.AddParameters("factor_name", DetailInfo.factor_name);
            // Unlike SaveFactorInfo, model_id_list is always added. listTostring1 returns null for
            // an empty list, so the value passed then is null.
            request.AddParameters("model_id_list", listTostring1(DetailInfo.model_id_list));

            //基本条件(Strategy)
            request.AddParameters("pe_times_high", DetailInfo.strategy.pe_times_high.ToString());
            request.AddParameters("pe_times_low", DetailInfo.strategy.pe_times_low.ToString());
            request.AddParameters("pb_times_high", DetailInfo.strategy.pb_times_high.ToString());
            request.AddParameters("pb_times_low", DetailInfo.strategy.pb_times_low.ToString());
            request.AddParameters("dividend_ratio", DetailInfo.strategy.dividend_ratio.ToString());
            request.AddParameters("transfer_ratio", DetailInfo.strategy.transfer_ratio.ToString());
            request.AddParameters("growing_forecast", DetailInfo.strategy.growing_forecast.ToString());
            request.AddParameters("total_value_low", DetailInfo.strategy.total_value_low.ToString());
            request.AddParameters("total_value_high", DetailInfo.strategy.total_value_high.ToString());
            request.AddParameters("float_value", DetailInfo.strategy.float_value.ToString());
            request.AddParameters("naps", DetailInfo.strategy.naps.ToString());
            request.AddParameters("roe", DetailInfo.strategy.roe.ToString());
            request.AddParameters("circulation", DetailInfo.strategy.circulation.ToString());
            request.AddParameters("circulation_low", DetailInfo.strategy.circulation_low.ToString());

            //风控条件(Risk)
            request.AddParameters("indus_ma5_up", DetailInfo.risk.indus_ma5_up.ToString());
            request.AddParameters("indus_ma10_up", DetailInfo.risk.indus_ma10_up.ToString());
            request.AddParameters("indus_ma20_up", DetailInfo.risk.indus_ma20_up.ToString());
            request.AddParameters("indus_ma30_up", DetailInfo.risk.indus_ma30_up.ToString());
            request.AddParameters("indus_ma60_up", DetailInfo.risk.indus_ma60_up.ToString());
            request.AddParameters("indus_ma120_up", DetailInfo.risk.indus_ma120_up.ToString());

            //委托条件(Entrust)
            request.AddParameters("buyprice_ref", ((int)DetailInfo.entrust.buy_price_refer).ToString());
            request.AddParameters("buy_ref_r", DetailInfo.entrust.buy_refer_ratio.ToString());
            request.AddParameters("entr_op_bsfunc_bprice_r", ((int)DetailInfo.entrust.buy_price_refer).ToString());
            request.AddParameters("entr_op_bsfunc_bprice_r_t", DetailInfo.entrust.buy_refer_ratio.ToString());
            request.AddParameters("fund_ratio", DetailInfo.entrust.capital_use_ratio.ToString());
            request.AddParameters("entr_op_bsfunc_fprice_ref", ((int)DetailInfo.entrust.stop_profit_refer).ToString());
            request.AddParameters("fprt_ref_r", DetailInfo.entrust.profit_refer_ratio.ToString());
            request.AddParameters("entr_op_bsfunc_sprice_ref", ((int)DetailInfo.entrust.stop_loss_refer).ToString());
            request.AddParameters("fprj_ref_r", DetailInfo.entrust.loss_refer_ratio.ToString());
            request.AddParameters("fund_share", DetailInfo.entrust.capital_of_per_share.ToString());
            request.AddParameters("entr_max_lmt", DetailInfo.entrust.max_position.ToString());
            request.AddParameters("entr_h_day", DetailInfo.entrust.hold_days.ToString());
            request.AddParameters("fund_tran", DetailInfo.entrust.capital_of_transaction.ToString());

            // Same attach-and-send sequence as the other calls.
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            // No data is expected back from a modify, only the status envelope.
            return parseResult(resp);
        }
        /// <summary>
        /// 删除设置策略方案集
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyFactorIdInfo> DelStrategyFactor(string factorId)
        {
            // Deletes one factor scheme by id and reads the id info from data.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.FactorInfoDelResource,
                Method = Method.POST,
            };
            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("factor_id", factorId);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            // Deserialized as StrategyFactorIdInfo; an empty data object maps to ErrorNo -1.
            return parseResult<StrategyFactorIdInfo>(resp);
        }
        /// <summary>
        ///  查询单个策略方案集的详细信息
        /// </summary>
        /// <param name="factorId">策略方案集ID</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyFactorDetailInfo> QueryStrategyFactor(string factorId)
        {
            // Loads one factor scheme by id into the same detail type that SaveFactorInfo and
            // ModFactorInfo send.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.FactorInfoQryResource,
                Method = Method.POST,
            };
            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("factor_id", factorId);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();
            // Result holds the parsed StrategyFactorDetailInfo when ErrorNo is not negative and
            // data is not an empty object.
            return parseResult<StrategyFactorDetailInfo>(resp);
        }


        /// <summary>
        /// 回测前检查
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<BackTestIdlInfo> FactorBackTestCheck(BackTestInfo info)
        {

            // Sends the backtest settings from info, without a backtestId, to the check resource.
            // The reply is deserialized into BackTestIdlInfo.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.FactorBackTestCheckResource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("factor_id", info.factor_id);
            // testType, dates, frequency and start_balance are sent as the caller's strings with
            // no conversion.
            request.AddParameters("testType", info.testType);
            request.AddParameters("start_date", info.start_date);
            request.AddParameters("end_date", info.end_date);
            request.AddParameters("frequency", info.frequency);
            request.AddParameters("start_balance", info.start_balance);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            // Same parsing rules as the other generic calls; an empty data object gives ErrorNo
            // -1.
            return parseResult<BackTestIdlInfo>(resp);
        }
        /// <summary>
        /// 开始回测
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FactorBackTestStart(BackTestInfo info, string backtestId, string sysStrategyType = "zt")
        {
            // Starts a factor backtest and returns nothing to the caller. Its progress is read
            // through FactorBackTestQry and it is stopped through FactorBackTestEnd, both keyed by
            // the same backtestId.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.FactorBackTestStartResource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("factor_id", info.factor_id);
            request.AddParameters("testType", info.testType);
            // sysStrategyType defaults to "zt" when the caller does not pass one.
            request.AddParameters("strategyType", sysStrategyType);
            // strategy_id is sent only when testType is exactly "custom"; the comparison is
            // ordinal and case-sensitive, so "Custom" sends no strategy_id.
            if (info.testType == "custom")
            {
                request.AddParameters("strategy_id", info.strategy_id);
            }
            request.AddParameters("start_date", info.start_date);
            request.AddParameters("end_date", info.end_date);
            request.AddParameters("frequency", info.frequency);
            request.AddParameters("start_balance", info.start_balance);
            // The caller-supplied backtestId is the handle that later query and stop calls must
            // repeat.
            request.AddParameters("backtestId", backtestId);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();
        }

        /// <summary>
        /// 停止回测任务
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FactorBackTestEnd(string backtestId)
        {
            // Stops the backtest named by backtestId; like the start call, it returns nothing.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.FactorBackTestEndResource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("backtestId", backtestId);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();
        }
        /// <summary>
        /// 查询回测任务
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<BackTestListInfo> FactorBackTestQry(string backtestId, string positionStr)
        {
            // Reads one page of backtest results, with the 60000 timeout. Before parseResult runs,
            // a null response and a null Content get their own results.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.FactorBackTestQryResource,
                Method = Method.POST,
                 TimeOut=60000,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("backtestId", backtestId);
            // positionStr is passed through unchanged as the paging position.
            request.AddParameters("position", positionStr);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();
            // Unlike parseResult's generic message, this one appends the query resource path, so
            // the log shows which endpoint failed.
            if (resp == null)
            {
                return new AIRobotApiResult<BackTestListInfo>(ERROR_PARSE_EXCEPTION, "查询回测结果时出错，服务器返回信息为空：" + AIRobotStatic.FactorBackTestQryResource);
            }
            // A null body is treated as "no result yet" and returns code 3 rather than -1024.
            // Callers polling for progress can keep waiting on 3 and stop on a negative code.
            if (resp.Content == null)
            {
                return new AIRobotApiResult<BackTestListInfo>(3, "暂无回测结果");
            }
            // Content that is not null, including text that IsEmpty considers empty, continues to
            // parseResult and its checks.
            return parseResult<BackTestListInfo>(resp);
        }
        /// <summary>
        /// 回测前检查
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<BackTestIdlInfo> StrategyBackTestCheck(BackTestInfo info)
        {

            // Same check as FactorBackTestCheck but for a strategy backtest: no factor_id is sent,
            // and a different resource is used.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.StrategyBackTestCheckResource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("testType", info.testType);
            request.AddParameters("start_date", info.start_date);
            request.AddParameters("end_date", info.end_date);
            request.AddParameters("frequency", info.frequency);
            request.AddParameters("start_balance", info.start_balance);

            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            // Deserialized into the same BackTestIdlInfo type as the factor check.
            return parseResult<BackTestIdlInfo>(resp);
        }
        /// <summary>
        /// 开始回测
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StrategyBackTestStart(BackTestInfo info,
            string backtestId,
            List<TradeFactorKeyValue> tradeParam = null,
            string sysStrategyType="zt")
        {
            // Starts a strategy backtest. Factor ids come from info.factor_id_list, and optional
            // trade settings come from tradeParam. Nothing is returned; results come through
            // StrategyBackTestQry with the same backtestId.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.StrategyBackTestStartResource,
                Method = Method.POST,				
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("testType", info.testType);
            request.AddParameters("start_date", info.start_date);
            request.AddParameters("end_date", info.end_date);
            request.AddParameters("frequency", info.frequency);
            request.AddParameters("start_balance", info.start_balance);
            request.AddParameters("backtestId", backtestId);
            // strategyType falls back to "zt" when the caller omits it, as in FactorBackTestStart.
            request.AddParameters("strategyType", sysStrategyType);

            // Only when tradeParam is given are the four price-reference keys sent, blank, before
            // the caller's pairs. With tradeParam null, none of the entrust keys are sent.
            if (tradeParam != null)
            {
                //委托条件(Entrust)
                request.AddParameters("buyprice_ref", "");
                request.AddParameters("entr_op_bsfunc_bprice_r", "");
                request.AddParameters("entr_op_bsfunc_fprice_ref", "");
                request.AddParameters("entr_op_bsfunc_sprice_ref", "");
                // Pairs are added in list order. A buy_ref_r pair is also copied to
                // entr_op_bsfunc_bprice_r_t; for example, buy_ref_r 0.02 sends both names with
                // 0.02.
                foreach (var item in tradeParam)
                {
                    request.AddParameters(item.Key, item.Value);
                    if (item.Key == "buy_ref_r")
                    {
                        request.AddParameters("entr_op_bsfunc_bprice_r_t", item.Value);
                    }
                }
            }

            // Sent whether or not tradeParam is null; the whole id-list string goes under the
            // single name factor_id.
            request.AddParameters("factor_id", info.factor_id_list);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();
        }
        /// <summary>
        /// 停止回测任务
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StrategyBackTestEnd(string backtestId)
        {
            // Stops the strategy backtest named by backtestId; returns nothing.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.StrategyBackTestEndResource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("backtestId", backtestId);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();
        }
        /// <summary>
        /// 查询回测任务
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<BackTestListInfo> StrategyBackTestQry(string backtestId, string positionStr)
        {
            // Mirrors FactorBackTestQry for strategy backtests, with the same special cases: null
            // response gives -1024 with the resource path, and null content gives code 3.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.StrategyBackTestQryResource,
                Method = Method.POST,
                 TimeOut=60000,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("backtestId", backtestId);
            request.AddParameters("position", positionStr);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            if (resp == null)
            {
                // The resource path in the message is the strategy query resource, which tells
                // this failure apart from the factor one.
                return new AIRobotApiResult<BackTestListInfo>(ERROR_PARSE_EXCEPTION, "查询回测结果时出错，服务器返回信息为空：" + AIRobotStatic.StrategyBackTestQryResource);
            }
            if (resp.Content == null)
            {
                // Code 3 means the result is not ready yet, not an error.
                return new AIRobotApiResult<BackTestListInfo>(3, "暂无回测结果");
            }
            return parseResult<BackTestListInfo>(resp);
        }
        /// <summary>
        /// 启动交易
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyTradeIdInfo> StrategyTradeStart(string freQuency, string strategyId,
            List<TradeFactorKeyValue> listParam,
            string factor_id_list,
            string sysStrategyType="zt")
        {
            // Starts live trading. The two branches below send different defaults depending on
            // whether strategyId is null. The reply's data holds the trade id info that later
            // trade queries, stop and sell-all calls take as tradeId.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.StrategyTradeStartResource,
                Method = Method.POST,
                TimeOut = 60000,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("frequency", freQuency);
            request.AddParameters("strategyType", sysStrategyType);
            // A non-null strategyId sets strategy_flag to 1 and fills the nine entrust ratios with
            // AIRobotStatic.default_value_decimal. Entries in listParam are added after these
            // defaults.
            if (strategyId != null)
            {
                request.AddParameters("strategy_id", strategyId);
                request.AddParameters("strategy_flag", "1");
                request.AddParameters("buy_ref_r", AIRobotStatic.default_value_decimal.ToString());
                request.AddParameters("entr_op_bsfunc_bprice_r_t", AIRobotStatic.default_value_decimal.ToString());
                request.AddParameters("fund_ratio", AIRobotStatic.default_value_decimal.ToString());
                request.AddParameters("fprt_ref_r", AIRobotStatic.default_value_decimal.ToString());
                request.AddParameters("fprj_ref_r", AIRobotStatic.default_value_decimal.ToString());
                request.AddParameters("fund_share", AIRobotStatic.default_value_decimal.ToString());
                request.AddParameters("entr_max_lmt", AIRobotStatic.default_value_decimal.ToString());
                request.AddParameters("entr_h_day", AIRobotStatic.default_value_decimal.ToString());
                request.AddParameters("fund_tran", AIRobotStatic.default_value_decimal.ToString());
            }
            else
            {
                // With no strategyId, strategy_flag is 0 and all six indus_maN_up risk flags are
                // sent as "0", and none of the default entrust ratios are sent.
                request.AddParameters("strategy_flag", "0");
                //风控条件(Risk)
                request.AddParameters("indus_ma5_up", "0");
                request.AddParameters("indus_ma10_up", "0");
                request.AddParameters("indus_ma20_up", "0");
                request.AddParameters("indus_ma30_up", "0");
                request.AddParameters("indus_ma60_up", "0");
                request.AddParameters("indus_ma120_up", "0");
            }

            // The four price-reference keys are always sent blank, in both branches, before the
            // caller's own pairs.
            request.AddParameters("buyprice_ref", "");
            request.AddParameters("entr_op_bsfunc_bprice_r", "");
            request.AddParameters("entr_op_bsfunc_fprice_ref", "");
            request.AddParameters("entr_op_bsfunc_sprice_ref", "");

            // factor_id_list is sent whole under the single name factor_id, as in
            // StrategyBackTestStart.
            request.AddParameters("factor_id", factor_id_list);
            // listParam must be non-null, or the foreach throws before any request is sent. A
            // buy_ref_r entry is mirrored to entr_op_bsfunc_bprice_r_t. If a key repeats one of
            // the defaults above, the outcome depends on how Request.AddParameters treats repeated
            // names.
            foreach (var item in listParam)
            {
                request.AddParameters(item.Key, item.Value);
                if (item.Key == "buy_ref_r")
                {
                    request.AddParameters("entr_op_bsfunc_bprice_r_t", item.Value);
                }
            }
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            // Deserialized into StrategyTradeIdInfo; an empty data object maps to ErrorNo -1.
            return parseResult<StrategyTradeIdInfo>(resp);
        }
        /// <summary>
        /// 停止交易
        /// </summary>
        /// <param name="tradeId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult StrategyTradeStop(string tradeId)
        {
            // Stops the trade named by tradeId and reads only the status envelope.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.StrategyTradeStopResource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("trade_id", tradeId);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            return parseResult(resp);
        }

        /// <summary>
        /// 查询委托信息
        /// </summary>
        /// <param name="tradeId"></param>
        /// <param name="queryDate"></param>
        /// <param name="nCurIndex"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyTradeEntrustListInfo> StrategyTradeEntrustInfoQry(string tradeId, string queryDate, int nCurIndex = 1)
        {
            // Pages entrust records for one trade and date. nCurIndex defaults to 1 and is sent as
            // the position parameter.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.StrategyTradeEntrustInfoQryResource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("trade_id", tradeId);
            request.AddParameters("query_date", queryDate);
            // The page index travels as text; callers step it to read later pages.
            request.AddParameters("position", nCurIndex.ToString());
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();
            return parseResult<StrategyTradeEntrustListInfo>(resp);
        }
        /// <summary>
        /// 查询成交信息
        /// </summary>
        /// <param name="tradeId"></param>
        /// <param name="queryDate"></param>
        /// <param name="nCurIndex"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyTradeBusinessListInfo> StrategyTradeBusinessInfoQry(string tradeId, string queryDate, int nCurIndex = 1)
        {
            // Same paging and parameters as the entrust query, against the deal-records resource.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.StrategyTradeBusinessInfoQryResource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("trade_id", tradeId);
            request.AddParameters("query_date", queryDate);
            request.AddParameters("position", nCurIndex.ToString());
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();
            return parseResult<StrategyTradeBusinessListInfo>(resp);
        }
        /// <summary>
        /// 查询持仓信息
        /// </summary>
        /// <param name="tradeId"></param>
        /// <param name="queryDate"></param>
        /// <param name="nCurIndex"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyTradePositionListInfo> StrategyTradePositionInfoQry(string tradeId, string queryDate, int nCurIndex = 1)
        {
            // Same paging and parameters again, for position records.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.StrategyTradePositionInfoQryResource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("trade_id", tradeId);
            request.AddParameters("query_date", queryDate);
            request.AddParameters("position", nCurIndex.ToString());
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();
            return parseResult<StrategyTradePositionListInfo>(resp);
        }
        /// <summary>
        /// 查询选股结果
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult <FilterStockResultListInfo>FilterStockResultQry()
        {
            // Reads the saved stock-selection results, with the 60000 timeout; only u_id is sent.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.FilterResultQryResource,
                Method = Method.POST,
                TimeOut=60000,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();
            return parseResult<FilterStockResultListInfo>(resp);
        }
        /// <summary>
        /// 选股结果存储
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult FilterStockResultAdd(string stockCode, string stockName, string sysStrategyType = "zt")
        {
            // Saves one stock to the selection results. strategyType defaults to "zt". Only the
            // status envelope is read back.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.FilterResultAddResource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("stock_code", stockCode);
            request.AddParameters("stock_name", stockName);
            request.AddParameters("strategyType", sysStrategyType);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();
            return parseResult(resp);
        }
        /// <summary>
        /// 删除选股结果
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="createTime"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult FilterStockResultDel(string stockCode, string createTime)
        {
            // Deletes a saved selection entry. The stock code and its creation time are both sent,
            // so the same code saved at different times is told apart by createTime.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.FilterResultDelResource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("stock_code", stockCode);
            request.AddParameters("create_time", createTime);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();
            return parseResult(resp);
        }
        /// <summary>
        /// 获取当前智能跟单信息
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyTradeInfo> GetStrategyTradeInfo()
        {
            // Reads the current trade state for the user; only u_id is sent.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.GetStrategyTradeInfoResource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();
            return parseResult<StrategyTradeInfo>(resp);
        }
        /// <summary>
        /// 获取回测日志信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<BackTestLogInfo> GetStrategyBacktestNormalLog(bool isHistory, string backtestId,string offSet)
        {
            // isHistory picks the history log resource or the current one; all other parameters
            // are the same either way.
            string resource = null;
            if (isHistory)
            {
                resource = AIRobotStatic.StrategyHisBackTestNormalLogResource;
            }
            else
            {
                resource = AIRobotStatic.StrategyBackTestNormalLogResource;
            }

            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = resource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("backtestId", backtestId);
            // pageIndex is fixed at "0" for this normal log, while the error-log method below
            // sends "1"; paging is driven by the caller's offset in position.
            request.AddParameters("pageIndex", "0");
            request.AddParameters("position",offSet);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();
            return parseResult<BackTestLogInfo>(resp);
        }
        /// <summary>
        /// 获取回测错误日志信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<BackTestLogInfo> GetStrategyBacktestErrorLog(bool isHistory, string backtestId, string offset)
        {
            // Same resource choice by isHistory as the normal-log method, using the error-log
            // resources.
            string resource = null;
            if (isHistory)
            {
                resource = AIRobotStatic.StrategyHisBackTestErrorLogResource;
            }
            else
            {
                resource = AIRobotStatic.StrategyBackTestErrorLogResource;
            }

            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = resource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("backtestId", backtestId);
            // The fixed "1" here, against "0" in the normal-log call, is the only parameter
            // difference between the two log requests.
            request.AddParameters("pageIndex", "1");
            request.AddParameters("position", offset);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();
            return parseResult<BackTestLogInfo>(resp);
        }
        /// <summary>
        /// 获取智能跟单日志信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<BackTestLogInfo> GetStrategyTradeLog(string tradeId,string offSet)
        {
            // Reads a trade's log into the same BackTestLogInfo type the backtest logs use.
            // query_date is fixed at "0", and offSet is the paging position.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.StrategyTradeLogResource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("trade_id", tradeId);
            request.AddParameters("query_date", "0");
            request.AddParameters("position", offSet);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();
            return parseResult<BackTestLogInfo>(resp);
        }
        /// <summary>
        /// 清仓操作
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult PositionSellAll(string tradeId)
        {
            // Only AccountType_PT picks the PT resource; every other account type uses the UFX
            // one. The methods for new stock data and orders below choose their resource the same
            // way.
            string resource=null;
            if(AIRobotStatic.accountType == AIRobotStatic.AccountType.AccountType_PT)
                resource = AIRobotStatic.SellAllPTResource;
            else
                resource = AIRobotStatic.SellAllUFXResource;
                Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = resource,
                Method = Method.POST,
            };

            // Clears every position held by the trade named by tradeId. Only the status envelope
            // comes back.
            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("trade_id", tradeId);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();
            return parseResult(resp);
        }
        /// <summary>
        /// 查询新股开始日期
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<NewStockInfoList> GetNewStockInfo()
        {
            // Picks the PT or UFX resource by AIRobotStatic.accountType, then reads the new-stock
            // list into NewStockInfoList.
            string resource = null;
            if (AIRobotStatic.accountType == AIRobotStatic.AccountType.AccountType_PT)
                resource = AIRobotStatic.GetIPOStockPTResource;
            else
                resource = AIRobotStatic.GetIPOStockUFXResource;
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = resource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();
            return parseResult<NewStockInfoList>(resp);
        }

        /// <summary>
        /// 查询新股中签结果
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<NewStockLuckInfoList> GetNewStockLuckInfo()
        {
            // Same account-type switch, reading new-stock allotment results.
            string resource = null;
            if (AIRobotStatic.accountType == AIRobotStatic.AccountType.AccountType_PT)
                resource = AIRobotStatic.GetIPOResultPTResource;
            else
                resource = AIRobotStatic.GetIPOResultUFXResource;
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = resource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();
            return parseResult<NewStockLuckInfoList>(resp);
        }

        /// <summary>
        /// 下新股委托
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<NewStockEntrustResultInfo> EntrustNewStock(NewStockEntrustInfo info)
        {
            // Places a new-stock order on the account-type resource. The four order fields from
            // info are sent as given.
            string resource = null;
            if (AIRobotStatic.accountType == AIRobotStatic.AccountType.AccountType_PT)
                resource = AIRobotStatic.EntrustIPOStockPTResource;
            else
                resource = AIRobotStatic.EntrustIPOStockUFXResource;

            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = resource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("exchange_type", info.exchange_type);
            request.AddParameters("stock_code", info.stock_code);
            // Amount and price are passed as the strings in info, without numeric checks.
            request.AddParameters("order_amount", info.order_amount);
            request.AddParameters("order_price", info.order_price);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();
            return parseResult<NewStockEntrustResultInfo>(resp);
        }
        /// <summary>
        /// 查询自动交易账户信息
        /// </summary>
        /// <param name="tradeId"></param>
        /// <param name="queryDate"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyTradeFund> StrategyTradeFundInfoQry(string tradeId, string queryDate)
        {
            // Uses GET, unlike most calls, and parses the body here instead of through
            // parseResult. errno and errmsg are never read, and the empty-content check is
            // skipped.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.StrategyTradeFundInfoQryResource,
                Method = Method.GET,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("trade_id", tradeId);
            request.AddParameters("query_date", queryDate);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            // Same null and status guards as parseResult, repeated here because the body is
            // handled differently below.
            if (resp == null)
            {
                return new AIRobotApiResult<StrategyTradeFund>(ERROR_PARSE_EXCEPTION, "未收到有效的服务器响应");
            }
            int status = (int)resp.Status;
            if (status >= 400)
            {
                return new AIRobotApiResult<StrategyTradeFund>(ERROR_PARSE_EXCEPTION, "服务器传输错误:" + status);
            }

            //解析内容
            AIRobotApiResult<StrategyTradeFund> result = new AIRobotApiResult<StrategyTradeFund>();
            try
            {
                // An empty or non-object body throws here and becomes the -1024 parse failure.
                JObject Jsonobj = JObject.Parse(resp.Content);

                // A missing data key makes GetValue return null, and ToString on it throws into
                // the catch.
                string resultUrl = Jsonobj.GetValue("data").ToString();
                // ErrorNo is set to 0 whenever data deserializes, whatever errno the server sent,
                // so success here means only that the payload was readable.
                result.ErrorNo = 0;
                result.Result = JsonConvert.DeserializeObject<StrategyTradeFund>(resultUrl);
                return result;

            }
            catch
            {
                // Same catch-all as the parse helpers; every exception gives one message.
                return new AIRobotApiResult<StrategyTradeFund>(ERROR_PARSE_EXCEPTION, "服务器响应解析失败");
            }
        }
    


        /// <summary>
        /// 查询自定义数据
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<CustomStrategyInfoList> CustomStrategyInfoInfoQry()
        {
            // AIRobotStatic.IsQueryServer switches this request between GET and POST. The same
            // switch appears in the delete and trade-result calls below.
            Method method = AIRobotStatic.IsQueryServer ? Method.GET : Method.POST;
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.CustomStrategyInfoQryResource,
                Method = method,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            // strategyType is always "zt" here; there is no parameter to change it.
            request.AddParameters("strategyType", "zt");

            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            // Same null and status guards as parseResult, since parsing is done locally.
            if (resp == null)
            {
                return new AIRobotApiResult<CustomStrategyInfoList>(ERROR_PARSE_EXCEPTION, "未收到有效的服务器响应");
            }
            int status = (int)resp.Status;
            if (status >= 400)
            {
                return new AIRobotApiResult<CustomStrategyInfoList>(ERROR_PARSE_EXCEPTION, "服务器传输错误:" + status);
            }

            //解析内容
            AIRobotApiResult<CustomStrategyInfoList> result = new AIRobotApiResult<CustomStrategyInfoList>();
            try
            {
                JObject Jsonobj = JObject.Parse(resp.Content);
                string resultUrl = Jsonobj.GetValue("data").ToString();
                // data is wrapped in an object under the key "custom_strategy_list" so that it
                // deserializes into CustomStrategyInfoList. For example, data [{"id":1}] becomes
                // {"custom_strategy_list":[{"id":1}]}.
                resultUrl = "{\"custom_strategy_list\":" + resultUrl + "}";
                // errno is not read; ErrorNo is 0 whenever the wrapped data deserializes.
                result.ErrorNo = 0;
                result.Result = JsonConvert.DeserializeObject<CustomStrategyInfoList>(resultUrl);
                return result;

            }
            catch
            {
                // Any failure, including data that is not a JSON array or object, ends here.
                return new AIRobotApiResult<CustomStrategyInfoList>(ERROR_PARSE_EXCEPTION, "服务器响应解析失败");
            }
        }
        /// <summary>
        /// 删除自定义条件
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<CustomStrategyInfoList> DelCustomStrategyInfo(string Id)
        {
            // Deletes a custom condition. The outcome is read from a "result" field, not errno,
            // and Result is never filled.
            Method method = AIRobotStatic.IsQueryServer ? Method.GET : Method.POST;
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.CustomStrategyInfoDelResource,
                Method = method,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            // The condition's id goes under the name strategy_id.
            request.AddParameters("strategy_id", Id);

            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            if (resp == null)
            {
                return new AIRobotApiResult<CustomStrategyInfoList>(ERROR_PARSE_EXCEPTION, "未收到有效的服务器响应");
            }
            int status = (int)resp.Status;
            if (status >= 400)
            {
                return new AIRobotApiResult<CustomStrategyInfoList>(ERROR_PARSE_EXCEPTION, "服务器传输错误:" + status);
            }


            try
            {
                JObject Jsonobj = JObject.Parse(resp.Content);
                AIRobotApiResult<CustomStrategyInfoList> result = new AIRobotApiResult<CustomStrategyInfoList>();
                // result equal to 1 is success; any other integer is reported as -1 with the
                // "already referenced" message. A missing or non-integer result field throws into
                // the catch.
                if (Jsonobj.GetValue("result").Value<int>() == 1)
                {
                    result.ErrorNo = 0;
                    result.ErrorInfo = "自定义条件删除成功";
                }
                else
                {
                    result.ErrorNo = -1;
                    result.ErrorInfo = "自定义条件已被引用无法删除";
                }
                return result;
            }
            catch
            {
                return new AIRobotApiResult<CustomStrategyInfoList>(ERROR_PARSE_EXCEPTION, "服务器响应解析失败");
            }
        }




        /// <summary>
        ///查询历史回测列表
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<HisBackTestListInfo> GetBackTestListInfo(int pageIndex)
        {
            // Pages the history backtest list; the caller's pageIndex is sent as position.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.GetBackTestListResource,
                Method = Method.POST,
                TimeOut=60000,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("position", pageIndex.ToString());
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            return parseResult<HisBackTestListInfo>(resp);
        }
        /// <summary>
        ///查询历史回测方案
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<BackTestFactorInfo> GetBackTestFactorInfo(string backtestId,string startTime,string endTime)
        {
            // Loads the scheme used by one history backtest. Each time bound is sent under two
            // names, start_dt and start_date, and end_dt and end_date, with identical values.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.GetBackTestFactorInfoResource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("backtestId", backtestId);
            request.AddParameters("start_dt", startTime);
            request.AddParameters("start_date", startTime);
            request.AddParameters("end_dt", endTime);
            request.AddParameters("end_date", endTime);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            return parseResult<BackTestFactorInfo>(resp);
        }
        /// <summary>
        ///修改回测方案名
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult ModStrategyName(string backtestId,string backtestName)
        {
            // Renames the backtest named by backtestId; only the status envelope comes back.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.ModStrategyName,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("backtestId", backtestId);
            request.AddParameters("name", backtestName);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            return parseResult(resp);
        }
        /// <summary>
        ///删除回测方案
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult DelStrategyId(string backtestId)
        {
            // Deletes the backtest named by backtestId; only the status envelope comes back.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.DelStrategyId,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("backtestId", backtestId);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            return parseResult(resp);
        }
        /// <summary>
        /// 撤单
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult WithDrawEntrustStock(string tradeId,string entrustNo,string exchangeType=null)
        {
            // Cancels an order by trade id and entrust number, with strategyType fixed at "zt".
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.EntrustStockWithDrawResource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("trade_id", tradeId);
            request.AddParameters("entrust_no", entrustNo);
            request.AddParameters("strategyType", "zt");
            // exchange_type is omitted entirely when null, not sent empty.
            if (exchangeType != null)
            {
                request.AddParameters("exchange_type", exchangeType);
            }
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            return parseResult(resp);
        }
        /// <summary>
        /// 查询策略执行结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyTradeResult> QueryStrategyTradeResult(string backtestId,int position)
        {
            // Parses locally like the fund query. The one id string is sent as both backtestId and
            // trade_id, so the same call serves a backtest id or a trade id.
            Method method = AIRobotStatic.IsQueryServer ? Method.GET : Method.POST;
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.StrategyTradeResultResource,
                Method = method,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("backtestId", backtestId);
            request.AddParameters("trade_id", backtestId);
            // position pages the result rows and is sent as the decimal text of the int.
            request.AddParameters("position", position.ToString());
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();


            // Same null and status guards as parseResult.
            if (resp == null)
            {
                return new AIRobotApiResult<StrategyTradeResult>(ERROR_PARSE_EXCEPTION, "未收到有效的服务器响应");
            }
            int status = (int)resp.Status;
            if (status >= 400)
            {
                return new AIRobotApiResult<StrategyTradeResult>(ERROR_PARSE_EXCEPTION, "服务器传输错误:" + status);
            }

            //解析内容
            AIRobotApiResult<StrategyTradeResult> result = new AIRobotApiResult<StrategyTradeResult>();
            try
            {
                JObject Jsonobj = JObject.Parse(resp.Content);

                string resultUrl = Jsonobj.GetValue("data").ToString();
                // ErrorNo is 0 whenever data deserializes; the server's errno is not consulted.
                result.ErrorNo = 0;
                result.Result = JsonConvert.DeserializeObject<StrategyTradeResult>(resultUrl);
                return result;

            }
            catch
            {
                // Any exception from parsing or deserializing gives the -1024 parse failure.
                return new AIRobotApiResult<StrategyTradeResult>(ERROR_PARSE_EXCEPTION, "服务器响应解析失败");
            }
        }

        /// <summary>
        /// 查询策略执行统计
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyTradeStat> QueryStrategyTradeStat(string backtestId, int position)
        {
            // Same request shape and local parsing as QueryStrategyTradeResult, against the
            // statistics resource and into StrategyTradeStat.
            Method method = AIRobotStatic.IsQueryServer ? Method.GET : Method.POST;
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.StrategyTradeStatResource,
                Method = method,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("backtestId", backtestId);
            // The id is duplicated under both names, as in the trade-result query.
            request.AddParameters("trade_id", backtestId);
            request.AddParameters("position", position.ToString());
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();


            if (resp == null)
            {
                return new AIRobotApiResult<StrategyTradeStat>(ERROR_PARSE_EXCEPTION, "未收到有效的服务器响应");
            }
            int status = (int)resp.Status;
            if (status >= 400)
            {
                return new AIRobotApiResult<StrategyTradeStat>(ERROR_PARSE_EXCEPTION, "服务器传输错误:" + status);
            }

            //解析内容
            AIRobotApiResult<StrategyTradeStat> result = new AIRobotApiResult<StrategyTradeStat>();
            try
            {
                JObject Jsonobj = JObject.Parse(resp.Content);

                string resultUrl = Jsonobj.GetValue("data").ToString();
                // As above, success means only that data was readable.
                result.ErrorNo = 0;
                result.Result = JsonConvert.DeserializeObject<StrategyTradeStat>(resultUrl);
                return result;

            }
            catch
            {
                return new AIRobotApiResult<StrategyTradeStat>(ERROR_PARSE_EXCEPTION, "服务器响应解析失败");
            }
        }
        /// <summary>
        /// 查询跟单策略信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<TradeFactorInfoQuery> QueryTradeFactorInfo(string tradeId)
        {
            // Reads the factor settings of a running trade into TradeFactorInfoQuery.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.TradeFactorInfoQueryResource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("trade_id", tradeId);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            return parseResult<TradeFactorInfoQuery>(resp);
        }

        /// <summary>
        /// 设置AI日期
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult AIDateSetting(string aiDate)
        {
            // Sends aiDate unchanged as ai_date; only the status envelope comes back.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.AIDateSettingResource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("ai_date", aiDate);

            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();

            return parseResult(resp);            
        }
        /// <summary>
        /// 查询AIRobot回测模拟交易委托信息记录
        /// </summary>
        /// <param name="backtestId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyEntrustDetailInfo> QueryBacktestEntrust(string backtestId)
        {
            // Reads the simulated entrust records of one backtest into StrategyEntrustDetailInfo.
            Request request = new Request()
            {
                Domain = AIRobotStatic.DoMain,
                Resource = AIRobotStatic.BacktestEntrustQryResource,
                Method = Method.POST,
            };

            request.AddParameters("u_id", AIRobotStatic.USER_ID);
            request.AddParameters("backtestId", backtestId);
            request.CookieContainer = AIRobotStatic.svrContainer;
            Response resp = request.GetResponse();
            return parseResult<StrategyEntrustDetailInfo>(resp);
        }



        /// <summary>
        /// 将列表以分号拼接为字符串
        /// </summary>
        /// <param name="aList"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string listTostring1(List<string> aList)
        {
            // Starts as null so the first item is taken without a leading separator. An empty list
            // therefore returns null rather than an empty string, and a null list throws on Count.
            string resultStr = null;
            for (int i = 0; i < aList.Count; i++)
            {
                if (resultStr == null)
                {
                    resultStr = aList[i];
                }
                else
                {
                    // Later items are appended after a semicolon. For example, ["a","b"] goes "a",
                    // then "a;b". A null item adds nothing after its separator, so ["a",null]
                    // gives "a;".
                    resultStr = resultStr + ";" + aList[i];
                }
            }
            return resultStr;
        }
    }

}
