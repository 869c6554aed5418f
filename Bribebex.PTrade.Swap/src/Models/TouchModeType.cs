using System;
using System.ComponentModel;

namespace Bribebex.PTrade.Swap.Models
{
    /// <summary>
    /// 主要对手方案件类型
    /// </summary>
    [Serializable]
    public enum TouchModeType
    {
        /// <summary>
        /// HighTouch
        /// </summary>
        [Description("HighTouch")]
        HighTouch = 1,
        /// <summary>
        /// LowTouch
        /// </summary>
        [Description("LowTouch")]
        LowTouch = 2
    }
}
