/*
 * Holds one terminal notice from a query: its number, title, content, start and end dates, last
 * update stamp, confirmation status and content type.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using Bribebex.Core;
using TORREBEX.WPF.Core;

namespace Bribebex.TradeApi
{
    // <summary>
    //InitDate:int
    //BullNo:string
    //BullTitle:string
    //BullContent:string
    //StartDate:int
    //EndDate:int
    //UpdateDate:int
    //UpdateTime:int
    //ConfirmStatus:char
    //NoticeContentType:char
    // </summary>
	public class TerminalNoticeQryResponse : IResponse
    {
        /// <summary>
        /// All dates and times are plain ints as received, with no conversion here.
        /// </summary>
        public int InitDate { get; set; }
        public string BullNo { get; set; }
        public string BullTitle { get; set; }
        public string BullContent { get; set; }
        public int StartDate { get; set; }
        public int EndDate { get; set; }
        public int UpdateDate { get; set; }
        public int UpdateTime { get; set; }
        /// <summary>
        /// These two codes are single chars, which default to '\0' when unset.
        /// </summary>
        public char ConfirmStatus { get; set; }
        public char NoticeContentType { get; set; }
	}
}
