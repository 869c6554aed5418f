/*
 * Plain strategy settings whose auto-properties, unlike AlgoStockInfo's, bypass GetValue and
 * SetValue entirely.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class StrategyInfo : BindableBase
    {
        public string AlogType { get; set; }
        public int StrategyId { get; set; }
        public bool IsSingleton { get; set; }
        public bool IsAutoDrop { get; set; }
    }
}
