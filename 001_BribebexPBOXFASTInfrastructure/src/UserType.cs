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

        GridTrade = 0x80
    }
}
