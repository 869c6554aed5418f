/*
 * Holds the configuration and login state for the pure-factor analysis web service and turns each
 * operation into one HTTP request. The static instance is built once, and its constructor reads
 * the host, the timeouts and one resource path per operation from the system settings XML. Login
 * stores an operator number and a cookie container that every later request reuses. Each operation
 * builds a Request from Host, its configured path, the verb, TimeOut and the cookies. It adds
 * user_id and fields taken from a FactorAnalysisTestModel or a batch id, then returns GetResponse.
 * The Try methods also catch and log failures.
 */
using TORREBEX.Log;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.Enums;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Xml;

namespace QUABERIX.Component.Alpha.Common
{
   public class PureFactorAnalysisSession
    {
        /// <summary>
        /// Built when the type is first used, so the settings file is read at that moment. A load
        /// failure is logged, not thrown, and leaves the defaults in place.
        /// </summary>
        private static PureFactorAnalysisSession _session = new PureFactorAnalysisSession();
        public static PureFactorAnalysisSession Session { get { return _session; } }

        /// <summary>
        /// The defaults 6 and 3 stay in effect when the settings say nothing. This class only
        /// stores these two values, and none of its methods read them.
        /// </summary>
        int _GetProgressTimeOut = 6;
        internal int GetProgressTimeOut { get => _GetProgressTimeOut; set => _GetProgressTimeOut = value; }

        int _GetProgressInterval = 3;
        internal int GetProgressInterval { get => _GetProgressInterval; set => _GetProgressInterval = value; }

        /// <summary>
        /// Base address for every request. Login passes it to new Uri, so by then it must hold an
        /// absolute URI. It stays null when the settings node is missing.
        /// </summary>
        internal string Host { get; set; }
        /// <summary>
        /// Kept as text with default "0"; nothing in this class reads it.
        /// </summary>
        string _IsEnableBacktestStopApi = "0";
        internal string IsEnableBacktestStopApi { get => _IsEnableBacktestStopApi; set => _IsEnableBacktestStopApi = value; }

        /// <summary>
        /// This and the string properties below are resource paths appended to Host, one per
        /// operation. Each stays null unless InitSession reads it, so a request built without it
        /// has no resource.
        /// </summary>
        string _StartBacktest;
        internal string StartBacktest { get => _StartBacktest; set => _StartBacktest = value; }

        string _StopBacktest;
        internal string StopBacktest { get => _StopBacktest; set => _StopBacktest = value; }

        string _HistroyAnalysisParam;
        internal string HistroyAnalysisParam { get => _HistroyAnalysisParam; set => _HistroyAnalysisParam = value; }

        string _AnalysisFavoriteQuery;
        internal string AnalysisFavoriteQuery { get => _AnalysisFavoriteQuery; set => _AnalysisFavoriteQuery = value; }

        string _AnalysisFavoriteAdd;
        internal string AnalysisFavoriteAdd { get => _AnalysisFavoriteAdd; set => _AnalysisFavoriteAdd = value; }

        string _AnalysisFavoriteDelete;
        internal string AnalysisFavoriteDelete { get => _AnalysisFavoriteDelete; set => _AnalysisFavoriteDelete = value; }

        string _SimpleLongShortQuery;
        internal string SimpleLongShortQuery { get => _SimpleLongShortQuery; set => _SimpleLongShortQuery = value; }

        string _SimpleRateQuery;
        internal string SimpleRateQuery { get => _SimpleRateQuery; set => _SimpleRateQuery = value; }

        string _SimpleRateCombineQuery;
        internal string SimpleRateCombineQuery { get => _SimpleRateCombineQuery; set => _SimpleRateCombineQuery = value; }

        string _SimpleStyleExposureQuery;
        internal string SimpleStyleExposureQuery { get => _SimpleStyleExposureQuery; set => _SimpleStyleExposureQuery = value; }

        string _SimpleIndusExposureQuery;
        internal string SimpleIndusExposureQuery { get => _SimpleIndusExposureQuery; set => _SimpleIndusExposureQuery = value; }

        string _SimpleStyleRateQuery;
        internal string SimpleStyleRateQuery { get => _SimpleStyleRateQuery; set => _SimpleStyleRateQuery = value; }

        string _SimpleIndusRateQuery;
        internal string SimpleIndusRateQuery { get => _SimpleIndusRateQuery; set => _SimpleIndusRateQuery = value; }

        string _CategoryListQuery;
        internal string CategoryListQuery { get => _CategoryListQuery; set => _CategoryListQuery = value; }

        /// <summary>
        /// Passed as Request.TimeOut on every request; 5000 applies unless the settings override
        /// it.
        /// </summary>
        int _TimeOut= 5000;
        internal int TimeOut { get => _TimeOut; set => _TimeOut = value; }

        public LoginInfo Login(string username, string password, string companyId)
        {
            // Starts a fresh login state: the old LoginInfo is dropped, and the new one holds only
            // the operator number plus a new cookie container.
            this.LoginInfo = new LoginInfo() { operator_no = username};
            this.LoginInfo.CookieContainer = new CookieContainer();
            // Only the host name part of Host becomes the cookie domain, without the scheme, port
            // or path.
            var uri = new Uri(Host);
            var research_version = new Cookie()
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
            // Every Request built afterwards gets this container, which is how the company_id
            // cookie, never expiring and on path /, travels with each call.
            this.LoginInfo.CookieContainer.Add(research_version);
            return this.LoginInfo;
        }
        public LoginInfo Login(LoginInfo loginInfo)
        {
            // Adopts a LoginInfo built elsewhere as it is. Passing null makes every later request
            // send null cookies and a null user_id through the ?. operators.
            this.LoginInfo = loginInfo;
            return this.LoginInfo;
        }
        /// <summary>
        /// Starts as an empty LoginInfo, so requests made before any Login still find an object,
        /// though its operator number and cookies are whatever that object holds.
        /// </summary>
        LoginInfo _LoginInfo = new LoginInfo();
        internal LoginInfo LoginInfo { get => _LoginInfo; set => _LoginInfo = value; }

        public PureFactorAnalysisSession()
        {
            // Loading the settings here means every instance, the static one included, is
            // configured the moment it is built.
            InitSession();         
        }

        private void InitSession()
        {
            // Reads from the first PureFactorAnalysisService element found anywhere in the file at
            // AlphaStatic.SystemSettingPath. Child nodes are read in a fixed order inside one try.
            // Any missing child node or non-numeric number throws, gets logged, and stops the
            // reading there. Values assigned before it stay, and the rest keep their defaults.
            var filepath = AlphaStatic.SystemSettingPath;
            XmlDocument xmlDoc = new XmlDocument();
            
            try
            {
                xmlDoc.Load(filepath);
                var valuationServiceNode = xmlDoc.SelectSingleNode("//PureFactorAnalysisService");
                // With no such element, every property keeps its field default: the numbers 6, 3
                // and 5000, "0" for the stop flag, and null for Host and all paths.
                if (valuationServiceNode == null) return;
                // For example, if TimeOut holds non-numeric text, int.Parse throws after
                // GetProgressTimeOut and Host are set. TimeOut then stays 5000,
                // GetProgressInterval stays 3, and every resource path stays null.
                GetProgressTimeOut = int.Parse(valuationServiceNode.SelectSingleNode("GetProgressTimeOut").InnerText);
                Host = valuationServiceNode.SelectSingleNode("Host").InnerText;
                TimeOut = int.Parse(valuationServiceNode.SelectSingleNode("TimeOut").InnerText);
                GetProgressInterval = int.Parse(valuationServiceNode.SelectSingleNode("GetProgressInterval").InnerText);
                
                StartBacktest = valuationServiceNode.SelectSingleNode("StartBacktest").InnerText;
                StopBacktest = valuationServiceNode.SelectSingleNode("StopBacktest").InnerText;
                HistroyAnalysisParam = valuationServiceNode.SelectSingleNode("HistroyAnalysisParam").InnerText;
                AnalysisFavoriteQuery = valuationServiceNode.SelectSingleNode("AnalysisFavoriteQuery").InnerText;
                AnalysisFavoriteAdd = valuationServiceNode.SelectSingleNode("AnalysisFavoriteAdd").InnerText;
                AnalysisFavoriteDelete = valuationServiceNode.SelectSingleNode("AnalysisFavoriteDelete").InnerText;
                CategoryListQuery = valuationServiceNode.SelectSingleNode("CategoryListQuery").InnerText;
                IsEnableBacktestStopApi = valuationServiceNode.SelectSingleNode("IsEnableBacktestStopApi").InnerText;
                // AnalysisProgress is declared further down but filled here in sequence with the
                // other paths.
                AnalysisProgress = valuationServiceNode.SelectSingleNode("AnalysisProgress").InnerText;
                SimpleLongShortQuery = valuationServiceNode.SelectSingleNode("SimpleLongShortQuery").InnerText;
                SimpleRateQuery = valuationServiceNode.SelectSingleNode("SimpleRateQuery").InnerText;
                SimpleRateCombineQuery = valuationServiceNode.SelectSingleNode("SimpleRateCombineQuery").InnerText;
                SimpleStyleExposureQuery = valuationServiceNode.SelectSingleNode("SimpleStyleExposureQuery").InnerText;
                SimpleIndusExposureQuery = valuationServiceNode.SelectSingleNode("SimpleIndusExposureQuery").InnerText;
                SimpleStyleRateQuery = valuationServiceNode.SelectSingleNode("SimpleStyleRateQuery").InnerText;
                SimpleIndusRateQuery = valuationServiceNode.SelectSingleNode("SimpleIndusRateQuery").InnerText;
            }
            catch (Exception ex)
            {
                // The exception is swallowed after logging, so a bad settings file never stops
                // construction. Callers notice it only through null or default values.
                AlphaStatic.Logger.LogException(ex);
            }
        }

        internal Response Start(FactorAnalysisTestModel model) {
            // Submits a new backtest: a POST to StartBacktest with the model's settings as named
            // fields. Dates go as text, booleans as "1" or "0", and start_balance is always the
            // fixed "1000000000".
            Request request = new Request()
            {
                Domain = this.Host,
                //data_belong、company_id
                Resource = this.StartBacktest,
                Method = Method.POST,
                TimeOut = this.TimeOut,
                CookieContainer = this.LoginInfo ?.CookieContainer
            };
            // operator_no comes from the LoginInfo set by the latest Login call.
            request.AddParameters("user_id", this.LoginInfo ?.operator_no);
            request.AddParameters("analysis_name", model.Name);
            request.AddParameters("factor_id", model.FactorID);
            // The yyyyMMdd format gives eight digits with no separators, year first; every method
            // here formats dates the same way.
            request.AddParameters("start_date", model.StartTime.ToString("yyyyMMdd"));
            request.AddParameters("end_date", model.EndTime.ToString("yyyyMMdd"));
            request.AddParameters("start_balance", "1000000000");
            request.AddParameters("pool_code", model.StockPoolID);
            request.AddParameters("factor_order", model.FactorSort);
            request.AddParameters("new_filter", model.NewStockFilter);
            request.AddParameters("st_filter", model.IsStFilter ? "1": "0");
            request.AddParameters("industry_category", model.IndustryCategory);
            request.AddParameters("benchmark_code", model.Benchmark);
            request.AddParameters("position_frequency", model.HoldPositions);
            request.AddParameters("stock_weight_type", model.StockWeightType);
            request.AddParameters("null_handle_type", model.EmptyHandle);
            request.AddParameters("outlier_type", model.OutliersHandle);
            request.AddParameters("neutralize_type", model.NeutralHandle);
            // style_factor is added only when the list has entries, and then as comma-joined text,
            // so a list of a and b becomes a,b. The history add and update methods send the same
            // list as JSON instead.
            if (model.StyleFactors != null && model.StyleFactors.Count > 0)
                request.AddParameters("style_factor", string.Join(",", model.StyleFactors.Select(s => s)));
            request.AddParameters("data_belong", model.DataBelong);
            request.AddParameters("company_id", model.CompanyID);
            // There is no try here, so any failure in GetResponse reaches the caller, unlike the
            // Try methods below.
            return request.GetResponse();
        }
        internal Response GetCategoryList()
        {
            // A GET on CategoryListQuery with no fields at all, not even user_id, so only the
            // session cookies identify the caller.
            Request request = new Request()
            {
                Domain = this.Host,
                Resource = this.CategoryListQuery,
                Method = Method.GET,
                TimeOut = this.TimeOut,
                CookieContainer = this.LoginInfo ?.CookieContainer
            };
            return request.GetResponse();
        }

        internal Response Stop(FactorAnalysisTestModel model) {
            // Stops the batch identified by model.Id with a POST to StopBacktest and a fixed
            // operation_type of "1". Only the Id is read from the model.
            Request request = new Request()
            {
                Domain = this.Host,
                Resource = this.StopBacktest,
                Method = Method.POST,
                TimeOut = this.TimeOut,
                CookieContainer = this.LoginInfo ?.CookieContainer
            };
            request.AddParameters("user_id", this.LoginInfo ?.operator_no);
            request.AddParameters("batch_id", model.Id);
            request.AddParameters("operation_type", "1");
            return request.GetResponse();
        }

   
        internal Response HistroyFactorAnalysisUpdate(FactorAnalysisTestModel model)
        {

            // The history list uses a single resource, HistroyAnalysisParam, and the HTTP verb
            // picks the operation: GET queries, POST adds, PUT updates and DELETE removes. This
            // PUT resends the parameters for batch model.Id.
            Request request = new Request()
            {
                Domain = this.Host,
                //data_belong、company_id
                Resource = this.HistroyAnalysisParam,
                Method = Method.PUT,
                TimeOut = this.TimeOut,
                CookieContainer = this.LoginInfo ?.CookieContainer
            };
            request.AddParameters("user_id", this.LoginInfo ?.operator_no);
            request.AddParameters("batch_id", model.Id);
            request.AddParameters("analysis_name", model.Name);
            request.AddParameters("factor_id", model.FactorID);
            request.AddParameters("start_date", model.StartTime.ToString("yyyyMMdd"));
            request.AddParameters("end_date", model.EndTime.ToString("yyyyMMdd"));
            request.AddParameters("pool_code", model.StockPoolID);
            request.AddParameters("factor_order", model.FactorSort);
            // Here favorite_status follows model.IsFavorites, while the add method always sends
            // "0".
            request.AddParameters("favorite_status", model.IsFavorites ? "1" : "0");
            request.AddParameters("new_filter", model.NewStockFilter);
            request.AddParameters("st_filter", model.IsStFilter ? "1" : "0");
            request.AddParameters("industry_category", model.IndustryCategory);
            request.AddParameters("benchmark_code", model.Benchmark);
            request.AddParameters("stock_weight_type", model.StockWeightType);
            request.AddParameters("null_handle_type", model.EmptyHandle);
            request.AddParameters("outlier_type", model.OutliersHandle);
            request.AddParameters("neutralize_type", model.NeutralHandle);
            // Sent as JSON, so a list of a and b arrives as ["a","b"] with brackets and quotes,
            // and a null list as the text null.
            request.AddParameters("style_factor", JsonConvert.SerializeObject(model.StyleFactors));
            request.AddParameters("data_belong", model.DataBelong);
            request.AddParameters("company_id", model.CompanyID);
            return request.GetResponse();
        }

        internal Response HistroyFactorAnalysisQuery()
        {

            // Lists every history entry for the current operator; user_id is the only field sent.
            Request request = new Request()
            {
                Domain = this.Host,
                Resource = this.HistroyAnalysisParam,
                Method = Method.GET,
                TimeOut = this.TimeOut,
                CookieContainer = this.LoginInfo ?.CookieContainer
            };
            request.AddParameters("user_id", this.LoginInfo ?.operator_no);
            return request.GetResponse();
        }

        internal Response HistroyFactorAnalysisAdd(FactorAnalysisTestModel model)
         {
            // Records a history entry for model.Id with the full parameter set, including
            // position_frequency and the style factors as JSON.
            Request request = new Request()
            {
                Domain = this.Host,
                Resource = this.HistroyAnalysisParam,
                Method = Method.POST,
                TimeOut = this.TimeOut,
                CookieContainer = this.LoginInfo ?.CookieContainer
            };
            request.AddParameters("user_id", this.LoginInfo ?.operator_no);
            request.AddParameters("batch_id", model.Id);
            request.AddParameters("analysis_name", model.Name);
            request.AddParameters("factor_id", model.FactorID);
            request.AddParameters("start_date", model.StartTime.ToString("yyyyMMdd"));
            request.AddParameters("end_date", model.EndTime.ToString("yyyyMMdd"));
            request.AddParameters("pool_code", model.StockPoolID);
            request.AddParameters("factor_order", model.FactorSort);
            // Always "0", so a new entry never starts as a favorite, whatever model.IsFavorites
            // says.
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
            request.AddParameters("style_factor", JsonConvert.SerializeObject(model.StyleFactors));
            return request.GetResponse();
        }

        internal Response HistroyFactorAnalysisDelete(List<FactorAnalysisTestModel> modelList)
         {
            // Removes several history entries in one call.
            Request request = new Request()
            {
                Domain = this.Host,
                Resource = this.HistroyAnalysisParam,
                Method = Method.DELETE,
                TimeOut = this.TimeOut,
                CookieContainer = this.LoginInfo ?.CookieContainer
            };
            request.AddParameters("user_id", this.LoginInfo ?.operator_no);
            // The ids are comma-joined, so models with Id 7 and 9 give "7,9". The list must not be
            // null, since Select is called on it directly.
            request.AddParameters("batch_id_list", string.Join(",", modelList.Select(s => s.Id)));
            return request.GetResponse();
        }

        internal Response AnalysisFavorite(FactorAnalysisTestModel model)
        {
         
            // Marks batch model.Id as a favorite with a POST to AnalysisFavoriteAdd. Its
            // analysis_type "1" is the same type FavoriteQuery filters on.
            Request request = new Request()
            {
                Domain = this.Host,
                Resource = this.AnalysisFavoriteAdd,
                Method = Method.POST,
                TimeOut = this.TimeOut,
                CookieContainer = this.LoginInfo ?.CookieContainer
            };
            request.AddParameters("user_id", this.LoginInfo ?.operator_no);
            request.AddParameters("batch_id", model.Id);
            request.AddParameters("analysis_type", "1");
            return request.GetResponse();
        }
        internal Response AnalysisFavoriteUpdate(FactorAnalysisTestModel model)
        {
            // Updates a favorite's parameters with a PUT on the AnalysisFavoriteQuery path, the
            // same path FavoriteQuery reads with GET, not the add or delete path.
            Request request = new Request()
            {
                Domain = this.Host,
                Resource = this.AnalysisFavoriteQuery,
                Method = Method.PUT,
                TimeOut = this.TimeOut,
                CookieContainer = this.LoginInfo ?.CookieContainer
            };
            request.AddParameters("user_id", this.LoginInfo ?.operator_no);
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
            // Removes favorites in bulk, joining the ids into batch_id_list with commas as
            // HistroyFactorAnalysisDelete does.
            Request request = new Request()
            {
                Domain = this.Host,
                Resource = this.AnalysisFavoriteDelete,
                Method = Method.DELETE,
                TimeOut = this.TimeOut,
                CookieContainer = this.LoginInfo ?.CookieContainer
            };
            request.AddParameters("user_id", this.LoginInfo ?.operator_no);
            request.AddParameters("batch_id_list", string.Join(",", model.Select(s => s.Id)));
            return request.GetResponse();
        }

        internal Response FavoriteQuery()
        {
            // Lists the operator's favorites of analysis_type "1", which matches what
            // AnalysisFavorite adds.
            Request request = new Request()
            {
                Domain = this.Host,
                Resource = this.AnalysisFavoriteQuery,
                Method = Method.GET,
                TimeOut = this.TimeOut,
                CookieContainer = this.LoginInfo ?.CookieContainer
            };
            request.AddParameters("user_id", this.LoginInfo ?.operator_no);
            request.AddParameters("analysis_type", "1");
            return request.GetResponse();
        }

        internal Response GetSpeed(FactorAnalysisTestModel model) {
            // Asks once for the progress of batch model.Id with a GET on AnalysisProgress. Any
            // repeated polling has to happen in the caller.
            Request request = new Request()
            {
                Domain = this.Host,
                Resource = this.AnalysisProgress,
                Method = Method.GET,
                TimeOut = this.TimeOut,
                CookieContainer = this.LoginInfo ?.CookieContainer
            };
            request.AddParameters("batch_id", model.Id);
            request.AddParameters("user_id", this.LoginInfo ?.operator_no);
            return request.GetResponse();
        }

        string _AnalysisProgress;
        internal string AnalysisProgress { get => _AnalysisProgress; set => _AnalysisProgress = value; }

        /// <summary>
        /// 尝试拉取多空收益对比数据
        /// </summary>
        internal bool TrySimpleLongShortQuery(string batchid, out Response response)
        {
            // Returns true with response set whenever GetResponse returns without throwing,
            // whatever the response holds. On an exception, the message is logged, response stays
            // null and the result is false.
            bool isSuccess = false;
            response = null;
            Request request = new Request()
            {
                Domain = this.Host,
                Resource = this.SimpleLongShortQuery,
                Method = Method.GET,
                TimeOut = this.TimeOut,
                CookieContainer = this.LoginInfo ?.CookieContainer
            };
            request.AddParameters("user_id", this.LoginInfo ?.operator_no);
            request.AddParameters("batch_id", batchid);
            // Only GetResponse is inside the try, so errors while building the request above still
            // reach the caller.
            try
            {
                response = request.GetResponse();
                isSuccess = true;
            }
            catch (Exception ex)
            {
                AlphaStatic.Logger.LogError(ex.Message.ToString());
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {
                }));
            }
            return isSuccess;
        }
        internal bool TrySimpleRateQuery(string batchid, out Response response)
        {
            // Same pattern as TrySimpleLongShortQuery against SimpleRateQuery: true only when
            // GetResponse did not throw, otherwise false with a null response.
            bool isSuccess = false;
            response = null;
            Request request = new Request()
            {
                Domain = this.Host,
                Resource = this.SimpleRateQuery,
                Method = Method.GET,
                TimeOut = this.TimeOut,
                CookieContainer = this.LoginInfo ?.CookieContainer
            };
            request.AddParameters("user_id", this.LoginInfo ?.operator_no);
            request.AddParameters("batch_id", batchid);
            try
            {
                response = request.GetResponse();
                isSuccess = true;
            }
            catch (Exception ex)
            {
                AlphaStatic.Logger.LogError(ex.Message.ToString());
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {
                }));
            }
            return isSuccess;
        }

        internal bool TrySimpleRateCombineQuery(string batchid, out Response response)
        {
            // Same pattern against SimpleRateCombineQuery, with the batch chosen by batchid and
            // the operator by LoginInfo.
            bool isSuccess = false;
            response = null;
            Request request = new Request()
            {
                Domain = this.Host,
                Resource = this.SimpleRateCombineQuery,
                Method = Method.GET,
                TimeOut = this.TimeOut,
                CookieContainer = this.LoginInfo ?.CookieContainer
            };
            request.AddParameters("user_id", this.LoginInfo ?.operator_no);
            request.AddParameters("batch_id", batchid);
            try
            {
                response = request.GetResponse();
                isSuccess = true;
            }
            catch (Exception ex)
            {
                AlphaStatic.Logger.LogError(ex.Message.ToString());
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {
                }));
            }
            return isSuccess;
        }
        internal bool TrySimpleStyleExposureQuery(string batchid, out Response response)
        {
            // Same pattern against SimpleStyleExposureQuery; failures are logged by message only
            // and turn into false.
            bool isSuccess = false;
            response = null;
            Request request = new Request()
            {
                Domain = this.Host,
                Resource = this.SimpleStyleExposureQuery,
                Method = Method.GET,
                TimeOut = this.TimeOut,
                CookieContainer = this.LoginInfo ?.CookieContainer
            };
            request.AddParameters("user_id", this.LoginInfo ?.operator_no);
            request.AddParameters("batch_id", batchid);
            try
            {
                response = request.GetResponse();
                isSuccess = true;
            }
            catch (Exception ex)
            {
                AlphaStatic.Logger.LogError(ex.Message.ToString());
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {
                }));
            }
            return isSuccess;
        }
        internal bool TrySimpleIndusExposureQuery(string batchid, out Response response)
        {
            // Same pattern against SimpleIndusExposureQuery; response is null whenever the result
            // is false.
            bool isSuccess = false;
            response = null;
            Request request = new Request()
            {
                Domain = this.Host,
                Resource = this.SimpleIndusExposureQuery,
                Method = Method.GET,
                TimeOut = this.TimeOut,
                CookieContainer = this.LoginInfo ?.CookieContainer
            };
            request.AddParameters("user_id", this.LoginInfo ?.operator_no);
            request.AddParameters("batch_id", batchid);
            try
            {
                response = request.GetResponse();
                isSuccess = true;
            }
            catch (Exception ex)
            {
                AlphaStatic.Logger.LogError(ex.Message.ToString());
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {
                }));
            }
            return isSuccess;
        }
        internal bool TrySimpleStyleRateQuery(string batchid, out Response response)
        {
            // Same pattern against SimpleStyleRateQuery; a true result says nothing about the
            // content of the response.
            bool isSuccess = false;
            response = null;
            Request request = new Request()
            {
                Domain = this.Host,
                Resource = this.SimpleStyleRateQuery,
                Method = Method.GET,
                TimeOut = this.TimeOut,
                CookieContainer = this.LoginInfo ?.CookieContainer
            };
            request.AddParameters("user_id", this.LoginInfo ?.operator_no);
            request.AddParameters("batch_id", batchid);
            try
            {
                response = request.GetResponse();
                isSuccess = true;
            }
            catch (Exception ex)
            {
                AlphaStatic.Logger.LogError(ex.Message.ToString());
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {
                }));
            }
            return isSuccess;
        }
        internal bool TrySimpleIndusRateQuery(string batchid, out Response response)
        {
            // Same pattern against SimpleIndusRateQuery, the last of the per-batch result queries
            // sharing user_id and batch_id.
            bool isSuccess = false;
            response = null;
            Request request = new Request()
            {
                Domain = this.Host,
                Resource = this.SimpleIndusRateQuery,
                Method = Method.GET,
                TimeOut = this.TimeOut,
                CookieContainer = this.LoginInfo ?.CookieContainer
            };
            request.AddParameters("user_id", this.LoginInfo ?.operator_no);
            request.AddParameters("batch_id", batchid);
            try
            {
                response = request.GetResponse();
                isSuccess = true;
            }
            catch (Exception ex)
            {
                AlphaStatic.Logger.LogError(ex.Message.ToString());
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {
                }));
            }
            return isSuccess;
        }
       
    }
}
