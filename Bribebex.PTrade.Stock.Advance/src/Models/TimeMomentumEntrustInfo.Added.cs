using System;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// The last check of a pre-open entry that the time-momentum screen's monitor timer records
    /// (TimeMomentumTradeViewModel_MonitorPriceInterval).
    /// </summary>
    public partial class TimeMomentumEntrustInfo
    {
        /// <summary>When the entry last passed the price check.</summary>
        public DateTime LastCheckPriceTime { get; set; }

        /// <summary>Seconds after the last passed check before the entry may order again.</summary>
        public int LastCheckPriceInterval { get; set; }

        /// <summary>The last price of the last passed check (0 after a failed one).</summary>
        public decimal LastCheckPricePrice { get; set; }
    }
}
