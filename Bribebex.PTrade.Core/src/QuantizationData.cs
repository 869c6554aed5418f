using System.Collections.Generic;

namespace Bribebex.PTrade.Core
{

    /// <summary>
    /// Push message. function_id picks the handler, and data is serialized in whatever shape the
    /// assigned object has.
    /// </summary>
    public class QuantizationDataPublish
    {
        public string function_id { get; set; }

        public object data { get; set; }
    }

    /// <summary>
    /// The property name prams is the JSON key on the wire, so renaming it changes the key the
    /// receiver sees.
    /// </summary>
    public class QuantizationDataRequest
    {
        public string function_id { get; set; }

        public object prams { get; set; }
    }

    /// <summary>
    /// body is a raw string. Callers check error_no first and then parse body themselves.
    /// </summary>
    public class QuantizationDataResponse
    {
        public int error_no { get; set; }

        public string reply_info { get; set; }

        public string body { get; set; }
    }

    /// <summary>
    /// The JsonProperty attributes fix the wire keys, so the C# property can be renamed without
    /// changing the JSON.
    /// </summary>
    public class LocalQuantizationDataRequest
    {
        [Newtonsoft.Json.JsonProperty("function_name")]
        public string function_name { get; set; }

        [Newtonsoft.Json.JsonProperty("prams")]
        public object prams { get; set; }
    }

    /// <summary>
    /// data is typed as object, so Newtonsoft gives back a generic JSON token rather than a typed
    /// model. The caller has to convert it.
    /// </summary>
    public class LocalQuantizationDataResponse
    {
        [Newtonsoft.Json.JsonProperty("error_no")]
        public int error_no { get; set; }

        [Newtonsoft.Json.JsonProperty("error_info")]
        public string error_info { get; set; }

        [Newtonsoft.Json.JsonProperty("data")]
        public object data { get; set; }
    }

    public class LocalQuantizationDataUnderlyingCodeRequest
    {
        public List<string> stock_list { get; set; }
    }

    public class LocalQuantizationDataSnapshotRequest
    {
        public List<string> stock_list { get; set; }
    }

    public class LocalQuantizationDataStockPoolRequest
    {
        public List<string> market_list { get; set; }
    }

    public class LocalQuantizationDataMsgSortRequest
    {
        public string sort_type_grp { get; set; }

        public string sort_field_name { get; set; }

        public int data_count { get; set; }

        public int sort_type { get; set; }
    }

    public class LocalQuantizationDataTickDirectionRequest
    {
        public List<string> stock_list { get; set; }

        public string query_date { get; set; }

        public int start_pos { get; set; }

        public int search_direction { get; set; }

        public int data_count { get; set; }

        public int business_type { get; set; }
    }

    public class LocalQuantizationDataTrendBeforeTradingRequest
    {
        public List<string> stock_list { get; set; }
    }

    public class QuantizationDataEntrustRequest
    {
        public string exchange_type { get; set; }

        public string stock_code { get; set; }

        public double entrust_price { get; set; }

        public int entrust_amount { get; set; }

        /// <summary>
        /// A char is serialized by Newtonsoft as a one-character string, not as a number.
        /// </summary>
        public char entrust_bs { get; set; }

        public string entrust_prop { get; set; }
    }

    public class QuantizationDataWithdrawRequest
    {
        public string entrust_no { get; set; }

        public string exchange_type { get; set; }
    }

    public class QuantizationDataSubCodeRequest
    {
        public string market_code { get; set; }

        public string stock_code { get; set; }
    }

    public class QuantizationDataSubMarketRequest
    {
        public string market_code { get; set; }
    }

    public class QuantizationDataKLineRequest
    {
        public string market_code { get; set; }

        public string stock_code { get; set; }

        public long start_datetime { get; set; }

        public long end_datetime { get; set; }

        public int period { get; set; }
    }
}
