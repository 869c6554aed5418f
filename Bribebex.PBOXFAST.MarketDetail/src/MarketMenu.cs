/*
 * Holds the display data for one market menu entry: its name, its icon and its MarketMenuType.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PBOXFAST.MarketDetail
{
    public class MarketMenu
    {
        public string MenuName { get; set; }
        public string Icon { get; set; }
        public MarketMenuType MenuType { get; set; }
    }
}
