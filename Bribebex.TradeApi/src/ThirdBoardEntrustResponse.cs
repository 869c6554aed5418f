/*
 * Carries the single EntrustNo value that a third-board entrust call returns.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using Bribebex.Core;
using TORREBEX.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    ///EntrustNo:string
    /// </summary>
	public class ThirdBoardEntrustResponse : IResponse
    {
        public string EntrustNo { get; set; }
	}
}
