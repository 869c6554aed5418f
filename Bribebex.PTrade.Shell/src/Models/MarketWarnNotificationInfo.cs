using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.Models
{
    /// <summary>
    /// A market warning pushed for a stock.
    /// </summary>
    public class MarketWarnNotificationInfo : BindableBase
    {
        public string StockCode { get; set; }

        public string StockName { get; set; }

        public string ExchangeType { get; set; }

        public string WarnInfo { get; set; }
    }
}
