/*
 * Holds a trade serial-number query reply: the serial number, fund account and a single-character
 * asset property, all as auto-properties.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 成交序号查询响应消息
    /// </summary>
    public class SerialNoQryResponse : IResponse
    {
        /// <summary>
        /// 成交序号
        /// </summary>
        public int SerialNo
        {
            get;
            set;
        }
        public string FundAccount { get; set; }
        public char AssetProp { get; set; }
    }
}
