/*
 * Wraps a back-testing server's HTTP endpoints for strategies, factor categories, factor review
 * and publishing, strategy runs and analysis reports. Each method builds a Request against
 * ServerDomain and parses the JSON reply. Initialize must run first. The constructor only sets a
 * default domain, while Initialize sets the domain and builds the cookie container that every
 * request carries. That container holds a user-id cookie, an orgCode cookie and, when auth is "0"
 * and a login exists, the login's cookies. Responses go through ParseResponse, which turns
 * failures into error codes instead of throwing, and universe names travel as numeric ids through
 * the two GetUniverse overloads.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AsyncBridge;
using QUABERIX.Adapter.Communication;
using QUABERIX.Core;
using Newtonsoft.Json;

namespace QUABERIX.Engine.BackTesting.SELDERIA.Server
{
	public class Api
	{
		/// <summary>
		/// Maps a universe display name to the numeric id the server expects. The four known names
		/// give 0 to 3. Any other name, including null, falls to the default branch and gives 1, so
		/// an unknown universe is treated the same as the second name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int GetUniverse(string universe)
		{
			switch (universe)
			{
				case "全部A股":
					return 0;
				case "沪深300":
					return 1;
				case "中证500":
					return 2;
				case "上证50":
					return 3;
				default:
					return 1;
			}
		}

		/// <summary>
		/// Inverse of the name-to-id overload for ids 0 to 3. Any other id, such as -1 or 7,
		/// returns the name for id 1, so an unknown value becomes that name rather than failing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetUniverse(int id)
		{
			if (id == 0)
			{
				return "全部A股";
			}
			if (id == 1)
			{
				return "沪深300";
			}
			if (id == 2)
			{
				return "中证500";
			}
			if (id != 3)
			{
				return "沪深300";
			}
			return "上证50";
		}

		/// <summary>
		/// Must be called before any request method, because cookies is null until this runs. Each
		/// call replaces the whole container, so cookies added by an earlier call are dropped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Initialize(string domain, string userId, string auth)
		{
			this.ServerDomain = domain;
			this.cookies = new System.Net.CookieContainer();
			string orgCode = "false";
			// The login's cookies and org code are reused only when auth is exactly "0" and a
			// login is active. Otherwise the orgCode cookie carries the literal "false".
			if ("0" == auth && Authentication.Instance.IsAuthenticated)
			{
				foreach (System.Net.Cookie item in Authentication.Instance.Credential.CookieContainer.GetAllCookies())
				{
					this.cookies.Add(item);
				}
				orgCode = Authentication.Instance.Credential.OrgCode;
			}
			// The domain must be an absolute URI or the Uri constructor throws. Its host scopes
			// both cookies added below.
			Uri uri = new Uri(this.ServerDomain);
			// Expires at DateTime.MaxValue keeps the cookie from lapsing while the container
			// lives. Secure false lets it be sent over plain HTTP as well.
			System.Net.Cookie cookie = new System.Net.Cookie
			{
				Name = "quaberix_user_id",
				Domain = uri.Host,
				Path = "/",
				Value = userId,
				Secure = false,
				Expires = DateTime.MaxValue,
				Expired = false,
				HttpOnly = false
			};
			this.cookies.Add(cookie);
			cookie = new System.Net.Cookie
			{
				Name = "orgCode",
				Domain = uri.Host,
				Path = "/",
				Value = orgCode,
				Secure = false,
				Expires = DateTime.MaxValue,
				Expired = false,
				HttpOnly = false
			};
			this.cookies.Add(cookie);
		}

		/// <summary>
		/// Builds the form fields shared by CreateStrategy and UpdateStrategy, so both endpoints
		/// receive the same set. shellFileName reuses the strategy name. The universe is sent as
		/// its numeric id in decimal text, so an unknown universe name goes out as "1". Both dates
		/// use the same format string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private NameValueCollection BuildParameters(StrategyInfo strategy)
		{
			NameValueCollection parameters = new NameValueCollection
			{
				{
					"strategyId",
					strategy.StrategyId
				},
				{
					"strategyName",
					strategy.StrategyName
				},
				{
					"shellFileName",
					strategy.StrategyName
				},
				{
					"strategyEnglishName",
					strategy.StrategyEnglishName
				},
				{
					"strategyContent",
					strategy.StrategyContent
				},
				{
					"benchmark",
					strategy.Benchmark
				},
				{
					"universe",
					Api.GetUniverse(strategy.Universe).ToString()
				},
				{
					"frequency",
					strategy.Frequency
				},
				{
					"startDate",
					strategy.StartDate.ToString(ResourceLookup.StringTable.eNSZiu77fi(354))
				},
				{
					"endDate",
					strategy.EndDate.ToString(ResourceLookup.StringTable.eNSZiu77fi(354))
				}
			};
			// Only FactorStrategy instances add the category id and memo; other strategies omit
			// these two fields entirely.
			FactorStrategy factorStrategy = strategy as FactorStrategy;
			if (factorStrategy != null)
			{
				parameters.Add("shellCategoryId", factorStrategy.CategoryId);
				parameters.Add("memo", factorStrategy.Memo);
			}
			return parameters;
		}

		/// <summary>
		/// Posts only the strategy id to the factor-case servlet and returns the ShellCode of the
		/// first check-list entry. A non-zero ErrorNo, including the 1001 and 1002 codes set by
		/// ParseResponse, or an empty list yields an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public async Task<string> BuildFactor(StrategyInfo strategy)
		{
			Request request = new Request
			{
				Domain = this.ServerDomain,
				Resource = "/factorCase/ControlServlet",
				Method = Method.Post,
				CookieContainer = this.cookies
			};
			request.AddParameters("strategyId", strategy.StrategyId);
			CheckResponse response = Api.ParseResponse<CheckResponse>(await AsyncHelpers.GetResponseAsync(request));
			if (response.ErrorNo != 0 || response.FactorCheckList.Length == 0)
			{
				return string.Empty;
			}
			return response.FactorCheckList.First().ShellCode;
		}

		/// <summary>
		/// Synchronous POST of the full parameter set from BuildParameters. Parse failures come
		/// back in ErrorNo rather than as exceptions.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public StrategyResponse CreateStrategy(StrategyInfo strategy)
		{
			Request request = new Request
			{
				Domain = this.ServerDomain,
				Resource = "/strategy/addStrategy",
				Method = Method.Post,
				CookieContainer = this.cookies
			};
			request.AddParameters(this.BuildParameters(strategy));
			return Api.ParseResponse<StrategyResponse>(request.GetResponse());
		}

		/// <summary>
		/// Fetches the try-mode strategy with a GET that carries no parameters.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public StrategyResponse GetDemoStrategy()
		{
			return Api.ParseResponse<StrategyResponse>(new Request
			{
				Domain = this.ServerDomain,
				Resource = "/shell!display?window=tryMode",
				Method = Method.Get,
				CookieContainer = this.cookies
			}.GetResponse());
		}

		/// <summary>
		/// Blocks the caller until GetStrategiesAsync completes, running it through
		/// AsyncHelpers.RunSyncWithResult via the GetStrategiesTask delegate.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public StrategyListResponse GetStrategies()
		{
			return AsyncHelpers.RunSyncWithResult<StrategyListResponse>(new Func<Task<StrategyListResponse>>(this.GetStrategiesTask));
		}

		/// <summary>
		/// Lists strategies with a GET on the same resource that create, update and delete use; the
		/// HTTP verb selects the operation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public async Task<StrategyListResponse> GetStrategiesAsync()
		{
			Response response = await AsyncHelpers.GetResponseAsync(new Request
			{
				Domain = this.ServerDomain,
				Resource = "/strategy/addStrategy",
				Method = Method.Get,
				CookieContainer = this.cookies
			});
			return Api.ParseResponse<StrategyListResponse>(response);
		}

		/// <summary>
		/// Sends the same fields as CreateStrategy, but with PUT and awaited.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public async Task<StrategyResponse> UpdateStrategy(StrategyInfo strategy)
		{
			Request request = new Request
			{
				Domain = this.ServerDomain,
				Resource = "/strategy/addStrategy",
				Method = Method.Put,
				CookieContainer = this.cookies
			};
			request.AddParameters(this.BuildParameters(strategy));
			return Api.ParseResponse<StrategyResponse>(await AsyncHelpers.GetResponseAsync(request));
		}

		/// <summary>
		/// DELETE carrying one strategyId parameter; the reply is parsed as a strategy list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public async Task<StrategyListResponse> DeleteStrategy(string id)
		{
			Request request = new Request
			{
				Domain = this.ServerDomain,
				Resource = "/strategy/addStrategy",
				Method = Method.Delete,
				CookieContainer = this.cookies
			};
			request.AddParameters("strategyId", id);
			return Api.ParseResponse<StrategyListResponse>(await AsyncHelpers.GetResponseAsync(request));
		}

		/// <summary>
		/// Sends the same request as DeleteStrategy, with the id set through the Parameters
		/// collection initializer instead of AddParameters.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public async Task<StrategyListResponse> DeleteStrategies(string id)
		{
			Response response = await AsyncHelpers.GetResponseAsync(new Request
			{
				Domain = this.ServerDomain,
				Resource = "/strategy/addStrategy",
				Method = Method.Delete,
				CookieContainer = this.cookies,
				Parameters =
				{
					{
						"strategyId",
						id
					}
				}
			});
			return Api.ParseResponse<StrategyListResponse>(response);
		}

		/// <summary>
		/// Deletes a factor category by shellCategoryId and returns the parsed outcome.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CategoryResponse DeleteFactorCategory(string categoryId)
		{
			Request request = new Request
			{
				Domain = this.ServerDomain,
				Resource = "/shell!category",
				Method = Method.Delete,
				CookieContainer = this.cookies
			};
			request.AddParameters("shellCategoryId", categoryId);
			return Api.ParseResponse<CategoryResponse>(request.GetResponse());
		}

		/// <summary>
		/// Returns an empty sequence when the server reports any error, so callers cannot tell a
		/// failed call from a reply with no categories.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IStrategyDirectory> GetFactorCategories()
		{
			CategoryListResponse response = Api.ParseResponse<CategoryListResponse>(new Request
			{
				Domain = this.ServerDomain,
				Resource = "/shell!category",
				Method = Method.Get,
				CookieContainer = this.cookies
			}.GetResponse());
			if (response.ErrorNo != 0)
			{
				return Enumerable.Empty<IStrategyDirectory>();
			}
			return response.Categories;
		}

		/// <summary>
		/// Creates a category and returns its new DirectoryId, or an empty string on any error.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string AddFactorCategory(string directoryName, string directoryId)
		{
			Request request = new Request
			{
				Domain = this.ServerDomain,
				Resource = "/shell!category",
				Method = Method.Post,
				CookieContainer = this.cookies
			};
			request.AddParameters(ResourceLookup.StringTable.eNSZiu77fi(588), directoryName);
			// The parent directory id is sent only when it is non-empty, so null or "" creates the
			// category without that field.
			if (!string.IsNullOrEmpty(directoryId))
			{
				request.AddParameters(ResourceLookup.StringTable.eNSZiu77fi(618), directoryId);
			}
			CategoryResponse response = Api.ParseResponse<CategoryResponse>(request.GetResponse());
			string result;
			if (response.ErrorNo != 0)
			{
				result = string.Empty;
			}
			else
			{
				result = response.Category.DirectoryId;
			}
			return result;
		}

		/// <summary>
		/// PUT that renames a category. The parsed response is discarded, so the caller learns
		/// nothing of the outcome.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateFactorCategory(string directoryId, string directoryName)
		{
			Request request = new Request
			{
				Domain = this.ServerDomain,
				Resource = "/shell!category",
				Method = Method.Put,
				CookieContainer = this.cookies
			};
			request.AddParameters("shellCategoryId", directoryId);
			request.AddParameters(ResourceLookup.StringTable.eNSZiu77fi(588), directoryName);
			Api.ParseResponse<CategoryResponse>(request.GetResponse());
		}

		/// <summary>
		/// Posts a run request carrying the strategy's code, date range, frequency and universe id,
		/// plus flags and a business type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public async Task<ExecuteResponse> ExecuteFactorStrategy(StrategyInfo strategy)
		{
			Request request = new Request
			{
				Domain = this.ServerDomain,
				Resource = ResourceLookup.StringTable.eNSZiu77fi(3286),
				Method = Method.Post,
				CookieContainer = this.cookies
			};
			request.AddParameters(ResourceLookup.StringTable.eNSZiu77fi(3326), strategy.StrategyName);
			request.AddParameters("strategyId", strategy.StrategyId);
			request.AddParameters("strategyContent", strategy.StrategyContent);
			request.AddParameters("startDate", strategy.StartDate.ToString(ResourceLookup.StringTable.eNSZiu77fi(354)));
			request.AddParameters("endDate", strategy.EndDate.ToString(ResourceLookup.StringTable.eNSZiu77fi(354)));
			request.AddParameters("frequency", strategy.Frequency);
			request.AddParameters("universe", Api.GetUniverse(strategy.Universe).ToString());
			// The profiler and debug flags are each sent as one of the same two table values,
			// chosen by the boolean.
			if (strategy.EnableProfiler)
			{
				request.AddParameters(ResourceLookup.StringTable.eNSZiu77fi(3338), ResourceLookup.StringTable.eNSZiu77fi(3372));
			}
			else
			{
				request.AddParameters(ResourceLookup.StringTable.eNSZiu77fi(3338), ResourceLookup.StringTable.eNSZiu77fi(3384));
			}
			if (strategy.EnableDebug)
			{
				request.AddParameters(ResourceLookup.StringTable.eNSZiu77fi(3398), ResourceLookup.StringTable.eNSZiu77fi(3372));
			}
			else
			{
				request.AddParameters(ResourceLookup.StringTable.eNSZiu77fi(3398), ResourceLookup.StringTable.eNSZiu77fi(3384));
			}
			// Non-factor strategies send a default business type; FactorStrategy instances send
			// their own BusinessType.
			string businessType = ResourceLookup.StringTable.eNSZiu77fi(3426);
			if (strategy is FactorStrategy)
			{
				businessType = (strategy as FactorStrategy).BusinessType;
			}
			request.AddParameters(ResourceLookup.StringTable.eNSZiu77fi(3434), businessType);
			ExecuteResponse response = Api.ParseResponse<ExecuteResponse>(await AsyncHelpers.GetResponseAsync(request));
			// RemoteAddr is filled in locally from ServerDomain after parsing. This also happens
			// on error responses, because ParseResponse always returns an object.
			response.RemoteAddr = this.GetDebugResource();
			return response;
		}

		/// <summary>
		/// Sends a DELETE with the execute id appended directly to the resource path. The response
		/// is ignored, so a failed stop is not reported.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StopExecuteFactorStrategy(string executeId)
		{
			new Request
			{
				Domain = this.ServerDomain,
				Resource = ResourceLookup.StringTable.eNSZiu77fi(640) + executeId,
				Method = Method.Delete,
				CookieContainer = this.cookies
			}.GetResponse();
		}

		/// <summary>
		/// Reads a run's log starting at the given offset, which is sent as decimal text, for
		/// example 120 as "120".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public async Task<ExecuteLogResponse> GetExecuteLog(string executeId, int offset)
		{
			Request request = new Request
			{
				Domain = this.ServerDomain,
				Resource = ResourceLookup.StringTable.eNSZiu77fi(3464),
				Method = Method.Get,
				CookieContainer = this.cookies
			};
			request.AddParameters(ResourceLookup.StringTable.eNSZiu77fi(3514), executeId);
			request.AddParameters(ResourceLookup.StringTable.eNSZiu77fi(3538), offset.ToString());
			return Api.ParseResponse<ExecuteLogResponse>(await AsyncHelpers.GetResponseAsync(request));
		}

		/// <summary>
		/// Fetches a run's profiler output, keyed by the same execute-id parameter as
		/// GetExecuteLog.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public async Task<ExecuteProfilerResponse> GetExecuteProfiler(string executeId)
		{
			Request request = new Request
			{
				Domain = this.ServerDomain,
				Resource = ResourceLookup.StringTable.eNSZiu77fi(3554),
				Method = Method.Get,
				CookieContainer = this.cookies
			};
			request.AddParameters(ResourceLookup.StringTable.eNSZiu77fi(3514), executeId);
			return Api.ParseResponse<ExecuteProfilerResponse>(await AsyncHelpers.GetResponseAsync(request));
		}

		/// <summary>
		/// Submits a factor for review in one synchronous POST. Its form fields are the id, the
		/// start date in the shared date format, the remark, the analysis result and the analysis
		/// file.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CheckResponse CheckFactor(string factorId, DateTime startDate, string remark, string analysisResult, string analysisFile)
		{
			Request request = new Request
			{
				Domain = this.ServerDomain,
				Resource = "/factorCase/ControlServlet",
				Method = Method.Post,
				CookieContainer = this.cookies
			};
			request.AddParameters("strategyId", factorId);
			request.AddParameters("startDate", startDate.ToString(ResourceLookup.StringTable.eNSZiu77fi(354)));
			request.AddParameters(ResourceLookup.StringTable.eNSZiu77fi(718), remark);
			request.AddParameters(ResourceLookup.StringTable.eNSZiu77fi(734), analysisResult);
			request.AddParameters(ResourceLookup.StringTable.eNSZiu77fi(768), analysisFile);
			return Api.ParseResponse<CheckResponse>(request.GetResponse());
		}

		/// <summary>
		/// Withdraws several submissions in one PUT by joining their ids with a separator into a
		/// single field. An empty array sends an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CommonResponse WithdrawFactors(string[] submitIds)
		{
			Request request = new Request
			{
				Domain = this.ServerDomain,
				Resource = "/factorCase/ControlServlet",
				Method = Method.Put,
				CookieContainer = this.cookies
			};
			request.AddParameters(ResourceLookup.StringTable.eNSZiu77fi(798), string.Join(ResourceLookup.StringTable.eNSZiu77fi(820), submitIds));
			return Api.ParseResponse<CommonResponse>(request.GetResponse());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CheckResponse GetFactorCheckList()
		{
			return Api.ParseResponse<CheckResponse>(new Request
			{
				Domain = this.ServerDomain,
				Resource = "/factorCase/ControlServlet",
				Method = Method.Get,
				CookieContainer = this.cookies
			}.GetResponse());
		}

		/// <summary>
		/// Joining a one-element array yields submitIds unchanged. The status is sent as decimal
		/// text, and the remark only when it is non-empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CheckResponse ChangeFactorCheck(string submitIds, int status, string remark = "")
		{
			Request request = new Request
			{
				Domain = this.ServerDomain,
				Resource = "/factorCase/ControlServlet",
				Method = Method.Put,
				CookieContainer = this.cookies
			};
			request.AddParameters(ResourceLookup.StringTable.eNSZiu77fi(798), string.Join(ResourceLookup.StringTable.eNSZiu77fi(820), new string[]
			{
				submitIds
			}));
			request.AddParameters(ResourceLookup.StringTable.eNSZiu77fi(826), status.ToString());
			if (!string.IsNullOrEmpty(remark))
			{
				request.AddParameters(ResourceLookup.StringTable.eNSZiu77fi(718), remark);
			}
			return Api.ParseResponse<CheckResponse>(request.GetResponse());
		}

		/// <summary>
		/// Lists publish records from the production servlet with a GET.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PublishResponse GetFactorPublishList()
		{
			return Api.ParseResponse<PublishResponse>(new Request
			{
				Domain = this.ServerDomain,
				Resource = "/factorProduction/ControlServlet",
				Method = Method.Get,
				CookieContainer = this.cookies
			}.GetResponse());
		}

		/// <summary>
		/// Sets a publish record's status with a PUT carrying the id and the status as decimal
		/// text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PublishResponse ChangeFactorPublish(string publishId, int status)
		{
			Request request = new Request
			{
				Domain = this.ServerDomain,
				Resource = "/factorProduction/ControlServlet",
				Method = Method.Put,
				CookieContainer = this.cookies
			};
			request.AddParameters(ResourceLookup.StringTable.eNSZiu77fi(882), publishId);
			request.AddParameters(ResourceLookup.StringTable.eNSZiu77fi(826), status.ToString());
			return Api.ParseResponse<PublishResponse>(request.GetResponse());
		}

		/// <summary>
		/// DELETE of a publish record, identified by publishId alone.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PublishResponse DeleteFactorPublish(string publishId, int status)
		{
			Request request = new Request
			{
				Domain = this.ServerDomain,
				Resource = "/factorProduction/ControlServlet",
				Method = Method.Delete,
				CookieContainer = this.cookies
			};
			request.AddParameters(ResourceLookup.StringTable.eNSZiu77fi(882), publishId);
			return Api.ParseResponse<PublishResponse>(request.GetResponse());
		}

		/// <summary>
		/// Strips every trailing '/' from ServerDomain before appending the fixed suffix. A domain
		/// ending in "/" or "//" therefore gives the same result as one ending in neither.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDebugResource()
		{
			return this.ServerDomain.TrimEnd(new char[]
			{
				'/'
			}) + ResourceLookup.StringTable.eNSZiu77fi(906);
		}

		/// <summary>
		/// Posts the factor id to the shell servlet and parses the reply as version information.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public StrategyVersionResponse BackupFactor(string factorId)
		{
			Request request = new Request
			{
				Domain = this.ServerDomain,
				Resource = "/ShellServlet?s_name=||shellId||",
				Method = Method.Post,
				CookieContainer = this.cookies
			};
			request.AddParameters("strategyId", factorId);
			return Api.ParseResponse<StrategyVersionResponse>(request.GetResponse());
		}

		/// <summary>
		/// Fetches analysis results with a fixed classify=0 query.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public AnalysisResultResponse GetAnalysisResult()
		{
			return Api.ParseResponse<AnalysisResultResponse>(new Request
			{
				Domain = this.ServerDomain,
				Resource = "/factorCase/analysis?classify=0",
				Method = Method.Get,
				CookieContainer = this.cookies
			}.GetResponse());
		}

		/// <summary>
		/// Builds the report path by appending submitId directly to it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public AnalysisFileResponse GetAnalysisFile(string submitId)
		{
			return Api.ParseResponse<AnalysisFileResponse>(new Request
			{
				Domain = this.ServerDomain,
				Resource = "/factorCase/analysis/report/" + submitId,
				Method = Method.Get,
				CookieContainer = this.cookies
			}.GetResponse());
		}

		/// <summary>
		/// Deserializes the body into T and never returns null. If deserialization throws, the
		/// result is a new T with ErrorNo 1001 and the exception text. If it produces null, the
		/// result has ErrorNo 1002 and ErrorInfo built from the HTTP status and body. Callers
		/// therefore check ErrorNo, not null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static T ParseResponse<T>(Response response) where T : CommonResponse, new()
		{
			T result;
			try
			{
				result = JsonConvert.DeserializeObject<T>(response.Content);
			}
			catch (Exception ex)
			{
				T failed = Activator.CreateInstance<T>();
				failed.ErrorNo = 1001;
				failed.ErrorInfo = ex.ToString();
				result = failed;
			}
			// After the catch, result is already set. This branch is reached only when
			// deserialization succeeded but produced null, as with a body holding the JSON literal
			// null.
			if (result == null)
			{
				T empty = Activator.CreateInstance<T>();
				empty.ErrorNo = 1002;
				empty.ErrorInfo = string.Format(ResourceLookup.StringTable.eNSZiu77fi(1118), response.Status, response.Content);
				result = empty;
			}
			return result;
		}

		/// <summary>
		/// Sets only the regex and a default domain; cookies stays null until Initialize runs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Api()
		{
			this.pattern = new Regex(ResourceLookup.StringTable.eNSZiu77fi(1152));
			this.ServerDomain = ResourceLookup.StringTable.eNSZiu77fi(1214);
		}

		/// <summary>
		/// Named method so that GetStrategies can pass GetStrategiesAsync as a Func delegate.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Task<StrategyListResponse> GetStrategiesTask()
		{
			return this.GetStrategiesAsync();
		}

		/// <summary>
		/// Owner ids whose strategies are read-only (FactorStrategy.ReadOnly); set by the host.
		/// </summary>
		public static string AdminId { get; set; }

		public static string LiveTradingId { get; set; }

		private readonly Regex pattern;

		/// <summary>
		/// Base address for every request. Initialize parses it as a URI, and GetDebugResource
		/// trims it.
		/// </summary>
		internal string ServerDomain;

		/// <summary>
		/// Created anew by each Initialize call and attached to every request; it is null before
		/// Initialize.
		/// </summary>
		private System.Net.CookieContainer cookies;
	}
}
