/*
 * Wraps the server's trade-template and strategy-template endpoints as POST calls. Each call
 * builds a Request against ServerDomain, attaches the instance's SessionCookies and turns the
 * reply into a QuantizationApiResult. The add, modify and delete calls hand the raw response to
 * ParseResponse, and two calls hand the body to ParseContent. The remaining methods read the JSON
 * themselves: an HTTP status of 400 or more gives error number -1, an empty body gives -1024, and
 * a nonzero error number in the body is returned before any payload is read. Nothing is kept
 * between calls beyond the ServerDomain, UserId and SessionCookies members the methods read.
 */
#region Using directives

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

#endregion

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    public partial class QuantizationHttpRequestApi : IHttpRequestApi
    {
        #region Methods - Public

        /// <summary>
        /// NoInlining keeps the JIT from folding this method into its callers, so it stays a
        /// separate frame; every public method below carries the same attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult StrategyMallTemplateParamsModify(string type, string strategyType, string strategyId, string strategyData)
        {
            // Any exception from building, sending or parsing becomes error number -1024 carrying
            // the exception message, so callers get a result object instead of a throw.
            try
            {
                // Posts to the same resource key as TradeTemplateParamsModify, but it also sends
                // UserId, which the template add, modify, delete and query calls do not send.
                var request = new Request() { Domain = this.ServerDomain, Resource = StringTable.Get(62838), Method = Method.POST };
                request.AddParameters(StringTable.Get(57688), this.UserId);
                request.AddParameters(StringTable.Get(58224), type);
                request.AddParameters(StringTable.Get(57590), strategyType);
                request.AddParameters(StringTable.Get(62724), strategyData);

                // strategyId is not sent as its own parameter. It reaches the server only inside
                // this concatenation, between strategyType and fixed table text, so changing the
                // pieces or their order changes what the server receives.
                string stringToSign = strategyType + StringTable.Get(25318) + strategyId + StringTable.Get(62674);
                request.AddParameters(StringTable.Get(62702), stringToSign);
                // Cookies must be attached before GetResponse so the request carries the session
                // held by this instance.
                request.CookieContainer = this.SessionCookies;
                var response = request.GetResponse();
                // ParseResponse alone decides how the status code and body map to the result; this
                // method does no status or empty-body check of its own.
                QuantizationApiResult result = this.ParseResponse(response);
                return result;
            }
            catch (Exception ex)
            {
                // The same -1024 code is used for network, parsing and any other failure, so only
                // the message tells them apart.
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }

        /// <summary>
        /// Adds template parameters for a type and module. Each extra pair in list is sent in list
        /// order, with its Key used unchanged as the parameter name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult TradeTemplateParamsAdd(string type, string module, IList<KeyValuePair<string, string>> list = null)
        {
            try
            {
                var request = new Request() { Domain = this.ServerDomain, Resource = StringTable.Get(60608), Method = Method.POST };

                request.AddParameters(StringTable.Get(58224), type);
                request.AddParameters(StringTable.Get(60670), module);

                // A null list sends only type and module, and so does an empty list.
                if (list != null)
                {
                    foreach (KeyValuePair<string, string> kvp in list)
                    {
                        request.AddParameters(kvp.Key, kvp.Value);
                    }
                }

                // The session cookies are set after all parameters and before the request is sent,
                // the same order every method here follows.
                request.CookieContainer = this.SessionCookies;
                var response = request.GetResponse();

                QuantizationApiResult result = this.ParseResponse(response);
                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }

        /// <summary>
        /// Same parameter layout as TradeTemplateParamsAdd; only the resource differs, and it is
        /// the one StrategyMallTemplateParamsModify also posts to.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult TradeTemplateParamsModify(string type, string module, IList<KeyValuePair<string, string>> list = null)
        {
            try
            {
                var request = new Request() { Domain = this.ServerDomain, Resource = StringTable.Get(62838), Method = Method.POST };

                request.AddParameters(StringTable.Get(58224), type);
                request.AddParameters(StringTable.Get(60670), module);

                if (list != null)
                {
                    foreach (KeyValuePair<string, string> kvp in list)
                    {
                        request.AddParameters(kvp.Key, kvp.Value);
                    }
                }
                request.CookieContainer = this.SessionCookies;
                var response = request.GetResponse();

                QuantizationApiResult result = this.ParseResponse(response);
                return result;

            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }

        /// <summary>
        /// Delete counterpart of the add and modify calls, with the same type, module and optional
        /// extra pairs and the same -1024 handling on exceptions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult TradeTemplateParamsDel(string type, string module, IList<KeyValuePair<string, string>> list = null)
        {
            try
            {
                var request = new Request() { Domain = this.ServerDomain, Resource = StringTable.Get(61666), Method = Method.POST };

                request.AddParameters(StringTable.Get(58224), type);
                request.AddParameters(StringTable.Get(60670), module);

                if (list != null)
                {
                    foreach (KeyValuePair<string, string> kvp in list)
                    {
                        request.AddParameters(kvp.Key, kvp.Value);
                    }
                }

                request.CookieContainer = this.SessionCookies;
                var response = request.GetResponse();

                QuantizationApiResult result = this.ParseResponse(response);
                return result;

            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }

        /// <summary>
        /// Queries template parameters and, on success, deserializes the data field into
        /// TradeTemplateInfo. Before that, the data text is wrapped in a prefix chosen by type,
        /// module, qryType and flag, plus one shared suffix. A combination that matches no branch
        /// returns ErrorNo 0 with Result left unset.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<TradeTemplateInfo> TradeTemplateParamsQuery(string type, string module, string qryType = null, IList<KeyValuePair<string, string>> list = null, string flag = null)
        {
            try
            {
                var request = new Request() { Domain = this.ServerDomain, Resource = StringTable.Get(61826), Method = Method.POST };

                request.AddParameters(StringTable.Get(58224), type);
                request.AddParameters(StringTable.Get(60670), module);

                // qryType is sent only when it is not null; flag is never sent and only steers the
                // local parsing below.
                if (qryType != null)
                {
                    request.AddParameters(StringTable.Get(59090), qryType);
                }

                if (list != null)
                {
                    foreach (KeyValuePair<string, string> kvp in list)
                    {
                        request.AddParameters(kvp.Key, kvp.Value);
                    }
                }

                request.CookieContainer = this.SessionCookies;
                var response = request.GetResponse();
                // A status code of 400 or above stops here with error -1 and a message that ends
                // in the numeric code. For example, a 404 reply gives the table text followed by
                // "404".
                int statusCode = (int)response.Status;
                if (statusCode >= 400)
                {
                    return new QuantizationApiResult<TradeTemplateInfo>(-1, StringTable.Get(57516) + statusCode.ToString());
                }
                string resultString = response.Content;
                // A null or empty body is reported as -1024 before JObject.Parse is reached.
                if (resultString == null || resultString == "")
                {
                    return new QuantizationApiResult<TradeTemplateInfo>(-1024, StringTable.Get(62906));
                }
                QuantizationApiResult<TradeTemplateInfo> result = new QuantizationApiResult<TradeTemplateInfo>();
                JObject jo = JObject.Parse(resultString);
                // The error number and message come from top-level fields; if either is absent or
                // cannot be converted, the exception lands in the catch at the end.
                result.ErrorNo = jo.GetValue(StringTable.Get(57442)).Value<int>();
                result.ErrorInfo = jo.GetValue(StringTable.Get(57462)).Value<string>();
                // Any nonzero error number returns the server's message with Result unset.
                if (result.ErrorNo != 0)
                {
                    return result;
                }
                // ToString gives JSON text for an object or array, or the raw text for a string
                // value. A missing data field leaves Result null even though ErrorNo is 0.
                var orgContent = jo.GetValue(StringTable.Get(34402))?.ToString();
                if (orgContent == null)
                {
                    return result;
                }

                // The prefix is chosen by type first, then module, then qryType, and in one case
                // flag. Every prefix is paired with the same closing suffix so that the wrapped
                // text can be deserialized into TradeTemplateInfo.
                if (type == StringTable.Get(24588))
                {
                    // With this module, three qryType values share one prefix.
                    if (module == StringTable.Get(27688)
                        && (qryType == StringTable.Get(31038) || qryType == StringTable.Get(31388) || qryType == StringTable.Get(32816)))
                    {
                        orgContent = StringTable.Get(62922) + orgContent + StringTable.Get(58078);
                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(orgContent);
                    }
                    else
                    {
                        // These two branches need both this module and a specific qryType, and
                        // they are tested before the qryType-only branches below, which apply to
                        // any module.
                        if (module == StringTable.Get(23818) && qryType == StringTable.Get(30738))
                        {
                            orgContent = StringTable.Get(62986) + orgContent + StringTable.Get(58078);
                            result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(orgContent);
                        }
                        else if (module == StringTable.Get(23818) && qryType == StringTable.Get(30416))
                        {
                            orgContent = StringTable.Get(63058) + orgContent + StringTable.Get(58078);
                            result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(orgContent);
                        }
                        else if (qryType == StringTable.Get(29458))
                        {
                            orgContent = StringTable.Get(63130) + orgContent + StringTable.Get(58078);
                            result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(orgContent);
                        }
                        else if (qryType == StringTable.Get(29490))
                        {
                            orgContent = StringTable.Get(63180) + orgContent + StringTable.Get(58078);
                            result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(orgContent);
                        }
                        else
                        {
                            // Seven qryType values share this branch. flag then picks one of two
                            // prefixes, and any flag other than the single table value, including
                            // null, takes the second one.
                            if (qryType == StringTable.Get(31552)
                           || qryType == StringTable.Get(29670)
                           || qryType == StringTable.Get(32202)
                           || qryType == StringTable.Get(29630)
                           || qryType == StringTable.Get(30028)
                           || qryType == StringTable.Get(29992)
                           || qryType == StringTable.Get(29956))
                            {
                                if (flag == StringTable.Get(35812))
                                {
                                    orgContent = StringTable.Get(63238) + orgContent + StringTable.Get(58078);
                                    result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(orgContent);
                                }
                                else
                                {
                                    orgContent = StringTable.Get(63320) + orgContent + StringTable.Get(58078);
                                    result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(orgContent);
                                }
                            }
                            else if (qryType == StringTable.Get(23834))
                            {
                                orgContent = StringTable.Get(63396) + orgContent + StringTable.Get(58078);
                                result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(orgContent);
                            }
                            else if (qryType == StringTable.Get(29706))
                            {
                                // A qryType matching none of the tests under the first type value
                                // falls out of the chain, leaving Result null with ErrorNo 0.
                                orgContent = StringTable.Get(63464) + orgContent + StringTable.Get(58078);
                                result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(orgContent);
                            }
                        }

                    }
                }
                else if (type == StringTable.Get(47904))
                {
                    // Under the second type value the choice depends only on module, and qryType
                    // and flag are ignored here although qryType was still sent. Three modules
                    // share the first prefix.
                    if (module == StringTable.Get(48680)
                        || module == StringTable.Get(48168)
                        || module == StringTable.Get(47928))
                    {
                        orgContent = StringTable.Get(63518) + orgContent + StringTable.Get(58078);
                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(orgContent);
                    }
                    else if (module == StringTable.Get(48746))
                    {
                        orgContent = StringTable.Get(63568) + orgContent + StringTable.Get(58078);
                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(orgContent);
                    }
                    else if (module == StringTable.Get(50258))
                    {
                        orgContent = StringTable.Get(63622) + orgContent + StringTable.Get(58078);
                        result.Result = JsonConvert.DeserializeObject<TradeTemplateInfo>(orgContent);
                    }
                }

                // Result is set here only when a branch matched; any other type value also arrives
                // here without deserializing.
                return result;
            }
            catch
            {
                // Unlike the other methods, this catch drops the exception message and returns a
                // fixed table message with -1024, so network, JSON and deserialization failures
                // look identical to the caller.
                return new QuantizationApiResult<TradeTemplateInfo>(-1024, StringTable.Get(63676));
            }
        }

        /// <summary>
        /// Creates a strategy with one fixed first parameter and the given name. It returns the new
        /// id read from a top-level field of the reply, not from the data field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<TradeTemplateIdInfo> TradeTemplateStrategyAdd(string strategyName)
        {
            try
            {
                var request = new Request() { Domain = this.ServerDomain, Resource = StringTable.Get(63702), Method = Method.POST };
                request.AddParameters(StringTable.Get(58274), StringTable.Get(23144));
                request.AddParameters(StringTable.Get(63750), strategyName);

                request.CookieContainer = this.SessionCookies;
                var response = request.GetResponse();
                int statusCode = (int)response.Status;
                if (statusCode >= 400)
                {
                    return new QuantizationApiResult<TradeTemplateIdInfo>(-1, StringTable.Get(57516) + statusCode.ToString());
                }
                string resultString = response.Content;
                if (resultString == null || resultString == "")
                {
                    // Same empty-body rule as TradeTemplateParamsQuery, with the same table
                    // message.
                    return new QuantizationApiResult<TradeTemplateIdInfo>(-1024, StringTable.Get(62906));
                }
                QuantizationApiResult<TradeTemplateIdInfo> result = new QuantizationApiResult<TradeTemplateIdInfo>();
                JObject jo = JObject.Parse(resultString);

                result.ErrorNo = jo.GetValue(StringTable.Get(57442)).Value<int>();
                result.ErrorInfo = jo.GetValue(StringTable.Get(57462)).Value<string>();
                if (result.ErrorNo != 0)
                {
                    return result;
                }
                result.Result = new TradeTemplateIdInfo();
                // A success reply lacking this field throws and comes back as -1024 with the
                // exception message, not as a result with a null id.
                result.Result.strategy_id = jo.GetValue(StringTable.Get(30390)).Value<string>();
                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TradeTemplateIdInfo>(-1024, ex.Message);
            }
        }

        /// <summary>
        /// Looks up a trade's status. type and tradeId are each optional and are left out of the
        /// post when null, so calling with both null sends no parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<TradeTemplateStatusInfo> TradeTemplateStatusQuery(string type, string tradeId)
        {
            try
            {
                var request = new Request() { Domain = this.ServerDomain, Resource = StringTable.Get(63780), Method = Method.POST };

                if (type != null)
                {
                    request.AddParameters(StringTable.Get(58224), type);
                }
                if (tradeId != null)
                {
                    request.AddParameters(StringTable.Get(31576), tradeId);
                }

                request.CookieContainer = this.SessionCookies;
                var response = request.GetResponse();
                int statusCode = (int)response.Status;
                if (statusCode >= 400)
                {
                    return new QuantizationApiResult<TradeTemplateStatusInfo>(-1, StringTable.Get(57516) + statusCode.ToString());
                }
                string resultString = response.Content;
                if (resultString == null || resultString == "")
                {
                    return new QuantizationApiResult<TradeTemplateStatusInfo>(-1024, StringTable.Get(62906));
                }
                QuantizationApiResult<TradeTemplateStatusInfo> result = new QuantizationApiResult<TradeTemplateStatusInfo>();
                JObject jo = JObject.Parse(resultString);

                result.ErrorNo = jo.GetValue(StringTable.Get(57442)).Value<int>();
                result.ErrorInfo = jo.GetValue(StringTable.Get(57462)).Value<string>();
                if (result.ErrorNo != 0)
                {
                    return result;
                }
                result.Result = new TradeTemplateStatusInfo();
                result.Result.trade_status = jo.GetValue(StringTable.Get(63836)).Value<string>();
                // Trade id and name are read only when the status equals this one table value. For
                // any other status they keep the defaults of a new TradeTemplateStatusInfo, and
                // only trade_status is filled.
                if (result.Result.trade_status == StringTable.Get(788))
                {
                    result.Result.trade_id = jo.GetValue(StringTable.Get(31576)).Value<string>();
                    result.Result.trade_name = jo.GetValue(StringTable.Get(63864)).Value<string>();
                }
                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TradeTemplateStatusInfo>(-1024, ex.Message);
            }
        }

        /// <summary>
        /// Creates trade parameters for a type and returns the id found inside the data object as a
        /// plain string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<string> TemplateTradeParamsInfoCreate(string type)
        {
            try
            {
                var request = new Request() { Domain = this.ServerDomain, Resource = StringTable.Get(63888), Method = Method.POST };
                request.AddParameters(StringTable.Get(58224), type);
                request.CookieContainer = this.SessionCookies;
                var response = request.GetResponse();
                int statusCode = (int)response.Status;
                if (statusCode >= 400)
                {
                    return new QuantizationApiResult<string>(-1, StringTable.Get(57516) + statusCode.ToString());
                }
                string resultString = response.Content;
                // Same empty-body check as the other queries, written with String.IsNullOrEmpty
                // and reporting a different table message.
                if (String.IsNullOrEmpty(resultString))
                {
                    return new QuantizationApiResult<string>(-1024, StringTable.Get(57426));
                }
                QuantizationApiResult<string> result = new QuantizationApiResult<string>();
                JObject jo = JObject.Parse(resultString);
                result.ErrorNo = jo.GetValue(StringTable.Get(57442)).Value<int>();
                result.ErrorInfo = jo.GetValue(StringTable.Get(57462)).Value<string>();
                // Only negative error numbers stop here. A positive error number still goes on to
                // read the data field, so the result can carry both an error number and an id.
                if (result.ErrorNo < 0)
                {
                    return result;
                }
                // Re-parses the data token's text, so data may arrive as an object or as a string
                // holding JSON. A missing data field, or one that is not an object, throws and
                // becomes -1024.
                JObject dJO = JObject.Parse(jo.GetValue(StringTable.Get(34402)).ToString());
                result.Result = dJO.GetValue(StringTable.Get(31576)).Value<string>();

                return result;
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<string>(-1024, ex.Message);
            }
        }

        /// <summary>
        /// Fetches one template strategy by id. After the status check, the empty-body handling and
        /// deserialization are left to ParseContent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<TemplateStrategyInfo> TemplateStrategyInfoQuery(string strategyId)
        {
            try
            {
                var request = new Request() { Domain = this.ServerDomain, Resource = StringTable.Get(63972), Method = Method.POST };
                request.AddParameters(StringTable.Get(58236), strategyId);
                request.CookieContainer = this.SessionCookies;
                var response = request.GetResponse();
                int statusCode = (int)response.Status;
                if (statusCode >= 400)
                {
                    return new QuantizationApiResult<TemplateStrategyInfo>(-1, StringTable.Get(57516) + statusCode.ToString());
                }
                string resultString = response.Content;
                // The body goes to ParseContent unchecked, so a null or empty body is whatever
                // ParseContent makes of it.
                return this.ParseContent<TemplateStrategyInfo>(resultString);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<TemplateStrategyInfo>(-1024, ex.Message);
            }
        }

        /// <summary>
        /// Creates parameter info for a back test. type and backTestId are both added
        /// unconditionally, unlike TradeTemplateStatusQuery, which skips null values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult TemplateBackTestParamsInfoCreate(string type, string backTestId)
        {
            try
            {
                var request = new Request() { Domain = this.ServerDomain, Resource = StringTable.Get(64052), Method = Method.POST };
                request.AddParameters(StringTable.Get(58224), type);
                request.AddParameters(StringTable.Get(29432), backTestId);
                request.CookieContainer = this.SessionCookies;
                var response = request.GetResponse();
                int statusCode = (int)response.Status;
                if (statusCode >= 400)
                {
                    return new QuantizationApiResult(-1, StringTable.Get(57516) + statusCode.ToString());
                }
                string resultString = response.Content;
                // The -1 status check above runs first, so ParseContent only sees bodies from
                // replies with a status below 400.
                return this.ParseContent(resultString);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }
        #endregion

    }
}
