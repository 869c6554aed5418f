using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    /// <summary>
    /// Record of one strategy trade. All fields are plain properties, so later changes are not
    /// pushed to bound views.
    /// </summary>
    public class StrategyMallTradeData:BindableBase
    {
        public StrategyMallTradeData()
        {
            
        }
        /// <summary>
        /// 交易ID
        /// </summary>
        public string TradeId { get; set; }
        /// <summary>
        /// 交易名称
        /// </summary>
        public string TradeName { get; set; }
        /// <summary>
        /// 策略ID
        /// </summary>
        public string StrategyId { get; set; }
        /// <summary>
        /// 交易状态
        /// </summary>
        public int? TradeStatus { get; set; }
        /// <summary>
        /// 交易日期
        /// </summary>
        public int TradeDate { get; set; }


        public bool IsRunning { get; set; }

    }
}
