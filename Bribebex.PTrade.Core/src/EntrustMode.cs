using System.ComponentModel;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Unknow = 0 is the default value of an unset field, so a zero never reads as a real mode.
    /// </summary>
    public enum EntrustMode
    {
        /// <summary>
        /// 未知
        /// </summary>
        [Description("未知")]
        Unknow = 0,
        /// <summary>
        /// 认购
        /// </summary>
        [Description("认购")]
        Subscribe = 1,
        /// <summary>
        /// 申购
        /// </summary>
        [Description("申购")]
        Purchase = 2,
        /// <summary>
        /// 赎回
        /// </summary>
        [Description("赎回")]
        Redeem = 3,
        /// <summary>
        /// 拆分
        /// </summary>
        [Description("拆分")]
        Split = 4,
        /// <summary>
        /// 合并
        /// </summary>
        [Description("合并")]
        Merge = 5,
        /// <summary>
        /// 转换
        /// </summary>
        [Description("转换")]
        Transer = 6,
        /// <summary>
        /// 超级转换
        /// </summary>
        [Description("超级转换")]
        SuperTransfer = 7,
        /// <summary>
        /// 极速转换
        /// </summary>
        [Description("极速转换")]
        FastTransfer = 8,
        /// <summary>
        /// 开放式基金赎回（074 OpenedFundTradePanelViewModel 以卖出方向委托）
        /// </summary>
        OFPurRed = 9,
        /// <summary>
        /// REITs 做市商最优价、最优价（074 REITsEntrustPanelViewModel 的两种方式；值接在 TransferOut 之后）
        /// </summary>
        OptimalMarketMakers = 23,
        BestPrice = 24,
        /// <summary>
        /// 现金赎回
        /// </summary>
        CashRedemption = 10,
        BankPCE,
        SE,
        SR,
        ExReapalePurchase,
        PurchaseOrder,
        EntrustCancel,
        ETFSwitch,
        OTCSwitchRedeem,
        SuperMerge,
        ParticipationFund,
        TransferIn,
        TransferOut
    }
}
