/*
 * Describes one third-board new share issue: exchange type, stock code and name, issue price and
 * HighAmount.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using Bribebex.Core;
using TORREBEX.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    ///ExchangeType:string
    ///StockCode:string
    ///StockName:string
    ///IssuePrice:double
    ///HighAmount:int
    /// </summary>
	public class ThirdBoardNewShareInfoResponse : IResponse
    {
        public string ExchangeType { get; set; }
        public string StockCode { get; set; }
        public string StockName { get; set; }
        /// <summary>
        /// As a double, the price can carry binary rounding error.
        /// </summary>
        public double IssuePrice { get; set; }
        public int HighAmount { get; set; }
	}
}
