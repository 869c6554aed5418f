/*
 * Direction of an offset, upward 0 or downward 1, with display descriptions.
 */
using System;
using System.ComponentModel;

namespace Bribebex.PBOXFAST.Strategy
{
    /// <summary>
    /// 延迟方向
    /// </summary>
    [Flags]
    public enum OffsetDirection
    {
        [Description("向上")]
        Upward = 0,
        [Description("向下")]
        Downward = 1
    }
}
