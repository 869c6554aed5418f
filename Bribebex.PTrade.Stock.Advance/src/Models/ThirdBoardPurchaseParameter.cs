/*
 * Carries settings for a purchase tool: a begin and end time, an entrust amount and a list of
 * blacklisted config items.
 */
using System.Collections.Generic;
using Bribebex.Core;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class ThirdBoardPurchaseParameter : ToolParameter
    {
        public int BeginTime { get; set; }
        public int EndTime { get; set; }
        public int EntrustAmount { get; set; }
        public List<ConfigItem> BlackList { get; set; }
    }
}
