/*
 * Holds a time stamp string and a network delay in milliseconds as a double. Both are stored
 * through GetValue/SetValue with no parsing or range check.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.Models
{
    /// <summary>
    /// 最新行情信息
    /// </summary>
    public class NetworkDelayInfo : BindableBase
    {
        /// <summary>
        /// 最新更新时间
        /// </summary>
        public string CurrTime
        {
            // Kept as text, so the time format is whatever the writer supplies.
            get { return GetValue(()=>CurrTime); }
            set { SetValue(() => CurrTime, value);}
        }

        /// <summary>
        /// 延时(ms)
        /// </summary>
        public double NetDelay
        {
            get { return GetValue(() => NetDelay); }
            set { SetValue(() => NetDelay, value);}
        }

    }
}
