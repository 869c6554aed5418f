/*
 * Sends form-style POST calls to the quantization server for three areas: template parameters,
 * financial-analysis templates, and strategy-mall templates and trades. Each method builds a fresh
 * Request against ServerDomain, using a resource path and parameter names taken from
 * StringResource, attaches the class's shared SessionCookies container and reads the Response.
 * Most methods report failures the same way: an HTTP status of 400 or above gives -1 with the code
 * appended, an empty body gives -1024, and any exception gives -1024 with its message. Add and
 * delete calls hand the body to getTradeResult. Query calls read the error number and text
 * themselves, then deserialize the data field into a model, often after wrapping it in resource
 * text chosen by the type and module pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Bribebex.PTrade.Quantization.Models;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    public partial class QuantizationHttpRequestApi : IHttpRequestApi
    {
        #region 模板管理

        /// <summary>
        /// 参数模板查询
        /// </summary>
        /// <param name="type">信号类型(PP-程序交易/ZD-智能盯盘/JR-金融分析)</param>
        /// <param name="module">指标类型( PP-5日均量,10日均量,20日均量, ZD-科创
        /// / bk200-恒生科技 / bk20-科技30 / bk30-创业板 / bk300-沪深300
        /// / bk50-上证50 / bk500-中证500 / bk1000-中证1000, JR-财报/公告、财技
        /// PP-JJ业绩预告）</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<QuareLioMonitorInfo> TemplateParamsQuery(string type, string module)
        {
            // Every failure inside the try is turned into ErrorNo -1024 carrying the exception
            // message, so callers get a result object instead of an exception. This covers network
            // errors from GetResponse and JSON errors from Parse or DeserializeObject.
            try
            {
                //推送地址
                Request webRequest = new Request();
                webRequest.Domain = this.ServerDomain;
                // This resource path is shared with StrategyMallTemplateParamsQuery and
                // StrategyMallTradeParamsQuery; this call sends only type and module under it.
                webRequest.Resource = StringResource.GetResources(61826);
                webRequest.Method = Method.POST;
                webRequest.AddParameters(StringResource.GetResources(58224), type);
                webRequest.AddParameters(StringResource.GetResources(60670), module);
                // Every method in this section attaches the same SessionCookies container just
                // before GetResponse, so all of them use the cookie state held by this instance.
                webRequest.CookieContainer = this.SessionCookies;
                Response response = webRequest.GetResponse();
                // Casting Status to int gives the numeric HTTP code. For example, 404 yields
                // ErrorNo -1 and a message made of a resource prefix followed by "404". Codes
                // below 400 fall through to body handling.
                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult<QuareLioMonitorInfo>(-1, StringResource.GetResources(57516) + ((int)response.Status).ToString());
                }
                string content = response.Content;
                // A null or empty body gets a separate code: -1024 with its own resource message,
                // not the -1 used for HTTP errors.
                if (string.IsNullOrEmpty(content))
                {
                    return new QuantizationApiResult<QuareLioMonitorInfo>(-1024, StringResource.GetResources(61888));
                }
                else
                {
                    QuantizationApiResult<QuareLioMonitorInfo> result = new QuantizationApiResult<QuareLioMonitorInfo>();
                    JObject obj = JObject.Parse(content);
                    // ErrorNo and ErrorInfo are copied from top-level fields of the body. A
                    // missing or non-convertible field throws, and the catch then returns -1024.
                    result.ErrorNo = obj.GetValue(StringResource.GetResources(57442)).Value<int>();
                    result.ErrorInfo = obj.GetValue(StringResource.GetResources(57462)).Value<string>();
                    // The data field is read as raw JSON text before ErrorNo is checked. It must
                    // therefore be present even in an error reply, or the call ends in the catch
                    // instead of returning the server's code.
                    string responseData = obj.GetValue(StringResource.GetResources(34402)).ToString();
                    // A non-zero ErrorNo returns at once with the server's code and text and no
                    // Result.
                    if (result.ErrorNo != 0)
                    {
                        return result;
                    }
                    //参数解析
                    if (type == StringResource.GetResources(44112) && module == StringResource.GetResources(23144))
                    {
                        //分析账户风险等级参数
                        responseData = StringResource.GetResources(61986) + responseData + StringResource.GetResources(58078);
                        // Each branch matches one exact type/module pair and wraps the data text
                        // between its own prefix resource and the shared closing suffix 58078. The
                        // combined text is then deserialized into QuareLioMonitorInfo. The ==
                        // comparison is ordinal, so a value differing only in case matches no
                        // branch.
                        result.Result = JsonConvert.DeserializeObject<QuareLioMonitorInfo>(responseData);
                    }
                    else if (type == StringResource.GetResources(22920) && module == StringResource.GetResources(24600))
                    {
                        //模板查询
                        responseData = StringResource.GetResources(62034) + responseData + StringResource.GetResources(58078);
                        // This branch has a different type resource from the first; its module
                        // resource 24600 is also used by the last branch.
                        result.Result = JsonConvert.DeserializeObject<QuareLioMonitorInfo>(responseData);
                    }
                    else if (type == StringResource.GetResources(43126) && module == StringResource.GetResources(29802))
                    {
                        //预警钉钉通知模板（提示语、前缀内容）
                        responseData = StringResource.GetResources(62094) + responseData + StringResource.GetResources(58078);
                        // This branch and the next share type resource 43126 and differ only in
                        // module, which selects a different prefix.
                        result.Result = JsonConvert.DeserializeObject<QuareLioMonitorInfo>(responseData);
                    }
                    else if (type == StringResource.GetResources(43126) && module == StringResource.GetResources(34008))
                    {
                        //预警基本提示语
                        responseData = StringResource.GetResources(62162) + responseData + StringResource.GetResources(58078);
                        // This uses the same type as the previous branch; module 34008 selects
                        // prefix 62162.
                        result.Result = JsonConvert.DeserializeObject<QuareLioMonitorInfo>(responseData);
                    }
                    else if (type == StringResource.GetResources(22416) && module == StringResource.GetResources(24600))
                    {
                        //报警基本提示语模板查询
                        responseData = StringResource.GetResources(62236) + responseData + StringResource.GetResources(58078);
                        // Module 24600 appears again here with type 22416; which type was passed
                        // decides whether prefix 62034 or 62236 is used.
                        result.Result = JsonConvert.DeserializeObject<QuareLioMonitorInfo>(responseData);
                    }
                    // When no pair matched, Result is never assigned even though ErrorNo is 0, so
                    // callers should check Result as well as ErrorNo.
                    return result;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported with the same -1024 code as an empty body; only the
                // message tells them apart.
                return new QuantizationApiResult<QuareLioMonitorInfo>(-1024, ex.Message);
            }
        }

        #endregion

        #region 财技模板管理
        /// <summary>
        /// 模板参数增加更新
        /// </summary>
        /// <param name="type">信号类型(PP-程序交易/ZD-智能盯盘/JR-金融分析)</param>
        /// <param name="reportQ">参数</param>
        /// <param name="publRate">参数</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult FinanceAnalysisTemplateParamsAdd(string type, string reportQ, string publRate)
        {
            // Posts one add-or-update request with three fixed parameters and leaves the body's
            // meaning to getTradeResult; it follows the same status and empty-body ladder as the
            // queries.
            try
            {
                //推送地址
                Request webRequest = new Request();
                webRequest.Domain = this.ServerDomain;
                // Both StrategyMallParamsAdd overloads use this same resource path; the requests
                // differ only in the parameter names and values they send.
                webRequest.Resource = StringResource.GetResources(60608);
                webRequest.Method = Method.POST;
                //模板参数增加更新
                webRequest.AddParameters(StringResource.GetResources(58224), type);//类型 PP-程序交易，ZD-智能盯盘，JR-金融分析
                // The parameter name resource 62300 is also used by FinanceAnalysisInfoQuery to
                // send its yq value.
                webRequest.AddParameters(StringResource.GetResources(62300), reportQ);//参数 1-分析账户风险等级参数，2-报警提示语句（财技）

                webRequest.AddParameters(StringResource.GetResources(62330), publRate);//增加更新（0-增加，1-更新）

                webRequest.CookieContainer = this.SessionCookies;
                Response response = webRequest.GetResponse();
                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult(-1, StringResource.GetResources(57516) + ((int)response.Status).ToString());
                }
                string content = response.Content;
                if (string.IsNullOrEmpty(content))
                {
                    // Resource 60826 is the empty-body message shared with both
                    // StrategyMallParamsAdd overloads.
                    return new QuantizationApiResult(-1024, StringResource.GetResources(60826));
                }
                else
                {
                    // Reading the body, including any error field, is left to getTradeResult,
                    // which the other add and delete calls in this section also use.
                    return getTradeResult(content);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown inside getTradeResult, is returned as -1024
                // with its message.
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }

        /// <summary>
        /// 财技模板查询
        /// </summary>
        /// <param name="type">信号类型(PP-程序交易/ZD-智能盯盘/JR-金融分析)</param>
        /// <param name="yq">预期 1-预增 2-预减 3-扭亏 4-续亏 5-续盈 6-略增 7-略减 8-首亏 9-其他</param>
        /// <param name="rankType">排名类型（预增/预减）</param>
        /// <param name="rankNum">排名</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<FinanceAnalysisInfos> FinanceAnalysisInfoQuery(string type,string yq = null, string rankType = null, string rankNum = null)
        {
            // Posts type plus up to three optional filters, checks the server's error number, then
            // deserializes the data field directly into FinanceAnalysisInfos without any wrapper
            // text.
            try
            {
                //推送地址
                Request webRequest = new Request();
                webRequest.Domain = this.ServerDomain;
                // Resource 62352 is used only by this query.
                webRequest.Resource = StringResource.GetResources(62352);

                webRequest.Method = Method.POST;
                webRequest.AddParameters(StringResource.GetResources(58224), type);//类型 PP-程序交易，ZD-智能盯盘，JR-金融分析

                // Optional filters are added only when they are non-null; an empty string is still
                // sent. For example, passing rankType but leaving rankNum and yq null sends two
                // parameters: type and rankType.
                if (rankType != null)
                    webRequest.AddParameters(StringResource.GetResources(62412), rankType);//排名 预增/预减
                if (rankNum != null)
                    webRequest.AddParameters(StringResource.GetResources(62434), rankNum);//Top5 或者 Top10

                // yq is sent under the same name resource that FinanceAnalysisTemplateParamsAdd
                // uses for reportQ.
                if (yq != null)
                    webRequest.AddParameters(StringResource.GetResources(62300), yq);//预期 1-预增 2-预减 3-扭亏 4-续亏 5-续盈 6-略增 7-略减 8-首亏 9-其他

                webRequest.CookieContainer = this.SessionCookies;
                Response response = webRequest.GetResponse();
                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult<FinanceAnalysisInfos>(-1, StringResource.GetResources(57516) + ((int)response.Status).ToString());
                }
                string content = response.Content;
                if (string.IsNullOrEmpty(content))
                {
                    // Resource 62454 is the empty-body message used only by this query.
                    return new QuantizationApiResult<FinanceAnalysisInfos>(-1024, StringResource.GetResources(62454));
                }

                QuantizationApiResult<FinanceAnalysisInfos> result = new QuantizationApiResult<FinanceAnalysisInfos>();
                JObject obj = JObject.Parse(content);
                // ErrorNo and ErrorInfo are read first; a missing field throws and is caught as
                // -1024.
                result.ErrorNo = obj.GetValue(StringResource.GetResources(57442)).Value<int>();
                result.ErrorInfo = obj.GetValue(StringResource.GetResources(57462)).Value<string>();
                // Here the data field is read only after ErrorNo is zero, so an error reply
                // without a data field still returns the server's own code.
                if (result.ErrorNo != 0)
                {
                    return result;
                }

                //返回数据ResultMessage
                string responseData = obj.GetValue(StringResource.GetResources(34402)).ToString();

                // The data JSON must already match the shape of FinanceAnalysisInfos, because,
                // unlike the other queries, no prefix or suffix is added.
                result.Result = JsonConvert.DeserializeObject<FinanceAnalysisInfos>(responseData);

                return result;
            }
            catch (Exception ex)
            {
                // Deserialization failures end here as -1024 with the serializer's message.
                return new QuantizationApiResult<FinanceAnalysisInfos>(-1024, ex.Message);
            }
        }
        #endregion

        #region 策略商城模板

        /// <summary>
        /// 模板参数增加更新
        /// </summary>
        /// <param name="type">信号类型(PP-程序交易/ZD-智能盯盘/JR-金融分析)</param>
        /// <param name="module">指标类型( PP-5日均量,10日均量,20日均量, ZD-科创
        /// / bk200-恒生科技 / bk20-科技30 / bk30-创业板 / bk300-沪深300
        /// / bk50-上证50 / bk500-中证500 / bk1000-中证1000, JR-财报/公告、财技
        /// PP-JJ业绩预告）</param>
        /// <param name="strategyId">策略编号</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult StrategyMallParamsAdd(string type, string module, string strategyId)
        {
            // Sends type, module and strategyId to the shared add/update path and passes any
            // non-empty body to getTradeResult.
            try
            {
                //推送地址
                Request webRequest = new Request();
                webRequest.Domain = this.ServerDomain;
                // This is the same add/update resource that FinanceAnalysisTemplateParamsAdd uses.
                webRequest.Resource = StringResource.GetResources(60608);
                webRequest.Method = Method.POST;
                //模板参数增加更新
                webRequest.AddParameters(StringResource.GetResources(58224), type);
                webRequest.AddParameters(StringResource.GetResources(60670), module);
                // Resource 62550 is the strategyId parameter name in every strategy-mall template
                // call in this section.
                webRequest.AddParameters(StringResource.GetResources(62550), strategyId);
                webRequest.CookieContainer = this.SessionCookies;
                Response response = webRequest.GetResponse();
                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult(-1, StringResource.GetResources(57516) + ((int)response.Status).ToString());
                }
                string content = response.Content;
                if (string.IsNullOrEmpty(content))
                {
                    return new QuantizationApiResult(-1024, StringResource.GetResources(60826));
                }
                else
                {
                    // The body is interpreted by getTradeResult, in the same way as the other add
                    // and delete calls.
                    return getTradeResult(content);
                }
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }

        /// <summary>
        /// 策略商城模板参数增加更新（可同时增加多个参数）
        /// </summary>
        /// <param name="type">信号类型(PP-程序交易/ZD-智能盯盘/JR-金融分析)</param>
        /// <param name="module">指标类型( PP-5日均量,10日均量,20日均量, ZD-科创
        /// / bk200-恒生科技 / bk20-科技30 / bk30-创业板 / bk300-沪深300
        /// / bk50-上证50 / bk500-中证500 / bk1000-中证1000, JR-财报/公告、财技
        /// PP-JJ业绩预告）</param>
        /// <param name="strategyId">策略编号</param>
        /// <param name="list">参数列表</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult StrategyMallParamsAdd(string type, string module, string strategyId, IList<KeyValuePair<string, string>> list)
        {
            // Builds the same request as the three-argument overload, then appends the caller's
            // pairs after the fixed parameters in list order.
            try
            {
                //推送地址
                Request webRequest = new Request();
                webRequest.Domain = this.ServerDomain;
                webRequest.Resource = StringResource.GetResources(60608);
                webRequest.Method = Method.POST;
                //模板参数增加更新
                webRequest.AddParameters(StringResource.GetResources(58224), type);
                webRequest.AddParameters(StringResource.GetResources(60670), module);
                webRequest.AddParameters(StringResource.GetResources(62550), strategyId);
                // A null list is skipped, which makes this behave like the three-argument
                // overload. An empty list adds nothing.
                if (list != null)
                {
                    foreach (KeyValuePair<string, string> pair in list)
                    {
                        // Pair keys are sent exactly as given, not looked up in StringResource, so
                        // the caller must supply the literal parameter names.
                        webRequest.AddParameters(pair.Key, pair.Value);
                    }
                }
                webRequest.CookieContainer = this.SessionCookies;
                Response response = webRequest.GetResponse();
                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult(-1, StringResource.GetResources(57516) + ((int)response.Status).ToString());
                }
                string content = response.Content;
                if (string.IsNullOrEmpty(content))
                {
                    return new QuantizationApiResult(-1024, StringResource.GetResources(60826));
                }
                else
                {
                    // Body handling is identical to the other add calls.
                    return getTradeResult(content);
                }
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }

        /// <summary>
        /// 策略商城模板查询
        /// </summary>
        /// <param name="type">信号类型(PP-程序交易/ZD-智能盯盘/JR-金融分析)</param>
        /// <param name="module">指标类型( PP-5日均量,10日均量,20日均量, ZD-科创
        /// / bk200-恒生科技 / bk20-科技30 / bk30-创业板 / bk300-沪深300
        /// / bk50-上证50 / bk500-中证500 / bk1000-中证1000, JR-财报/公告、财技
        /// PP-JJ业绩预告）</param>
        /// <param name="strategyId">策略编号</param>
        /// <param name="strategyType">类型 1指标预警 2十档盘口 3闪电预警 4数量统计 5成交统计 6信号预警 7信号提示</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<StrategyMallInfo> StrategyMallTemplateParamsQuery(string type, string module, string strategyId, string strategyType)
        {
            // Queries strategy-mall template parameters by type, module and strategyId, then wraps
            // the data only for two specific type/module pairs.
            try
            {
                //推送地址
                Request webRequest = new Request();
                webRequest.Domain = this.ServerDomain;
                // This uses the same query resource as TemplateParamsQuery, with strategyId sent
                // as an extra parameter.
                webRequest.Resource = StringResource.GetResources(61826);
                webRequest.Method = Method.POST;
                //模板查询
                webRequest.AddParameters(StringResource.GetResources(58224), type);
                webRequest.AddParameters(StringResource.GetResources(60670), module);
                webRequest.AddParameters(StringResource.GetResources(62550), strategyId);
                webRequest.CookieContainer = this.SessionCookies;
                Response response = webRequest.GetResponse();
                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult<StrategyMallInfo>(-1, StringResource.GetResources(57516) + ((int)response.Status).ToString());
                }
                string content = response.Content;
                if (string.IsNullOrEmpty(content))
                {
                    return new QuantizationApiResult<StrategyMallInfo>(-1024, StringResource.GetResources(61888));
                }
                else
                {
                    QuantizationApiResult<StrategyMallInfo> result = new QuantizationApiResult<StrategyMallInfo>();
                    JObject obj = JObject.Parse(content);
                    result.ErrorNo = obj.GetValue(StringResource.GetResources(57442)).Value<int>();
                    result.ErrorInfo = obj.GetValue(StringResource.GetResources(57462)).Value<string>();
                    // As in TemplateParamsQuery, the data field is read before the ErrorNo check,
                    // so its absence throws even on an error reply.
                    string responseData = obj.GetValue(StringResource.GetResources(34402)).ToString();
                    if (result.ErrorNo != 0)
                    {
                        return result;
                    }
                    if (type == StringResource.GetResources(28510) && module == StringResource.GetResources(24600))
                    {
                        //预警准入模板
                        responseData = StringResource.GetResources(62574) + responseData + StringResource.GetResources(58078);
                        // Both branches require type to equal resource 28510. Module 24600 selects
                        // prefix 62574, and module 23818 selects prefix 62624.
                        result.Result = JsonConvert.DeserializeObject<StrategyMallInfo>(responseData);
                    }
                    else if (type == StringResource.GetResources(28510) && module == StringResource.GetResources(23818))
                    {
                        //预警通道设置
                        responseData = StringResource.GetResources(62624) + responseData + StringResource.GetResources(58078);
                        // The shared suffix 58078 closes the text in both branches before it is
                        // deserialized into StrategyMallInfo.
                        result.Result = JsonConvert.DeserializeObject<StrategyMallInfo>(responseData);
                    }

                    // Any other pair returns ErrorNo 0 with Result never assigned.
                    return result;
                }
            }
            catch (Exception ex)
            {
                // Failures here are reported as -1024 with the exception message.
                return new QuantizationApiResult<StrategyMallInfo>(-1024, ex.Message);
            }
        }

        /// <summary>
        /// 策略商城模板删除
        /// </summary>
        /// <param name="type">信号类型(PP-程序交易/ZD-智能盯盘/JR-金融分析)</param>
        /// <param name="module">指标类型( PP-5日均量,10日均量,20日均量, ZD-科创
        /// / bk200-恒生科技 / bk20-科技30 / bk30-创业板 / bk300-沪深300
        /// / bk50-上证50 / bk500-中证500 / bk1000-中证1000, JR-财报/公告、财技
        /// PP-JJ业绩预告）</param>
        /// <param name="strategyId">策略编号</param>
        /// <param name="createTime">创建时间，精确到秒</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult StrategyMallTemplateParamsDelete(string type, string module, string strategyId, string createTime)
        {
            // Posts a delete identified by type, module, strategyId and createTime, and leaves the
            // reply to getTradeResult.
            try
            {
                //推送地址
                Request webRequest = new Request();
                webRequest.Domain = this.ServerDomain;
                // Resource 61666 is the delete path and is used only by this method.
                webRequest.Resource = StringResource.GetResources(61666);
                webRequest.Method = Method.POST;
                webRequest.AddParameters(StringResource.GetResources(58224), type);
                webRequest.AddParameters(StringResource.GetResources(60670), module);
                webRequest.AddParameters(StringResource.GetResources(62550), strategyId);
                // createTime is sent as the caller's string; no formatting or validation happens
                // here.
                webRequest.AddParameters(StringResource.GetResources(28562), createTime);
                webRequest.CookieContainer = this.SessionCookies;
                Response response = webRequest.GetResponse();
                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult(-1, StringResource.GetResources(57516) + ((int)response.Status).ToString());
                }
                string content = response.Content;
                if (string.IsNullOrEmpty(content))
                {
                    // Resource 61728 is the empty-body message used only by this method.
                    return new QuantizationApiResult(-1024, StringResource.GetResources(61728));
                }
                else
                {
                    // The delete result comes from getTradeResult, like the add calls.
                    return getTradeResult(content);
                }
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }

        /// <summary>
        /// 策略商城更新交易状态
        /// </summary>
        /// <param name="strategyType">类型 1指标预警 2十档盘口 3闪电预警 4数量统计 5成交统计 6信号预警 7信号提示</param>
        /// <param name="strategyId">策略编号</param>
        /// <param name="strategyData">老结构</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResultEx StrategyMallAddTrade(string strategyType, string strategyId, string strategyData)
        {
            // Returns QuantizationApiResultEx, whose Status and Message are strings. Local
            // failures are marked with status resource 57486 instead of the numeric -1 and -1024
            // codes used by the other methods.
            try
            {
                //推送地址
                Request webRequest = new Request();
                webRequest.Domain = this.ServerDomain;
                webRequest.Resource = StringResource.GetResources(58084);
                webRequest.Method = Method.POST;
                // The value held in UserId is sent first. The trade-parameter query below
                // sends it the same way.
                webRequest.AddParameters(StringResource.GetResources(57688), this.UserId);

                // strategyType goes under the same name resource 58224 that the template calls use
                // for type.
                webRequest.AddParameters(StringResource.GetResources(58224), strategyType);

                // The name is strategyType, separator 25318, strategyId, the separator again, then
                // DateTime.Now formatted by the current culture. For example, "1" and "S01" give
                // "1", separator, "S01", separator, current time, so two calls at different times
                // produce different names.
                string name = strategyType + StringResource.GetResources(25318) + strategyId + StringResource.GetResources(25318) + DateTime.Now.ToString();
                webRequest.AddParameters(StringResource.GetResources(30870), name);
                // Parameter 58334 always carries the fixed value resource 23526, not any argument.
                webRequest.AddParameters(StringResource.GetResources(58334), StringResource.GetResources(23526));
                // This uses the same formula as in StrategyMallTradeParamsQuery, so both calls
                // send identical text for the same strategyType and strategyId.
                string ruleDescription = strategyType + StringResource.GetResources(25318) + strategyId + StringResource.GetResources(62674);
                webRequest.AddParameters(StringResource.GetResources(62702), ruleDescription);
                // strategyId is sent twice, under two different name resources.
                webRequest.AddParameters(StringResource.GetResources(62724), strategyId);
                webRequest.AddParameters(StringResource.GetResources(62746), strategyId);

                webRequest.CookieContainer = this.SessionCookies;
                Response response = webRequest.GetResponse();
                if ((int)response.Status >= 400)
                {
                    // HTTP failures use message prefix 57620 here, not the 57516 used elsewhere,
                    // followed by the numeric code.
                    return new QuantizationApiResultEx(StringResource.GetResources(57486), StringResource.GetResources(57620) + ((int)response.Status).ToString());
                }
                string content = response.Content;
                if (string.IsNullOrEmpty(content))
                {
                    // An empty body is reported with the 57486 status and message resource 58456.
                    return new QuantizationApiResultEx(StringResource.GetResources(57486), StringResource.GetResources(58456));
                }
                else
                {
                    QuantizationApiResultEx result = new QuantizationApiResultEx();

                    JObject obj = JObject.Parse(content);
                    // The status field is read as a string and compared ordinally with resource
                    // 23126. A match takes Message from field 58550; any other value takes it from
                    // field 58574.
                    result.Status = obj.GetValue(StringResource.GetResources(58534)).Value<string>();
                    if (result.Status == StringResource.GetResources(23126))
                        result.Message = obj.GetValue(StringResource.GetResources(58550)).Value<string>();
                    else
                        result.Message = obj.GetValue(StringResource.GetResources(58574)).Value<string>();
                    // No numeric error code is produced here; callers should inspect Status.
                    return result;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported with the same 57486 status as the other local failures.
                return new QuantizationApiResultEx(StringResource.GetResources(57486), ex.Message);
            }
        }

        /// <summary>
        /// 策略商城模板查询
        /// </summary>
        /// <param name="type">信号类型(PP-程序交易/ZD-智能盯盘/JR-金融分析)</param>
        /// <param name="module">指标类型( PP-5日均量,10日均量,20日均量, ZD-科创
        /// / bk200-恒生科技 / bk20-科技30 / bk30-创业板 / bk300-沪深300
        /// / bk50-上证50 / bk500-中证500 / bk1000-中证1000, JR-财报/公告、财技
        /// PP-JJ业绩预告）</param>
        /// <param name="tradeId">交易编号</param>
        /// <param name="strategyId">策略编号</param>
        /// <param name="strategyType">类型 1指标预警 2十档盘口 3闪电预警 4数量统计 5成交统计 6信号预警 7信号提示</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<StrategyMallInfo> StrategyMallTradeParamsQuery(string type, string module, string tradeId, string strategyId, string strategyType)
        {
            // Queries trade parameters for a trade, sending this instance's UserId along with the
            // template fields, and always wraps the returned data the same way.
            try
            {
                //推送地址
                Request webRequest = new Request();
                webRequest.Domain = this.ServerDomain;
                // This uses the same query resource as both template queries; the extra trade and
                // rule parameters are the only difference.
                webRequest.Resource = StringResource.GetResources(61826);
                webRequest.Method = Method.POST;
                webRequest.AddParameters(StringResource.GetResources(57688), this.UserId);
                //模板查询
                webRequest.AddParameters(StringResource.GetResources(58224), type);
                webRequest.AddParameters(StringResource.GetResources(60670), module);
                // tradeId is sent under resource 31576, a name used only here.
                webRequest.AddParameters(StringResource.GetResources(31576), tradeId);
                // strategyType is sent under 57590 here, while type takes the 58224 name that
                // StrategyMallAddTrade uses for strategyType.
                webRequest.AddParameters(StringResource.GetResources(57590), strategyType);

                // strategyId is not sent as its own parameter here; it reaches the request only
                // inside ruleDescription.
                string ruleDescription = strategyType + StringResource.GetResources(25318) + strategyId + StringResource.GetResources(62674);
                webRequest.AddParameters(StringResource.GetResources(62702), ruleDescription);

                webRequest.CookieContainer = this.SessionCookies;
                Response response = webRequest.GetResponse();
                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult<StrategyMallInfo>(-1, StringResource.GetResources(57516) + ((int)response.Status).ToString());
                }
                string content = response.Content;
                if (string.IsNullOrEmpty(content))
                {
                    return new QuantizationApiResult<StrategyMallInfo>(-1024, StringResource.GetResources(61888));
                }
                else
                {
                    QuantizationApiResult<StrategyMallInfo> result = new QuantizationApiResult<StrategyMallInfo>();
                    JObject obj = JObject.Parse(content);
                    result.ErrorNo = obj.GetValue(StringResource.GetResources(57442)).Value<int>();
                    result.ErrorInfo = obj.GetValue(StringResource.GetResources(57462)).Value<string>();
                    // ErrorNo is checked before the data field is read, so an error reply returns
                    // the server's code even when it has no data field.
                    if (result.ErrorNo != 0)
                    {
                        return result;
                    }
                    string responseData = obj.GetValue(StringResource.GetResources(34402)).ToString();
                    // The single prefix 62784 and the shared suffix 58078 are applied without any
                    // type or module test, so Result is set whenever ErrorNo is 0 and
                    // deserialization succeeds.
                    responseData = StringResource.GetResources(62784) + responseData + StringResource.GetResources(58078);
                    result.Result = JsonConvert.DeserializeObject<StrategyMallInfo>(responseData);

                    return result;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a deserialization failure, is returned as -1024 with
                // its message.
                return new QuantizationApiResult<StrategyMallInfo>(-1024, ex.Message);
            }
        }
        #endregion
    }
}
