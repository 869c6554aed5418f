/*
 * Wraps the backtest service's HTTP API. The caller fills in Host and the resource paths, calls
 * Login to build the login record, and then each request method builds a Common.Request and
 * returns the Common.Response from GetResponse. Login contacts no server: it only records the
 * operator and company, and puts a company_id cookie for the host into a fresh CookieContainer.
 * Every request method targets Host plus one resource path, applies TimeOut, sends user_id from
 * LoginInfo and adds its own parameters. Login should therefore run before any request that must
 * carry the real user.
 */
using System;
using System.Linq;
using System.Net;
namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Session
{
    #region 登断相关
    /// <summary>
    /// 登录登出
    /// </summary>
    internal class BacktestSession
    {
        #region 组件属性
        #region URI
        /// <summary>
        /// ip
        /// </summary>
        internal string Host { get; set; }
        /// <summary>
        /// 上级目录
        /// </summary>
        internal string HomePage { get; set; }
        internal string LoginURL { get; set; }
        /// <summary>
        /// 回测详情
        /// </summary>
        internal string BacktestDetailQuery { get; set; }
        /// <summary>
        /// 仓库信息
        /// </summary>
        internal string PositionInfoQuery { get; set; }
        /// <summary>
        /// 模型信息
        /// </summary>
        internal string ModelInfoQuery { get; set; }
        /// <summary>
        /// 证券池信息
        /// </summary>
        internal string PoolInfoQuery { get; set; }
        
        internal string ModelInfoQueryList { get; set; }

        internal string PoolInfoQueryList { get; set; }
        internal string FactorInfoQueryList { get; set; }

        internal string CheckServerURI { get; set; }
        /// <summary>
        /// 授权码
        /// </summary>
        internal string AuthCode { get; set; }
        /// <summary>
        /// 账号类型
        /// </summary>
        internal string AccountType { get; set; }
        /// <summary>
        /// 回测开始
        /// </summary>
        internal string BacktestStart { get; set; }
        /// <summary>
        /// 回测停止
        /// </summary>
        internal string BacktestStop { get; set; }
        /// <summary>
        /// 回测进度
        /// </summary>
        internal string BacktestProgressQuery { get; set; }
        /// <summary>
        /// 系统设置
        /// </summary>
        internal string SystemSetting { get; set; }

        /// <summary>
        /// 日历场景
        /// </summary>
        internal string SceneCalendar { get; set; }
        /// <summary>
        /// Path for the list of scenes, read only by QuerySceneInfo; the four single-scene calls
        /// all share SceneCalendar instead.
        /// </summary>
        internal string SceneCalendarList { get; set; }
        /// <summary>
        /// Path read by GetBacktestRisk, which sends exactly the same date and paging parameters as
        /// GetBacktestDetails but to this resource.
        /// </summary>
        internal string BacktestRiskQuery { get; set; }
        #endregion


        #endregion

        #region 业务逻辑
        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="username">用户名</param>
        /// <param name="password">密码</param>
        /// <param name="companyId">公司id</param>
        /// <returns></returns>
        internal Common.LoginInfo Login(string username, string password, string companyId)
        {
            // A new record replaces any earlier one, so cookies gathered by a previous Login are
            // dropped with it.
            LoginInfo = new Common.LoginInfo { operator_no = username,company_id= companyId };
            LoginInfo.CookieContainer = new CookieContainer();
            // Host must be an absolute URI. A null Host throws ArgumentNullException and a
            // relative one throws UriFormatException, which leaves LoginInfo holding the new
            // record with an empty cookie container.
            var uri = new Uri(Host);
            // The cookie's Domain is only the host name part of Host, with no scheme or port. With
            // Path "/" and the maximum expiry, the container offers it on every path of that host
            // for as long as the container lives.
            var cookie = new System.Net.Cookie
            {
                Name = "company_id",
                Domain = uri.Host,
                Path = "/",
                Value = companyId,
                Secure = false,
                Expires = DateTime.MaxValue,
                Expired = false,
                HttpOnly = false,
            };
            LoginInfo.CookieContainer.Add(cookie);
            // The same object stays in LoginInfo, so the caller and every later request share it.
            return LoginInfo;
        }

        /// <summary>
        /// 获取回测详情
        /// </summary>
        /// <param name="backtestID"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="offset"></param>
        /// <param name="rowCount"></param>
        /// <returns></returns>
        internal Common.Response GetBacktestDetails(string backtestID, DateTime startTime, DateTime endTime, int offset, int rowCount)
        {
            // Offset and rowCount are sent unchanged as decimal strings; nothing here checks them
            // for zero or negative values.
            var req = new Common.Request();
            req.Domain = Host;
            req.Resource = BacktestDetailQuery;
            req.Method = Common.Enums.Method.GET;
            req.TimeOut = TimeOut;
            // LoginInfo starts as an empty instance, so it is null only if set so from outside;
            // before Login the request uses whatever cookie container and operator_no that empty
            // instance holds.
            req.CookieContainer = LoginInfo?.CookieContainer;
            req.AddParameters("user_id", LoginInfo?.operator_no);
            req.AddParameters("backtest_id", backtestID);
            // Dates go out as eight digits, year then month then day, with no separators, and the
            // time of day is dropped, so any time on the same day gives the same value.
            req.AddParameters("start_date", startTime.ToString("yyyyMMdd"));
            req.AddParameters("end_date", endTime.ToString("yyyyMMdd"));
            req.AddParameters("row_count", rowCount.ToString());
            req.AddParameters("offset", offset.ToString());
            return req.GetResponse();
        }

        /// <summary>
        /// 获取回测详情(风控信号)
        /// </summary>
        /// <param name="backtestID"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="offset"></param>
        /// <param name="rowCount"></param>
        /// <returns></returns>
        internal Common.Response GetBacktestRisk(string backtestID, DateTime startTime, DateTime endTime, int offset, int rowCount)
        {
            // Same request shape and parameter names as GetBacktestDetails, pointed at
            // BacktestRiskQuery.
            var req = new Common.Request();
            req.Domain = Host;
            req.Resource = BacktestRiskQuery;
            req.Method = Common.Enums.Method.GET;
            req.TimeOut = TimeOut;
            req.CookieContainer = LoginInfo?.CookieContainer;
            req.AddParameters("user_id", LoginInfo?.operator_no);
            req.AddParameters("backtest_id", backtestID);
            req.AddParameters("start_date", startTime.ToString("yyyyMMdd"));
            req.AddParameters("end_date", endTime.ToString("yyyyMMdd"));
            req.AddParameters("row_count", rowCount.ToString());
            req.AddParameters("offset", offset.ToString());
            return req.GetResponse();
        }

        /// <summary>
        /// 获取调仓信息
        /// </summary>
        /// <param name="batchID"></param>
        /// <returns></returns>
        internal Common.Response GetPositionInfo(string batchID)
        {
            var req = new Common.Request();
            req.Domain = Host;
            req.Resource = PositionInfoQuery;
            req.Method = Common.Enums.Method.GET;
            req.CookieContainer = LoginInfo?.CookieContainer;
            req.TimeOut = TimeOut;
            req.AddParameters("user_id", LoginInfo?.operator_no);
            // Both order_type and row_count are fixed at "1" for every call, so batchID is the
            // only value the caller controls.
            req.AddParameters("order_type", "1");
            req.AddParameters("row_count", "1");
            req.AddParameters("batch_id", batchID);
            return req.GetResponse();
        }
        /// <summary>
        /// 序列化对象
        /// </summary>
        /// <param name="obj"> 返回json对象 </param>
        /// <returns></returns>
        private string GetJson(Object obj)
        {
            // Uses Newtonsoft.Json default settings; a null object becomes the text "null".
            return Newtonsoft.Json.JsonConvert.SerializeObject(obj);
        }
        /// <summary>
        /// 停止回溯
        /// </summary>
        /// <param name="bathcId"> 批处理id </param>
        /// <returns></returns>
        internal Common.Response Stop(string bathcId)
        {
            // Posts to BacktestStop with operation_type fixed at "1"; the batch id is passed
            // through as given.
            var req = new Common.Request();
            req.Domain = Host;
            req.Resource = BacktestStop;
            req.Method = Common.Enums.Method.POST;
            req.TimeOut = TimeOut;
            req.AddParameters("user_id", LoginInfo?.operator_no);
            req.AddParameters("batch_id", bathcId);
            req.AddParameters("operation_type", "1");
            return req.GetResponse();
        }

        /// <summary>
        /// 开始回测
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        internal Common.Response Start(Entity.BackTestParameter param)
        {
            // The whole parameter object is written to the debug log as JSON before the request is
            // built, so the log shows every field, including both parameter blocks.
            if (param != null)
                AlphaStatic.Logger.LogDebug(Newtonsoft.Json.JsonConvert.SerializeObject(param));
            var req = new Common.Request();
            req.Domain = Host;
            req.Resource = BacktestStart;
            req.Method = Common.Enums.Method.POST;
            req.TimeOut = TimeOut;
            req.AddParameters("user_id", LoginInfo?.operator_no);
            // Both dates use the same eight-digit year-month-day form as the query methods.
            req.AddParameters("start_date", param.StartDate.ToString("yyyyMMdd"));
            req.AddParameters("end_date", param.EndDate.ToString("yyyyMMdd"));
            req.AddParameters("frequency", param.Frequency);
            // The invariant culture keeps a dot as the decimal separator whatever the machine's
            // regional settings, so 1000000.5 is sent as "1000000.5" and never as "1000000,5".
            req.AddParameters("start_balance", param.StartBalance.ToString(System.Globalization.CultureInfo.InvariantCulture));
            req.AddParameters("business_type", param.BusinessType.ToString());
            req.AddParameters("model_id", param.ModelID);
            req.AddParameters("code_list", param.CodeList);
            // Each parameter block is serialized into one JSON string and sent as a single
            // parameter value, not expanded into separate fields.
            req.AddParameters("basic_params", GetJson(param.BasicParams));
            req.AddParameters("advanced_params", GetJson(param.AdvancedParams));
            req.AddParameters("strategy_type", param.StrategyType.ToString());
            return req.GetResponse();
        }

        /// <summary>
        /// 获取进度
        /// </summary>
        /// <param name="batchId"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        internal Common.Response GetBacktestProgressQuery(string batchId, int offset)
        {
            // Every call asks for up to 50 progress rows starting at the given offset.
            var req = new Common.Request();
            req.Domain = Host;
            req.Resource = BacktestProgressQuery;
            req.Method = Common.Enums.Method.GET;
            req.CookieContainer = LoginInfo?.CookieContainer;
            req.TimeOut = TimeOut;
            req.AddParameters("user_id", LoginInfo?.operator_no);
            req.AddParameters("batch_id", batchId);
            req.AddParameters("offset", offset.ToString());
            req.AddParameters("row_count", "50");
            return req.GetResponse();
        }

        /// <summary>
        /// 查询系统设置
        /// </summary>
        /// <returns></returns>
        internal Common.Response QuerySystemSetting()
        {
            // Reads the current settings for the logged-in user; UpdateSystemSetting writes to the
            // same resource with POST.
            var req = new Common.Request();
            req.Domain = Host;
            req.Resource = SystemSetting;
            req.Method = Common.Enums.Method.GET;
            req.CookieContainer = LoginInfo?.CookieContainer;
            req.TimeOut = TimeOut;
            req.AddParameters("user_id", LoginInfo?.operator_no);
            return req.GetResponse();
        }
        /// <summary>
        /// Posts the settings back to SystemSetting and renames each model field to the server's
        /// key: StockWeightType becomes factor_weight_type, TWareHousePeriod becomes
        /// position_frequency, Index becomes benchmark_code, FactorMethod becomes factor_calc_type
        /// and Gear becomes factor_calc_gear.
        /// </summary>
        internal Common.Response UpdateSystemSetting(Entity.SysSettingModel model)
        {
            var req = new Common.Request();
            req.Domain = Host;
            req.Resource = SystemSetting;
            req.Method = Common.Enums.Method.POST;
            req.CookieContainer = LoginInfo?.CookieContainer;
            req.TimeOut = TimeOut;
            req.AddParameters("user_id", LoginInfo?.operator_no);
            req.AddParameters("factor_weight_type", model.StockWeightType.ToString());
            req.AddParameters("position_frequency", model.TWareHousePeriod.ToString());
            req.AddParameters("benchmark_code", model.Index);
            req.AddParameters("factor_calc_type", model.FactorMethod.ToString());
            req.AddParameters("factor_calc_gear", model.Gear.ToString());
            // The ratio is formatted with the invariant culture, so it always uses a dot as the
            // decimal separator.
            req.AddParameters("position_cost_ratio", model.TWareHouseRate.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return req.GetResponse();
        }

        #region 日历相关
        /// <summary>
        /// Lists scenes through SceneCalendarList, sending only user_id along with the login
        /// cookie.
        /// </summary>
        internal Common.Response QuerySceneInfo()
        {
            var req = new Common.Request();
            req.Domain = Host;
            req.Resource = SceneCalendarList;
            req.Method = Common.Enums.Method.GET;
            req.CookieContainer = LoginInfo?.CookieContainer;
            req.TimeOut = TimeOut;
            req.AddParameters("user_id", LoginInfo?.operator_no);
            return req.GetResponse();
        }
        /// <summary>
        /// The four single-scene calls share the SceneCalendar path and differ only in verb and
        /// parameters: GET here, POST in AddSceneInfo, PUT in UpdateSceneInfo and DELETE in
        /// DeleteSceneInfo.
        /// </summary>
        internal Common.Response QuerySingleSceneInfo(Entity.SceneInfo scene)
        {
            var req = new Common.Request();
            req.Domain = Host;
            req.Resource = SceneCalendar;
            req.Method = Common.Enums.Method.GET;
            req.CookieContainer = LoginInfo?.CookieContainer;
            req.TimeOut = TimeOut;
            req.AddParameters("user_id", LoginInfo?.operator_no);
            req.AddParameters("scene_id", scene.ID.ToString());
            return req.GetResponse();
        }
        /// <summary>
        /// Sends no scene_id, only the name, the date range and the memo. A null scene or
        /// scene.Name throws before any request is made.
        /// </summary>
        internal Common.Response AddSceneInfo(Entity.SceneInfo scene)
        {
            var req = new Common.Request();
            req.Domain = Host;
            req.Resource = SceneCalendar;
            req.Method = Common.Enums.Method.POST;
            req.CookieContainer = LoginInfo?.CookieContainer;
            req.TimeOut = TimeOut;
            req.AddParameters("user_id", LoginInfo?.operator_no);
            req.AddParameters("scene_name", scene.Name.ToString());
            req.AddParameters("start_date", scene.Start.ToString("yyyyMMdd"));
            req.AddParameters("end_date", scene.End.ToString("yyyyMMdd"));
            req.AddParameters("memo", scene.Des);
            return req.GetResponse();
        }
        /// <summary>
        /// Sends the same fields as AddSceneInfo plus scene_id taken from scene.ID.
        /// </summary>
        internal Common.Response UpdateSceneInfo(Entity.SceneInfo scene)
        {
            var req = new Common.Request();
            req.Domain = Host;
            req.Resource = SceneCalendar;
            req.Method = Common.Enums.Method.PUT;
            req.CookieContainer = LoginInfo?.CookieContainer;
            req.TimeOut = TimeOut;
            req.AddParameters("user_id", LoginInfo?.operator_no);
            req.AddParameters("scene_id", scene.ID.ToString());
            req.AddParameters("scene_name", scene.Name.ToString());
            req.AddParameters("start_date", scene.Start.ToString("yyyyMMdd"));
            req.AddParameters("end_date", scene.End.ToString("yyyyMMdd"));
            req.AddParameters("memo", scene.Des);
            return req.GetResponse();
        }
        /// <summary>
        /// Sends only user_id and scene_id, so apart from ID the other fields of scene are ignored.
        /// </summary>
        internal Common.Response DeleteSceneInfo(Entity.SceneInfo scene)
        {
            var req = new Common.Request();
            req.Domain = Host;
            req.Resource = SceneCalendar;
            req.Method = Common.Enums.Method.DELETE;
            req.CookieContainer = LoginInfo?.CookieContainer;
            req.TimeOut = TimeOut;
            req.AddParameters("user_id", LoginInfo?.operator_no);
            req.AddParameters("scene_id", scene.ID.ToString());
            return req.GetResponse();
        }
        #endregion

        /// <summary>
        /// 获取因子配置
        /// </summary>
        /// <returns></returns>
        internal Common.Response GetFactorList()
        {
            // Unlike the other calls, this path is a fixed literal rather than a settable
            // property.
            var req = new Common.Request();
            req.Domain = Host;
            req.Resource = "/factors/factor_set";
            req.Method = Common.Enums.Method.GET;
            req.CookieContainer = LoginInfo?.CookieContainer;
            req.TimeOut = TimeOut;
            req.AddParameters("user_id", LoginInfo?.operator_no);
            // company_id from the login record is sent as a parameter in addition to the cookie
            // that Login placed in the container.
            req.AddParameters("company_id", LoginInfo?.company_id);
            return req.GetResponse();
        }
        #endregion
        #region 组件对象
        /// <summary>
        /// 获取进度超时(min)
        /// </summary>
        internal int GetProgressTimeOut { get; set; } = 6;
        /// <summary>
        /// 获取进度间隔(s)
        /// </summary>
        internal int GetProgressInterval { get; set; } = 3;
        /// <summary>
        /// 通信超时时间（ms单位）
        /// </summary>
        internal int TimeOut { get; set; } = 5000;

        /// <summary>
        /// Starts as an empty record rather than null, so the LoginInfo?. reads in the request
        /// methods still find an object before Login replaces it.
        /// </summary>
        internal Common.LoginInfo LoginInfo { get; set; } = new Common.LoginInfo();
        #endregion
        #region 构造函数
        public BacktestSession()
        {
        }
        #endregion
    }
    #endregion
}
