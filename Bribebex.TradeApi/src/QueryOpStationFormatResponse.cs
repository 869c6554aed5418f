namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询操作站点格式
    /// </summary>
    public class QueryOpStationFormatResponse : Response
    {
        /// <summary>
        /// 操作站点格式
        /// </summary>
        public string OpStationFormat { get; set; }
    }
}
