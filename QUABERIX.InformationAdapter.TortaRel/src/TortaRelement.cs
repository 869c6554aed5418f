/*
 * Reads news, research-report, marquee and announcement lists, fund-flow snapshots and stock,
 * fund, convertible-bond and interbank-bond quote data from an HTTP service, and maps the JSON
 * replies onto the program's information models. Initialize must run first, because it supplies
 * the domain and client credentials that every request uses. Authentication is a two-step exchange
 * in GetDataToken: fetch a hash key and value, sign the client ID and secret with HMAC-SHA256,
 * then trade the result for a bearer token. The list and stock-data GET methods reuse a static
 * cached token through GetToken, while the fund-flow and quote-data POST methods fetch a fresh
 * token on every call. Failures are logged and turned into null or an empty list, and the
 * remaining interface members return null or an empty string without making any request.
 */
using TORREBEX.Log;
using QUABERIX.Adapter.Communication;
using QUABERIX.Adapter.Communication.http;
using QUABERIX.Adapter.Information;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using MethodType = QUABERIX.Core.Method;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace QUABERIX.InformationAdapter.TortaRel
{
    /// <summary>
    /// Holds its connection settings in instance fields filled by Initialize, but keeps the bearer
    /// token in a static field, so every instance shares one token whatever domain or credentials
    /// it was initialized with.
    /// </summary>
    public class TortaRelement : IInformationAdapter
    {
        #region 私有属性

        /// <summary>
        /// 服务地址
        /// </summary>
        private string _domain;

        /// <summary>
        /// 客户端ID
        /// </summary>
        private string _clientID;

        /// <summary>
        /// 客户端密钥
        /// </summary>
        private string _clientSecret;

        /// <summary>
        /// 将客户端的密钥和客户端ID拼接为HMAC_SHA256加密
        /// </summary>
        private string _hashMac;

        /// <summary>
        /// token信息
        /// </summary>
        private static Token _token;

        #endregion

        #region 构造

        /// <summary>
        /// Does no setup; until Initialize runs, the domain and credentials stay null.
        /// </summary>
        public TortaRelement()
        {
        }

        #endregion

        #region 公开方法

        #region 资讯接口

        /// <summary>
        /// 获取新闻列表
        /// </summary>
        /// <param name="prodCode">证券产品代码</param>
        /// <param name="marketCode"><see cref="QUABERIX.Common.Models.MarketCode"/></param>
        /// <param name="pageNo">页码</param>
        /// <param name="pageCount">每页数</param>
        public INewsList GetNewsList(string prodCode, string marketCode, int pageNo = 1, int pageCount = 100)
        {
            // Passes the arguments unchanged to the private implementation, which catches every
            // exception and returns null. marketCode is accepted but never sent; only prodCode
            // goes out, as the gilCode parameter.
            return GetNewsList_interface(prodCode, marketCode, pageNo, pageCount);
        }

        /// <summary>
        /// 获取新闻列表
        /// </summary>
        /// <param name="prodCode">证券产品代码</param>
        /// <param name="marketCode"><see cref="QUABERIX.Common.Models.MarketCode"/></param>
        /// <param name="pageNo">页码</param>
        /// <param name="pageCount">每页数</param>
        private INewsList GetNewsList_interface(string prodCode, string marketCode, int pageNo = 1, int pageCount = 100)
        {
            // Pattern shared by the token-based calls. Lazily fetch a token, give up with null if
            // none is available, and on 401 refresh once and retry exactly once. If the refresh
            // itself fails, the previous token is sent again and the call returns null.
            try
            {
                Request request = new Request();
                request.Domain = _domain;
                request.Resource = "/uniquexservice/v1/newsComposite/news";
                request.Method = MethodType.GET;
                // prodCode is sent as given, with no market suffix. GetFundFlow instead appends a
                // dot and marketCode, and the stock-data methods append the code that GetGilCode
                // returns.
                request.AddParameters("gilCode", prodCode);
                request.AddParameters("pageNo", pageNo.ToString());
                request.AddParameters("pageCount", pageCount.ToString());

                if (_token == null) //如果Token未初始化
                {
                    GetToken();
                }
                if (_token == null)
                {
                    QuoteAdapterLogger.Logger.LogError("Token为null", "GetNewsList");
                    return null;
                }

                request.AddHeaders("Authorization", "Bearer " + _token.access_token);

                Response response = request.GetResponse();
                if (response.Status == HttpStatusCode.Unauthorized) //认证失败
                {
                    GetToken();//重新获取Token
                    request.Headers["Authorization"] = "Bearer " + _token.access_token;
                    response = request.GetResponse();
                }
                // Any status other than 200, including a second 401 after the retry, is logged
                // with the response body and returns null.
                if (response.Status != HttpStatusCode.OK)
                {
                    QuoteAdapterLogger.Logger.LogError("获取新闻列表失败：" + response.Content, "GetNewsList");
                    return null;
                }

                // The body must be a JSON object with an "items" array. If "items" is absent,
                // ToObject is called on null, and the catch below turns the resulting exception
                // into a null result. An empty array gives a list with no items.
                var jResult = JObject.Parse(response.Content);
                TALTATORNewsList tempList = new TALTATORNewsList
                {
                    Data = jResult["items"]
                    .ToObject<List<TALTATORNewsItem>>()
                    .Cast<INewsItem>().ToList()
                };
                // Each item's URL is overwritten with a link built from its NewsId, whatever URL
                // the JSON carried. The loop edits the deserialized objects in place through their
                // interface.
                foreach (var item in tempList.Data)
                {
                    item.URL = string.Format("http://news.gw.com.cn/wen/pd.news/{0}.html", item.NewsId);
                }
                return tempList;
            }
            catch (Exception e)
            {
                QuoteAdapterLogger.Logger.LogException(e, "GetNewsList", HSLogFormat.PlainText);
                return null;
            }
        }

        /// <summary>
        /// 获取研报列表
        /// </summary>
        /// <param name="prodCode">证券产品代码</param>
        /// <param name="marketCode">证券市场代码<see cref="QUABERIX.Common.Models.MarketCode"/></param>
        /// <param name="pageNo">页码</param>
        /// <param name="pageCount">每页大小</param>
        public IReportList GetReportList(string prodCode, string marketCode, int pageNo = 1, int pageCount = 100)
        {
            // Same delegation as GetNewsList: marketCode is again unused, and prodCode is sent as
            // gilCode.
            return GetReportList_interface(prodCode, marketCode, pageNo, pageCount);
        }

        /// <summary>
        /// 获取研报列表
        /// </summary>
        /// <param name="prodCode">证券产品代码</param>
        /// <param name="marketCode">证券市场代码<see cref="QUABERIX.Common.Models.MarketCode"/></param>
        /// <param name="pageNo">页码</param>
        /// <param name="pageCount">每页大小</param>
        private IReportList GetReportList_interface(string prodCode, string marketCode, int pageNo = 1, int pageCount = 100)
        {
            try
            {
                Request request = new Request();
                request.Domain = _domain;
                // Follows the token-and-retry pattern described in GetNewsList_interface; only the
                // resource path, the item types and the field used for the link differ.
                request.Resource = "/uniquexservice/v1/newsComposite/report";
                request.Method = MethodType.GET;
                request.AddParameters("gilCode", prodCode);
                request.AddParameters("pageNo", pageNo.ToString());
                request.AddParameters("pageCount", pageCount.ToString());

                if (_token == null) //如果Token未初始化
                {
                    GetToken();
                }
                if (_token == null)
                {
                    QuoteAdapterLogger.Logger.LogError("Token为null", "GetReportList");
                    return null;
                }

                request.AddHeaders("Authorization", "Bearer " + _token.access_token);

                Response response = request.GetResponse();
                if (response.Status == HttpStatusCode.Unauthorized) //认证失败
                {
                    GetToken();//重新获取Token
                    request.Headers["Authorization"] = "Bearer " + _token.access_token;
                    response = request.GetResponse();
                }
                if (response.Status != HttpStatusCode.OK)
                {
                    QuoteAdapterLogger.Logger.LogError("获取研报列表失败：" + response.Content, "GetReportList");
                    return null;
                }

                var jResult = JObject.Parse(response.Content);
                TALTATORReportList tempList = new TALTATORReportList
                {
                    Data = jResult["items"]
                    .ToObject<List<TALTATORReportItem>>()
                    .Cast<IReportItem>().ToList()
                };
                foreach (var item in tempList.Data)
                {
                    // Report links are keyed by TextId rather than NewsId.
                    item.URL = string.Format("http://research.gw.com.cn/wen/rp.jump/{0}.html", item.TextId);
                }
                return tempList;
            }
            catch (Exception e)
            {
                QuoteAdapterLogger.Logger.LogException(e, "GetReportList", HSLogFormat.PlainText);
                return null;
            }
        }

        /// <summary>
        /// 获取报出列表
        /// </summary>
        /// <param name="count">返回条数</param>
        public IMarqueeList GetMarqueeList(int count)
        {
            // Delegates to the private implementation; count is the only caller input.
            return GetMarqueeList_interface(count);
        }

        /// <summary>
        /// 获取报出列表
        /// </summary>
        /// <param name="count">返回条数</param>
        private IMarqueeList GetMarqueeList_interface(int count)
        {
            try
            {
                Request request = new Request();
                request.Domain = _domain;
                request.Resource = "/uniquexservice/v1/newsComposite/latestReports";
                request.Method = MethodType.GET;
                request.AddParameters("count", count.ToString());
                // No product code is sent; the feed is selected by a fixed type value. count is
                // forwarded with no range check, so zero or negative values reach the service
                // unchanged.
                request.AddParameters("type", "gw_flash_cn");

                if (_token == null) //如果Token未初始化
                {
                    GetToken();
                }
                if (_token == null)
                {
                    QuoteAdapterLogger.Logger.LogError("Token为null", "GetMarqueeList");
                    return null;
                }

                request.AddHeaders("Authorization", "Bearer " + _token.access_token);

                Response response = request.GetResponse();
                if (response.Status == HttpStatusCode.Unauthorized) //认证失败
                {
                    GetToken();//重新获取Token
                    request.Headers["Authorization"] = "Bearer " + _token.access_token;
                    response = request.GetResponse();
                }
                if (response.Status != HttpStatusCode.OK)
                {
                    QuoteAdapterLogger.Logger.LogError("获取报出列表失败：" + response.Content, "GetMarqueeList");
                    return null;
                }

                var jResult = JObject.Parse(response.Content);
                // Unlike the news, report and announcement lists, marquee items get no URL rewrite
                // and are returned exactly as deserialized.
                return new TALTATORMarqueeList
                {
                    Data = jResult["items"]
                    .ToObject<List<TALTATORMarqueeItem>>()
                    .Cast<IMarqueeItem>().ToList()
                };
            }
            catch (Exception e)
            {
                QuoteAdapterLogger.Logger.LogException(e, "GetMarqueeList", HSLogFormat.PlainText);
                return null;
            }
        }

        /// <summary>
        /// 获取公告列表
        /// </summary>
        /// <param name="prodCode">证券产品代码</param>
        /// <param name="marketCode"><see cref="QUABERIX.Common.Models.MarketCode"/></param>
        /// <param name="pageNo">页码</param>
        /// <param name="pageCount">每页数</param>
        public IAnnouncementList GetAnnouncementList(string prodCode, string marketCode, int pageNo = 1, int pageCount = 100)
        {
            // Delegates unchanged; as with news, marketCode never reaches the request.
            return GetAnnouncementList_interface(prodCode, marketCode, pageNo, pageCount);
        }

        /// <summary>
        /// 获取公告列表
        /// </summary>
        /// <param name="prodCode">证券产品代码</param>
        /// <param name="marketCode">证券市场代码<see cref="QUABERIX.Common.Models.MarketCode"/></param>
        /// <param name="pageNo">页码</param>
        /// <param name="pageCount">每页大小</param>
        private IAnnouncementList GetAnnouncementList_interface(string prodCode, string marketCode, int pageNo = 1, int pageCount = 100)
        {
            try
            {
                Request request = new Request();
                request.Domain = _domain;
                request.Resource = "/uniquexservice/v1/newsComposite/NEWSINFOMULTIPLE";
                request.Method = MethodType.GET;
                // Announcements send the same gilCode, pageNo and pageCount parameters as news and
                // reports, but to a different resource.
                request.AddParameters("gilCode", prodCode);
                request.AddParameters("pageNo", pageNo.ToString());
                request.AddParameters("pageCount", pageCount.ToString());

                if (_token == null) //如果Token未初始化
                {
                    GetToken();
                }
                if (_token == null)
                {
                    QuoteAdapterLogger.Logger.LogError("Token为null", "GetAnnouncementList");
                    return null;
                }

                request.AddHeaders("Authorization", "Bearer " + _token.access_token);

                Response response = request.GetResponse();
                if (response.Status == HttpStatusCode.Unauthorized) //认证失败
                {
                    GetToken();//重新获取Token
                    request.Headers["Authorization"] = "Bearer " + _token.access_token;
                    response = request.GetResponse();
                }
                if (response.Status != HttpStatusCode.OK)
                {
                    QuoteAdapterLogger.Logger.LogError("获取公告列表失败：" + response.Content, "GetAnnouncementList");
                    return null;
                }

                var jResult = JObject.Parse(response.Content);
                TALTATORAnnouncementList tempList = new TALTATORAnnouncementList
                {
                    Data = jResult["items"]
                    .ToObject<List<TALTATORAnnouncementItem>>()
                    .Cast<IAnnouncementItem>().ToList()
                };
                // The link embeds InfoTitle with its ASCII spaces and reserved characters
                // URL-encoded, so they do not break the path; other characters pass unchanged.
                foreach (var item in tempList.Data)
                {
                    // Example: for URLId 42 and InfoTitle "Q1 R&D", the final path segment becomes
                    // "Q1%20R%26D.html". A null InfoTitle gives an empty segment, so the link ends
                    // in "/42/.html".
                    item.URL = string.Format("http://news.gw.com.cn/wen/nt.detail/{0}/{1}.html", item.URLId, string.Concat((item.InfoTitle ?? string.Empty).Select(c => c < 128 ? Uri.EscapeDataString(c.ToString()) : c.ToString())));
                }
                return tempList;
            }
            catch (Exception e)
            {
                QuoteAdapterLogger.Logger.LogException(e, "GetAnnouncementList", HSLogFormat.PlainText);
                return null;
            }
        }



        #endregion

        #region 通用方法

        /// <summary>
        /// 初始化
        /// </summary>
        public void Initialize(List<InformationAdapterConfig> adapterConfig)
        {
            // Each setting is the Value of the first entry with a matching Key, so later
            // duplicates are ignored and a missing key leaves its field null. A null list makes
            // FirstOrDefault throw, and nothing here catches it. Calling Initialize again replaces
            // these settings but leaves the shared static token as it is.
            _domain = adapterConfig.FirstOrDefault(p => p.Key == "domain")?.Value;
            _clientID = adapterConfig.FirstOrDefault(p => p.Key == "client_id")?.Value;
            _clientSecret = adapterConfig.FirstOrDefault(p => p.Key == "client_secret")?.Value;
            _hashMac = adapterConfig.FirstOrDefault(p => p.Key == "hash_mac")?.Value;
        }

        /// <summary>
        /// 获取Token信息
        /// </summary>
        private Token GetDataToken()
        {
            try
            {
                // Step one of the exchange asks the service for a hash key and value. This request
                // carries no token.
                HashMac hashMac = GetHashMac();
                if (hashMac == null)
                {
                    QuoteAdapterLogger.Logger.LogError($"hashMac值获取为空", "GetToken");
                    return null;
                }

                // The server-supplied hash_value becomes the HMAC key, and the message is the
                // client ID and secret joined by a colon. The secret itself is never sent in any
                // request.
                byte[] secretData = Encoding.UTF8.GetBytes(hashMac.hash_value);
                byte[] clientData = Encoding.UTF8.GetBytes($"{_clientID}:{_clientSecret}");
                // If HmacSHA256Encrypt fails, it logs and returns null; result.Length then throws
                // here, and the catch below turns that into a null token.
                byte[] result = HmacSHA256Encrypt(clientData, secretData);
                StringBuilder hashBuilder = new StringBuilder();
                // Each byte becomes two lowercase hex digits, so the 32-byte HMAC turns into a
                // 64-character string.
                for (int i = 0; i < result.Length; i++)
                {
                    hashBuilder.Append(result[i].ToString("x2"));
                }
                // The hex text is Base64-encoded, not the raw hash: 64 ASCII bytes encode to 88
                // Base64 characters, and that string is sent as code.
                string code = Convert.ToBase64String(Encoding.UTF8.GetBytes(hashBuilder.ToString()));

                // Step two sends the signature together with the hash_key it was made for. This
                // request also carries no Authorization header.
                Request request = new Request
                {
                    Domain = _domain,
                    Resource = "/user-api/v1/oauth/token",
                    Method = MethodType.GET,
                    Parameters =
                    {
                        {"code",code },
                        {"hash_key",hashMac.hash_key },
                        {"client_id",_clientID },
                        {"grant_type","client_credentails"}
                    }
                };

                Response response = request.GetResponse();
                if (response.Status != HttpStatusCode.OK)
                {
                    QuoteAdapterLogger.Logger.LogError("获取Token失败：" + response.Content, "GetToken");
                    return null;
                }
                // Only the status is checked. A 200 body is deserialized into Token as it is, and
                // a body that fails to parse is caught below and yields null.
                return JsonConvert.DeserializeObject<Token>(response.Content);
            }
            catch (Exception e)
            {
                QuoteAdapterLogger.Logger.LogException(e, "GetToken", HSLogFormat.PlainText);
                return null;
            }
        }

        /// <summary>
        ///  Hash加密
        /// </summary>
        private byte[] HmacSHA256Encrypt(byte[] input, byte[] hashKey)
        {
            try
            {
                // The key is the hash_value bytes from GetHashMac, and HMACSHA256 accepts a key of
                // any length. The result is always 32 bytes, and the using block disposes the
                // instance after this single hash.
                using (HMACSHA256 hMAC = new HMACSHA256(hashKey))
                {
                    return hMAC.ComputeHash(input);
                }
            }
            catch (Exception e)
            {
                QuoteAdapterLogger.Logger.LogException(e, "HmacSha256Encrypt", HSLogFormat.PlainText);
                return null;
            }
        }

        /// <summary>
        /// 获取HashMac
        /// </summary>
        private HashMac GetHashMac()
        {
            try
            {
                // Sent without an Authorization header, because its result is an input to getting
                // a token.
                Request request = new Request
                {
                    Domain = _domain,
                    Resource = "/userx-api/v1/info/hash_mac",
                    Method = MethodType.GET
                };
                Response response = request.GetResponse();
                // The body is deserialized whatever the status code is; GetDataToken treats a null
                // result as failure. A parse error is logged here and also yields null.
                return JsonConvert.DeserializeObject<HashMac>(response.Content);
            }
            catch (Exception e)
            {
                QuoteAdapterLogger.Logger.LogException(e, "GetHashMac", HSLogFormat.PlainText);
                return null;
            }
        }

        /// <summary>
        /// 获取Token并保存到类中
        /// </summary>
        public void GetToken()
        {
            // Keeps the previous shared token when the request fails, so a failed refresh never
            // sets _token to null under other callers.
            Token token = GetDataToken();
            if (token != null) _token = token;
        }

        /// <summary>
        /// 获取资金流向
        /// </summary>
        public IFundFlowSnapshot GetFundFlow(string prodCode, string marketCode, int dataCount)
        {
            try
            {
                Request request = new Request();
                request.Domain = _domain;
                request.Resource = @"/uniquex/v1/fundFlow/tickSnapshot";
                request.Method = MethodType.GET;
                // gilCode is prodCode and marketCode joined by a dot with no translation, e.g.
                // "600000" and "SH" give "600000.SH". The stock-data methods instead translate
                // marketCode through GetGilCode.
                request.AddParameters("gilCode", prodCode + "." + marketCode);
                // The remaining parameters are fixed (JSON output, descending direction, a fixed
                // market type); only dataCount comes from the caller.
                request.AddParameters("format", "json");
                request.AddParameters("direction", "desc");
                request.AddParameters("dataCount", dataCount.ToString());
                request.AddParameters("marketType", "fs");
                // This method neither reads nor updates the static _token. It runs the full
                // hash-and-token exchange on every call and again on a 401, so a snapshot costs
                // three requests, or six when the first attempt gets a 401.
                Token token = GetDataToken();
                if (token == null)
                {
                    QuoteAdapterLogger.Logger.LogError("Token为null", "GetOrderBookRealTime");
                    return null;
                }
                request.AddHeaders("Authorization", "Bearer " + token.access_token);
                Response response = request.GetResponse();
                if (response.Status == HttpStatusCode.Unauthorized) //认证失败
                {
                    token = GetDataToken();
                    request.Headers["Authorization"] = "Bearer " + token.access_token;
                    response = request.GetResponse();
                }
                if (response.Status != HttpStatusCode.OK)
                {
                    QuoteAdapterLogger.Logger.LogError("获取新闻列表失败：" + response.Content, "GetOrderBookRealTime");
                    return null;
                }
                // The payload sits under "data" and must contain "gilCode" and "grpList". If any
                // of these is missing, indexing or ToObject on null throws, and the catch returns
                // null.
                var res = JObject.Parse(response.Content)["data"];
                // Data = { ... } is a nested object initializer: it fills ProdCode and the group
                // list on the Data object that FundFlowSnapshot already holds, without creating
                // one, so Data must be non-null after construction. ProdCode receives the server's
                // joined gilCode, such as "600000.SH", not the caller's bare prodCode.
                return new FundFlowSnapshot()
                {
                    Data =
                    {
                        ProdCode = res["gilCode"].ToObject<string>(),
                        FundFlowSnapshotGrps = res["grpList"].ToObject<List<FundFlowSnapshotGrp>>().Cast<IFundFlowSnapshotGrp>().ToList()
                    }
                };
            }
            catch (Exception e)
            {
                QuoteAdapterLogger.Logger.LogException(e, "GetOrderBookRealTime", HSLogFormat.PlainText);
                return null;
            }
        }



        #region 与接入文档不符合的接口

        /// <summary>
        /// Each member from here through GetOptionPricingData returns null without contacting the
        /// service, except GetNewsWebAddr, which returns an empty string.
        /// </summary>
        public INewsList GetMarketNewsList(string categoryId, int pageNo = 1, int pageCount = 100)
        {
            return null;
        }

        public ICalendarList GetCalendarList(DateTime dateTime)
        {
            return null;
        }

        #region 新股

        public INewSharesList GetNewSharesList()
        {
            return null;
        }

        #endregion

        #region 快讯

        public IExpressNews GetExpressNews(string marketCode, int pageNo = 1, int pageCount = 100)
        {
            return null;
        }


        #endregion

        #region 公告

        public IAnnouncementList GetMarketAnnouncementList(string categoryId, int pageNo = 1, int pageCount = 100)
        {
            return null;
        }

        #endregion

        /// <summary>
        /// 获取债券日期表
        /// </summary>
        public IBondCalendarList GetBondCalendarList(int pageNo = 1, int pageSize = 200)
        {
            return null;
        }

        /// <summary>
        /// 獲取股票個股/指數綜合瀏覽
        /// </summary>
        public IFinanceData GetFinanceData(string prodCode, string marketCode, int pageNo = 1, int pageCount = 100)
        {
            return null;
        }

        /// <summary>
        /// 估值指标
        /// </summary>
        public IFinanceIndex GetFinanceIndex(string prodCode, string marketCode, int pageNo = 1, int pageCount = 100)
        {
            return null;
        }

        /// <summary>
        /// 财务信息
        /// </summary>
        public IFinanceEPS GetFinanceEPS(string prodCode, string marketCode, int pageNo = 1, int pageCount = 100)
        {
            return null;
        }

        /// <summary>
        /// 债券数据
        /// </summary>
        public IFinanceBond GetFinanceBond(string prodCode, string marketCode, int pageNo = 1, int pageCount = 100)
        {
            return null;
        }

        /// <summary>
        /// ETF
        /// </summary>
        public IFinanceETF GetFinanceETF(string prodCode, string marketCode, int pageNo = 1, int pageCount = 100)
        {
            return null;
        }


        public IEconomicCalendarList GetEconomicCalendarList(DateTime dateTime, int pageNo = 1, int pageCount = 100)
        {
            return null;
        }


        /// <summary>
        /// 基金全部概览基础信息
        /// </summary>
        public IFundAllBaseInfo GetFundAllBaseInfo(string prodCode, string marketCode)
        {
            return null;
        }
        /// <summary>
        /// 基金全部概览基金经理信息
        /// </summary>
        public IFundAllManagerInfo GetFundAllManagerInfo(string prodCode, string marketCode)
        {
            return null;
        }

        /// <summary>
        /// 基金全部概览基金公司信息
        /// </summary>
        public IFundAllCompanyInfo GetFundAllCompanyInfo(string prodCode, string marketCode)
        {
            return null;
        }

        /// <summary>
        /// 获取基金全部概览绩效评估信息
        /// </summary>
        /// <param name="prodCode">产品代码</param>
        /// <param name="marketCode">市场代码<see cref="QUABERIX.Common.Models.MarketCode"/></param>
        public IFundAllPerformanceInfo GetFundAllPerformanceInfo(string prodCode, string marketCode)
        {
            return null;
        }

        /// <summary>
        /// 获取基金净值数据列表
        /// </summary>
        /// <param name="prodCode">产品代码</param>
        /// <param name="marketCode">市场代码<see cref="QUABERIX.Common.Models.MarketCode"/></param>
        public IFundAllValueInfo GetFundAllValueList(string prodCode, string marketCode, string startDate, string endDate, string period, string rightRecovery)
        {
            return null;
        }

        /// <summary>
        /// 分红记录
        /// </summary>
        public IFundDividendRecordList GetFundDividendRecordList(string prodCode, string marketCode)
        {
            return null;
        }

        /// <summary>
        /// 获取基金净值查询列表
        /// </summary>
        /// <param name="plateCode">板块代码（根据基金的风格进行分类，例：灵活配置型基金）</param>
        /// <param name="pageNo">当前页数（默认值为1）</param>
        /// <param name="pageSize">每页显示数量（默认值为30）</param>
        /// <param name="sortField">排序字段</param>
        /// <param name="sortDirection">排序方向</param>
        public IFundNetWorthDataList GetFundNetWorthDataList(string plateCode, int pageNo = 1, int pageSize = 100, string sortField = null, SortType? sortDirection = null)
        {
            return null;
        }
        /// <summary>
        /// 获取银行间债券基本资料
        /// </summary>
        public IBankBondBaseInfo GetBankBondBaseInfo(string prodCode, string marketCode, string[] exceptCode)
        {
            return null;
        }

        /// <summary>
        /// 獲取交易所債券分頁信息
        /// </summary>
        public IExchangeBondDataList GetExchangeBondDataList(ExchangeBondParams extParams, int pageNo = 1, int pageSize = 100, string sortField = null, SortType? sortDirection = null)
        {
            return null;
        }

        /// <summary>
        /// 獲取交易所債券扩展
        /// </summary>
        public List<IExchangeBondDataExtend> GetExchangeBondDataExtendList(List<string> gilCodes, List<int> indexs)
        {
            return null;
        }

        /// <summary>
        /// 获取交易所债券行业数据
        /// </summary>
        public Dictionary<string, string> GetExchangeBondIndustryList()
        {
            return null;
        }

        /// <summary>
        /// 获取交易所债券地区数据
        /// </summary>
        public Dictionary<string, string> GetExchangeBondRegionList()
        {
            return null;
        }

        /// <summary>
        /// 获取资讯Web端链接
        /// </summary>
        public string GetNewsWebAddr()
        {
            // Returns an empty string rather than null; it is the only member in this group that
            // does so.
            return string.Empty;
        }

        public IList<IHSGTTradingDayInfo> GetHSGTTradingDayInfo(int tradingType, DateTime startDate, DateTime endDate)
        {
            return null;
        }

        /// <summary>
        /// 获取基金净值列表
        /// </summary>
        public IFundNetWorthDataList GetFundDataList(string gilCodes, string indexs)
        {
            return null;
        }

        /// <summary>
        /// 获取信用债准则债基金
        /// </summary>
        public IList<IBenchmarkOfCreditDebt> GetBenchmarkOfCreditDebt(int bondType)
        {
            return null;
        }

        /// <summary>
        /// 获取利率债相关数据
        /// </summary>
        public IInterestBondInfos GetInterestBondInfos(BondTypeEnum bondType)
        {
            return null;
        }

        /// <summary>
        /// 获取利率债相关数据  标杆收益率
        /// </summary>
        public IInterestBondSamples GetInterestBondSamples(BondTypeEnum bondType, string remainingTerm)
        {
            return null;
        }

        /// <summary>
        /// 信用债获取  估值与利差-信用债准则债基票面利率
        /// </summary>
        public IList<IBenchmarkOfCreditDebtOfCoupon> GetBenchmarkOfCreditDebtOfCoupon(int bondType, string remainingTerm, string subjectRating)
        {
            return null;
        }

        /// <summary>
        /// 获取估值与利差-信用债最新成交表
        /// </summary>
        public IList<IBenchmarkOfNewCreditBond> GetBenchmarkOfNewCreditBond(int bondType, string remainingTerm, string subjectRating)
        {
            return null;
        }

        public IBondHistoryDataList GetCreditDebtHistoricalTrend(int bondType, string remainingTerm, string subjectRating, string startDate, string endDate)
        {
            return null;
        }

        /// <summary>
        /// 获取利率债历史走势
        /// </summary>
        public IBondHistoryDataList GetInterestRateDebtHistoricalTrend(int bondType, string remainingTerm, string startDate, string endDate)
        {
            return null;

        }

        /// <summary>
        /// 获取指数成分
        /// </summary>
        public IIndexConstituentList GetIndexConstituentList(string gilCode, string marketCode)
        {
            return null;
        }

        /// <summary>
        /// Returns null, not an empty DataTable, so callers must check before reading rows.
        /// </summary>
        public DataTable GetInterbankForeignExchangeRate(int priceType, DateTime tradeDate)
        {
            return null;
        }

        public string GetFundType(string gilCode)
        {
            return null;
        }


        /// <summary>
        /// 获取期权波动率与定价数据
        /// </summary>
        public IOptionData GetOptionPricingData(string prodCode)
        {
            return null;
        }
        #endregion
        #endregion
        #endregion
        #region 私有函数

        /// <summary>
        /// 获取产品行情扩展数据
        /// </summary>
        private IList<T> GetProductData<T>(IList<QuoteCode> products, bool hasDate = false, string sortName = "", SortType sort = SortType.ASC)
            where T : IQuoteExtendData
        {



            try
            {
                // Shared engine for GetFundBasicData, SortFundBasicData and GetCBBasicData. It
                // builds one POST to the quote-data resource that lists every requested product,
                // asks for the fields that T maps, and restores each returned row's caller-side
                // ProdCode and MarketCode. Every failure path yields an empty list, never null.
                Request request = new Request();
                request.ContentType = "application/json";
                request.Domain = _domain;
                request.Resource = "/userx-api/v1/quote-data";
                request.Method = MethodType.POST;
                request.IgnoreEmptyParameter = false;

                // A fresh token is fetched for this call; the static _token is neither read nor
                // updated here.
                Token token = GetDataToken();
                if (token == null)
                {
                    QuoteAdapterLogger.Logger.LogError("Token为null", "GetWorldIndex");
                    // Returns an empty list, not null, so the public wrappers can pass the result
                    // straight to AddRange.
                    return new List<T>();
                }

                request.AddHeaders("Authorization", "Bearer " + token.access_token);
                JArray data = new JArray();
                // Keys are the request codes. The map drops duplicate products and also lets each
                // response row be matched back to the QuoteCode that asked for it.
                Dictionary<string, QuoteCode> dicProducts = new Dictionary<string, QuoteCode>();
                //组装证券产品代码
                VirtualQuoteBase aQuote = new VirtualQuoteBase();
                foreach (var item in products)
                {
                    string prodCode = item.ProdCode;
                    // For products whose Mic is XNYS, TrimStart removes every leading 'C' or 'N'
                    // and TrimEnd every trailing '.' or 'T', rather than one fixed prefix or
                    // suffix. So "CNABC.T" becomes "ABC", while "CNCRM.T" becomes "RM".
                    if (item.Mic == "XNYS")
                    {
                        prodCode = item.ProdCode.TrimStart('C', 'N').TrimEnd('.', 'T');
                    }
                    var gilCode = aQuote.GetGilCode(item.MarketCode);
                    // The request code is the possibly trimmed prodCode, a dot, and the code
                    // GetGilCode returns for MarketCode. It is also the dictionary key, so
                    // duplicates are judged after trimming.
                    string strCode = $"{prodCode}.{gilCode}";
                    if (!dicProducts.ContainsKey(strCode))
                    {
                        dicProducts.Add(strCode, item);
                        JArray product = new JArray();
                        product.Add(strCode);
                        // Each entry is an array whose first item is the code and whose second is
                        // today's local date as eight digits (yyyyMMdd). The date is added
                        // whatever hasDate says.
                        product.Add(DateTime.Now.ToString("yyyyMMdd"));
                        // hasDate only controls a trailing 0, and only when no sort is requested.
                        // GetFundBasicData sends [code, date, 0], SortFundBasicData with a
                        // resolved sort name sends [code, date], and GetCBBasicData always sends
                        // [code, date].
                        if (hasDate && string.IsNullOrEmpty(sortName))
                        {
                            product.Add(0);
                        }
                        data.Add(product);
                    }

                }
                // The body takes the shape {"data": [[code, date(, 0)], ...], "index": "n,n,...",
                // "sort": [{"name": ..., "direction": ...}]}, and "sort" is present only when a
                // sort name is given.
                JObject param = new JObject();
                param["data"] = data;
                // The requested fields come from T's model. For each property the first custom
                // attribute is taken, and properties without attributes are skipped. A first
                // attribute of any type other than JsonPropertyAttribute makes Cast throw, which
                // ends in an empty list.
                var availableList = typeof(T).GetProperties().Select(ppt => ppt.GetCustomAttributes(false).FirstOrDefault())
                    .Cast<JsonPropertyAttribute>().Where(att => att != null)
                    .Select(att => att.PropertyName).ToList();
                List<int> indexList = new List<int>();
                // Every JSON name other than "data" must be an integer, because int.Parse throws
                // on anything else. For example, names "data", "3" and "17" give the index string
                // "3,17", and a model with only "data" gives an empty string.
                foreach (var s in availableList)
                {
                    if (s != "data")
                    {
                        indexList.Add(int.Parse(s));
                    }
                }
                param["index"] = string.Join(",", indexList);

                if (!string.IsNullOrEmpty(sortName))
                {
                    JArray sortarrs = new JArray();
                    JObject joSort = new JObject();
                    joSort["name"] = sortName;
                    // The enum name is lowercased, so SortType.ASC is sent as "asc".
                    joSort["direction"] = sort.ToString().ToLower();
                    sortarrs.Add(joSort);
                    param["sort"] = sortarrs;
                }

                request.Resource = "/userx-api/v1/quote-data";
                string param_json = JsonConvert.SerializeObject(param);
                // The serialized payload is added as a single parameter with an empty name. The
                // JSON content type and IgnoreEmptyParameter = false were set at the start.
                request.AddParameters("", param_json);

                // On a 401, a second full exchange fetches another token and the request is sent
                // once more; no further retries follow.
                Response response = request.GetResponse();
                if (response.Status == HttpStatusCode.Unauthorized) //认证失败
                {
                    token = GetDataToken();//重新获取Token
                    request.Headers["Authorization"] = "Bearer " + token.access_token;
                    response = request.GetResponse();
                }
                if (response.Status != HttpStatusCode.OK)
                {
                    QuoteAdapterLogger.Logger.LogError("获取数据基础数据：" + response.Content, "GetGeneralProductData");
                    return new List<T>();
                }
                // Rows are read from "data". When that key is absent, control falls through to the
                // empty-list return at the end.
                var jObject = JObject.Parse(response.Content)["data"];
                if (jObject != null)
                {
                    // The "data" token is serialized back to text and deserialized as IList<T>, so
                    // the JsonProperty names on T map the numeric fields onto its properties.
                    var lUSDX = JsonConvert.DeserializeObject<IList<T>>(JsonConvert.SerializeObject(jObject));

                    foreach (T info in lUSDX)
                    {
                        // Each row's GilCode is looked up among the request codes, and a match
                        // overwrites ProdCode and MarketCode with the caller's values. For an XNYS
                        // request of "CNABC.T", the row for "ABC.<gil code>" gets ProdCode
                        // "CNABC.T" back. Rows whose GilCode matches no request keep the values
                        // from the JSON.
                        if (dicProducts.ContainsKey(info.GilCode))
                        {
                            QuoteCode quoteCode = dicProducts[info.GilCode];
                            info.ProdCode = quoteCode.ProdCode;
                            info.MarketCode = quoteCode.MarketCode;
                        }
                    }
                    return lUSDX;
                }
            }
            catch (Exception e)
            {
                QuoteAdapterLogger.Logger.LogException(e, "GetGeneralProductData", HSLogFormat.PlainText);
            }
            // Reached after a missing "data" token or a logged exception.
            return new List<T>();
        }

        /// <summary>
        /// 获取产品的基本数据
        /// </summary>
        public IList<IStockBasicData> GetStockBasicData(IList<QuoteCode> products)
        {

            try
            {
                // Unlike the quote-data POST, this GET sends all products in one comma-separated
                // gilCode parameter, uses the cached static token, and returns null rather than an
                // empty list on failure.
                Request request = new Request();
                request.Domain = _domain;
                request.Resource = @"/uniquex/v1/market/stock";
                request.Method = MethodType.GET;
                //组装证券产品代码
                VirtualQuoteBase aVirtualQuoteBase = new VirtualQuoteBase();
                Dictionary<string, QuoteCode> dicProduct = new Dictionary<string, QuoteCode>();
                foreach (var item in products)
                {
                    // No XNYS trimming is applied here; the key is prodCode, a dot, and
                    // GetGilCode's result. Two QuoteCodes with the same prodCode and market
                    // collapse into one key.
                    string prod = $"{item.ProdCode}.{(aVirtualQuoteBase.GetGilCode(item.MarketCode))}";
                    if (!dicProduct.ContainsKey(prod))
                    {
                        dicProduct.Add(prod, item);
                    }
                }
                // Keys are joined with commas into one value; an empty product list gives an empty
                // string for gilCode.
                request.AddParameters("gilCode", string.Join(",", dicProduct.Keys));
                request.AddParameters("format", "json");

                // Same lazy-token and single-retry pattern as the news methods.
                if (_token == null) //如果Token未初始化
                {
                    GetToken();
                }
                if (_token == null)
                {
                    QuoteAdapterLogger.Logger.LogError("Token为null", "GetWorldIndex");
                    return null;
                }
                request.AddHeaders("Authorization", "Bearer " + _token.access_token);

                Response response = request.GetResponse();
                if (response.Status == HttpStatusCode.Unauthorized) //认证失败
                {
                    GetToken();//重新获取Token
                    request.Headers["Authorization"] = "Bearer " + _token.access_token;
                    response = request.GetResponse();
                }
                if (response.Status != HttpStatusCode.OK)
                {
                    QuoteAdapterLogger.Logger.LogError("获取股票基础数据：" + response.Content, "GetNewsList");
                    return null;
                }
                // When "data" is missing, control falls through to the final return null.
                var jObject = JObject.Parse(response.Content)["data"];
                if (jObject != null)
                {
                    var lData = JsonConvert.DeserializeObject<List<StockBasicData>>(JsonConvert.SerializeObject(jObject));

                    //组装指标信息
                    foreach (StockBasicData aBasicData in lData)
                    {
                        // Restores the caller's ProdCode and MarketCode on rows whose GilCode
                        // matches a request key, as in GetProductData.
                        if (dicProduct.ContainsKey(aBasicData.GilCode))
                        {
                            QuoteCode quoteCode = dicProduct[aBasicData.GilCode];
                            aBasicData.ProdCode = quoteCode.ProdCode;
                            aBasicData.MarketCode = quoteCode.MarketCode;
                        }
                    }

                    // The rows are copied into a List<IStockBasicData>, because a
                    // List<StockBasicData> cannot be returned as IList<IStockBasicData>.
                    List<IStockBasicData> datas = new List<IStockBasicData>();
                    datas.AddRange(lData);
                    return datas;
                }
            }
            catch (Exception e)
            {
                QuoteAdapterLogger.Logger.LogException(e, "GetNewsList", HSLogFormat.PlainText);
                return null;
            }
            return null;
        }

        /// <summary>
        /// 获取产品的基本数据
        /// </summary>
        public IStockBasicData GetStockBasicData(string prodCode, string marketCode)
        {
            try
            {
                Request request = new Request();
                request.Domain = _domain;
                request.Resource = @"/uniquex/v1/market/stock";
                request.Method = MethodType.GET;
                //组装证券产品代码
                VirtualQuoteBase aQuote = new VirtualQuoteBase();
                // Sends a single code: prodCode, a dot, and GetGilCode(marketCode).
                string gilCode = prodCode + "." + aQuote.GetGilCode(marketCode);
                request.AddParameters("gilCode", gilCode);
                request.AddParameters("format", "json");

                if (_token == null) //如果Token未初始化
                {
                    GetToken();
                }
                if (_token == null)
                {
                    QuoteAdapterLogger.Logger.LogError("Token为null", "GetWorldIndex");
                    return null;
                }
                request.AddHeaders("Authorization", "Bearer " + _token.access_token);

                Response response = request.GetResponse();
                if (response.Status == HttpStatusCode.Unauthorized) //认证失败
                {
                    GetToken();//重新获取Token
                    request.Headers["Authorization"] = "Bearer " + _token.access_token;
                    response = request.GetResponse();
                }
                if (response.Status != HttpStatusCode.OK)
                {
                    QuoteAdapterLogger.Logger.LogError("获取股票基础数据：" + response.Content, "GetNewsList");
                    return null;
                }
                var jObject = JObject.Parse(response.Content)["data"];
                if (jObject != null)
                {
                    var lUSDX = JsonConvert.DeserializeObject<List<StockBasicData>>(JsonConvert.SerializeObject(jObject));
                    // Only the first row is returned. An empty "data" array gives null, and so
                    // does a JSON null there, since it deserializes to a null list.
                    return lUSDX?.FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                QuoteAdapterLogger.Logger.LogException(e, "GetNewsList", HSLogFormat.PlainText);
                return null;
            }
            return null;
        }
        /// <summary>
        /// 获取产品的基本数据
        /// </summary>
        public IList<IFundBasicData> GetFundBasicData(IList<QuoteCode> codes)
        {
            List<IFundBasicData> faBasicData = new List<IFundBasicData>();
            // hasDate is true and no sort name is given, so each product is sent as [code, date,
            // 0]. The empty list that GetProductData returns on failure passes through as an empty
            // result.
            var data = GetProductData<FundBasicData>(codes, true);
            faBasicData.AddRange(data);
            return faBasicData;
        }

        /// <summary>
        /// 获取产品的基本数据
        /// </summary>
        public IList<IFundBasicData> SortFundBasicData(IList<QuoteCode> codes, string sortName, SortType sort = SortType.ASC)
        {
            // Translates a C# property name on FundBasicData into its JSON field name for sorting.
            // The match is exact and case-sensitive. An unknown name leaves the empty string, so
            // the call runs with no sort, just like GetFundBasicData.
            var sortPropertyName = "";
            PropertyInfo property = typeof(FundBasicData).GetProperties()
                .FirstOrDefault(o => o.Name == sortName);

            if (property != default(PropertyInfo))
            {
                // Only the first custom attribute is read. If the property has none, the name
                // becomes null, which GetProductData also treats as no sort. A first attribute of
                // another type makes this cast throw, and this method has no catch.
                sortPropertyName = ((JsonPropertyAttribute)property.GetCustomAttributes(false).FirstOrDefault())?.PropertyName;
            }

            List<IFundBasicData> faBasicData = new List<IFundBasicData>();
            // With a resolved name, e.g. a property whose JSON name is "12" and SortType.ASC, the
            // body gets sort [{"name": "12", "direction": "asc"}], and the entries carry no
            // trailing 0.
            var data = GetProductData<FundBasicData>(codes, true, sortPropertyName, sort);
            faBasicData.AddRange(data);
            return faBasicData;
        }
        /// <summary>
        /// 获取可转换债券数据
        /// </summary>
        public IList<ICBBasicData> GetCBBasicData(IList<QuoteCode> codes)
        {
            List<ICBBasicData> lcBasicData = new List<ICBBasicData>();
            // hasDate stays false, so each product is sent as [code, date] with no trailing 0 and
            // no sort.
            var data = GetProductData<CBBasicData>(codes);
            lcBasicData.AddRange(data);
            return lcBasicData;
        }

        /// <summary>
        /// 获取银行间债券数据
        /// </summary>
        public IList<IBankBondBasicData> GetBankBondBasicData(IList<QuoteCode> products)
        {

            try
            {
                // Follows the GetProductData flow but is fixed to BankBondBasicData: the same
                // fresh-token exchange, XNYS trimming, deduplication and GilCode matching. Every
                // entry carries the trailing 0, and no sort is ever sent.
                Request request = new Request();
                request.ContentType = "application/json";
                request.Domain = _domain;
                request.Resource = @"/userx-api/v1/quote-data";
                request.Method = MethodType.POST;
                request.IgnoreEmptyParameter = false;

                Token token = GetDataToken();
                if (token == null)
                {
                    QuoteAdapterLogger.Logger.LogError("Token为null", "GetWorldIndex");
                    return new List<IBankBondBasicData>();
                }

                request.AddHeaders("Authorization", "Bearer " + token.access_token);
                JArray data = new JArray();
                Dictionary<string, QuoteCode> dicProducts = new Dictionary<string, QuoteCode>();
                //组装证券产品代码
                VirtualQuoteBase aQuote = new VirtualQuoteBase();
                foreach (var item in products)
                {
                    string prodCode = item.ProdCode;
                    if (item.Mic == "XNYS")
                    {
                        prodCode = item.ProdCode.TrimStart('C', 'N').TrimEnd('.', 'T');
                    }
                    var gilCode = aQuote.GetGilCode(item.MarketCode);
                    string strCode = $"{prodCode}.{gilCode}";
                    if (!dicProducts.ContainsKey(strCode))
                    {
                        dicProducts.Add(strCode, item);
                        JArray product = new JArray();
                        product.Add(strCode);
                        product.Add(DateTime.Now.ToString("yyyyMMdd"));
                        // The trailing 0 is added unconditionally here, unlike in GetProductData.
                        product.Add(0);
                        data.Add(product);
                    }

                }
                JObject param = new JObject();
                param["data"] = data;
                // The same attribute rules apply as in GetProductData: each property's first
                // attribute must be a JsonPropertyAttribute, and every name except "data" must
                // parse as an integer.
                var availableList = typeof(BankBondBasicData).GetProperties().Select(ppt => ppt.GetCustomAttributes(false).FirstOrDefault())
                    .Cast<JsonPropertyAttribute>().Where(att => att != null)
                    .Select(att => att.PropertyName).ToList();
                List<int> indexList = new List<int>();
                foreach (var s in availableList)
                {
                    if (s != "data")
                    {
                        indexList.Add(int.Parse(s));
                    }
                }
                param["index"] = string.Join(",", indexList);
                request.Resource = "/userx-api/v1/quote-data";
                string param_json = JsonConvert.SerializeObject(param);
                request.AddParameters("", param_json);
                Response response = request.GetResponse();
                if (response.Status == HttpStatusCode.Unauthorized) //认证失败
                {
                    token = GetDataToken();//重新获取Token
                    request.Headers["Authorization"] = "Bearer " + token.access_token;
                    response = request.GetResponse();
                }
                if (response.Status != HttpStatusCode.OK)
                {
                    QuoteAdapterLogger.Logger.LogError("获取数据基础数据：" + response.Content, "GetGeneralProductData");
                    return new List<IBankBondBasicData>();
                }
                var jObject = JObject.Parse(response.Content)["data"];
                if (jObject != null)
                {
                    // A JSON null under "data" deserializes to a null list; the foreach below then
                    // throws, and the catch turns that into an empty list.
                    var lUSDX = JsonConvert.DeserializeObject<List<BankBondBasicData>>(JsonConvert.SerializeObject(jObject));

                    foreach (BankBondBasicData info in lUSDX)
                    {
                        if (dicProducts.ContainsKey(info.GilCode))
                        {
                            QuoteCode quoteCode = dicProducts[info.GilCode];
                            info.ProdCode = quoteCode.ProdCode;
                            info.MarketCode = quoteCode.MarketCode;
                        }
                    }
                    // The rows are copied into an interface-typed list, because
                    // List<BankBondBasicData> is not an IList<IBankBondBasicData>.
                    List<IBankBondBasicData> datas = new List<IBankBondBasicData>();
                    datas.AddRange(lUSDX);
                    return datas;
                }
            }
            catch (Exception e)
            {
                QuoteAdapterLogger.Logger.LogException(e, "GetGeneralProductData", HSLogFormat.PlainText);
            }
            // Reached when "data" is absent or after a logged exception; callers get an empty
            // list, never null.
            return new List<IBankBondBasicData>();
        }
        #endregion
    }
}
