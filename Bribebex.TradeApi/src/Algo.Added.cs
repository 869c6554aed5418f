using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class QueryStrategyParameterResponse
    {
        /// <summary>
        /// 参数类型（018 算法委托按它认出合计、授权金额与授权数量三个参数）；没有文件给出它的回报字段，
        /// 策略参数查询不填它（为空）
        /// </summary>
        public string ParamType { get; set; }
    }

    public partial class QuerySchemeInsInfoResponse
    {
        /// <summary>
        /// 申报号（018 算法委托只计 "6" 的指令）；没有文件给出它的回报字段，指令查询不填它（为空）
        /// </summary>
        public string ReportNo { get; set; }
    }

    public partial class QuerySchemeInfoResponse
    {
        /// <summary>
        /// 试用次数（018 算法委托合计各方案的次数）；没有文件给出它的回报字段，方案查询不填它（为 0）
        /// </summary>
        public int TryTimes { get; set; }
    }

    public partial interface ISecuApi
    {
        /// <summary>算法策略查询（018 AlgoEntrustViewModel）；PTradeApi 在 PTradeApi.AlgoStrategyInfo 中送出</summary>
        Task<Reply<QueryStrategyInfoResponse>> QueryStrategyInfos(QueryStrategyInfoRequest request);

        /// <summary>算法策略参数查询（018 AlgoEntrustViewModel）；PTradeApi 在 PTradeApi.AlgoStrategyInfo 中送出</summary>
        Task<Reply<QueryStrategyParameterResponse>> QueryStrategyParameters(QueryStrategyParameterRequest request);

        /// <summary>H5 模式的方案查询（018 AlgoEntrustViewModel）；PTradeApi 在 PTradeApi.SchemeInfo 中送出</summary>
        Task<Reply<QuerySchemeInfoResponse>> QueryH5SchemeInfos(QuerySchemeInfoRequest request);

        /// <summary>H5 模式的方案指令查询（018 AlgoEntrustViewModel）；PTradeApi 在 PTrade.QuerySchemeInsInfo 中送出</summary>
        Task<Reply<QuerySchemeInsInfoResponse>> QueryH5SchemeInsInfos(QuerySchemeInsInfoRequest request);

        /// <summary>方案终止（018 AlgoQuerySchemeViewModel）；PTradeApi 在 PTradeApi.SchemeOrder 中送出</summary>
        Task<Reply<SchemeTerminateResponse>> SchemeTerminate(SchemeTerminateRequest request);
    }
}
