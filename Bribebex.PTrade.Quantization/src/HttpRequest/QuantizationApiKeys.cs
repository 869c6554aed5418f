namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// Field names and status texts of the quant server's JSON replies.
    /// </summary>
    public static class ApiStatus
    {
        public const string ErrorNo = "error_no";
        public const string ErrorInfo = "error_info";
        public const string Result = "data";
        public const string Status = "state";
        public const string Id = "backtestId";
        public const string Info = "message";
        public const string Ok = "success";
        public const string Fail = "failed";
        public const string ResponseEmpty = "应答结果为空";
        public const string HttpStatus = "HTTP错误-";
    }

    /// <summary>
    /// Error numbers the client gives its own failures: -1 for an HTTP error status, -1024 for an
    /// empty or unreadable reply.
    /// </summary>
    public enum ApiError
    {
        Success = 0,
        HttpStatus = -1,
        ResponseEmpty = -1024,
        ResponseException = -1024
    }

    /// <summary>
    /// Form parameter names of the trade requests.
    /// </summary>
    public static class ApiParameter
    {
        public const string ID = "id";
        public const string Name = "name";
        public const string NewName = "name";
        public const string Type = "type";
        public const string BusinessType = "business_type";
        public const string BusinessMode = "business_mode";
        public const string Frequency = "frequency";
        public const string TradeId = "trade_id";
        public const string IsRebuild = "is_rebuild";
        public const string RestartTime = "rebuild_time";
        public const string IsDeleteTradeData = "rebuild_delete_persist";
    }

    /// <summary>
    /// Resources of the template requests on the query server.
    /// </summary>
    public static class QuantizationResource
    {
        public const string TemplateTradeParamsAdd = "/query_server/services/template/params/add";
        public const string TemplateParamsQuery = "/query_server/services/template/params/qry";
        public const string TemplateParamsDelete = "/query_server/services/template/params/del";
        public const string FinanceAnalysisInfoQuery = "/query_server/services/fundament_info/qry";
        public const string StrategyMallAddTrade = "/services/trade/add";
    }

    /// <summary>
    /// Business types of the quant login.
    /// </summary>
    public static class BusinessTypeEnum
    {
        public const string FUTU_NATIVE_AUTH = "PTRADE_FUTURE_INTERFACE";
    }
}
