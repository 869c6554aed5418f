/*
 * Holds one trade's ids, name, status, date and running flag as auto-properties that bypass
 * BindableBase's GetValue/SetValue.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    public class StrategyMallTradeData : BindableBase
    {
        public string TradeId { get; set; }
        public string TradeName { get; set; } 
        public string StrategyId { get; set; }

        public int? TradeStatus { get; set; }

        public int TradeDate { get; set; }


        public bool IsRunning { get; set; }
    }
}
