/*
 * Wraps ipo_result_list, a list of NewStockLuckInfo entries that stays null until assigned.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.SmartInvest
{
    public class NewStockLuckInfoList
    {
        public List<NewStockLuckInfo> ipo_result_list { get; set; }
    }
}
