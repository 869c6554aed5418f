using System.Collections.Generic;
using System.Linq;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// The check the new-share screens make before they subscribe.
    /// </summary>
    public static class NewShareSubscribeHelper
    {
        /// <summary>
        /// The codes whose control string has '1' at position 24 (the STAR-market flag that
        /// HSCompany.GetNewStockSubscribeAmount reads, padded with '0' as there) need the user's
        /// confirmation: true when none does or the user answers Yes.
        /// </summary>
        public static bool StarMarketConfirmValid(List<NewStockQryResponse> stocks)
        {
            var codes = stocks.Where(s => (s.StkcodeCtrlStr ?? "").PadRight(25, '0')[24] == '1').Select(s => s.StockCode).ToList();
            if (codes.Count == 0)
            {
                return true;
            }
            return MessageBox.Confirm($"{string.Join(",", codes)} 为科创板代码，确定要申购吗？", "提示") == MessageBoxResult.Yes;
        }
    }
}
