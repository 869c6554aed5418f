/*
 * Sends trading, log-download, file-upload and template-parameter requests to the server at
 * ServerDomain for the current user, and turns each reply into a result object or a byte/string
 * payload. Most methods build a POST Request naming a resource key, add form parameters, attach
 * SessionCookies so the call runs inside the logged-in session, and send it. A status of 400 or
 * above becomes ErrorNo -1, and an empty body becomes an error result. Otherwise the body goes to
 * ParseApiResult, ParseResponse or JsonConvert. The two download methods use WebClient instead,
 * copy the session cookies into a header by hand and report through an out errorNo. Exceptions
 * raised inside every method are caught and returned as results rather than thrown, and UserId
 * travels as tenantcode where a method sends it.
 */
using TORREBEX.Log;
using Newtonsoft.Json;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using Bribebex.PTrade.Quantization.Models;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    public partial class QuantizationHttpRequestApiV2 : IHttpRequestApi
    {
        #region ************************** 三. Http交易调用接口 **************************
        #region 交易类请求
        /// <summary>
        /// NoInlining stops the JIT from inlining this method, so it keeps its own stack frame;
        /// every public method in this part carries the same attribute. The method asks for the
        /// trading units of one business type and deserializes the body directly rather than going
        /// through ParseApiResult.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<QuantizationTradeUnitListInfo> QueryTradeUnit(string businessType)
        {
            try
            {
                // ErrorNo starts at -1024 so that the empty-body path below can return this object
                // as is, with ErrorNo -1024, a null Result and no ErrorInfo.
                QuantizationApiResult<QuantizationTradeUnitListInfo> result = new QuantizationApiResult<QuantizationTradeUnitListInfo>();
                result.ErrorNo = -1024;

                var request = new Request
                {
                    Domain = this.ServerDomain,
                    Resource = "HttpUrl_ApiQueryTradeUnit",
                    Method = Method.POST
                };

                request.AddParameters("businesstype", businessType);
                // The shared session cookies must be set before GetResponse; without them the
                // server sees an anonymous call.
                request.CookieContainer = SessionCookies;

                var response = request.GetResponse();
                // The status enum is cast to its numeric HTTP code. For example, 404 gives errorNo
                // 404, which is at least 400, so the caller gets ErrorNo -1 with a message ending
                // in 404; 200 or 302 fall through to the body checks.
                int errorNo = (int)response.Status;
                if (errorNo >= 400)
                {
                    return new QuantizationApiResult<QuantizationTradeUnitListInfo>(-1, "请求失败,错误码：" + errorNo.ToString());
                }
                string resultString = response.Content;
                if (string.IsNullOrEmpty(resultString))
                {
                    return result;
                }
                // ErrorNo is set to 0 before deserializing, but if DeserializeObject throws on
                // malformed JSON, the catch returns a fresh object with -1024 instead. A body of
                // the JSON literal null deserializes to a null Result while ErrorNo stays 0, so
                // callers should check Result as well.
                result.ErrorNo = 0;
                result.Result = JsonConvert.DeserializeObject<QuantizationTradeUnitListInfo>(resultString);
                return result;
            }
            catch (Exception ex)
            {
                // The catch builds a new result object instead of reusing the one above, so any
                // ErrorNo already set to 0 is discarded.
                return new QuantizationApiResult<QuantizationTradeUnitListInfo>() { ErrorNo = -1024, ErrorInfo = ex.Message };
            }
        }
        /// <summary>
        /// Cancels one order identified by trade id and order number. Unlike QueryTradeUnit, it
        /// hands a non-empty body to ParseApiResult, and an empty body is an error with ErrorNo -1
        /// rather than a silent -1024.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult CancelTradeEntrust(string tradeId, string entrustNo, string businessType, string exchangeType = null)
        {
            try
            {
                var request = new Request
                {
                    Domain = this.ServerDomain,
                    Resource = "HttpUrl_ApiCancelTradeEntrust",
                    Method = Method.POST
                };
                request.AddParameters("tradeid", tradeId);
                request.AddParameters("entrustno", entrustNo);
                request.AddParameters("businesstype", businessType);
                // exchangeType is optional. When it is null, the parameter is left out of the
                // request entirely instead of being sent empty.
                if (exchangeType != null)
                {
                    request.AddParameters("exchangeType", exchangeType);
                }


                request.CookieContainer = SessionCookies;

                var response = request.GetResponse();
                int errorNo = (int)response.Status;
                if (errorNo >= 400)
                {
                    return new QuantizationApiResult(-1, "请求失败,错误码：" + errorNo.ToString());
                }
                string resultString = response.Content;
                if (string.IsNullOrEmpty(resultString))
                {
                    // This empty-body check returns -1, the same code as an HTTP failure, so only
                    // ErrorInfo tells the two cases apart.
                    return new QuantizationApiResult(-1, "请求失败,返回结果为空");
                }
                return this.ParseApiResult(resultString);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }
        #endregion

        #region 日志下载
        /// <summary>
        /// Returns the raw bytes of a trade log for one trade and date. errorNo is the only way to
        /// tell real log data (0) from an error message (-1), because both come back as byte
        /// arrays.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] QueryHistoryTradeLog(string tradeId, string queryDate, out int errorNo)
        {
            try
            {
                string requestUrl = string.Format("HttpUrl_ApiQueryHistoryTradeLog", this.ServerDomain.TrimEnd(new char[] { '/' }), "HttpUrl_ApiDownLoadTradeLog");
                // The using block disposes the WebClient after the single call, on both the
                // success and the exception path.
                using (WebClient wc = new WebClient())
                {
                // WebClient has no CookieContainer, so the session cookies are flattened into a
                // Cookie header. Two cookies a=1 and b=2 become "a=1;b=2".
                List<Cookie> cookies = GetAllCookies(SessionCookies);
                wc.Headers.Add(HttpRequestHeader.Cookie, string.Join(";", from c in cookies select c.Name + "=" + c.Value));
                // These three fields are sent as the form body: the user id as tenantcode, plus
                // the trade id and query date exactly as the caller formatted them.
                System.Collections.Specialized.NameValueCollection formData = new System.Collections.Specialized.NameValueCollection
                {
                    {
                        "tenantcode",
                        this.UserId
                    },
                    {
                        "tradeid",
                        tradeId
                    },
                    {
                        "querydate",
                        queryDate
                    }
                };
                // UploadValues posts the collection as URL-encoded form data and returns the body
                // bytes. A non-success HTTP status raises a WebException, which ends in the catch
                // below.
                byte[] respData = wc.UploadValues(requestUrl, formData);
                errorNo = 0;
                return respData;
                }
            }
            catch (Exception ex)
            {
                errorNo = -1;
                // On failure, the exception message is encoded with the platform default encoding.
                // Callers must check errorNo = -1 before treating the bytes as a log file.
                return Encoding.Default.GetBytes(ex.Message);
            }
        }
        #endregion

        #region 报告书
        /// <summary>
        /// Uploads one local file under the form key given by key, together with the tenant code.
        /// TimeOut is raised to 30000 for the upload, whereas methods that set no TimeOut keep the
        /// Request default.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult UpLoadStrategyFile(string key, string path)
        {
            try
            {
                // Here the cookies are set in the initializer, while the sibling methods assign
                // them after adding parameters. Either works, as long as they are in place before
                // GetResponse.
                var request = new Request
                {
                    Domain = this.ServerDomain,
                    Resource = "HttpUrl_ApiQuantizationUploadStrategyFile",
                    Method = Method.POST,
                    TimeOut = 30000,
                    CookieContainer = SessionCookies
                };
                request.AddParameters("tenantcode", this.UserId);
                // Any exception while attaching the file at path or sending the request lands in
                // the catch and comes back as ErrorNo -1 with the exception message.
                request.AddFiles(key, path);
                var response = request.GetResponse();
                int errorNo = (int)response.Status;
                if (errorNo >= 400)
                {
                    return new QuantizationApiResult(-1, "请求失败,错误码：" + errorNo.ToString());
                }
                string resultString = response.Content;
                if (string.IsNullOrEmpty(resultString))
                {
                    return new QuantizationApiResult(-1, "请求失败,返回结果为空");
                }
                return this.ParseApiResult(resultString);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }
        #endregion

        #region 算路文件
        /// <summary>
        /// Uploads a file with the same tenant code, timeout and error mapping as
        /// UpLoadStrategyFile, but to a different resource key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult UpLoadSearchFile(string key, string path)
        {
            try
            {
                var request = new Request
                {
                    Domain = this.ServerDomain,
                    Resource = "HttpUrl_ApiQuantizationUploadSearchFile",
                    Method = Method.POST,
                    TimeOut = 30000,
                };
                request.AddParameters("tenantcode", this.UserId);
                request.AddFiles(key, path);
                request.CookieContainer = SessionCookies;

                var response = request.GetResponse();
                int errorNo = (int)response.Status;
                if (errorNo >= 400)
                {
                    return new QuantizationApiResult(-1, "请求失败,错误码：" + errorNo.ToString());
                }
                string resultString = response.Content;
                if (string.IsNullOrEmpty(resultString))
                {
                    return new QuantizationApiResult(-1, "请求失败,返回结果为空");
                }
                return this.ParseApiResult(resultString);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }



        /// <summary>
        /// Sends no file, only the tenant code and a fixed state of "2", and parses a non-empty
        /// body into a typed UpLoadStrategySettingInfo through the generic ParseApiResult.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<UpLoadStrategySettingInfo> GetUpLoadStrategySetting()
        {
            try
            {
                var request = new Request
                {
                    Domain = this.ServerDomain,
                    Resource = "HttpUrl_ApiQuantizationUploadSearchFile",
                    Method = Method.POST,
                    TimeOut = 30000,
                };
                request.AddParameters("tenantcode", this.UserId);
                // The value "2" is sent as a literal string. Changing it changes what the server
                // is asked for, not anything checked on this side.
                request.AddParameters("state", "2");
                request.CookieContainer = SessionCookies;

                var response = request.GetResponse();
                int errorNo = (int)response.Status;
                if (errorNo >= 400)
                {
                    return new QuantizationApiResult<UpLoadStrategySettingInfo>(-1, "请求失败,错误码：" + errorNo.ToString());
                }
                string resultString = response.Content;
                if (string.IsNullOrEmpty(resultString))
                {
                    return new QuantizationApiResult<UpLoadStrategySettingInfo>(-1, "请求失败,返回结果为空");
                }
                return this.ParseApiResult<UpLoadStrategySettingInfo>(resultString);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<UpLoadStrategySettingInfo>(-1, ex.Message);
            }
        }


        /// <summary>
        /// Fetches the client configuration with no parameters other than the session cookies.
        /// Status and empty-body handling are left to ParseResponse, so this method only adds the
        /// -1024 mapping for exceptions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult<ClientConfigInfo> GetClientConfig()
        {
            try
            {
                var request = new Request
                {
                    Domain = this.ServerDomain,
                    Resource = "HttpUrl_ApiQueryClientConfig",
                    Method = Method.POST,
                    TimeOut = 30000,
                    CookieContainer = SessionCookies
                };

                var response = request.GetResponse();
                return this.ParseResponse<ClientConfigInfo>(response);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<ClientConfigInfo>(-1024, ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string DownLoadStrategyConfigFile(string type, string fileName, out int errorNo)
        {
            try
            {
                // All parts go into the query string. type and fileName are URL-encoded so that
                // '&', '=', '#' or spaces stay inside their values.
                string requestUrl = string.Format("{0}{1}?tenantcode={2}&type={3}&filename={4}", new object[]
                {
                    this.ServerDomain.TrimEnd(new char[]
                    {
                        '/'
                    }),
                    "HttpUrl_ApiQuantizationDownloadStrategyConfigFile",
                    this.UserId,
                    Uri.EscapeDataString(type),
                    Uri.EscapeDataString(fileName)
                });
                // This download uses WebClient rather than Request, so the cookies go into a
                // header here in the same way as in QueryHistoryTradeLog.
                using (WebClient wc = new WebClient())
                {
                List<Cookie> cookies = GetAllCookies(SessionCookies);
                wc.Headers.Add(HttpRequestHeader.Cookie, string.Join(";", from c in cookies select c.Name + "=" + c.Value));
                // DownloadData issues a GET. As with UploadValues, a non-success status throws and
                // ends in the catch.
                byte[] respData = wc.DownloadData(requestUrl);
                errorNo = 0;
                // The body is decoded as UTF-8. Returning file text and returning an error message
                // share this string, so errorNo must be checked first.
                return Encoding.UTF8.GetString(respData);
                }
            }
            catch (Exception ex)
            {
                // errorNo is -1 and the returned string is the exception message, not file
                // content.
                errorNo = -1;
                return ex.Message;
            }
        }


        /// <summary>
        /// Uploads a file under key without a tenantcode parameter, so the user is known to the
        /// server only through the session cookies.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult UpLoadStrategyConfigFile(string key, string path)
        {
            try
            {
                var request = new Request
                {
                    Domain = this.ServerDomain,
                    Resource = "HttpUrl_ApiQuantizationUploadStrategyCodeFile",
                    Method = Method.POST,
                    TimeOut = 30000,
                };
                request.AddFiles(key, path);
                request.CookieContainer = SessionCookies;


                var response = request.GetResponse();
                int errorNo = (int)response.Status;
                if (errorNo >= 400)
                {
                    return new QuantizationApiResult(-1, "请求失败,错误码：" + errorNo.ToString());
                }
                string resultString = response.Content;
                if (string.IsNullOrEmpty(resultString))
                {
                    return new QuantizationApiResult(-1, "请求失败,返回结果为空");
                }
                return this.ParseApiResult(resultString);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }

        /// <summary>
        /// Uploads a trade configuration file in the same way as UpLoadStrategyConfigFile: no
        /// tenant code, timeout 30000, and ParseApiResult on a non-empty body.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult UpLoadTradeConfigFile(string key, string path)
        {
            try
            {
                var request = new Request
                {
                    Domain = this.ServerDomain,
                    Resource = "HttpUrl_ApiQuantizationUploadTradeConfigFile",
                    Method = Method.POST,
                    TimeOut = 30000,
                };
                request.AddFiles(key, path);
                request.CookieContainer = SessionCookies;

                var response = request.GetResponse();
                int errorNo = (int)response.Status;
                if (errorNo >= 400)
                {
                    return new QuantizationApiResult(-1, "请求失败,错误码：" + errorNo.ToString());
                }
                string resultString = response.Content;
                if (string.IsNullOrEmpty(resultString))
                {
                    return new QuantizationApiResult(-1, "请求失败,返回结果为空");
                }
                return this.ParseApiResult(resultString);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }



        /// <summary>
        /// Adds one set of template parameters of adtype MA for a stock. levelType sets how many
        /// price levels are sent, as numbers, and how many entries are read from each array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult MATemplateParamsAdd(string type, int levelType, string tradeOb, string stockCode, string stockName, string[] triPriceGapArray, string[] prePriceArray, string overflowPrice, string nowTime)
        {
            try
            {
                var request = new Request
                {
                    Domain = this.ServerDomain,
                    Resource = "HttpUrl_AdditionalParam",
                    Method = Method.POST,
                };
                request.AddParameters("tenantcode", this.UserId);
                request.AddParameters("type", type);
                request.AddParameters("adtype", "MA");
                // numbers carries levelType as text, so the server learns how many numbered
                // pricegap/pricemax pairs follow.
                request.AddParameters("numbers", levelType.ToString());
                request.AddParameters("tradeob", tradeOb);
                request.AddParameters("stkcode", stockCode);
                request.AddParameters("stkname", stockName);
                request.AddParameters("overflowprice", overflowPrice);
                request.AddParameters("nowTime", nowTime);
                // Levels are numbered from 1, while the arrays are indexed from 0. With levelType
                // 3, the code sends pricegap1..pricegap3 from triPriceGapArray[0..2] and
                // pricemax1..pricemax3 from prePriceArray[0..2]. Both arrays must hold at least
                // levelType entries; a shorter or null array throws, and the catch returns ErrorNo
                // -1024. A levelType of 0 or less sends no pairs.
                for (int i = 1; i <= levelType; i++)
                {
                    request.AddParameters("pricegap" + i.ToString(), triPriceGapArray[i - 1]);
                    request.AddParameters("pricemax" + i.ToString(), prePriceArray[i - 1]);
                }
                request.CookieContainer = SessionCookies;
                var response = request.GetResponse();
                int errorNo = (int)response.Status;
                if (errorNo >= 400)
                {
                    return new QuantizationApiResult(-1, "请求失败,错误码：" + errorNo.ToString());
                }
                string resultString = response.Content;
                if (string.IsNullOrEmpty(resultString))
                {
                    // The template methods from here on use -1024 for an empty body and for
                    // exceptions, but keep -1 for HTTP failures.
                    return new QuantizationApiResult(-1024, "请求失败,返回结果为空");
                }
                return this.ParseApiResult(resultString);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }
        /// <summary>
        /// Posts to the same additional-parameter resource as MATemplateParamsAdd, reusing its
        /// numbers, pricegap and pricemax keys to carry different values. The server can only tell
        /// the two apart by which fields arrive.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult MATemplateModuleAdd(string type, int positionRatio, int limitDifCount, int maxCount, string ids = "[]")
        {
            try
            {
                var request = new Request
                {
                    Domain = this.ServerDomain,
                    Resource = "HttpUrl_AdditionalParam",
                    Method = Method.POST,
                };
                request.AddParameters("tenantcode", this.UserId);
                request.AddParameters("type", type);
                request.AddParameters("adtype", "MA");
                // positionRatio, limitDifCount and maxCount are sent as numbers, pricegap and
                // pricemax respectively, formatted with int.ToString.
                request.AddParameters("numbers", positionRatio.ToString());
                request.AddParameters("pricegap", limitDifCount.ToString());
                request.AddParameters("pricemax", maxCount.ToString());
                // ids defaults to the text "[]" and is sent verbatim, so callers pass any id list
                // already in that bracketed form.
                request.AddParameters("ids", ids);
                request.CookieContainer = SessionCookies;
                var response = request.GetResponse();
                int errorNo = (int)response.Status;
                if (errorNo >= 400)
                {
                    return new QuantizationApiResult(-1, "请求失败,错误码：" + errorNo.ToString());
                }

                string resultString = response.Content;
                if (string.IsNullOrEmpty(resultString))
                {
                    return new QuantizationApiResult(-1024, "请求失败,返回结果为空");
                }
                return this.ParseApiResult(resultString);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }


        }
        /// <summary>
        /// Sends a sell template for one stock to the shared additional-parameter resource as two
        /// groups of fields, a gain group and a loss group. Every value is passed through as the
        /// caller's string, with no parsing or range check here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult MASELLTemplateParamsAdd(string type, string stockCode, string gainRateByLow, string gainRateByCost, string gainRateByMean, string premiumPriceMean, string gainAmountRate, string gainOrderType, string gainPremiumPrice, string lossRateByLow, string lossRateByCost, string lossRateByMean, string lossAmountRate, string lossOrderType, string lossPremiumPrice)
        {
            try
            {
                var request = new Request
                {
                    Domain = this.ServerDomain,
                    Resource = "HttpUrl_AdditionalParam",
                    Method = Method.POST,
                };
                request.AddParameters("tenantcode", this.UserId);
                request.AddParameters("type", type);
                request.AddParameters("adtype", "MA");

                // The stock code goes under stkcode here, while JHJJSELLTemplateParamsAdd uses
                // stockcode. The key must match what the server expects for each template.
                request.AddParameters("stkcode", stockCode);

                // trppricebase is always the literal "3", whatever the caller passes.
                request.AddParameters("trppricebase", "3");


                // Gain-side fields: rates against low, cost and mean, the premium price for the
                // mean, the amount rate, the order type and the premium price.
                request.AddParameters("gainratelow", gainRateByLow);
                request.AddParameters("gainratecost", gainRateByCost);
                request.AddParameters("gainratemean", gainRateByMean);
                request.AddParameters("trppricemean", premiumPriceMean);
                request.AddParameters("gainamounbyrate", gainAmountRate);
                request.AddParameters("gainordertype", gainOrderType);
                request.AddParameters("gainptrprice", gainPremiumPrice);


                // Loss-side fields follow the gain side's key pattern with a loss prefix.
                request.AddParameters("lossratelow", lossRateByLow);
                request.AddParameters("lossratecost", lossRateByCost);
                request.AddParameters("lossamounbyrate", lossAmountRate);
                request.AddParameters("lossordertype", lossOrderType);
                request.AddParameters("lossptrprice", lossPremiumPrice);

                request.CookieContainer = SessionCookies;
                var response = request.GetResponse();
                int errorNo = (int)response.Status;
                if (errorNo >= 400)
                {
                    return new QuantizationApiResult(-1, "请求失败,错误码：" + errorNo.ToString());
                }
                string resultString = response.Content;
                if (string.IsNullOrEmpty(resultString))
                {
                    return new QuantizationApiResult(-1024, "请求失败,返回结果为空");
                }
                return this.ParseApiResult(resultString);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }
        /// <summary>
        /// Sends another sell template to the same resource and adtype MA, with a fixed
        /// trppricebase of "3" and keys that differ from MASELLTemplateParamsAdd.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult JHJJSELLTemplateParamsAdd(string type, string stockCode, string ThreeValueRate, string ThreeValuePrice, string amTime, string pmTime, string SellRate)
        {
            try
            {
                var request = new Request
                {
                    Domain = this.ServerDomain,
                    Resource = "HttpUrl_AdditionalParam",
                    Method = Method.POST,
                };
                request.AddParameters("tenantcode", this.UserId);
                request.AddParameters("type", type);
                request.AddParameters("adtype", "MA");

                request.AddParameters("stockcode", stockCode);

                request.AddParameters("trppricebase", "3");
                request.AddParameters("ThreeValueRate", ThreeValueRate);
                // Parameter names do not match keys one to one. ThreeValuePrice is sent as
                // buyPrice, amTime and pmTime as amTimeQuan and pmTimeQuan, and SellRate as
                // gainptrprice.
                request.AddParameters("buyPrice", ThreeValuePrice);
                request.AddParameters("amTimeQuan", amTime);
                request.AddParameters("pmTimeQuan", pmTime);
                request.AddParameters("gainptrprice", SellRate);

                request.CookieContainer = SessionCookies;
                var response = request.GetResponse();
                int errorNo = (int)response.Status;
                if (errorNo >= 400)
                {
                    return new QuantizationApiResult(-1, "请求失败,错误码：" + errorNo.ToString());
                }
                string resultString = response.Content;
                if (string.IsNullOrEmpty(resultString))
                {
                    return new QuantizationApiResult(-1024, "请求失败,返回结果为空");
                }
                return this.ParseApiResult(resultString);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }
        /// <summary>
        /// Deletes template parameters through a separate delete resource. id is sent unchanged as
        /// ids, so whether one id or a bracketed list is removed depends on what the caller passes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResult MATemplateParamsDelete(string type, string id)
        {
            try
            {
                var request = new Request
                {
                    Domain = this.ServerDomain,
                    Resource = "HttpUrl_DeleteAdditionalParam",
                    Method = Method.POST,
                };
                request.AddParameters("tenantcode", this.UserId);
                request.AddParameters("type", type);
                request.AddParameters("ids", id);
                request.CookieContainer = SessionCookies;


                var response = request.GetResponse();
                int errorNo = (int)response.Status;
                if (errorNo >= 400)
                {
                    return new QuantizationApiResult(-1, "请求失败,错误码：" + errorNo.ToString());
                }

                string resultString = response.Content;
                if (string.IsNullOrEmpty(resultString))
                {
                    return new QuantizationApiResult(-1024, "请求失败,返回结果为空");
                }
                return this.ParseApiResult(resultString);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }
        #endregion
        #endregion
    }
}
