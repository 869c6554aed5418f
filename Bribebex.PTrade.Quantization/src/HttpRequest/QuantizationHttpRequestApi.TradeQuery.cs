/*
 * Sends HTTP requests to the configured ServerDomain to start, pause and stop trades, query trade
 * data and cancel entrusts, and turns each reply into a result object instead of throwing. Every
 * method follows the same path: build a Request, add query or form parameters, attach
 * SessionCookies, call GetResponse, reject a status of 400 or more, reject a null or empty body,
 * then interpret the body. StartTrade, PauseTrade and StopTrade hand the body to
 * GetErrorCodeFromContent. CancelTradeEntrust hands it to GetError. The generic query methods
 * deserialize JSON into QuantizationApiResult<T>. ServerDomain, SessionCookies and UserId are
 * shared instance state that these methods only read, so they must be set before any call.
 */
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Bribebex.PTrade.Quantization.Models;
using Strings = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    public partial class QuantizationHttpRequestApi : IHttpRequestApi
    {
        /// <summary>
        /// Sends Ids as a single GET parameter to the start resource. Failures never escape as
        /// exceptions: a status of 400 or more, an empty body, or any thrown exception each produce
        /// a QuantizationApiResultEx with the same first argument and a message. Only a non-empty
        /// body reaches GetErrorCodeFromContent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationApiResultEx StartTrade(string Ids)
        {
            try
			{
				// Domain comes from the shared ServerDomain. Among StartTrade, PauseTrade and
				// StopTrade, only the resource and the empty-body message differ.
				Request request = new Request()
				{
					Domain = this.ServerDomain, 
					Resource = Strings.a8rfpDLGCW(58704), 
					Method = Method.GET
				};
				// Ids goes out as one value, exactly as given. A null or empty value is not
				// checked here and is passed straight to AddParameters.
				request.AddParameters(Strings.a8rfpDLGCW(57808), Ids);
				// Attaching the shared SessionCookies container makes the request carry whatever
				// cookies it already holds. Without this assignment the request would go out
				// without them.
				request.CookieContainer = this.SessionCookies;
				Response response = request.GetResponse();
				// Casting the status to int lets one comparison catch both 4xx and 5xx codes. For
				// example, 503 yields a message made of a fixed prefix followed by "503". Codes
				// below 400 fall through to body handling.
				int statusCode = (int)response.Status;
				if (statusCode >= 400)
				{
					return new QuantizationApiResultEx(Strings.a8rfpDLGCW(57486), string.Concat(Strings.a8rfpDLGCW(57620), statusCode.ToString()));
				}
				string content = response.Content;
				// Both null and "" count as no reply. A body of only whitespace is not caught here
				// and goes on to GetErrorCodeFromContent.
				if (content == null || content == "")
				{
					return new QuantizationApiResultEx(Strings.a8rfpDLGCW(57486), Strings.a8rfpDLGCW(58732));
				}
				// The body's own error code decides the outcome. The result from
				// GetErrorCodeFromContent is returned unchanged.
				return this.GetErrorCodeFromContent(content);
			}
			catch (Exception exception)
			{
				// Any exception from building, sending or interpreting the request becomes a
				// result carrying exception.Message, so callers must inspect the returned object
				// rather than rely on try/catch.
				return new QuantizationApiResultEx(Strings.a8rfpDLGCW(57486), exception.Message);
			}
        }
		/// <summary>
		/// Same flow as StartTrade: the same Ids parameter name and the same error handling, but a
		/// different resource and a different empty-body message.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public QuantizationApiResultEx PauseTrade(string Ids)
		{
			try
			{
				Request request = new Request()
				{
					Domain = this.ServerDomain, 
					Resource = Strings.a8rfpDLGCW(58796), 
					Method = Method.GET
				};
				request.AddParameters(Strings.a8rfpDLGCW(57808), Ids);
				request.CookieContainer = this.SessionCookies;
				Response response = request.GetResponse();
				int statusCode = (int)response.Status;
				if (statusCode >= 400)
				{
					return new QuantizationApiResultEx(Strings.a8rfpDLGCW(57486), string.Concat(Strings.a8rfpDLGCW(57620), statusCode.ToString()));
				}
				string content = response.Content;
				if (content == null || content == "")
				{
					// This empty-body message is specific to pausing, so callers can tell which of
					// the three control calls got no reply.
					return new QuantizationApiResultEx(Strings.a8rfpDLGCW(57486), Strings.a8rfpDLGCW(58824));
				}
				return this.GetErrorCodeFromContent(content);
			}
			catch (Exception exception)
			{
				return new QuantizationApiResultEx(Strings.a8rfpDLGCW(57486), exception.Message);
			}
		}
		/// <summary>
		/// Same flow as StartTrade and PauseTrade, aimed at the stop resource with its own
		/// empty-body message.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public QuantizationApiResultEx StopTrade(string Ids)
		{
			try
			{
				Request request = new Request()
				{
					Domain = this.ServerDomain, 
					Resource = Strings.a8rfpDLGCW(58888), 
					Method = Method.GET
				};
				request.AddParameters(Strings.a8rfpDLGCW(57808), Ids);
				request.CookieContainer = this.SessionCookies;
				Response response = request.GetResponse();
				int statusCode = (int)response.Status;
				if (statusCode >= 400)
				{
					return new QuantizationApiResultEx(Strings.a8rfpDLGCW(57486), string.Concat(Strings.a8rfpDLGCW(57620), statusCode.ToString()));
				}
				string content = response.Content;
				if (content == null || content == "")
				{
					return new QuantizationApiResultEx(Strings.a8rfpDLGCW(57486), Strings.a8rfpDLGCW(58914));
				}
				return this.GetErrorCodeFromContent(content);
			}
			catch (Exception exception)
			{
				// The catch is identical across the three control methods, so an exception message
				// alone does not identify which operation failed.
				return new QuantizationApiResultEx(Strings.a8rfpDLGCW(57486), exception.Message);
			}
        }
		/// <summary>
		/// Returns a QuantizationApiResult&lt;QuantizationTradeLogInfo&gt; whose ErrorNo encodes
		/// the outcome. It is -1 for an HTTP status of 400 or more, -1024 for an empty body or any
		/// exception, and 0 only after the body's data field has been deserialized.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public QuantizationApiResult<QuantizationTradeLogInfo> QueryTradeLog(string id, int offset, string date)
		{
			QuantizationApiResult<QuantizationTradeLogInfo> quantizationApiResult;
			try
			{
				QuantizationApiResult<QuantizationTradeLogInfo> quantizationApiResult1 = new QuantizationApiResult<QuantizationTradeLogInfo>();
				// The preset of -1024 is what the empty-body branch returns. That branch sets no
				// ErrorInfo, so the caller sees the code with whatever ErrorInfo the constructor
				// left.
				quantizationApiResult1.ErrorNo = -1024;
				Request request = new Request()
				{
					Domain = this.ServerDomain, 
					Resource = Strings.a8rfpDLGCW(58976), 
					Method = Method.GET
				};
				// UserId is read from the instance, not passed in, so it must be set before
				// calling. The int offset is sent as text, for example 50 becomes "50".
				request.AddParameters(Strings.a8rfpDLGCW(57688), this.UserId);
				request.AddParameters(Strings.a8rfpDLGCW(58550), id);
				request.AddParameters(Strings.a8rfpDLGCW(59008), offset.ToString());
				request.AddParameters(Strings.a8rfpDLGCW(27544), date);
				request.CookieContainer = this.SessionCookies;
				Response response = request.GetResponse();
				int statusCode = (int)response.Status;
				if (statusCode >= 400)
				{
					// This path uses -1, distinct from the -1024 used for an empty body and for
					// exceptions, and the message holds the numeric status after a fixed prefix.
					QuantizationApiResult<QuantizationTradeLogInfo> quantizationApiResult2 = new QuantizationApiResult<QuantizationTradeLogInfo>(-1, Strings.a8rfpDLGCW(57620) + statusCode.ToString());
					quantizationApiResult = quantizationApiResult2;
				}
				else
				{
					string content = response.Content;
					if (content == null || content == "")
					{
						quantizationApiResult = quantizationApiResult1;
					}
					else
					{
						// The body must be a JSON object. One field is picked out, rewritten to
						// JSON text and then deserialized into the target type. If that field is
						// missing, GetValue returns null and ToString throws, which the catch
						// below turns into -1024 with the exception message.
						string str = JObject.Parse(content).GetValue(Strings.a8rfpDLGCW(34402)).ToString();
						// ErrorNo becomes 0 before deserialization runs. If DeserializeObject then
						// throws, the catch returns a new result instead, so a 0 never accompanies
						// a failed parse.
						quantizationApiResult1.ErrorNo = 0;
						quantizationApiResult1.Result = JsonConvert.DeserializeObject<QuantizationTradeLogInfo>(str);
						quantizationApiResult = quantizationApiResult1;
					}
				}
			}
			catch (Exception exception)
			{
				// A new object is built because the one prepared in the try block is out of scope
				// here. Its -1024 code is shared with the empty-body outcome, so ErrorInfo is what
				// tells the two apart.
				quantizationApiResult = new QuantizationApiResult<QuantizationTradeLogInfo>();
				quantizationApiResult.ErrorNo = -1024;
				quantizationApiResult.ErrorInfo = exception.Message;
			}
			return quantizationApiResult;
		}
		/// <summary>
		/// Same outcome codes as QueryTradeLog, without an offset. It sends UserId, id and date to
		/// the position resource and reads the same data field.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public QuantizationApiResult<QuantizationTradePositionInfos> QueryTradePosition(string id, string date)
		{
			QuantizationApiResult<QuantizationTradePositionInfos> quantizationApiResult;
			try
			{
				QuantizationApiResult<QuantizationTradePositionInfos> quantizationApiResult1 = new QuantizationApiResult<QuantizationTradePositionInfos>();
				quantizationApiResult1.ErrorNo = -1024;
				// QueryTradeFuturePosition and QueryTradeOptionPosition use this same resource, so
				// the parameters sent decide what the server returns.
				Request request = new Request()
				{
					Domain = this.ServerDomain, 
					Resource = Strings.a8rfpDLGCW(59024), 
					Method = Method.GET
				};
				request.AddParameters(Strings.a8rfpDLGCW(57688), this.UserId);
				request.AddParameters(Strings.a8rfpDLGCW(58550), id);
				request.AddParameters(Strings.a8rfpDLGCW(27544), date);
				request.CookieContainer = this.SessionCookies;
				Response response = request.GetResponse();
				int statusCode = (int)response.Status;
				if (statusCode >= 400)
				{
					QuantizationApiResult<QuantizationTradePositionInfos> quantizationApiResult2 = new QuantizationApiResult<QuantizationTradePositionInfos>(-1, Strings.a8rfpDLGCW(57620) + statusCode.ToString());
					quantizationApiResult = quantizationApiResult2;
				}
				else
				{
					string content = response.Content;
					if (content == null || content == "")
					{
						quantizationApiResult = quantizationApiResult1;
					}
					else
					{
						string str = JObject.Parse(content).GetValue(Strings.a8rfpDLGCW(34402)).ToString();
						quantizationApiResult1.ErrorNo = 0;
						quantizationApiResult1.Result = JsonConvert.DeserializeObject<QuantizationTradePositionInfos>(str);
						quantizationApiResult = quantizationApiResult1;
					}
				}
			}
			catch (Exception exception)
			{
				quantizationApiResult = new QuantizationApiResult<QuantizationTradePositionInfos>();
				quantizationApiResult.ErrorNo = -1024;
				quantizationApiResult.ErrorInfo = exception.Message;
			}
			return quantizationApiResult;
		}
		/// <summary>
		/// Sends exactly the same resource and parameters as QueryTradePosition. Only the type the
		/// data field is deserialized into differs, so both calls receive the same reply shape from
		/// the server.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public QuantizationApiResult<QuantizationTradeFuturePositionInfos> QueryTradeFuturePosition(string id, string date)
		{
			QuantizationApiResult<QuantizationTradeFuturePositionInfos> quantizationApiResult;
			try
			{
				QuantizationApiResult<QuantizationTradeFuturePositionInfos> quantizationApiResult1 = new QuantizationApiResult<QuantizationTradeFuturePositionInfos>();
				quantizationApiResult1.ErrorNo = -1024;
				Request request = new Request()
				{
					Domain = this.ServerDomain, 
					Resource = Strings.a8rfpDLGCW(59024), 
					Method = Method.GET
				};
				request.AddParameters(Strings.a8rfpDLGCW(57688), this.UserId);
				request.AddParameters(Strings.a8rfpDLGCW(58550), id);
				request.AddParameters(Strings.a8rfpDLGCW(27544), date);
				request.CookieContainer = this.SessionCookies;
				Response response = request.GetResponse();
				int statusCode = (int)response.Status;
				if (statusCode >= 400)
				{
					QuantizationApiResult<QuantizationTradeFuturePositionInfos> quantizationApiResult2 = new QuantizationApiResult<QuantizationTradeFuturePositionInfos>(-1, Strings.a8rfpDLGCW(57620) + statusCode.ToString());
					quantizationApiResult = quantizationApiResult2;
				}
				else
				{
					string content = response.Content;
					if (content == null || content == "")
					{
						quantizationApiResult = quantizationApiResult1;
					}
					else
					{
						string str = JObject.Parse(content).GetValue(Strings.a8rfpDLGCW(34402)).ToString();
						quantizationApiResult1.ErrorNo = 0;
						quantizationApiResult1.Result = JsonConvert.DeserializeObject<QuantizationTradeFuturePositionInfos>(str);
						quantizationApiResult = quantizationApiResult1;
					}
				}
			}
			catch (Exception exception)
			{
				quantizationApiResult = new QuantizationApiResult<QuantizationTradeFuturePositionInfos>();
				quantizationApiResult.ErrorNo = -1024;
				quantizationApiResult.ErrorInfo = exception.Message;
			}
			return quantizationApiResult;
		}
		/// <summary>
		/// Like QueryTradePosition, but adds one extra parameter with a fixed value. It uses the
		/// same name that QueryTradeUnit and CancelTradeEntrust fill from their businessType
		/// argument.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public QuantizationApiResult<QuantizationTradeOptionPositionInfos> QueryTradeOptionPosition(string id, string date)
		{
			QuantizationApiResult<QuantizationTradeOptionPositionInfos> quantizationApiResult;
			try
			{
				QuantizationApiResult<QuantizationTradeOptionPositionInfos> quantizationApiResult1 = new QuantizationApiResult<QuantizationTradeOptionPositionInfos>();
				quantizationApiResult1.ErrorNo = -1024;
				Request request = new Request()
				{
					Domain = this.ServerDomain, 
					Resource = Strings.a8rfpDLGCW(59024), 
					Method = Method.GET
				};
				request.AddParameters(Strings.a8rfpDLGCW(57688), this.UserId);
				request.AddParameters(Strings.a8rfpDLGCW(58550), id);
				// This constant parameter is what distinguishes this request from the plain and
				// future position queries that go to the same resource.
				request.AddParameters(Strings.a8rfpDLGCW(58274), Strings.a8rfpDLGCW(26806));
				request.AddParameters(Strings.a8rfpDLGCW(27544), date);
				request.CookieContainer = this.SessionCookies;
				Response response = request.GetResponse();
				int statusCode = (int)response.Status;
				if (statusCode >= 400)
				{
					QuantizationApiResult<QuantizationTradeOptionPositionInfos> quantizationApiResult2 = new QuantizationApiResult<QuantizationTradeOptionPositionInfos>(-1, Strings.a8rfpDLGCW(57620) + statusCode.ToString());
					quantizationApiResult = quantizationApiResult2;
				}
				else
				{
					string content = response.Content;
					if (content == null || content == "")
					{
						quantizationApiResult = quantizationApiResult1;
					}
					else
					{
						string str = JObject.Parse(content).GetValue(Strings.a8rfpDLGCW(34402)).ToString();
						quantizationApiResult1.ErrorNo = 0;
						quantizationApiResult1.Result = JsonConvert.DeserializeObject<QuantizationTradeOptionPositionInfos>(str);
						quantizationApiResult = quantizationApiResult1;
					}
				}
			}
			catch (Exception exception)
			{
				quantizationApiResult = new QuantizationApiResult<QuantizationTradeOptionPositionInfos>();
				quantizationApiResult.ErrorNo = -1024;
				quantizationApiResult.ErrorInfo = exception.Message;
			}
			return quantizationApiResult;
		}
		/// <summary>
		/// Queries entrusts over a date range filtered by qryType, paging with offset. The outcome
		/// codes are the same as the other generic queries: 0, -1, or -1024.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public QuantizationApiResult<QuantizationTradeEntrustInfos> QueryTradeEntrust(string id, string qryType, int offset, string startDate, string endDate)
		{
			QuantizationApiResult<QuantizationTradeEntrustInfos> quantizationApiResult;
			try
			{
				QuantizationApiResult<QuantizationTradeEntrustInfos> quantizationApiResult1 = new QuantizationApiResult<QuantizationTradeEntrustInfos>();
				quantizationApiResult1.ErrorNo = -1024;
				Request request = new Request()
				{
					Domain = this.ServerDomain, 
					Resource = Strings.a8rfpDLGCW(59060), 
					Method = Method.GET
				};
				request.AddParameters(Strings.a8rfpDLGCW(57688), this.UserId);
				request.AddParameters(Strings.a8rfpDLGCW(58550), id);
				request.AddParameters(Strings.a8rfpDLGCW(59090), qryType);
				// startDate and endDate are sent as given. Their format and ordering are not
				// checked here, so a reversed range reaches the server unchanged.
				request.AddParameters(Strings.a8rfpDLGCW(59110), startDate);
				request.AddParameters(Strings.a8rfpDLGCW(59134), endDate);
				request.AddParameters(Strings.a8rfpDLGCW(59008), offset.ToString());
				request.CookieContainer = this.SessionCookies;
				Response response = request.GetResponse();
				int statusCode = (int)response.Status;
				if (statusCode >= 400)
				{
					QuantizationApiResult<QuantizationTradeEntrustInfos> quantizationApiResult2 = new QuantizationApiResult<QuantizationTradeEntrustInfos>(-1, Strings.a8rfpDLGCW(57620) + statusCode.ToString());
					quantizationApiResult = quantizationApiResult2;
				}
				else
				{
					string content = response.Content;
					if (content == null || content == "")
					{
						quantizationApiResult = quantizationApiResult1;
					}
					else
					{
						string str = JObject.Parse(content).GetValue(Strings.a8rfpDLGCW(34402)).ToString();
						quantizationApiResult1.ErrorNo = 0;
						quantizationApiResult1.Result = JsonConvert.DeserializeObject<QuantizationTradeEntrustInfos>(str);
						quantizationApiResult = quantizationApiResult1;
					}
				}
			}
			catch (Exception exception)
			{
				quantizationApiResult = new QuantizationApiResult<QuantizationTradeEntrustInfos>();
				quantizationApiResult.ErrorNo = -1024;
				quantizationApiResult.ErrorInfo = exception.Message;
			}
			return quantizationApiResult;
		}
		/// <summary>
		/// Uses the same resource as QueryTradeEntrust but sends no query type. It passes the
		/// single date as both the start and the end, asking for one day.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public QuantizationApiResult<QuantizationTradeFutureEntrustInfos> QueryTradeFutureEntrust(string id, int offset, string date)
		{
			QuantizationApiResult<QuantizationTradeFutureEntrustInfos> quantizationApiResult;
			try
			{
				QuantizationApiResult<QuantizationTradeFutureEntrustInfos> quantizationApiResult1 = new QuantizationApiResult<QuantizationTradeFutureEntrustInfos>();
				quantizationApiResult1.ErrorNo = -1024;
				Request request = new Request()
				{
					Domain = this.ServerDomain, 
					Resource = Strings.a8rfpDLGCW(59060), 
					Method = Method.GET
				};
				request.AddParameters(Strings.a8rfpDLGCW(57688), this.UserId);
				request.AddParameters(Strings.a8rfpDLGCW(58550), id);
				// Repeating date for both bounds means the same value is sent under both parameter
				// names, for example "20240105" and "20240105".
				request.AddParameters(Strings.a8rfpDLGCW(59110), date);
				request.AddParameters(Strings.a8rfpDLGCW(59134), date);
				request.AddParameters(Strings.a8rfpDLGCW(59008), offset.ToString());
				request.CookieContainer = this.SessionCookies;
				Response response = request.GetResponse();
				int statusCode = (int)response.Status;
				if (statusCode >= 400)
				{
					QuantizationApiResult<QuantizationTradeFutureEntrustInfos> quantizationApiResult2 = new QuantizationApiResult<QuantizationTradeFutureEntrustInfos>(-1, Strings.a8rfpDLGCW(57620) + statusCode.ToString());
					quantizationApiResult = quantizationApiResult2;
				}
				else
				{
					string content = response.Content;
					if (content == null || content == "")
					{
						quantizationApiResult = quantizationApiResult1;
					}
					else
					{
						string str = JObject.Parse(content).GetValue(Strings.a8rfpDLGCW(34402)).ToString();
						quantizationApiResult1.ErrorNo = 0;
						quantizationApiResult1.Result = JsonConvert.DeserializeObject<QuantizationTradeFutureEntrustInfos>(str);
						quantizationApiResult = quantizationApiResult1;
					}
				}
			}
			catch (Exception exception)
			{
				quantizationApiResult = new QuantizationApiResult<QuantizationTradeFutureEntrustInfos>();
				quantizationApiResult.ErrorNo = -1024;
				quantizationApiResult.ErrorInfo = exception.Message;
			}
			return quantizationApiResult;
		}
		/// <summary>
		/// Builds a request identical to QueryTradeFutureEntrust's: the same resource and the same
		/// parameters. Only the deserialization target differs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public QuantizationApiResult<QuantizationTradeOptionEntrustInfos> QueryTradeOptionEntrust(string id, int offset, string date)
		{
			QuantizationApiResult<QuantizationTradeOptionEntrustInfos> quantizationApiResult;
			try
			{
				QuantizationApiResult<QuantizationTradeOptionEntrustInfos> quantizationApiResult1 = new QuantizationApiResult<QuantizationTradeOptionEntrustInfos>();
				quantizationApiResult1.ErrorNo = -1024;
				Request request = new Request()
				{
					Domain = this.ServerDomain, 
					Resource = Strings.a8rfpDLGCW(59060), 
					Method = Method.GET
				};
				request.AddParameters(Strings.a8rfpDLGCW(57688), this.UserId);
				request.AddParameters(Strings.a8rfpDLGCW(58550), id);
				request.AddParameters(Strings.a8rfpDLGCW(59110), date);
				request.AddParameters(Strings.a8rfpDLGCW(59134), date);
				request.AddParameters(Strings.a8rfpDLGCW(59008), offset.ToString());
				request.CookieContainer = this.SessionCookies;
				Response response = request.GetResponse();
				int statusCode = (int)response.Status;
				if (statusCode >= 400)
				{
					QuantizationApiResult<QuantizationTradeOptionEntrustInfos> quantizationApiResult2 = new QuantizationApiResult<QuantizationTradeOptionEntrustInfos>(-1, Strings.a8rfpDLGCW(57620) + statusCode.ToString());
					quantizationApiResult = quantizationApiResult2;
				}
				else
				{
					string content = response.Content;
					if (content == null || content == "")
					{
						quantizationApiResult = quantizationApiResult1;
					}
					else
					{
						string str = JObject.Parse(content).GetValue(Strings.a8rfpDLGCW(34402)).ToString();
						quantizationApiResult1.ErrorNo = 0;
						quantizationApiResult1.Result = JsonConvert.DeserializeObject<QuantizationTradeOptionEntrustInfos>(str);
						quantizationApiResult = quantizationApiResult1;
					}
				}
			}
			catch (Exception exception)
			{
				quantizationApiResult = new QuantizationApiResult<QuantizationTradeOptionEntrustInfos>();
				quantizationApiResult.ErrorNo = -1024;
				quantizationApiResult.ErrorInfo = exception.Message;
			}
			return quantizationApiResult;
		}
		/// <summary>
		/// Sends only id and offset, without UserId. The offset goes under a different parameter
		/// name from the one the log and entrust queries use.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public QuantizationApiResult<QuantizationTradeResultInfos> QueryTradeResult(string id, int offset)
		{
			QuantizationApiResult<QuantizationTradeResultInfos> quantizationApiResult;
			try
			{
				QuantizationApiResult<QuantizationTradeResultInfos> quantizationApiResult1 = new QuantizationApiResult<QuantizationTradeResultInfos>();
				quantizationApiResult1.ErrorNo = -1024;
				Request request = new Request()
				{
					Domain = this.ServerDomain, 
					Resource = Strings.a8rfpDLGCW(59154), 
					Method = Method.GET
				};
				request.AddParameters(Strings.a8rfpDLGCW(58550), id);
				// The offset parameter name here differs from the log and entrust queries, so the
				// paging names cannot be swapped between methods.
				request.AddParameters(Strings.a8rfpDLGCW(59202), offset.ToString());
				request.CookieContainer = this.SessionCookies;
				Response response = request.GetResponse();
				int statusCode = (int)response.Status;
				if (statusCode >= 400)
				{
					QuantizationApiResult<QuantizationTradeResultInfos> quantizationApiResult2 = new QuantizationApiResult<QuantizationTradeResultInfos>(-1, Strings.a8rfpDLGCW(57620) + statusCode.ToString());
					quantizationApiResult = quantizationApiResult2;
				}
				else
				{
					string content = response.Content;
					if (content == null || content == "")
					{
						quantizationApiResult = quantizationApiResult1;
					}
					else
					{
						string str = JObject.Parse(content).GetValue(Strings.a8rfpDLGCW(34402)).ToString();
						quantizationApiResult1.ErrorNo = 0;
						quantizationApiResult1.Result = JsonConvert.DeserializeObject<QuantizationTradeResultInfos>(str);
						quantizationApiResult = quantizationApiResult1;
					}
				}
			}
			catch (Exception exception)
			{
				quantizationApiResult = new QuantizationApiResult<QuantizationTradeResultInfos>();
				quantizationApiResult.ErrorNo = -1024;
				quantizationApiResult.ErrorInfo = exception.Message;
			}
			return quantizationApiResult;
		}
		/// <summary>
		/// Same parameters as QueryTradeResult, sent to a different resource. The outcome codes are
		/// the same as the other generic queries.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public QuantizationApiResult<QuantizationTradeStatInfos> QueryTradeStat(string id, int offset)
		{
			QuantizationApiResult<QuantizationTradeStatInfos> quantizationApiResult;
			try
			{
				QuantizationApiResult<QuantizationTradeStatInfos> quantizationApiResult1 = new QuantizationApiResult<QuantizationTradeStatInfos>();
				quantizationApiResult1.ErrorNo = -1024;
				Request request = new Request()
				{
					Domain = this.ServerDomain, 
					Resource = Strings.a8rfpDLGCW(59222), 
					Method = Method.GET
				};
				request.AddParameters(Strings.a8rfpDLGCW(58550), id);
				request.AddParameters(Strings.a8rfpDLGCW(59202), offset.ToString());
				request.CookieContainer = this.SessionCookies;
				Response response = request.GetResponse();
				int statusCode = (int)response.Status;
				if (statusCode >= 400)
				{
					// The HTTP-error message here uses a different prefix from the earlier query
					// methods, though ErrorNo is still -1.
					QuantizationApiResult<QuantizationTradeStatInfos> quantizationApiResult2 = new QuantizationApiResult<QuantizationTradeStatInfos>(-1, Strings.a8rfpDLGCW(57516) + statusCode.ToString());
					quantizationApiResult = quantizationApiResult2;
				}
				else
				{
					string content = response.Content;
					if (content == null || content == "")
					{
						quantizationApiResult = quantizationApiResult1;
					}
					else
					{
						string str = JObject.Parse(content).GetValue(Strings.a8rfpDLGCW(34402)).ToString();
						quantizationApiResult1.ErrorNo = 0;
						quantizationApiResult1.Result = JsonConvert.DeserializeObject<QuantizationTradeStatInfos>(str);
						quantizationApiResult = quantizationApiResult1;
					}
				}
			}
			catch (Exception exception)
			{
				quantizationApiResult = new QuantizationApiResult<QuantizationTradeStatInfos>();
				quantizationApiResult.ErrorNo = -1024;
				quantizationApiResult.ErrorInfo = exception.Message;
			}
			return quantizationApiResult;
		}
		/// <summary>
		/// Sends businessType by POST and deserializes the whole body, not a data field. The codes
		/// are still 0, -1, or -1024.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public QuantizationApiResult<QuantizationTradeUnitListInfo> QueryTradeUnit(string businessType)
		{
			QuantizationApiResult<QuantizationTradeUnitListInfo> quantizationApiResult;
			try
			{
				QuantizationApiResult<QuantizationTradeUnitListInfo> quantizationApiResult1 = new QuantizationApiResult<QuantizationTradeUnitListInfo>();
				quantizationApiResult1.ErrorNo = -1024;
				Request request = new Request()
				{
					Domain = this.ServerDomain, 
					Resource = Strings.a8rfpDLGCW(59256), 
					Method = Method.POST
				};
				request.AddParameters(Strings.a8rfpDLGCW(58274), businessType);
				request.CookieContainer = this.SessionCookies;
				Response response = request.GetResponse();
				int statusCode = (int)response.Status;
				if (statusCode >= 400)
				{
					QuantizationApiResult<QuantizationTradeUnitListInfo> quantizationApiResult2 = new QuantizationApiResult<QuantizationTradeUnitListInfo>(-1, Strings.a8rfpDLGCW(57516) + statusCode.ToString());
					quantizationApiResult = quantizationApiResult2;
				}
				else
				{
					string content = response.Content;
					if (content == null || content == "")
					{
						quantizationApiResult = quantizationApiResult1;
					}
					else
					{
						quantizationApiResult1.ErrorNo = 0;
						// There is no field extraction here, so the body itself must match
						// QuantizationTradeUnitListInfo. By Json.NET's default, members missing
						// from the body keep their default values instead of causing an error.
						quantizationApiResult1.Result = JsonConvert.DeserializeObject<QuantizationTradeUnitListInfo>(content);
						quantizationApiResult = quantizationApiResult1;
					}
				}
			}
			catch (Exception exception)
			{
				quantizationApiResult = new QuantizationApiResult<QuantizationTradeUnitListInfo>();
				quantizationApiResult.ErrorNo = -1024;
				quantizationApiResult.ErrorInfo = exception.Message;
			}
			return quantizationApiResult;
		}
		/// <summary>
		/// Cancels an entrust by POST and returns a non-generic QuantizationApiResult. Unlike the
		/// generic queries, an empty body and an exception both give -1, never -1024. A non-empty
		/// body is interpreted by GetError.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public QuantizationApiResult CancelTradeEntrust(string tradeId, string entrustNo, string businessType, string exchangeType = null)
		{
			QuantizationApiResult quantizationApiResult;
			try
			{
				Request request = new Request()
				{
					Domain = this.ServerDomain, 
					Resource = Strings.a8rfpDLGCW(59306), 
					Method = Method.POST
				};
				request.AddParameters(Strings.a8rfpDLGCW(59354), tradeId);
				request.AddParameters(Strings.a8rfpDLGCW(59372), entrustNo);
				request.AddParameters(Strings.a8rfpDLGCW(58274), businessType);
				// exchangeType is optional. When it is null the parameter is left out entirely,
				// while an empty string would still be sent as an empty value.
				if (exchangeType != null)
				{
					request.AddParameters(Strings.a8rfpDLGCW(59396), exchangeType);
				}
				request.CookieContainer = this.SessionCookies;
				Response response = request.GetResponse();
				int statusCode = (int)response.Status;
				if (statusCode >= 400)
				{
					QuantizationApiResult quantizationApiResult1 = new QuantizationApiResult(-1, Strings.a8rfpDLGCW(57516) + statusCode.ToString());
					quantizationApiResult = quantizationApiResult1;
				}
				else
				{
					string content = response.Content;
					if (content == null || content == "")
					{
						// An empty reply is reported as a failure with its own message. It does
						// not keep a preset code as the query methods do.
						quantizationApiResult = new QuantizationApiResult(-1, Strings.a8rfpDLGCW(59426));
					}
					else
					{
						// GetError reads the outcome from the body, and its result is returned
						// directly.
						quantizationApiResult = this.GetError(content);
					}
				}
			}
			catch (Exception exception)
			{
				// The catch uses -1 and the exception message, which is the same code as an HTTP
				// error here, so only ErrorInfo separates the two cases.
				quantizationApiResult = new QuantizationApiResult(-1, exception.Message);
			}
			return quantizationApiResult;
        }
    }
}
