/*
 * Sends requests to a quantization trading server for login, funds, positions, quick orders,
 * server time, environment checks, and factor, template and file queries and saves. Each method
 * builds a Request against ServerDomain with a resource path and named parameters, and gives it
 * the shared SessionCookies container. It then turns the HTTP status, an empty body, the JSON
 * error fields or any exception into a QuantizationApiResult (or null or false) instead of
 * throwing. Factor and file calls also identify the user by sending UserId as
 * "atsOrder/userToken". A successful position query is kept in AccountHoldResult so later callers
 * can reuse it without another round trip.
 */
namespace Bribebex.PTrade.Quantization.HttpRequest
{
    using System;
    using System.Net;
    using Bribebex.PTrade.Quantization.Models;
    using System.Collections.Generic;
    using System.Text;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using DevExpress.Xpf.Grid;
    using System.Windows.Controls;
    using Bribebex.WPF.Core;
    using Bribebex.WPF.Core.Converters;
    using System.Web;
    using System.Windows;
    using Bribebex.PBOXFAST.Infrastructure;
    using System.Security.Cryptography;
    using Microsoft.Win32;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// 量化API客户端
    /// </summary>
    public partial class QuantizationHttpRequestApiV2 : IHttpRequestApi
    {
        /// <summary>
        /// 登录
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult OtherLogin(string username, string password, string businessType, string isSignAppropriateness)
        {
            // Every failure path returns a result rather than throwing: an HTTP status of 400 or
            // more gives -1, an empty body or any exception gives -1024, and a body goes to
            // ParseApiResult.
            try
            {
                Request request = new Request { Domain = this.ServerDomain, Resource = "tung.web/Login/Login", Method = Method.POST };
                request.AddParameters("account", username);
                request.AddParameters("password", password);
                // isSignAppropriateness is always sent, even when null or empty; only businessType
                // is optional.
                request.AddParameters("isSignAppropriateness", isSignAppropriateness);
                // With a null or empty businessType, no businessType parameter is sent and none of
                // the extra app fields below are added.
                if (!string.IsNullOrEmpty(businessType))
                {
                    request.AddParameters("businessType", businessType);
                    if (businessType == BusinessTypeEnum.FUTU_NATIVE_AUTH)
                    {
                        // The global object is fetched from IoC and cast to Global to reach
                        // FutuUser. When FutuUser is null, the login goes out with businessType
                        // alone and none of the five app fields.
                        var global = (Global)IoC.Get<TradeApi.IGlobal>(null);
                        if (global.FutuUser != null)
                        {
                            var futu = global.FutuUser;
                            request.AddParameters("appSysInfo", futu.AppSysInfo);
                            request.AddParameters("appSysInfoIntegrity", futu.AppSysInfoIntegrity);
                            // AppAbnormalType is the only field that is not already a string, so
                            // it is converted with ToString before it is added.
                            request.AddParameters("appAbnormalType", futu.AppAbnormalType.ToString());
                            request.AddParameters("appId", futu.AppId);
                            request.AddParameters("futureCounterType", futu.FutureCounterType);
                        }
                    }
                }

                // Attaching the shared container keeps this login in the same cookie session as
                // every later call on this client.
                request.CookieContainer = SessionCookies;

                Response response = request.GetResponse();

                // 返回异常状态
                if ((int)response.Status >= 400)
                {
                    // A 405 status is treated as a cue to retry through LoginRZRQ with the same
                    // username, password and isSignAppropriateness. businessType and the app
                    // fields are not passed on. Whatever LoginRZRQ returns is returned as is.
                    if ((int)response.Status == 405)
                    {
                        return LoginRZRQ(username, password, isSignAppropriateness);
                    }
                    // The localized prefix is joined to the numeric status, so a 404 response
                    // yields that prefix followed by "404" with code -1.
                    return new QuantizationApiResult(-1, Languages.ResManager.GetString("HttpRequest_Error") + (int)response.Status);
                }

                string content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResult(-1024, Languages.ResManager.GetString("HttpRequest_Result_Is_Null"));
                }
                else
                {
                    return ParseApiResult(content);
                }
            }
            catch (Exception e)
            {
                return new QuantizationApiResult(-1024, e.Message);
            }
        }

        /// <summary>
        /// 查询资金
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<TemplateAccountFundInfo> TemplateQueryAccountFund()
        {
            // Same status, empty-body and exception handling as the login call, except that the
            // body is read here by hand instead of going to ParseApiResult.
            try
            {
                Request request = new Request { Domain = this.ServerDomain, Resource = "TempPortManageServlet", Method = Method.POST };
                request.AddParameters("type", "CashQry");
                request.CookieContainer = SessionCookies;

                Response response = request.GetResponse();

                // 返回异常状态
                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult<TemplateAccountFundInfo>(-1, Languages.ResManager.GetString("HttpRequest_Error") + (int)response.Status);
                }

                string content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResult<TemplateAccountFundInfo>(-1024, Languages.ResManager.GetString("HttpRequest_Result_Is_Null"));
                }
                else
                {
                    QuantizationApiResult<TemplateAccountFundInfo> apiResult = new QuantizationApiResult<TemplateAccountFundInfo>();
                    JObject jo = JObject.Parse(content);
                    // error_no and error_info are read before anything else. A body that is not
                    // JSON, or that lacks these fields, ends in the catch with code -1024.
                    apiResult.ErrorNo = jo.GetValue("error_no").Value<int>();
                    apiResult.ErrorInfo = jo.GetValue("error_info").Value<string>();

                    // On a nonzero error_no the result carries only the server's code and message,
                    // and Result stays null.
                    if (apiResult.ErrorNo != 0)
                    {
                        return apiResult;
                    }

                    apiResult.Result = new TemplateAccountFundInfo();
                    // enable_balance and total_asset are read as nullable doubles, so a JSON null
                    // comes through as null rather than zero.
                    apiResult.Result.enable_balance = jo.GetValue("enable_balance").Value<double?>();
                    apiResult.Result.total_asset = jo.GetValue("total_asset").Value<double?>();

                    return apiResult;
                }
            }
            catch (Exception e)
            {
                return new QuantizationApiResult<TemplateAccountFundInfo>(-1024, e.Message);
            }
        }

        /// <summary>
        /// 查询持仓
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<TemplateAccountHoldInfos> TemplateQueryAccountHold(bool bQuery=true)
        {
            // When bQuery is false and an earlier query succeeded, the cached result is returned
            // with no network call. The default, true, always queries the server and refreshes the
            // cache on success.
            if (!bQuery&&AccountHoldResult!=null)
            {
                return AccountHoldResult;
            }

            try
            {
                Request request = new Request { Domain = this.ServerDomain, Resource = "TempPortManageServlet", Method = Method.POST };
                request.AddParameters("type", "PositionQry");
                request.CookieContainer = SessionCookies;

                Response response = request.GetResponse();
                // 返回异常状态
                if ((int)response.Status >= 400)
                {
                    // Failed queries return fresh results and never overwrite AccountHoldResult,
                    // so the cache only ever holds the last successful position list.
                    return new QuantizationApiResult<TemplateAccountHoldInfos>(-1, Languages.ResManager.GetString("HttpRequest_Error") + (int)response.Status);
                }

                string content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResult<TemplateAccountHoldInfos>(-1024, Languages.ResManager.GetString("HttpRequest_Result_Is_Null"));
                }
                else
                {

                    QuantizationApiResult<TemplateAccountHoldInfos> apiResult = new QuantizationApiResult<TemplateAccountHoldInfos>();
                    JObject jo = JObject.Parse(content);
                    apiResult.ErrorNo = jo.GetValue("error_no").Value<int>();
                    apiResult.ErrorInfo = jo.GetValue("error_info").Value<string>();

                    if (apiResult.ErrorNo != 0)
                    {
                        return apiResult;
                    }

                    // The method expects a "result" field holding the position array. When it is
                    // absent, the ToString call fails and the catch returns -1024.
                    string strList = jo.GetValue("result").ToString();

                    // The bare array is wrapped so it can be deserialized into
                    // TemplateAccountHoldInfos through its List member. For example, [{...},{...}]
                    // becomes {"List":[{...},{...}]}.
                    strList = "{\"List\":" + strList + "}";
                    apiResult.Result = JsonConvert.DeserializeObject<TemplateAccountHoldInfos>(strList);

                    // The cache is stored only after deserialization succeeds, so a parse failure
                    // leaves the previous cached value in place.
                    AccountHoldResult = apiResult;

                    return apiResult;
                }
            }
            catch (Exception e)
            {
                return new QuantizationApiResult<TemplateAccountHoldInfos>(-1024, e.Message);
            }
        }

        /// <summary>
        /// 快捷买卖委托接口
        /// </summary>
        /// <param name="type"></param>
        /// <param name="stockCode"></param>
        /// <param name="price"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult QuickTradeEntrust(string type, string stockCode, string price, string amount)
        {
            // Unlike most other calls here, every failure (HTTP status, empty body or exception)
            // returns code -1, and none returns -1024.
            try
            {
                Request request = new Request { Domain = this.ServerDomain, Resource = "TempQuickOrderServlet", Method = Method.POST };
                // type, stock_code, price and amount are passed through as the caller's strings,
                // with no parsing or checks on this side.
                request.AddParameters("type", type);
                request.AddParameters("stock_code", stockCode);
                request.AddParameters("price", price);
                request.AddParameters("amount", amount);
                request.CookieContainer = SessionCookies;

                Response response = request.GetResponse();

                // 返回异常状态
                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult(-1, Languages.ResManager.GetString("HttpRequest_Error") + (int)response.Status);
                }

                string content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResult(-1, Languages.ResManager.GetString("HttpRequest_Result_Is_Null"));
                }
                else
                {
                    return ParseApiResult(content);
                }
            }
            catch (Exception e)
            {
                return new QuantizationApiResult(-1, e.Message);
            }
        }

        /// <summary>
        /// 获取交易环境当前服务器时间
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetQuantizationServerTime()
        {
            // Returns the server's svrTime value as a string, or null for any failure. Callers
            // cannot tell an HTTP error from an empty body, bad JSON or a missing field.
            try
            {
                Request request = new Request { Domain = this.ServerDomain, Resource = "web/TradingDateServlet", Method = Method.POST };
                request.CookieContainer = SessionCookies;

                Response response = request.GetResponse();

                // 返回异常状态
                if ((int)response.Status >= 400)
                {
                    return null;
                }

                string content = response.Content;

                if (content == null || content == "")
                {
                    return null;
                }
                else
                {
                    // If the body parses but has no svrTime field, the Value call fails and the
                    // catch returns null.
                    JObject jo = JObject.Parse(content);
                    return jo.GetValue("svrTime").Value<string>();
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 关闭量化交易环境接口
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult CloseEnvironment()
        {
            // Same status, empty-body and exception handling as the login call; the request
            // carries no parameters beyond the session cookies.
            try
            {
                Request request = new Request { Domain = this.ServerDomain, Resource = "tung.web/Login/closePython", Method = Method.POST };
                request.CookieContainer = SessionCookies;
                Response response = request.GetResponse();

                // 返回异常状态
                if ((int)response.Status >= 400)
                {
                    return new QuantizationApiResult(-1, Languages.ResManager.GetString("HttpRequest_Error") + (int)response.Status);
                }

                string content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResult(-1024, Languages.ResManager.GetString("HttpRequest_Result_Is_Null"));
                }
                else
                {
                    return ParseApiResult(content);
                }
            }
            catch (Exception e)
            {
                return new QuantizationApiResult(-1024, e.Message);
            }
        }

        /// <summary>
        /// 环境连接检查接口
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OpenEnvironment()
        {
            // Reports reachability, not success: any response below 500, including 404 or 403,
            // counts as open. Only a status of 500 or more, or an exception, gives false.
            try
            {
                // The resource path is built from UserId, the same value the factor calls send
                // as atsOrder/userToken.
                Request request = new Request { Domain = this.ServerDomain, Resource = string.Format("{0}/index.php", UserId), Method = Method.GET, CookieContainer = SessionCookies };
                Response response = request.GetResponse();

                // 返回异常状态

                if ((int)response.Status >= 500)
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
        /// 查询量化因子
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<List<ZALBELIXFactorSaveInfo>> ZALBELIXOptionFactorQuery(string type, string module, string qryType = null, string qryType2 = null, IList<KeyValuePair<string, string>> list = null)
        {
            // qryType is sent only when non-null, but qryType2 is never sent to the server. It
            // only selects which property of the returned result object to deserialize.
            try
            {
                Request request = new Request { Domain = this.ServerDomain, Resource = "tung.web/Factor/quantFactor", Method = Method.POST };
                request.AddParameters("atsOrder/userToken", UserId);
                request.AddParameters("type", type);
                request.AddParameters("module", module);
                if (qryType != null)
                {
                    request.AddParameters("qryType", qryType);
                }

                if (list != null)
                {
                    // Extra pairs are appended in list order after the fixed parameters. Nothing
                    // here checks whether a key repeats one already added.
                    foreach (var item in list)
                    {
                        request.AddParameters(item.Key, item.Value);
                    }
                }
                request.CookieContainer = SessionCookies;

                Response response = request.GetResponse();

                // 返回异常状态
                if ((int)response.Status >= 400)
                {
                    // HTTP failures return -1 and an empty body returns -1024, in line with the
                    // other query methods.
                    return new QuantizationApiResult<List<ZALBELIXFactorSaveInfo>>(-1, Languages.ResManager.GetString("HttpRequest_Error") + (int)response.Status);
                }

                string content = response.Content;

                if (content == null || content == "")
                {
                    return new QuantizationApiResult<List<ZALBELIXFactorSaveInfo>>(-1024, Languages.ResManager.GetString("HttpRequest_Result_Is_Null"));
                }
                else
                {

                    QuantizationApiResult<List<ZALBELIXFactorSaveInfo>> apiResult = new QuantizationApiResult<List<ZALBELIXFactorSaveInfo>>();
                    JObject jo = JObject.Parse(content);
                    apiResult.ErrorNo = jo.GetValue("error_no").Value<int>();
                    apiResult.ErrorInfo = jo.GetValue("error_info").Value<string>();

                    // A nonzero error_no returns the server's code and message with a null Result.
                    if (apiResult.ErrorNo != 0)
                    {
                        return apiResult;
                    }

                    // A missing "result" field yields null here instead of failing, and the call
                    // then succeeds with a null Result.
                    string strList = (jo.GetValue("result"))?.ToString();

                    if (!string.IsNullOrEmpty(strList))
                    {
                        // The result text must itself be a JSON object; an array or a plain value
                        // fails here and drops into the catch.
                        var jObj = JObject.Parse(strList);
                        // Result is filled only when qryType2 names a property in that object. For
                        // example, with result {"a":[...],"b":[...]} and qryType2 "b", the list
                        // under "b" is deserialized. With qryType2 null or unmatched, Result stays
                        // null while ErrorNo is 0.
                        if (qryType2 != null)
                        {
                            var tmpList = (jObj.GetValue(qryType2))?.ToString();
                            if (tmpList != null)
                            {
                                apiResult.Result = JsonConvert.DeserializeObject<List<ZALBELIXFactorSaveInfo>>(tmpList);
                            }
                        }
                    }

                    return apiResult;
                }
            }
            catch 
            {
                // Any exception, from the network or from JSON parsing, is reported with the same
                // fixed message saying the Python environment is not running. The exception's own
                // message is not passed on.
                return new QuantizationApiResult<List<ZALBELIXFactorSaveInfo>>(-1024, "当前Python环境没有开启，请检查！！！！");
            }
        }

        /// <summary>
        /// Sends the same fixed quantFactor parameters as the factor query, with qryType always
        /// included. Checking the status and reading the body are both left to ParseContentResult,
        /// which returns the typed stock-pool result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<ZALBELIXTradeStockPoolInfo> ZALBELIXTemplateParamsQuery(string strType, string strModule, string strQryType)
        {
            try
            {
                Request request = new Request { Domain = this.ServerDomain, Resource = "tung.web/Factor/quantFactor", Method = Method.POST };
                request.AddParameters("atsOrder/userToken", UserId);
                request.AddParameters("type", strType);
                request.AddParameters("module", strModule);
                request.AddParameters("qryType", strQryType);

                request.CookieContainer = SessionCookies;

                Response response = request.GetResponse();

                // 返回异常状态
                return this.ParseContentResult<ZALBELIXTradeStockPoolInfo>(response);
            }
            catch (Exception e)
            {
                // Exceptions thrown while building or sending the request, or inside
                // ParseContentResult, return -1024 with the exception text.
                return new QuantizationApiResult<ZALBELIXTradeStockPoolInfo>(-1024, e.Message);
            }
        }

        /// <summary>
        /// Same request shape as ZALBELIXTemplateParamsQuery; only the result type differs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<ZALBELIXMarketRiskParamInfo> ZALBELIXMarketRiskQuery(string strType, string strModule, string strQryType)
        {
            try
            {
                Request request = new Request { Domain = this.ServerDomain, Resource = "tung.web/Factor/quantFactor", Method = Method.POST };
                request.AddParameters("atsOrder/userToken", UserId);
                request.AddParameters("type", strType);
                request.AddParameters("module", strModule);
                request.AddParameters("qryType", strQryType);

                request.CookieContainer = SessionCookies;

                Response response = request.GetResponse();

                // 返回异常状态
                return this.ParseContentResult<ZALBELIXMarketRiskParamInfo>(response);
            }
            catch (Exception e)
            {
                return new QuantizationApiResult<ZALBELIXMarketRiskParamInfo>(-1024, e.Message);
            }
        }

        /// <summary>
        /// Posts to addFactor. The name of the payload parameter is chosen by the caller, so the
        /// same method can send any single named JSON value next to the type and module fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult ZALBELIXTemplateParamsAdd(string strType, string strModule, string strJsonName, string strJsonValue)
        {
            try
            {
                Request request = new Request { Domain = this.ServerDomain, Resource = "tung.web/Factor/addFactor", Method = Method.POST };
                request.AddParameters("atsOrder/userToken", UserId);
                request.AddParameters("type", strType);
                request.AddParameters("module", strModule);
                // strJsonName and strJsonValue are added unchanged, so the caller must supply a
                // name the server recognises.
                request.AddParameters(strJsonName, strJsonValue);
                request.CookieContainer = SessionCookies;

                Response response = request.GetResponse();

                // 返回异常状态
                return ParseApiResult(response);
            }
            catch (Exception e)
            {
                return new QuantizationApiResult(-1024, e.Message);
            }
        }

        /// <summary>
        /// 查询代码通文件
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<string> CodelessCommonQuery(string strType, string strModule, string strStrategyType, string strFileName)
        {
            // Asks quantFactor for a file named by strategyType and fileName.
            // ParseContentApiResult hands back the response as a string result.
            try
            {
                Request request = new Request { Domain = this.ServerDomain, Resource = "tung.web/Factor/quantFactor", Method = Method.POST };
                request.AddParameters("atsOrder/userToken", UserId);
                request.AddParameters("type", strType);
                request.AddParameters("module", strModule);
                request.AddParameters("strategyType", strStrategyType);
                request.AddParameters("fileName", strFileName);
                request.CookieContainer = SessionCookies;

                Response response = request.GetResponse();

                // 返回异常状态
                return ParseContentApiResult(response);
            }
            catch (Exception e)
            {
                // Exceptions return -1024 with the exception message and a null string Result.
                return new QuantizationApiResult<string>(-1024, e.Message);
            }
        }

        /// <summary>
        /// 修改代码通文件
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult CodelessCommonModify(string strType, string strStrategyType, string strFileName, string strFileData)
        {
            // Saves file content through saveFactor. Unlike the query, no module parameter is
            // sent; the file is named only by type, strategyType and fileName.
            try
            {
                Request request = new Request { Domain = this.ServerDomain, Resource = "tung.web/Factor/saveFactor", Method = Method.POST };
                request.AddParameters("atsOrder/userToken", UserId);
                request.AddParameters("type", strType);
                request.AddParameters("strategyType", strStrategyType);
                request.AddParameters("fileName", strFileName);
                // fileData carries the whole file body as one parameter value.
                request.AddParameters("fileData", strFileData);
                request.CookieContainer = SessionCookies;

                Response response = request.GetResponse();

                // 返回异常状态
                return ParseApiResult(response);
            }
            catch (Exception e)
            {
                return new QuantizationApiResult(-1024, e.Message);
            }
        }

        /// <summary>
        /// 查询WQuant文件
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<string> WQuantQuery(string strModule, string strFileName, string strID = null)
        {
            // The type is always "WQuant" and the strategyType is always "//preset", so callers
            // choose only the module, the file name and an optional id.
            try
            {
                Request request = new Request { Domain = this.ServerDomain, Resource = "tung.web/Factor/quantFactor", Method = Method.POST };
                request.AddParameters("atsOrder/userToken", UserId);
                request.AddParameters("type", "WQuant");
                request.AddParameters("module", strModule);
                request.AddParameters("strategyType", "//preset");
                request.AddParameters("fileName", strFileName);

                // A null or empty strID sends no id parameter at all.
                if (!string.IsNullOrEmpty(strID))
                {
                    // The module is compared exactly and case-sensitively. Only "Position" sends
                    // the id as signal_id; any other module, including "position", sends it as
                    // strategy_id.
                    if (strModule == "Position")
                    {
                        request.AddParameters("signal_id", strID);
                    }
                    else
                    {
                        request.AddParameters("strategy_id", strID);
                    }
                }


                request.CookieContainer = SessionCookies;

                Response response = request.GetResponse();

                // 返回异常状态
                return ParseContentApiResult(response);
            }
            catch (Exception e)
            {
                return new QuantizationApiResult<string>(-1024, e.Message);
            }
        }

        /// <summary>
        /// 修改WQuant文件
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult WQuantModify( string strFileName, string strFileData)
        {
            // Mirrors WQuantQuery's fixed type and strategyType but sends no module and no id. The
            // file is named only by fileName, and its whole content goes in fileData.
            try
            {
                Request request = new Request { Domain = this.ServerDomain, Resource = "tung.web/Factor/saveFactor", Method = Method.POST };
                request.AddParameters("atsOrder/userToken", UserId);
                request.AddParameters("type", "WQuant");
                request.AddParameters("strategyType", "//preset");
                request.AddParameters("fileName", strFileName);
                request.AddParameters("fileData", strFileData);
                request.CookieContainer = SessionCookies;

                Response response = request.GetResponse();

                // 返回异常状态
                return ParseApiResult(response);
            }
            catch (Exception e)
            {
                return new QuantizationApiResult(-1024, e.Message);
            }
        }
    }
}
