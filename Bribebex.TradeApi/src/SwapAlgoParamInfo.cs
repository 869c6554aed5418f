/*
 * Algorithmic order parameters that serialize with Newtonsoft.Json under the snake_case names
 * given by each JsonProperty attribute. Every property reads and writes through the BindableBase
 * helpers. Start and end times are plain strings, so their format is whatever the caller supplies.
 */
using Newtonsoft.Json;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class SwapAlgoParamInfo : BindableBase
    {
        /// <summary>
        /// 交易算法策略
        /// </summary>
        [JsonProperty("strategy")]
        public string Strategy
        {
            get => GetValue(() => Strategy);
            set => SetValue(() => Strategy, value);
        }
        /// <summary>
        /// 开始时间
        /// </summary>
        [JsonProperty("start_time")]
        public string StartTime
        {
            get => GetValue(() => StartTime);
            set => SetValue(() => StartTime, value);
        }
        /// <summary>
        /// 结束时间
        /// </summary>
        [JsonProperty("end_time")]
        public string EndTime
        {
            get => GetValue(() => EndTime);
            set => SetValue(() => EndTime, value);
        }
        /// <summary>
        /// 交易率
        /// </summary>
        [JsonProperty("trade_ratio")]
        public double TradeRatio
        {
            get => GetValue(() => TradeRatio);
            set => SetValue(() => TradeRatio, value);
        }
        /// <summary>
        /// 拆单量
        /// 指定量的算法（TWAP、VWAP）
        /// 普通仓，必传
        /// </summary>
        [JsonProperty("display_amount")]
        public int DisplayAmount
        {
            // Slice size for algorithms driven by a set quantity, such as TWAP and VWAP. It is
            // required for ordinary positions.
            get => GetValue(() => DisplayAmount);
            set => SetValue(() => DisplayAmount, value);
        }
        /// <summary>
        /// 每1分钟最大下单量
        /// 不甘量的算法(POV)
        /// 两融，信用普通仓 必传
        /// </summary>
        [JsonProperty("max_vol")]
        public int MaxVol
        {
            // Per-minute order cap used by POV. It is required for margin and credit ordinary
            // positions.
            get => GetValue(() => MaxVol);
            set => SetValue(() => MaxVol, value);
        }
    }
}
