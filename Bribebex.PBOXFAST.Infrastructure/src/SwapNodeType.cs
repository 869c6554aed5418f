/*
 * OTC swap node types; only Unknown and the six members after it carry labels. All values are
 * implicit, so the numbers follow from position: Unknown is 0 and CounterpartNode is 35.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// OTC收益互换节点类型
    /// </summary>
    public enum SwapNodeType
    {
        [System.ComponentModel.Description("未知")]
        Unknown,
        /// <summary>
        /// 招商
        /// </summary>
        [System.ComponentModel.Description("招商")]
        ZS,
        /// <summary>
        /// 申万
        /// </summary>
        [System.ComponentModel.Description("申万")]
        SW,
        /// <summary>
        /// 国君
        /// </summary>
        [System.ComponentModel.Description("国君")]
        GJ,
        /// <summary>
        /// 广发
        /// </summary>
        [System.ComponentModel.Description("广发")]
        GF,
        /// <summary>
        /// 中信
        /// </summary>
        [System.ComponentModel.Description("中信")]
        ZX,
        /// <summary>
        /// 华泰
        /// </summary>
        [System.ComponentModel.Description("华泰")]
        HT,
        /// <summary>
        /// ZYUST is 7 and the unlabelled members count on by one from here; inserting a member
        /// above shifts each later value.
        /// </summary>
        ZYUST,
        Right,
        SH,
        HK,
        PAN_JIAO_WANG,
        P_SWAP,
        柳州银河,
        子组合,
        SharedMarket,
        QBClient,
        Other,
        Market,
        中盈证券,
        中泰母组合,
        上A,
        下A,
        上B,
        下B,
        VASTD_FO_CLIENT,
        StopMarket,
        OptionParticularChildNode,
        OnlyOTC,
        OTCOperator,
        Master,
        Exporter,
        DiscretionaryAccess,
        /// <summary>
        /// Default is 33, not zero, so default(SwapNodeType) is Unknown rather than this member.
        /// </summary>
        Default,
        CreditNode,
        CounterpartNode
    }
}
