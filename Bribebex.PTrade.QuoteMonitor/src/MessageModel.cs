/*
 * Defines plain data types for the quote monitor: a bindable log entry (date, time and text) whose
 * values are stored through the BindableBase GetValue/SetValue helpers, request objects carrying a
 * stock code, market code and, for k-lines, an integer date range, and a holder pairing a parsed
 * response with its dynamic result.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.QuoteMonitor
{
    public class QuoteMonitorLogInfo : BindableBase
    {
        public string LogDate
        {
            get
            {
                // Each getter and setter passes a lambda naming its own property to the base
                // class, so any new property must follow the same pattern with its own name.
                return GetValue<string>(() => LogDate);
            }
            set
            {
                SetValue(() => LogDate, value);
            }
        }

        public string LogTime
        {
            get
            {
                return GetValue<string>(() => LogTime);
            }
            set
            {
                SetValue(() => LogTime, value);
            }
        }

        public string LogInfo
        {
            get
            {
                return GetValue<string>(() => LogInfo);
            }
            set
            {
                SetValue(() => LogInfo, value);
            }
        }
    }

    /// <summary>
    /// 第三接口请求k线时时传递参数对象
    /// </summary>
    public class KlineRequest
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public string stock_code { get; set; }
        /// <summary>
        /// HS、NEW
        /// </summary>
        public string market_code { get; set; }
        public int start_date { get; set; }
        public int end_date { get; set; }
    }

    /// <summary>
    /// 第三接口订阅行情时传递参数对象
    /// </summary>
    public class SubscribeRequest
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public string stock_code { get; set; }
        /// <summary>
        /// HS、NEW
        /// </summary>
        public string market_code { get; set; }
    }

    public class QueryResultResponse
    {
        public QuoteMonitorResponse QueryResponse { get; set; }
        /// <summary>
        /// Typed as dynamic, so member access on it is bound at run time and a misspelled member
        /// fails only then.
        /// </summary>
        public dynamic ResultResponse { get; set; }
    }
}
