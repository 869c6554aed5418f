/*
 * Wraps a backtesting web service's HTTP API: each public method builds a Request against
 * ServerHost plus a fixed resource path, adds form parameters, sends it and hands the reply to
 * Common, which turns the JSON body into a typed response or an error object. Initialize must run
 * first, because it sets ServerHost and fills the static cookie container that every request
 * carries. All instances share that container, so the first Initialize call fixes the cookies for
 * the whole process. Strategy records go through create, update, build and delete calls. The view
 * calls then read logs, profiles, statistics, trade records and daily K-line data.
 */
using Backtesting.Client;
using QUABERIX.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace QUABERIX.Engine.BackTesting.BRINOLIA.Server
{
	//BizType		业务类型		必在请求中手动添加
	//StrategyName		策略名称		必填
	//StartDate		开始回测日期		必填
	//EndDate		结束回测日期		必填
	//Universe		股票范围（股票代码，逗号分隔）	必填
	//Benchmark		比较基准		必填
	//Frequency		调仓频率		必填
	//StartBalance		初始资金		必填
	//StrategyContent	策略内容		必填
	//StockStartBalance	股票初始资金		必填
	//FutureStartBalance	期货初始资金		必填
	//FutureCloseMode		期货平仓模式		必填
	//EnableProfiler	多线程计算（0开启调试、1关闭调试）	必填
	//EnableDebug		启用debug		选填
	//Params json array 格式		选填
	//[[key,value,desc],[key,value,desc]]

	public class Api
	{
		/// <summary>
		/// Base address used as every Request's Domain and by GetDebugResource; it stays empty
		/// until Initialize succeeds in setting it.
		/// </summary>
		internal string ServerHost;
		/// <summary>
		/// Static, so it is shared by all Api instances; a non-null value also serves as the
		/// "already initialized" flag checked in Initialize.
		/// </summary>
		private static CookieContainer mCookies;

		/// <summary>
		/// ServerHost starts empty, so any request built before Initialize has an empty Domain.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Api()
		{
			ServerHost = string.Empty;
		}

		#region 初始化及测试访问
		/// <summary>
		/// Only the first call that gets past Uri parsing takes effect: once mCookies exists, later
		/// calls from any instance return before touching ServerHost or the cookies.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Initialize(string host, string user)
		{
			if (mCookies != null)
				return;

			// ServerHost is assigned before the Uri is parsed. If the host string is not a valid
			// absolute URI, the Uri constructor throws, ServerHost keeps the bad value and
			// mCookies stays null, so a later call can retry.
			ServerHost = host;
			Uri tmpHost = new Uri(host);

			mCookies = new CookieContainer();            
            // The cookie domain is only the host name taken from the Uri, without scheme or port.
            // Expires is DateTime.MaxValue so the cookie never lapses while the process runs.
            mCookies.Add(new Cookie { Domain = tmpHost.Host, Path = "/", Name = "user_id", Value = user, Expires = DateTime.MaxValue, HttpOnly = false, Secure = false });
			// 登陆信息，? user_id = "admin" & password = "admin"
			mCookies.Add(new Cookie { Domain = tmpHost.Host, Path = "/", Name = "password", Value = "admin", Expires = DateTime.MaxValue, HttpOnly = false, Secure = false });
		}
		#endregion
		#region 策略管理
		/// <summary>
		///     创建新的策略
		/// </summary>
		/// <param name="bizType"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public StrategyResponse CreateNewStrategy(string bizType)
		{
			/*
			 * 	描述: 拷贝该策略
				<service url="/v1/strategy/" returnType="JSON" method="GET">
					<parameter key="biz_type" type="string" default="沪深">业务类型(复制时使用)</parameter>
				</service>
			 */
			var request = new Request
			{
				Domain = ServerHost,
				Resource = "/v1/strategy/",
				Method = Method.GET,
				CookieContainer = mCookies
			};
			// Same resource and GET verb as GetStrategyList; only this biz_type parameter tells
			// the two calls apart.
			request.AddParameters("biz_type", bizType);
			// Blocks on the synchronous GetResponse, unlike the later async methods.
			return Common<StrategyResponse>(request.GetResponse());
		}
		/// <summary>
		///     获取所有用户的策略列表
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public StrategyListResponse GetStrategyList()
		{
			// 	描述: 获取策略列表
			//<service url="/v1/strategy/" returnType="JSON" method="GET">
			//</service>
			var request = new Request
			{
				Domain = ServerHost,
				Resource = "/v1/strategy/",
				Method = Method.GET,
				CookieContainer = mCookies
			};
			// No parameters are added, so the reply is whatever list the server returns for the
			// cookie identity.
			return Common<StrategyListResponse>(request.GetResponse());
		}

		/// <summary>
		///     获取某个策略
		/// </summary>
		/// <param name="strategyId"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public StrategyResponse GetStrategy(string strategyId)
		{
			/*
			 * 	描述: 获取策略信息
					<service url="/v1/strategy/(id:int)" returnType="JSON" method="GET">
					</service>
			 */
			var request = new Request
			{
				Domain = ServerHost,
				Resource = "/v1/strategy/" + strategyId,
				Method = Method.GET,
				CookieContainer = mCookies
			};
			// The id is concatenated straight into the path without a separator check, e.g. "42"
			// gives "/v1/strategy/42".
			return Common<StrategyResponse>(request.GetResponse());
		}
        /// <summary>
        /// 创建策略
        /// </summary>
        /// <param name="strategy"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<StrategyResponse> CreateStrategy(BRINOLIAStrategyInfo strategy)
        {
            // A null strategy is answered locally with ErrorNo -1 and no request is sent.
            if (strategy == null)
            {
                return new StrategyResponse { ErrorNo = -1, ErrorInfo = "策略信息不能为空" };
            }
            var request = new Request
            {
                Domain = ServerHost,
                Resource = "/v1/strategy/",
                Method = Method.POST,
                CookieContainer = mCookies
            };
            request.AddParameters("strategy_name", strategy.StrategyName);
            // Dates go out zero-padded as year-month-day; any time-of-day part is dropped.
            request.AddParameters("start_date", strategy.StartDate.ToString("yyyy-MM-dd"));
            request.AddParameters("end_date", strategy.EndDate.ToString("yyyy-MM-dd"));
            // run_type is always "1" here. Unlike UpdateStrategy, this call sends neither universe
            // nor params.
            request.AddParameters("run_type", "1");
            request.AddParameters("benchmark", strategy.Benchmark);
			request.AddParameters("frequency", strategy.Frequency);
            request.AddParameters("start_balance", strategy.StartBalance);
            request.AddParameters("strategy_content", strategy.StrategyContent);
			// Both balances are sent as their ToString text, while start_balance is passed as it
			// is.
			request.AddParameters("stock_start_balance", strategy.StockStartBalance.ToString());
			request.AddParameters("future_start_balance", strategy.FutureStartBalance.ToString());
            // Frequency is sent as the raw value here; only BuildStrategy maps it through
            // ConvertErrorFrequence.
            return Common<StrategyResponse>(await request.GetResponseAsync());
        }

        /// <summary>
        /// 更新策略
        /// </summary>
        /// <param name="strategy"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<CommonResponse> UpdateStrategy(BRINOLIAStrategyInfo strategy)
        {
            // Null input yields a local CommonResponse with ErrorNo -1, matching the other
            // strategy methods.
            if (strategy == null)
            {
                return new CommonResponse { ErrorNo = -1, ErrorInfo = "策略信息不能为空" };
            }
            // IgnoreEmptyParameter is set to false here and in BuildStrategy, but is left unset by
            // every other request in this class.
            var request = new Request
            {
                Domain = ServerHost,
                Resource = "/v1/strategy/",
                Method = Method.PUT,
                CookieContainer = mCookies,
                IgnoreEmptyParameter = false
            };
            // The strategy is identified by strategy_id in the form body, not in the path, even
            // though the resource is the same as for creation.
            request.AddParameters("strategy_id", strategy.StrategyId);
            request.AddParameters("strategy_name", strategy.StrategyName);
            request.AddParameters("start_date", strategy.StartDate.ToString("yyyy-MM-dd"));
            request.AddParameters("end_date", strategy.EndDate.ToString("yyyy-MM-dd"));
            request.AddParameters("universe", strategy.Universe);
            request.AddParameters("benchmark", strategy.Benchmark);
			request.AddParameters("frequency", strategy.Frequency);
            request.AddParameters("start_balance", strategy.StartBalance);
            request.AddParameters("strategy_content", strategy.StrategyContent);
			request.AddParameters("stock_start_balance", strategy.StockStartBalance.ToString());
			request.AddParameters("future_start_balance", strategy.FutureStartBalance.ToString());
			// Each parameter becomes a three-element [key, value, description] array inside one
			// outer JSON array, serialized to text as a single "params" field.
			var array = new JArray();
			foreach (var param in strategy.Params)
			{
				array.Add( new JArray(param.Key, param.Value, param.Description));
			}
			request.AddParameters("params", array.ToString());
            return Common<CommonResponse>(await request.GetResponseAsync());
        }

		/// <summary>
		/// 删除策略
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public async Task<DeleteResponse> DeleteStrategy(string id)
		{
			// Unlike the other strategy calls there is no null check; the id is passed to the
			// server unchanged.
			var request = new Request
			{
				Domain = ServerHost,
				Resource = "/v1/strategy/",
				Method = Method.DELETE,
				CookieContainer = mCookies
			};
			request.AddParameters("strategy_id", id);
			return Common<DeleteResponse>(await request.GetResponseAsync());
		}

        /// <summary>
        /// 回测
        /// </summary>
        /// <param name="strategy"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<BuildResponse> BuildStrategy(BRINOLIAStrategyInfo strategy)
        {
            // A null strategy returns BuildResponse ErrorNo -1 without contacting the server.
            if (strategy == null)
            {
                return new BuildResponse { ErrorNo = -1, ErrorInfo = "策略信息不能为空" };
            }
            var request = new Request
            {
                Domain = ServerHost,
                Resource = "/v1/build_plan/",
                Method = Method.POST,
                CookieContainer = mCookies,
                IgnoreEmptyParameter = false
            };
            request.AddParameters("strategy_id", strategy.StrategyId);
            request.AddParameters("strategy_content", strategy.StrategyContent);
            request.AddParameters("start_date", strategy.StartDate.ToString("yyyy-MM-dd"));
            request.AddParameters("end_date", strategy.EndDate.ToString("yyyy-MM-dd"));
            // Frequency is the only field translated before sending; see ConvertErrorFrequence.
            request.AddParameters("frequency", ConvertErrorFrequence(strategy.Frequency));
            request.AddParameters("benchmark", strategy.Benchmark);
            request.AddParameters("start_balance", strategy.StartBalance);
			request.AddParameters("stock_start_balance", strategy.StockStartBalance.ToString());
			request.AddParameters("future_start_balance", strategy.FutureStartBalance.ToString());
            // A business type containing "沪深" gets IntradayClose with 0 next-day holding days;
            // every other business type, including one without that text, gets CurrentClose with
            // 1.
            if (strategy.BusinessType.Contains("沪深"))
            {
                request.AddParameters("close_mode", "IntradayClose");
                request.AddParameters("max_next_day_holding_days", "0");
            }
            else
            {
                request.AddParameters("close_mode", "CurrentClose");
                request.AddParameters("max_next_day_holding_days", "1");
            }
            request.AddParameters("biz_type", strategy.BusinessType);
			// Both flags are sent as "1" when true and "0" when false, so run_mode follows
			// EnableProfiler directly.
			request.AddParameters("run_mode", strategy.EnableProfiler? "1": "0");
			request.AddParameters("enable_debug", strategy.EnableDebug ? "1" : "0");
            var result = Common<BuildResponse>(await request.GetResponseAsync());
			// Common always returns an object, so RemoteAddr is filled in for error results as
			// well as successful ones.
			result.RemoteAddr = GetDebugResource();
            return result;
        }
        #endregion
		/// <summary>
        /// 获取调试网页地址
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDebugResource()
        {
			// A trailing slash on ServerHost is trimmed first so that exactly one slash joins the
			// host to "/web/debug/". An empty ServerHost yields just "/web/debug/".
			return $"{ServerHost.TrimEnd('/')}/web/debug/";
        }

		/// <summary>
		/// Only two values are mapped: "每月" becomes "Month" and "每天" becomes "Day". Any other text,
		/// such as "每周" or an already English "Week", is returned unchanged, and null passes
		/// through as null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ConvertErrorFrequence(string frequence)
		{
			/*
			 * 每分钟：Minute
				每半小时：Half_day
				每天：Day
				每周：Week
				每月：Month
			 * */

			switch (frequence)
			{
				case "每月":
					return "Month";
				case "每天":
					return "Day";
				default:
					return frequence;
			}
		}

		#region 回测视图接口
		/// <summary>
		/// 获取执行日志
		/// </summary>
		/// <param name="id"></param>
		/// <param name="offset"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public async Task<LogResponse> GetExecuteLog(string id, int offset)
		{
			/*
			 * 	描述: 获取回测执行日志
				<service url="/v1/execute_info/(id:int)/log/(offset:int)" returnType="JSON" method="GET">
				</service>
			 */
			var request = new Request
			{
				Domain = ServerHost,
				Resource = "/v1/execute_info/(id:int)/log/(offset:int)",
				Method = Method.GET,
				CookieContainer = mCookies
			};
			// The resource string keeps the "(id:int)" and "(offset:int)" text as written; id and
			// offset travel only as the strategy_id and offset parameters.
			request.AddParameters("offset", offset.ToString());
			request.AddParameters("strategy_id", id);


			return Common<LogResponse>(await request.GetResponseAsync());
		}
		/// <summary>
		/// 获取性能分析数据
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>

		[MethodImpl(MethodImplOptions.NoInlining)]
		public async Task<ProfileResponse> GetExecuteProfile(string id)
		{
			/*
			 * 	描述: 获取性能分析数据
					<service url="/v1/execute_info/(strategy_id:int)/profile" returnType="JSON" method="GET">
					</service>
			 */
			var request = new Request
			{
				Domain = ServerHost,
				Resource = "/v1/execute_info/(id:int)/profile",
				Method = Method.GET,
				CookieContainer = mCookies
			};
			// As with the log call, the path text is literal and the strategy id goes only as a
			// parameter.
			request.AddParameters("strategy_id", id);
			return Common<ProfileResponse>(await request.GetResponseAsync());
		}
		/// <summary>
		/// 获取回测统计资料
		/// </summary>
		/// <param name="id"></param>
		/// <param name="offset"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public async Task<StrategyDetailResponse> GetBacktestInfo(string id, int offset)
		{
			/*
			 * 	描述: 获取回测统计资料
					<service url="/v1/backtest_info/(strategy_id:int)/load/(offset:int)" returnType="JSON" method="GET">
					</service>
			 */
			var request = new Request
			{
				Domain = ServerHost,
				Resource = "/v1/backtest_info/(id:int)/load/(offset:int)",
				Method = Method.GET,
				CookieContainer = mCookies
			};
			// offset is sent as its decimal text, e.g. 0 becomes "0".
			request.AddParameters("strategy_id", id);
			request.AddParameters("offset", offset.ToString());
			return Common<StrategyDetailResponse>(await request.GetResponseAsync());
		}
		/// <summary>
		/// 获取交易记录
		/// </summary>
		/// <param name="id"></param>
		/// <param name="offset"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public async Task<StrategyRecordResponse> GetRecordInfo(string id, int offset)
		{

			/*
			 * 	描述: 获取交易记录
					<service url="/v1/execute_info/(id:int)/record/(offset:int)" returnType="JSON" method="GET">
					<parameter key="case_id" type="int">回测实例编号</parameter>
					</service>
			 */
			var request = new Request
			{
				Domain = ServerHost,
				Resource = "/v1/execute_info/(id:int)/record/(offset:int)",
				Method = Method.GET,
				CookieContainer = mCookies
			};
			// Same pattern as GetBacktestInfo: strategy_id and offset are sent as parameters, and
			// the path placeholders are left in place.
			request.AddParameters("strategy_id", id);
			request.AddParameters("offset", offset.ToString());
			return Common<StrategyRecordResponse>(await request.GetResponseAsync());
		}
		/// <summary>
		/// 获取Q公式状态
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public async Task<QFormulaResponse> GetQFormulaIndex()
		{
			// No parameters are added; the call only reads the current state.
			var request = new Request
			{
				Domain = ServerHost,
				Resource = "/v1/qformula/",
				Method = Method.GET,
				CookieContainer = mCookies
			};
			return Common<QFormulaResponse>(await request.GetResponseAsync());
		}

        /// <summary>
        /// 更新Q公式状态
        /// </summary>
        /// <param name="qFormulaIndex"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<QFormulaResponse> UpdateQFormulaIndex(string qFormulaIndex)
        {
            var request = new Request
            {
                Domain = ServerHost,
                Resource = "/v1/qformula/",
                Method = Method.PUT,
                CookieContainer = mCookies
            };
            // The index string is sent as the qformula_build_num parameter.
            request.AddParameters("qformula_build_num", qFormulaIndex);
            return Common<QFormulaResponse>(await request.GetResponseAsync());
        }

        /// <summary>
        /// 获取股票K线数据
        /// </summary>
        /// <param name="prodCode"></param>
        /// <param name="marketCode"></param>
        /// <param name="startDateTime"></param>
        /// <param name="endDateTime"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<KLineResponse> GetKLineResponse(string prodCode, string marketCode, DateTime startDateTime, DateTime endDateTime)
        {
            var request = new Request
            {
                Domain = ServerHost,
                Resource = "/v1/kline/",
                Method = Method.GET,
                CookieContainer = mCookies
            };
            // Product and market codes are joined with a dot, e.g. "600000" and "SH" become
            // "600000.SH".
            request.AddParameters("market_product_code", string.Format("{0}.{1}", prodCode, marketCode));
            request.AddParameters("start_date",  startDateTime.ToString("yyyy-MM-dd"));
            request.AddParameters("end_date", endDateTime.ToString("yyyy-MM-dd"));
            // The K-line type is fixed to "D" for every call; callers cannot choose another type.
            request.AddParameters("klinetype", "D");
            return Common<KLineResponse>(await request.GetResponseAsync());
        }
        #endregion

		/// <summary>
		/// Central reply handling that never returns null and never throws. If deserialization
		/// throws, including when response itself is null because its Content is read inside the
		/// try, the result carries ErrorNo 1001 and the exception text. If deserialization yields
		/// null, the result carries ErrorNo 1002 with the HTTP status and raw body. Otherwise the
		/// server's own fields are kept as they are.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static T Common<T>(Response response) where T : CommonResponse, new()
		{
			T result;
			try
			{
				result = JsonConvert.DeserializeObject<T>(response.Content);
			}
			catch (Exception ex)
			{
				result = new T { ErrorNo = 1001, ErrorInfo = ex.ToString() };
			}
			if (result == null)
			{
				result = new T { ErrorNo = 1002, ErrorInfo = string.Format("状态: {0}, 内容: {1}", response.Status, response.Content) };
			}
			return result;
		}
    }
}
