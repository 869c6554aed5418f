/*
 * Wraps calls to the quantization web server for one user session: downloading trade logs and YAML
 * template files, uploading strategy, search and config files, reading upload and client settings,
 * and adding or deleting MA and sell template parameters. Every method builds its address from the
 * instance's _serverAddress and sends the session cookies held in _cookies, so these must already
 * hold a logged-in session. The two download methods use WebClient, add a hand-built Cookie header
 * and report success through an out errorNo. The other methods go through the Request helper and
 * return a QuantizationApiResult, turning HTTP errors, empty bodies and exceptions into negative
 * codes instead of throwing.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using Bribebex.PTrade.Quantization.Models;
using System.Web;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    public partial class QuantizationHttpRequestApi : IHttpRequestApi
    {
        #region 启动

        /// <summary>
        /// 查询历史交易日志
        /// </summary>
        /// <param name="tradeId">交易ID</param>
        /// <param name="queryDate">查询时间</param>
        /// <param name="errorNo">错误号</param>
        /// <returns>压缩的日志文件二进制数据</returns>
        public byte[] QueryHistoryTradeLog(string tradeId, string queryDate, out int errorNo)
        {
            // Any failure, including a network error or a bad status raised by DownloadData, ends
            // in the catch below, so the method never throws to its caller.
            try
            {
                var strUrl = string.Format("{0}/Api/log.ashx?SessionName={1}&Username={2}&TradeId={3}&Date={4}",
                    this._serverAddress.TrimEnd('/'), "quantizationweb", _userName, tradeId, queryDate);

                // WebClient has no CookieContainer of its own, so the session cookies are copied
                // into the request header by hand below.
                using (var webClient = new WebClient())
                {

                //Cookie
                var cookies = GetCookieList(this._cookies);
                // Cookies are joined as name=value pairs separated by ";", so two cookies a=1 and
                // b=2 give the header "a=1;b=2".
                webClient.Headers.Add(HttpRequestHeader.Cookie, string.Join(";", cookies.Select(c => c.Name + "=" + c.Value)));

                // The body is returned as raw bytes and not decoded, because the log comes back as
                // a compressed file.
                var data = webClient.DownloadData(strUrl);

                // An errorNo of 0 is the only sign that the returned bytes are log data and not an
                // error text.
                errorNo = 0;
                return data;
                }
            }
            catch (Exception ex)
            {
                errorNo = -1;
                // On failure the exception message is returned as bytes in Encoding.Default with
                // errorNo -1, so callers must check errorNo before treating the data as an
                // archive.
                return Encoding.Default.GetBytes(ex.Message);
            }
        }

        /// <summary>
        /// 上传策略文件
        /// </summary>
        /// <param name="key">文件key</param>
        /// <param name="path">文件路径</param>
        /// <returns>
        /// 上传结果
        /// </returns>
        public QuantizationApiResult UpLoadStrategyFile(string key, string path)
        {
            // Uploads one local file as a multipart part named by key and maps the outcome to a
            // QuantizationApiResult; every failure path uses code -1.
            try
            {
                // The 30000 timeout is passed to the Request helper, and the same value is used by
                // every upload and settings call in this class.
                var request = new Request()
                {
                    Domain = this._serverAddress,
                    Resource = "QuantizationWeb/StrategyUpload",
                    Method = Method.POST,
                    TimeOut = 30000
                };
                // The file at path is attached under the form key; a missing or unreadable file
                // surfaces as an exception and comes back as code -1 with its message.
                request.AddFiles(key, path);
                // The shared cookie container carries the session, so the server sees this upload
                // as coming from the logged-in user.
                request.CookieContainer = this._cookies;
                var response = request.GetResponse();

                var httpCode = (int)response.Status;
                // Any status of 400 or above is reported with the number in the message, for
                // example 404 gives code -1 and a text ending in 404; lower codes fall through to
                // the body checks.
                if (httpCode >= 400)
                    return new QuantizationApiResult(-1, "HTTPRequest模块请求页面错误，HTTP状态码：" + httpCode);

                var result = response.Content;
                // A null or empty body is treated as a failure, because there is nothing for
                // ConvertQuantizationApiResult to parse.
                if (result == null || result == "")
                    return new QuantizationApiResult(-1, "HTTPRequest模块返回无效的页面数据");

                // The server's reply text is turned into the result object, so the server decides
                // the final code and message on success.
                return this.ConvertQuantizationApiResult(result);
            }
            catch (Exception ex)
            {
                // Exceptions from building, sending or reading the request become code -1 with the
                // exception message.
                return new QuantizationApiResult(-1, ex.Message);
            }
        }

        /// <summary>
        /// 上传量化寻优文件
        /// </summary>
        /// <param name="key">文件key</param>
        /// <param name="path">文件路径</param>
        /// <returns>
        /// 上传结果
        /// </returns>
        public QuantizationApiResult UpLoadSearchFile(string key, string path)
        {
            // Same flow as UpLoadStrategyFile, but the file goes to the QuantizationUpload
            // resource.
            try
            {
                var request = new Request()
                {
                    Domain = this._serverAddress,
                    Resource = "QuantizationWeb/QuantizationUpload",
                    Method = Method.POST,
                    TimeOut = 30000
                };
                // The file is attached under key exactly as in the strategy upload; only the
                // resource differs.
                request.AddFiles(key, path);
                request.CookieContainer = this._cookies;
                var response = request.GetResponse();

                var httpCode = (int)response.Status;
                if (httpCode >= 400)
                    return new QuantizationApiResult(-1, "HTTPRequest模块请求页面错误，HTTP状态码：" + httpCode);

                var result = response.Content;
                if (result == null || result == "")
                    return new QuantizationApiResult(-1, "HTTPRequest模块返回无效的页面数据");

                return this.ConvertQuantizationApiResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }

        /// <summary>
        /// 获取上传策略设置
        /// </summary>
        /// <returns>上传策略设置信息</returns>
        public QuantizationApiResult<UpLoadStrategySettingInfo> GetUpLoadStrategySetting()
        {
            try
            {
                // Posts to the same resource as UpLoadSearchFile, but with a Function form field
                // instead of a file, so the server answers with settings data rather than storing
                // an upload.
                var request = new Request()
                {
                    Domain = this._serverAddress,
                    Resource = "QuantizationWeb/QuantizationUpload",
                    Method = Method.POST,
                    TimeOut = 30000
                };
                // The Function value picks the server-side action on this shared resource.
                request.AddParameters("Function", "GetStrategyUpLoadInfo");
                request.CookieContainer = this._cookies;
                var response = request.GetResponse();

                var httpCode = (int)response.Status;
                if (httpCode >= 400)
                    return new QuantizationApiResult<UpLoadStrategySettingInfo>(-1, "HTTPRequest模块请求页面错误，HTTP状态码：" + httpCode);

                var result = response.Content;
                if (result == null || result == "")
                    return new QuantizationApiResult<UpLoadStrategySettingInfo>(-1, "HTTPRequest模块返回无效的页面数据");

                // The typed Convert overload parses the body into UpLoadStrategySettingInfo;
                // status and empty-body checks run first, as in the uploads.
                return this.Convert<UpLoadStrategySettingInfo>(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult<UpLoadStrategySettingInfo>(-1, ex.Message);
            }
        }

        /// <summary>
        /// 获取客户端配置
        /// </summary>
        /// <returns>客户端配置</returns>
        public QuantizationApiResult<ClientConfigInfo> GetClientConfig()
        {
            try
            {
                // A GET request whose cookie container is set inside the initializer rather than
                // after construction.
                var request = new Request()
                {
                    Domain = this._serverAddress,
                    Resource = "QuantizationWeb/QuantizationApi/GetClientConfig",
                    Method = Method.GET,
                    TimeOut = 30000,
                    CookieContainer = this._cookies
                };

                var response = request.GetResponse();

                // The whole response is handed to the Convert overload, so this method does none
                // of its own status or empty-body checks before parsing.
                return this.Convert<ClientConfigInfo>(response);
            }
            catch (Exception ex)
            {
                // Only exceptions reach this branch, and they use code -1024 rather than -1.
                return new QuantizationApiResult<ClientConfigInfo>(-1024, ex.Message);
            }
        }

        /// <summary>
        /// 下载相关交易模块表
        /// </summary>
        /// <param name="type">业务类型
        /// [pre_buy 预埋买入]
        /// [pre_sell 预埋卖出]
        /// [buy 交易买入]
        /// [sell 交易卖出]
        /// [ETF_purchase ETF申购]
        /// [ETF_redeem ETF赎回]
        /// [ALLETF ETF家族]
        /// ,
        /// </param>
        /// <param name="fileName">相关交易模块名称</param>
        /// <param name="errorNo">错误号</param>
        /// <returns>模块对应的yaml文件内容</returns>
        public string DownLoadStrategyConfigFile(string type, string fileName, out int errorNo)
        {
            // Any failure, whether in building the address or in the download, is caught below,
            // and the method returns text instead of throwing.
            try
            {
                // Type and FileName are URL-encoded so that reserved characters stay inside their values.
                var strUrl = string.Format("{0}/Api/yml.ashx?SessionName={1}&Username={2}&Type={3}&FileName={4}", 
                    this._serverAddress.TrimEnd('/'), "quantizationweb", _userName, Uri.EscapeDataString(type), Uri.EscapeDataString(fileName));

                // As in QueryHistoryTradeLog, the session cookies are sent through a hand-built
                // Cookie header.
                using (var webClient = new WebClient())
                {

                //Cookie
                var cookies = GetCookieList(this._cookies);
                // Each cookie is written as name=value and joined with ";" into a single Cookie
                // header value.
                webClient.Headers.Add(HttpRequestHeader.Cookie, string.Join(";", cookies.Select(c => c.Name + "=" + c.Value)));

                // DownloadData returns the raw body bytes, and they are decoded below.
                var data = webClient.DownloadData(strUrl);

                errorNo = 0;
                webClient.Dispose();
                // The YAML body is decoded as UTF-8, so the server is expected to send the file in
                // that encoding.
                return Encoding.UTF8.GetString(data);
                }
            }
            catch (Exception ex)
            {
                errorNo = -1;
                // On failure the exception message is returned in place of the file content with
                // errorNo -1, so errorNo must be checked before parsing the text as YAML.
                return ex.Message;
            }
        }

        /// <summary>
        /// 上传策略配置文件
        /// </summary>
        /// <param name="key">文件key</param>
        /// <param name="path">文件路径</param>
        /// <returns>上传结果</returns>
        public QuantizationApiResult UpLoadStrategyConfigFile(string key, string path)
        {
            try
            {
                // Posts the file to the EditTemplateYAMLFile resource; UpLoadTradeConfigFile below
                // sends the same request shape to the same resource.
                var request = new Request()
                {
                    Domain = this._serverAddress,
                    Resource = "QuantizationWeb/quantization_mobile/EditTemplateYAMLFile",
                    Method = Method.POST,
                    TimeOut = 30000
                };
                request.AddFiles(key, path);
                request.CookieContainer = this._cookies;
                var response = request.GetResponse();

                var httpCode = (int)response.Status;
                // HTTP errors and empty bodies both give code -1 here, the same as the other file
                // uploads.
                if (httpCode >= 400)
                    return new QuantizationApiResult(-1, "HTTPRequest模块请求页面错误，HTTP状态码：" + httpCode);

                var result = response.Content;
                if (result == null || result == "")
                    return new QuantizationApiResult(-1, "HTTPRequest模块返回无效的页面数据");

                return this.ConvertQuantizationApiResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }

        /// <summary>
        /// 上传交易策略配置文件
        /// </summary>
        /// <param name="key">文件Key</param>
        /// <param name="path">文件路径</param>
        /// <returns></returns>
        public QuantizationApiResult UpLoadTradeConfigFile(string key, string path)
        {
            try
            {
                // Builds the same request as UpLoadStrategyConfigFile: same resource, method,
                // timeout and file key handling.
                var request = new Request()
                {
                    Domain = this._serverAddress,
                    Resource = "QuantizationWeb/quantization_mobile/EditTemplateYAMLFile",
                    Method = Method.POST,
                    TimeOut = 30000
                };
                request.AddFiles(key, path);
                request.CookieContainer = this._cookies;
                var response = request.GetResponse();

                var httpCode = (int)response.Status;
                if (httpCode >= 400)
                    return new QuantizationApiResult(-1, "HTTPRequest模块请求页面错误，HTTP状态码：" + httpCode);

                var result = response.Content;
                if (result == null || result == "")
                    return new QuantizationApiResult(-1, "HTTPRequest模块返回无效的页面数据");

                // The server reply is converted the same way as in the other uploads, so success
                // and failure codes come from its content.
                return this.ConvertQuantizationApiResult(result);
                
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1, ex.Message);
            }
        }

        /// <summary>
        /// 均线策略模块新增
        /// </summary>
        /// <param name="type">类型grid，trend</param>
        /// <param name="stockCode">代码</param>
        /// <param name="stockName">名称</param>
        /// <param name="triPriceGapArray">触发价差数组</param>
        /// <param name="prePriceArray">预埋价数组</param>
        /// <param name="overflowPrice">溢价</param>
        /// <param name="nowTime">执行时间</param>
        /// <returns></returns>
        public QuantizationApiResult MATemplateParamsAdd(string type,int levelType,string tradeOb,string stockCode, string stockName, string[] triPriceGapArray, string[] prePriceArray, string overflowPrice, string nowTime)
        {
            try
            {
                // No timeout is set here or in the later page_gridbuy and page_docalc calls, so
                // the Request helper's default applies to them.
                var request = new Request()
                {
                    Domain = this._serverAddress,
                    Resource = "QuantizationWeb/quantization_mobile/page_gridbuy.php",
                    Method = Method.POST
                };

                // Type selects the template kind, and method parmsAdd selects the add action on
                // page_gridbuy.php; the sell variants below send the same method value.
                request.AddParameters("Type", type);
                request.AddParameters("method", "parmsAdd");
                // levelType is sent to the server and also sets how many price pairs are added in
                // the loop below.
                request.AddParameters("levelType", levelType.ToString());
                request.AddParameters("tradeOb", tradeOb);
                request.AddParameters("stockCode", stockCode);
                request.AddParameters("stockName", stockName);
                request.AddParameters("overflowPrice", overflowPrice);
                request.AddParameters("nowtime", nowTime);
                // The loop numbers the fields from 1 while reading the arrays from 0: with
                // levelType 3 it sends preFallPrice1..3 and preBuyPrice1..3 from indexes 0..2.
                for (int i = 1; i <= levelType; i++)
                {
                    // Both arrays must hold at least levelType items; a shorter array throws
                    // IndexOutOfRangeException, which the catch turns into code -1024.
                    request.AddParameters("preFallPrice" + i.ToString(), triPriceGapArray[i-1]);
                    request.AddParameters("preBuyPrice" + i.ToString(), prePriceArray[i - 1]);
                }
                // Cookies are attached after all form fields and before the request is sent.
                request.CookieContainer = this._cookies;
                var response = request.GetResponse();

                var httpCode = (int)response.Status;
                // HTTP errors give -1, while empty bodies and exceptions give -1024, so the two
                // codes tell a bad status apart from other failures.
                if (httpCode >= 400)
                    return new QuantizationApiResult(-1, "HTTPRequest模块请求页面错误，HTTP状态码：" + httpCode);

                var result = response.Content;
                if (result == null || result == "")
                    return new QuantizationApiResult(-1024, "HTTPRequest模块返回无效的页面数据");

                return this.ConvertQuantizationApiResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }

        /// <summary>
        /// 均线策略模块新增
        /// </summary>
        /// <param name="type">类型grid，trend</param>
        /// <param name="positionRatio">仓位比例</param>
        /// <param name="limitDifCount">最高差价档数</param>
        /// <param name="maxCount">最大买入篮数</param>
        /// <param name="ids">id集合</param>
        /// <returns></returns>
        public QuantizationApiResult MATemplateModuleAdd(string type, int positionRatio, int limitDifCount, int maxCount, string ids = "[]")
        {
            try
            {
                // Updates module-level limits through the parmsModLv action on the same
                // page_gridbuy.php endpoint.
                var request = new Request()
                {
                    Domain = this._serverAddress,
                    Resource = "QuantizationWeb/quantization_mobile/page_gridbuy.php",
                    Method = Method.POST
                };

                request.AddParameters("Type", type);
                request.AddParameters("method", "parmsModLv");
                // The three integer limits are sent as decimal strings under snake_case field
                // names.
                request.AddParameters("position_ratio", positionRatio.ToString());
                request.AddParameters("limit_dif_count", limitDifCount.ToString());
                request.AddParameters("max_buy_count", maxCount.ToString());
                // ids is sent as given; by default it is the text "[]".
                request.AddParameters("ids", ids);
                request.CookieContainer = this._cookies;

                var response = request.GetResponse();

                var httpCode = (int)response.Status;
                if (httpCode >= 400)
                    return new QuantizationApiResult(-1, "HTTPRequest模块请求页面错误，HTTP状态码：" + httpCode);

                var result = response.Content;
                // An empty body returns -1024, as in the other page_gridbuy calls.
                if (result == null || result == "")
                    return new QuantizationApiResult(-1024, "HTTPRequest模块返回无效的页面数据");

                return this.ConvertQuantizationApiResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }

        /// <summary>
        /// 均线止盈止损策略模块新增
        /// </summary>
        /// <param name="type">类型grid，trend</param>
        /// <param name="stockCode">代码</param>
        /// <param name="gainRateByLow">盈利参数一</param>
        /// <param name="gainRateByCost">盈利参数二</param>
        /// <param name="gainRateByMean">盈利参数三</param>
        /// <param name="premiumPriceMean">盈利参数四</param>
        /// <param name="gainAmountRate">盈利卖出数量比例</param>
        /// <param name="gainOrderType">盈利委托方式</param>
        /// <param name="gainPremiumPrice">盈利委托价</param>
        /// <param name="lossRateByLow">亏损参数一</param>
        /// <param name="lossRateByCost">亏损参数二</param>
        /// <param name="lossRateByMean">亏损参数r3</param>
        /// <param name="lossAmountRate">亏损卖出数量比例</param>
        /// <param name="lossOrderType">亏损委托方式</param>
        /// <param name="lossPremiumPrice">亏损委托价</param>
        /// <returns></returns>
        public QuantizationApiResult MASELLTemplateParamsAdd(string type, string stockCode, string gainRateByLow
            , string gainRateByCost, string gainRateByMean, string premiumPriceMean, string gainAmountRate
            , string gainOrderType, string gainPremiumPrice
            , string lossRateByLow, string lossRateByCost, string lossRateByMean
            , string lossAmountRate, string lossOrderType, string lossPremiumPrice)
        {
            try
            {
                // A sell-side add: it uses the same parmsAdd action as MATemplateParamsAdd, and
                // the fixed buysell field marks the request as a sell.
                var request = new Request()
                {
                    Domain = this._serverAddress,
                    Resource = "QuantizationWeb/quantization_mobile/page_gridbuy.php",
                    Method = Method.POST
                };

                request.AddParameters("Type", type);
                request.AddParameters("method", "parmsAdd");
                request.AddParameters("stockCode", stockCode);
                // buysell is always the fixed value "卖出"; the caller cannot change it.
                request.AddParameters("buysell", "卖出");
                // The gain fields are copied straight from the arguments, with field names
                // matching the parameter names.
                request.AddParameters("gainRateByLow", gainRateByLow);
                request.AddParameters("gainRateByCost", gainRateByCost);
                request.AddParameters("gainRateByMean", gainRateByMean);
                request.AddParameters("premiumPriceMean", premiumPriceMean);
                request.AddParameters("gainAmountRate", gainAmountRate);
                request.AddParameters("gainOrderType", gainOrderType);
                request.AddParameters("gainPremiumPrice", gainPremiumPrice);
                // The loss fields are sent in the same way as the gain fields.
                request.AddParameters("lossRateByLow", lossRateByLow);
                request.AddParameters("lossRateByCost", lossRateByCost);
                request.AddParameters("lossAmountRate", lossAmountRate);
                request.AddParameters("lossOrderType", lossOrderType);
                request.AddParameters("lossPremiumPrice", lossPremiumPrice);
                // The session cookies are attached just before sending, as in every Request-based
                // call here.
                request.CookieContainer = this._cookies;
                var response = request.GetResponse();

                var httpCode = (int)response.Status;
                if (httpCode >= 400)
                    return new QuantizationApiResult(-1, "HTTPRequest模块请求页面错误，HTTP状态码：" + httpCode);

                var result = response.Content;
                if (result == null || result == "")
                    return new QuantizationApiResult(-1024, "HTTPRequest模块返回无效的页面数据");

                return this.ConvertQuantizationApiResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }

        /// <summary>
        /// 极花极简极慢止盈策略模块新增
        /// </summary>
        /// <param name="type">类型grid，trend</param>
        /// <param name="stockCode">代码</param>
        /// <param name="ThreeValueRate">上涨幅度</param>
        /// <param name="ThreeValuePrice">卖出价比例</param>
        /// <param name="amTime">上午卖出时间</param>
        /// <param name="pmTime">下午卖出时间</param>
        /// <param name="SellRate">最大卖出比例</param>
        /// <returns></returns>
        public QuantizationApiResult JHJJSELLTemplateParamsAdd(string type, string stockCode
            , string ThreeValueRate, string ThreeValuePrice, string amTime, string pmTime, string SellRate)
        {
            try
            {
                // Another sell-side parmsAdd request, this one carrying rise, price ratio, morning
                // and afternoon times and maximum sell ratio.
                var request = new Request()
                {
                    Domain = this._serverAddress,
                    Resource = "QuantizationWeb/quantization_mobile/page_gridbuy.php",
                    Method = Method.POST
                };

                request.AddParameters("Type", type);
                request.AddParameters("method", "parmsAdd");
                // The stock code goes under the field name Code here, not stockCode as in the MA
                // variants.
                request.AddParameters("Code", stockCode);
                request.AddParameters("buysell", "卖出");
                request.AddParameters("ThreeValueRate", ThreeValueRate);
                request.AddParameters("ThreeValuePrice", ThreeValuePrice);
                // The time arguments are sent under snake_case names, am_time and pm_time.
                request.AddParameters("am_time", amTime);
                request.AddParameters("pm_time", pmTime);
                // SellRate is passed through as text, with no range check on this side.
                request.AddParameters("SellRate", SellRate);
                request.CookieContainer = this._cookies;
                var response = request.GetResponse();

                var httpCode = (int)response.Status;
                if (httpCode >= 400)
                    return new QuantizationApiResult(-1, "HTTPRequest模块请求页面错误，HTTP状态码：" + httpCode);

                var result = response.Content;
                if (result == null || result == "")
                    return new QuantizationApiResult(-1024, "HTTPRequest模块返回无效的页面数据");

                return this.ConvertQuantizationApiResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }

        /// <summary>
        /// 均线止盈止损策略模块删除
        /// </summary>
        /// <param name="type">类型grid，trend</param>
        /// <param name="id">id</param>
        /// <returns></returns>
        public QuantizationApiResult MATemplateParamsDelete(string type,string id)
        {
            try
            {
                // Deletes through page_docalc.php, and the request carries no method field; only
                // Type and ids are sent.
                var request = new Request()
                {
                    Domain = this._serverAddress,
                    Resource = "QuantizationWeb/quantization_mobile/page_docalc.php",
                    Method = Method.POST
                };

                request.AddParameters("Type", type);
                // The single id argument is sent under the plural field name ids.
                request.AddParameters("ids", id);
                request.CookieContainer = this._cookies;

                var response = request.GetResponse();

                // The status and body checks follow the same -1 and -1024 pattern as the add
                // calls.
                var httpCode = (int)response.Status;
                if (httpCode >= 400)
                    return new QuantizationApiResult(-1, "HTTPRequest模块请求页面错误，HTTP状态码：" + httpCode);

                var result = response.Content;
                if (result == null || result == "")
                    return new QuantizationApiResult(-1024, "HTTPRequest模块返回无效的页面数据");

                return this.ConvertQuantizationApiResult(result);
            }
            catch (Exception ex)
            {
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }

        /// <summary>
        /// 交易策略股票新增
        /// </summary>
        /// <param name="type">类型grid，trend</param>
        /// <param name="stocks">stocks</param>
        /// <returns></returns>
        public QuantizationApiResult TemplateTradeParamsAdd(string type, string stocks = "[]")
        {
            try
            {
                // Adds stocks to a trade template through the templateTradeParamsAdd action.
                var request = new Request()
                {
                    Domain = this._serverAddress,
                    Resource = "QuantizationWeb/quantization_mobile/page_gridbuy.php",
                    Method = Method.POST
                };

                request.AddParameters("Type", type);
                request.AddParameters("method", "templateTradeParamsAdd");
                // The stocks text goes under the field name Code, and its default is "[]".
                request.AddParameters("Code", stocks);
                request.CookieContainer = this._cookies;
                var response = request.GetResponse();

                var httpCode = (int)response.Status;
                if (httpCode >= 400)
                    return new QuantizationApiResult(-1, "HTTPRequest模块请求页面错误，HTTP状态码：" + httpCode);

                var result = response.Content;
                if (result == null || result == "")
                    return new QuantizationApiResult(-1024, "HTTPRequest模块返回无效的页面数据");

                // On success the server's reply decides the returned code and message.
                return this.ConvertQuantizationApiResult(result);
            }
            catch (Exception ex)
            {
                // Any exception ends here as code -1024 with its message, so callers always get a
                // result object.
                return new QuantizationApiResult(-1024, ex.Message);
            }
        }

        #endregion
    }
}
