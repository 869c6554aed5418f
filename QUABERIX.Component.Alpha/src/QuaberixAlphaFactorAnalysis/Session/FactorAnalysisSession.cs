/*
 * Builds and sends HTTP requests for the factor analysis backtest service, using a host, resource
 * paths and timing values read from the system settings XML. A shared instance is created by the
 * static initializer, and its constructor runs InitSession to fill those values. Login stores the
 * operator number and a cookie container, and every request then reuses them together with Host
 * and TimeOut. Each operation method fills a Request with parameters and returns its Response. The
 * TryGet methods instead catch exceptions, log them and report success as a bool.
 */
using TORREBEX.Log;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.Config;
using QUABERIX.Component.Alpha.Common.Enums;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Session
{
    public class FactorAnalysisSession
    {
        /// <summary>
        /// Created by the static initializer, so the settings file is read when the type is first
        /// used; InitSession catches and logs its own exceptions, so a bad file yields an instance
        /// with defaults rather than a failed type initializer.
        /// </summary>
        private static FactorAnalysisSession _session = new FactorAnalysisSession();

        /// <summary>
        /// The shared instance: its settings reflect the file as it was when the type was first
        /// used, because nothing here runs InitSession again.
        /// </summary>
        public static FactorAnalysisSession Session
        {
            get { return _session; }
        }

        /// <summary>
        /// 请求API域名
        /// </summary>
        internal string Host { get; set; }

        /// <summary>
        /// These defaults stay in effect when the settings file has no FactorAnalysisService node,
        /// or when reading stops before their elements are parsed.
        /// </summary>
        internal int GetProgressTimeOut { get; set; } = 6;

        internal int GetProgressInterval { get; set; } = 3;

        /// <summary>
        /// 开始回测API
        /// </summary>
        internal string StartBacktest { get; set; }

        /// <summary>
        /// ICInfos API
        /// </summary>
        internal string GetICInfos { get; set; }

        /// <summary>
        /// Get Counts API
        /// </summary>
        internal string GetICCounts { get; set; }

        /// <summary>
        /// Correlation API
        /// </summary>
        internal string GetCorrelation { get; set; }

        /// <summary>
        /// Turnover API
        /// </summary>
        internal string GetTurnover { get; set; }

        /// <summary>
        /// Grouprate API
        /// </summary>
        internal string GetGrouprate { get; set; }

        /// <summary>
        /// 取消回测API
        /// </summary>
        internal string StopBacktest { get; set; }

        /// <summary>
        /// Group回测进度API
        /// </summary>
        internal string StockProgress { get; set; }

        /// <summary>
        /// 行业回测进度API
        /// </summary>
        internal string IndustryProgress { get; set; }

        /// <summary>
        /// Group回测结果API
        /// </summary>
        internal string StockSummary { get; set; }

        /// <summary>
        /// 行业回测结果API
        /// </summary>
        internal string IndustrySummary { get; set; }

        /// <summary>
        /// 历史回测参数API
        /// </summary>
        internal string HistroyAnalysisParam { get; set; }

        /// <summary>
        /// Used as the path both for FavoriteQuery with GET and for AnalysisFavoriteUpdate with
        /// PUT.
        /// </summary>
        internal string AnalysisFavoriteQuery { get; set; }

        /// <summary>
        /// 添加收藏API
        /// </summary>
        internal string AnalysisFavoriteAdd { get; set; }

        /// <summary>
        /// 取消收藏API
        /// </summary>
        internal string AnalysisFavoriteDelete { get; set; }

        /// <summary>
        /// 获取大类因子分类列表API
        /// </summary>
        internal string CategoryListQuery { get; set; }

        /// <summary>
        /// Passed unchanged as Request.TimeOut on every call, and 5000 stays in effect if the
        /// TimeOut element is never read.
        /// </summary>
        internal int TimeOut { get; set; } = 5000;

        /// <summary>
        /// Kept as the raw element text rather than converted to a bool, and nothing in this class
        /// reads it.
        /// </summary>
        internal string IsEnableBacktestStopApi { get; set; } = "0";

        /// <summary>
        /// Starts as an empty LoginInfo so requests made before Login still find an object; the
        /// overload that takes a LoginInfo can replace it with null, which is why every request
        /// reads it with ?.
        /// </summary>
        internal LoginInfo LoginInfo { get; set; } = new LoginInfo();

        /// <summary>
        /// Replaces the current login with a fresh LoginInfo that holds only the operator number,
        /// so the password argument is neither stored nor sent. Host must already hold an absolute
        /// URI, because new Uri(Host) throws on null or relative text, so this depends on
        /// InitSession having read the Host element.
        /// </summary>
        public LoginInfo Login(string username, string password, string companyId)
        {
            LoginInfo = new LoginInfo()
            {
                operator_no = username
            };
            // A new container per call drops any cookies kept from an earlier login.
            LoginInfo.CookieContainer = new CookieContainer();
            Uri uri = new Uri(Host);
            // Scoped to Host's host name with path "/", not secure-only and expiring at
            // DateTime.MaxValue, so the container offers it on every request to that host for the
            // life of the login.
            Cookie cookie = new Cookie()
            {
                Name = "company_id",
                Domain = uri.Host,
                Path = "/",
                Value = companyId,
                Secure = false,
                Expires = DateTime.MaxValue,
                Expired = false,
                HttpOnly = false
            };
            LoginInfo.CookieContainer.Add(cookie);

            return LoginInfo;
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="loginInfo"></param>
        /// <returns></returns>
        public LoginInfo Login(LoginInfo loginInfo)
        {
            // Adopts the caller's object as it is, cookies included, with no checks, so passing
            // null makes later requests send a null cookie container and a null user_id.
            LoginInfo = loginInfo;
            return LoginInfo;
        }

        /// <summary>
        /// Public, so callers can build further instances, each reading the settings file again and
        /// separate from the shared Session.
        /// </summary>
        public FactorAnalysisSession()
        {
            InitSession();
        }

        /// <summary>
        /// Reads each setting from the FactorAnalysisService element in the order below; if that
        /// node is missing it returns early, keeping every default and leaving Host and all
        /// resource paths null.
        /// </summary>
        private void InitSession()
        {
            var xmlDoc = new System.Xml.XmlDocument();
            try
            {
                xmlDoc.Load(AlphaStatic.SystemSettingPath);

                var xmlNode = xmlDoc.SelectSingleNode("//FactorAnalysisService");
                if (xmlNode == null)
                    return;

                // Each child element is required: a missing one makes SelectSingleNode return null
                // and the InnerText access throw, and a non-numeric value makes int.Parse throw.
                // Either way the catch logs the error, and every assignment after that point keeps
                // its default. For example, without a StockProgress element, StartBacktest and
                // StopBacktest are set, but StockProgress through IsEnableBacktestStopApi keep
                // their defaults.
                GetProgressTimeOut = int.Parse(xmlNode.SelectSingleNode("GetProgressTimeOut").InnerText);
                Host = xmlNode.SelectSingleNode("Host").InnerText;
                TimeOut = int.Parse(xmlNode.SelectSingleNode("TimeOut").InnerText);
                GetProgressInterval = int.Parse(xmlNode.SelectSingleNode("GetProgressInterval").InnerText);
                StartBacktest = xmlNode.SelectSingleNode("StartBacktest").InnerText;
                StopBacktest = xmlNode.SelectSingleNode("StopBacktest").InnerText;
                StockProgress = xmlNode.SelectSingleNode("StockProgress").InnerText;
                IndustryProgress = xmlNode.SelectSingleNode("IndustryProgress").InnerText;
                StockSummary = xmlNode.SelectSingleNode("StockSummary").InnerText;
                IndustrySummary = xmlNode.SelectSingleNode("IndustrySummary").InnerText;
                HistroyAnalysisParam = xmlNode.SelectSingleNode("HistroyAnalysisParam").InnerText;
                AnalysisFavoriteQuery = xmlNode.SelectSingleNode("AnalysisFavoriteQuery").InnerText;
                AnalysisFavoriteAdd = xmlNode.SelectSingleNode("AnalysisFavoriteAdd").InnerText;
                AnalysisFavoriteDelete = xmlNode.SelectSingleNode("AnalysisFavoriteDelete").InnerText;

                // Element names differ from property names from here on: ICInfosQuery fills
                // GetICInfos, ICCountQuery fills GetICCounts, CorrelationQuery fills
                // GetCorrelation, TurnOverQuery fills GetTurnover and GrouprateQuery fills
                // GetGrouprate.
                GetICInfos = xmlNode.SelectSingleNode("ICInfosQuery").InnerText;
                GetICCounts = xmlNode.SelectSingleNode("ICCountQuery").InnerText;
                GetCorrelation = xmlNode.SelectSingleNode("CorrelationQuery").InnerText;
                GetTurnover = xmlNode.SelectSingleNode("TurnOverQuery").InnerText;
                GetGrouprate = xmlNode.SelectSingleNode("GrouprateQuery").InnerText;
                CategoryListQuery = xmlNode.SelectSingleNode("CategoryListQuery").InnerText;
                IsEnableBacktestStopApi = xmlNode.SelectSingleNode("IsEnableBacktestStopApi").InnerText;
            }
            catch (Exception ex)
            {
                // The exception is logged but not rethrown, so the constructor always completes,
                // whether the settings were read in full or in part.
                AlphaStatic.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// 该方法实现因子单因子回测
        /// </summary>
        /// <param name="model">model</param>
        /// <returns></returns>
        internal Response Start(FactorAnalysisTestModel model)
        {
            // POSTs a new backtest built from the model's settings; unlike the stop, summary and
            // history calls, no batch_id is sent.
            Request request = new Request()
            {
                Domain = Host,
                Resource = StartBacktest,
                Method = Method.POST,
                TimeOut = TimeOut,
                CookieContainer = LoginInfo?.CookieContainer
            };
            request.AddParameters("user_id", LoginInfo?.operator_no);
            request.AddParameters("analysis_name", model.Name);
            request.AddParameters("factor_id", model.FactorID);
            // Dates are sent as eight-digit yyyyMMdd text with no separators, so any time of day
            // is dropped.
            request.AddParameters("start_date", model.StartTime.ToString("yyyyMMdd"));
            request.AddParameters("end_date", model.EndTime.ToString("yyyyMMdd"));
            // The starting balance is a fixed literal and is not taken from the model.
            request.AddParameters("start_balance", "1000000000");
            request.AddParameters("pool_code", model.StockPoolID);
            request.AddParameters("factor_order", model.FactorSort);
            request.AddParameters("new_filter", model.NewStockFilter);
            // Booleans are sent as the text "1" or "0"; the favourite flag in the history calls
            // uses the same form.
            request.AddParameters("st_filter", model.IsStFilter ? "1" : "0");
            request.AddParameters("industry_category", model.IndustryCategory);
            request.AddParameters("benchmark_code", model.Benchmark);
            request.AddParameters("position_frequency", model.HoldPositions);
            request.AddParameters("stock_weight_type", model.StockWeightType);
            request.AddParameters("null_handle_type", model.EmptyHandle);
            request.AddParameters("outlier_type", model.OutliersHandle);
            request.AddParameters("neutralize_type", model.NeutralHandle);
            request.AddParameters("data_belong", model.DataBelong);
            request.AddParameters("company_id", model.CompanyID);
            // Any exception from GetResponse propagates to the caller; only the TryGet methods
            // below catch them.
            return request.GetResponse();
        }

        internal Response GetCategoryList()
        {
            // Sends no user_id or other parameters, so the request carries only the login cookies.
            Request request = new Request()
            {
                Domain = Host,
                Resource = CategoryListQuery,
                Method = Method.GET,
                TimeOut = TimeOut,
                CookieContainer = LoginInfo?.CookieContainer
            };
            return request.GetResponse();
        }

        internal Response Stop(FactorAnalysisTestModel model)
        {
            // Cancels by batch id with a fixed operation_type of "1"; IsEnableBacktestStopApi is
            // not consulted here.
            Request request = new Request()
            {
                Domain = Host,
                Resource = StopBacktest,
                Method = Method.POST,
                TimeOut = TimeOut,
                CookieContainer = LoginInfo?.CookieContainer
            };
            request.AddParameters("user_id", LoginInfo?.operator_no);
            request.AddParameters("batch_id", model.Id);
            request.AddParameters("operation_type", "1");
            return request.GetResponse();
        }

        /// <summary>
        /// 获取组回测结果
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        internal Response StockSummaryQuery(FactorAnalysisTestModel model)
        {
            Request request = new Request()
            {
                Domain = Host,
                Resource = StockSummary,
                Method = Method.GET,
                TimeOut = TimeOut,
                CookieContainer = LoginInfo?.CookieContainer
            };
            request.AddParameters("user_id", LoginInfo?.operator_no);
            request.AddParameters("batch_id", model.Id);
            // order_type is fixed at "0", the same value IndustrySummaryQuery sends.
            request.AddParameters("order_type", "0");
            // row_count is the span from StartTime to EndTime in days, fractions included. Both at
            // midnight and 60 days apart gives "60", while an EndTime 12 hours later in the day
            // gives "60.5" under a culture with a dot decimal separator. An EndTime earlier than
            // StartTime gives a negative count.
            request.AddParameters("row_count", (model.EndTime - model.StartTime).TotalDays.ToString());
            return request.GetResponse();
        }

        /// <summary>
        /// 获取行业回测结果
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        internal Response IndustrySummaryQuery(FactorAnalysisTestModel model)
        {
            Request request = new Request()
            {
                Domain = Host,
                Resource = IndustrySummary,
                Method = Method.GET,
                TimeOut = TimeOut,
                CookieContainer = LoginInfo?.CookieContainer
            };
            request.AddParameters("user_id", LoginInfo?.operator_no);
            request.AddParameters("batch_id", model.Id);
            request.AddParameters("order_type", "0");
            // Uses the same row_count derivation as StockSummaryQuery, so for one model both
            // summaries send the same value.
            request.AddParameters("row_count", (model.EndTime - model.StartTime).TotalDays.ToString());
            return request.GetResponse();
        }

        /// <summary>
        /// 获取回测进度
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        internal Response GroupProgressQuery(FactorAnalysisTestModel model)
        {
            // Sends only the user and batch id; this request differs from IndustryProgressQuery
            // only in its resource path.
            Request request = new Request()
            {
                Domain = Host,
                Resource = StockProgress,
                Method = Method.GET,
                TimeOut = TimeOut,
                CookieContainer = LoginInfo?.CookieContainer
            };
            request.AddParameters("user_id", LoginInfo?.operator_no);
            request.AddParameters("batch_id", model.Id);
            return request.GetResponse();
        }

        /// <summary>
        /// 获取行业进度
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        internal Response IndustryProgressQuery(FactorAnalysisTestModel model)
        {
            Request request = new Request()
            {
                Domain = Host,
                Resource = IndustryProgress,
                Method = Method.GET,
                TimeOut = TimeOut,
                CookieContainer = LoginInfo?.CookieContainer
            };
            request.AddParameters("user_id", LoginInfo?.operator_no);
            request.AddParameters("batch_id", model.Id);
            return request.GetResponse();
        }

        /// <summary>
        /// 更新历史回测参数
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        internal Response HistroyFactorAnalysisUpdate(FactorAnalysisTestModel model)
        {
            // PUTs the full parameter set to the same HistroyAnalysisParam path that the query,
            // add and delete calls use, so the HTTP method alone selects the operation.
            Request request = new Request()
            {
                Domain = Host,
                Resource = HistroyAnalysisParam,
                Method = Method.PUT,
                TimeOut = TimeOut,
                CookieContainer = LoginInfo?.CookieContainer
            };
            request.AddParameters("user_id", LoginInfo?.operator_no);
            request.AddParameters("batch_id", model.Id);
            request.AddParameters("analysis_name", model.Name);
            request.AddParameters("factor_id", model.FactorID);
            request.AddParameters("start_date", model.StartTime.ToString("yyyyMMdd"));
            request.AddParameters("end_date", model.EndTime.ToString("yyyyMMdd"));
            request.AddParameters("pool_code", model.StockPoolID);
            request.AddParameters("factor_order", model.FactorSort);
            // favorite_status follows model.IsFavorites here; position_frequency is not sent,
            // unlike in Start and HistroyFactorAnalysisAdd.
            request.AddParameters("favorite_status", model.IsFavorites ? "1" : "0");
            request.AddParameters("new_filter", model.NewStockFilter);
            request.AddParameters("st_filter", model.IsStFilter ? "1" : "0");
            request.AddParameters("industry_category", model.IndustryCategory);
            request.AddParameters("benchmark_code", model.Benchmark);
            request.AddParameters("stock_weight_type", model.StockWeightType);
            request.AddParameters("null_handle_type", model.EmptyHandle);
            request.AddParameters("outlier_type", model.OutliersHandle);
            request.AddParameters("neutralize_type", model.NeutralHandle);
            request.AddParameters("data_belong", model.DataBelong);
            request.AddParameters("company_id", model.CompanyID);
            return request.GetResponse();
        }

        /// <summary>
        /// 获取历史回测参数
        /// </summary>
        /// <returns></returns>
        internal Response HistroyFactorAnalysisQuery()
        {
            // A GET on the history path that sends only user_id along with the login cookies.
            Request request = new Request()
            {
                Domain = Host,
                Resource = HistroyAnalysisParam,
                Method = Method.GET,
                TimeOut = TimeOut,
                CookieContainer = LoginInfo?.CookieContainer
            };
            request.AddParameters("user_id", LoginInfo?.operator_no);
            return request.GetResponse();
        }

        /// <summary>
        /// 历史回测参数添加
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        internal Response HistroyFactorAnalysisAdd(FactorAnalysisTestModel model)
        {
            // POSTs a new history entry under model.Id, with the same parameters as the update
            // plus position_frequency.
            Request request = new Request()
            {
                Domain = Host,
                Resource = HistroyAnalysisParam,
                Method = Method.POST,
                TimeOut = TimeOut,
                CookieContainer = LoginInfo?.CookieContainer
            };
            request.AddParameters("user_id", LoginInfo?.operator_no);
            request.AddParameters("batch_id", model.Id);
            request.AddParameters("analysis_name", model.Name);
            request.AddParameters("factor_id", model.FactorID);
            request.AddParameters("start_date", model.StartTime.ToString("yyyyMMdd"));
            request.AddParameters("end_date", model.EndTime.ToString("yyyyMMdd"));
            request.AddParameters("pool_code", model.StockPoolID);
            request.AddParameters("factor_order", model.FactorSort);
            // Fixed at "0", so a newly added entry is sent as not favourited whatever
            // model.IsFavorites holds.
            request.AddParameters("favorite_status", "0");
            request.AddParameters("new_filter", model.NewStockFilter);
            request.AddParameters("st_filter", model.IsStFilter ? "1" : "0");
            request.AddParameters("industry_category", model.IndustryCategory);
            request.AddParameters("benchmark_code", model.Benchmark);
            request.AddParameters("stock_weight_type", model.StockWeightType);
            request.AddParameters("null_handle_type", model.EmptyHandle);
            request.AddParameters("outlier_type", model.OutliersHandle);
            request.AddParameters("neutralize_type", model.NeutralHandle);
            request.AddParameters("position_frequency", model.HoldPositions);
            request.AddParameters("data_belong", model.DataBelong);
            request.AddParameters("company_id", model.CompanyID);
            return request.GetResponse();
        }

        internal Response HistroyFactorAnalysisDelete(List<FactorAnalysisTestModel> modelList)
        {
            // Deletes several history entries in one request, keyed by a list of batch ids.
            Request request = new Request()
            {
                Domain = Host,
                Resource = HistroyAnalysisParam,
                Method = Method.DELETE,
                TimeOut = TimeOut,
                CookieContainer = LoginInfo?.CookieContainer
            };
            request.AddParameters("user_id", LoginInfo?.operator_no);
            // Ids are joined with commas: models with Ids "a" and "b" give "a,b", a null Id gives
            // an empty slot between commas, and an empty list gives an empty string. A null list
            // throws from Select before any request is sent.
            request.AddParameters("batch_id_list", string.Join(",", modelList.Select(s => s.Id)));
            return request.GetResponse();
        }

        #region 单因子收藏历史数据

        internal Response AnalysisFavorite(FactorAnalysisTestModel model)
        {
            // Marks one batch as a favourite by POSTing its id with analysis_type "0", the same
            // value FavoriteQuery sends.
            Request request = new Request()
            {
                Domain = Host,
                Resource = AnalysisFavoriteAdd,
                Method = Method.POST,
                TimeOut = TimeOut,
                CookieContainer = LoginInfo?.CookieContainer
            };
            request.AddParameters("user_id", LoginInfo?.operator_no);
            request.AddParameters("batch_id", model.Id);
            request.AddParameters("analysis_type", "0");
            return request.GetResponse();
        }

        internal Response AnalysisFavoriteUpdate(FactorAnalysisTestModel model)
        {
            // PUTs the parameter set to the AnalysisFavoriteQuery path, which FavoriteQuery reads
            // with GET; unlike HistroyFactorAnalysisUpdate, it sends no favorite_status.
            Request request = new Request()
            {
                Domain = Host,
                Resource = AnalysisFavoriteQuery,
                Method = Method.PUT,
                TimeOut = TimeOut,
                CookieContainer = LoginInfo?.CookieContainer
            };
            request.AddParameters("user_id", LoginInfo?.operator_no);
            request.AddParameters("batch_id", model.Id);
            request.AddParameters("analysis_name", model.Name);
            request.AddParameters("factor_id", model.FactorID);
            request.AddParameters("start_date", model.StartTime.ToString("yyyyMMdd"));
            request.AddParameters("end_date", model.EndTime.ToString("yyyyMMdd"));
            request.AddParameters("pool_code", model.StockPoolID);
            request.AddParameters("factor_order", model.FactorSort);
            request.AddParameters("new_filter", model.NewStockFilter);
            request.AddParameters("st_filter", model.IsStFilter ? "1" : "0");
            request.AddParameters("industry_category", model.IndustryCategory);
            request.AddParameters("benchmark_code", model.Benchmark);
            request.AddParameters("stock_weight_type", model.StockWeightType);
            request.AddParameters("null_handle_type", model.EmptyHandle);
            request.AddParameters("outlier_type", model.OutliersHandle);
            request.AddParameters("neutralize_type", model.NeutralHandle);
            request.AddParameters("data_belong", model.DataBelong);
            request.AddParameters("company_id", model.CompanyID);
            return request.GetResponse();
        }

        internal Response FavoriteDelete(List<FactorAnalysisTestModel> model)
        {
            Request request = new Request()
            {
                Domain = Host,
                Resource = AnalysisFavoriteDelete,
                Method = Method.DELETE,
                TimeOut = TimeOut,
                CookieContainer = LoginInfo?.CookieContainer
            };
            request.AddParameters("user_id", LoginInfo?.operator_no);
            // Uses the same comma-joined batch_id_list format as HistroyFactorAnalysisDelete, with
            // the same empty-list and null-list behaviour.
            request.AddParameters("batch_id_list", string.Join(",", model.Select(s => s.Id)));
            return request.GetResponse();
        }

        internal Response FavoriteQuery()
        {
            // Lists favourites for the logged-in operator, filtered by the same analysis_type "0"
            // that AnalysisFavorite sends.
            Request request = new Request()
            {
                Domain = Host,
                Resource = AnalysisFavoriteQuery,
                Method = Method.GET,
                TimeOut = TimeOut,
                CookieContainer = LoginInfo?.CookieContainer
            };
            request.AddParameters("user_id", LoginInfo?.operator_no);
            request.AddParameters("analysis_type", "0");
            return request.GetResponse();
        }
        #endregion

        /// <summary>
        /// Returns true only when GetResponse completes without throwing, and the response content
        /// is not checked here. On an exception it logs and returns false, with response left null.
        /// </summary>
        internal bool TryGetICInfos(string batchid, out Response response)
        {
            bool r = false;
            response = null;
            Request request = new Request()
            {
                Domain = Host,
                Resource = GetICInfos,
                Method = Method.GET,
                TimeOut = TimeOut,
                CookieContainer = LoginInfo?.CookieContainer
            };
            request.AddParameters("user_id", LoginInfo?.operator_no);
            request.AddParameters("batch_id", batchid);
            // Logs the batch id and operator before the call, so the log records the attempt even
            // when the request fails.
            AlphaStatic.Logger.LogInfo(string.Format("单因子IC信息查询 batchId{0} user_id{1}",batchid, LoginInfo?.operator_no));
            try
            {
                // r is set only after GetResponse returns, so a throw skips it and the method
                // returns false.
                response = request.GetResponse();
                r = true;
            }
            catch (Exception ex)
            {
                // Writes the message and stack trace at info level, then the message alone at
                // error level.
                AlphaStatic.Logger.LogInfo(string.Format("message{0} StackTrace{1} content{2}", ex.Message.ToString(), ex.StackTrace.ToString(), response?.Content));
                AlphaStatic.Logger.LogError(ex.Message.ToString());
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {

                }));
            }

            return r;
        }

        /// <summary>
        /// Has the same contract as TryGetICInfos, without the info log before the call; a failure
        /// logs only the message, at error level.
        /// </summary>
        internal bool TryGetICCountsResponse(string batchid, out Response response)
        {
            bool r = false;
            response = null;
            Request request = new Request()
            {
                Domain = Host,
                Resource = GetICCounts,
                Method = Method.GET,
                TimeOut = TimeOut,
                CookieContainer = LoginInfo?.CookieContainer
            };
            request.AddParameters("user_id", LoginInfo?.operator_no);
            request.AddParameters("batch_id", batchid);
            try
            {
                response = request.GetResponse();
                r = true;
            }
            catch (Exception ex)
            {
                AlphaStatic.Logger.LogError(ex.Message.ToString());
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {

                }));
            }

            return r;
        }

        /// <summary>
        /// Has the same true-or-false contract as TryGetICCountsResponse, aimed at the
        /// GetCorrelation path.
        /// </summary>
        internal bool TryGetCorrelationResponse(string batchid, out Response response)
        {
            bool r = false;
            response = null;
            Request request = new Request()
            {
                Domain = Host,
                Resource = GetCorrelation,
                Method = Method.GET,
                TimeOut = TimeOut,
                CookieContainer = LoginInfo?.CookieContainer
            };
            request.AddParameters("user_id", LoginInfo?.operator_no);
            request.AddParameters("batch_id", batchid);
            try
            {
                response = request.GetResponse();
                r = true;
            }
            catch (Exception ex)
            {
                AlphaStatic.Logger.LogError(ex.Message.ToString());
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {

                }));
            }

            return r;
        }

        /// <summary>
        /// Has the same true-or-false contract as TryGetICCountsResponse, aimed at the GetTurnover
        /// path.
        /// </summary>
        internal bool TryGetTurnoverResponse(string batchid, out Response response)
        {
            bool r = false;
            response = null;
            Request request = new Request()
            {
                Domain = Host,
                Resource = GetTurnover,
                Method = Method.GET,
                TimeOut = TimeOut,
                CookieContainer = LoginInfo?.CookieContainer
            };
            request.AddParameters("user_id", LoginInfo?.operator_no);
            request.AddParameters("batch_id", batchid);
            try
            {
                response = request.GetResponse();
                r = true;
            }
            catch (Exception ex)
            {
                AlphaStatic.Logger.LogError(ex.Message.ToString());
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {

                }));
            }

            return r;
        }

        /// <summary>
        /// Has the same true-or-false contract as TryGetICCountsResponse, aimed at the GetGrouprate
        /// path.
        /// </summary>
        internal bool TryGetGroupRateResponse(string batchid, out Response response)
        {
            bool r = false;
            response = null;
            Request request = new Request()
            {
                Domain = Host,
                Resource = GetGrouprate,
                Method = Method.GET,
                TimeOut = TimeOut,
                CookieContainer = LoginInfo?.CookieContainer
            };
            request.AddParameters("user_id", LoginInfo?.operator_no);
            request.AddParameters("batch_id", batchid);
            try
            {
                response = request.GetResponse();
                r = true;
            }
            catch (Exception ex)
            {
                AlphaStatic.Logger.LogError(ex.Message.ToString());
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {

                }));
            }

            return r;
        }
    }
}
