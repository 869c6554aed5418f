using System;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 用户类型
    /// </summary>
    [Flags]
    public enum UserType
    {
        /// <summary>
        /// 无类型
        /// </summary>
        [System.ComponentModel.Description("无")]
        None = 0x00,

        /// <summary>
        /// 证券账户
        /// </summary>
        [System.ComponentModel.Description("证券账号")]
        Secu = 0x01,

        /// <summary>
        /// 期货账号
        /// </summary>
        [System.ComponentModel.Description("期货账号")]
        Futu = 0x02,

        /// <summary>
        /// 期权账号
        /// </summary>
        [System.ComponentModel.Description("期权账号")]
        Option = 0x04,

        /// <summary>
        /// 信用账户
        /// </summary>
        [System.ComponentModel.Description("信用账号")]
        Credit = 0x08,

        /// <summary>
        /// 收益互换账户
        /// </summary>
        [System.ComponentModel.Description("收益互换账号")]
        Swap = 0x10,

        /// <summary>
        /// OTC收益互换账户
        /// </summary>
        [System.ComponentModel.Description("OTC收益互换账号")]
        OTCSwap = 0x20,

        /// <summary>
        /// 操作员编号
        /// </summary>
        [System.ComponentModel.Description("操作员编号")]
        OTCOperator = 0x40,

        // The login 031's quote list waits for (compare-only: no login publishes it).
        OptionLoginSuccess = 0x100,
        // Trading platforms whose accounts 019's auto-import screen sends grouped by seat under an
        // option child node: no file gives their codes, so each takes a bit of its own that no login
        // sets (compare-only).
        奇点 = 0x1000,
        EES = 0x2000,
        优易 = 0x4000,
        怡文 = 0x8000,
        华宝 = 0x10000,
        光大 = 0x20000,
        融期 = 0x40000,
        彦科 = 0x80000,
        久凌 = 0x100000,
        中州 = 0x200000,
        中泰 = 0x400000,
        玖兆 = 0x800000,
        因诺 = 0x1000000,
        紫极 = 0x2000000,
        先锋 = 0x4000000,
        千方 = 0x8000000,
        世艺 = 0x10000000,
        奇点二期 = 0x20000000,

        GridTrade = 0x80
    }
}
