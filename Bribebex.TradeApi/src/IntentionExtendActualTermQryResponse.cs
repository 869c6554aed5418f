using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace Bribebex.TradeApi
{
    /// <summary>
    /// [S]意向延期实际期限查询响应
    /// </summary>
    public class IntentionExtendActualTermQryResponse : Response
    {
        /// <summary>
        /// 资金帐户
        /// </summary>
        public string PositionStr { get;set;}
        /// <summary>
        /// 延期实际期限
        /// </summary>
        public int ActualTerm { get;set;}
        /// <summary>
        /// 实际到期日期
        /// </summary>
        public int FactExpireDate { get;set;}
    }
}
