namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 节点类型
    /// </summary>
    public enum NodeType
    {
        /// <summary>
        /// Values are implicit up to CYLENO, which is pinned at 20. Everything after it counts on
        /// from 21. A member inserted before CYLENO must not push the implicit numbering past 20, or
        /// two names would share a value.
        /// </summary>
        [System.ComponentModel.Description("未知")]
        Unknown,
        UF20,
        UFT,
        UST,
        [System.ComponentModel.Description("O32")]
        O32,
        [System.ComponentModel.Description("金证快订")]
        CALVORIA,
        [System.ComponentModel.Description("顶点")]
        HTS,
        [System.ComponentModel.Description("安信JZ_UFX")]
        JZ_UFX,
        [System.ComponentModel.Description("申万集中KCXP")]
        KCXP,
        [System.ComponentModel.Description("LDPUST")]
        LDPUST,
        [System.ComponentModel.Description("国信中台")]
        NORRAVEX,
        [System.ComponentModel.Description("顶点集中")]
        ABOSS,
        [System.ComponentModel.Description("顶点A5集中")]
        ABOSS5,
        [System.ComponentModel.Description("HTSMINI")]
        HTSMINI,
        [System.ComponentModel.Description("XTP")]
        XTP,
        [System.ComponentModel.Description("KDMIDJZ")]
        KDMIDJZ,
        [System.ComponentModel.Description("KDMIDJS")]
        KDMIDJS ,
        [System.ComponentModel.Description("BRIRITOR")]
        BRIRITOR,
        [System.ComponentModel.Description("国泰君安")]
        CYLENO=20,
        [System.ComponentModel.Description("华创TradeX")]
        BELRALOR,
        [System.ComponentModel.Description("TFATP")]
        TFATP,
        [System.ComponentModel.Description("ATP")]
        ATP,
        [System.ComponentModel.Description("HTFTS")]
        HTFTS,
        A_Secu_Branch,
        A_Secu_Control_Z,
        A_Secu_Credit,
        A_Secu_Credit_specia,
        A_Secu_Specia_Secu,
        A_Secu_Spot,
        A_Secu_ZT,
        BrokerMoveUser,
        CreditAgent,
        CreditApp,
        EConsultingAgent,
        FofAgent,
        HftUser,
        Invest,
        JXKD,
        JZ_MI20,
        NormalUser,
        QdsApp,
        StockHolderAgent,
        XX银行港股通节点,
        江苏银行港股通节点,
        LX_ONLINE,
        TR_TORBEVEL,
        统仓统管,
        营业组,
        港股通,
        港股,
        业务单元,
        ZaoCangFund,
        ThirdBroker,
        TYPE_ZBQD,
        Shaanxi,
        SS,
        SH,
        PartnerOrgan,
        OrganCorp,
        NET,
        N,
        KChart,
        Intermediary,
        InteGritTrader,
        Enterprise,
        Branch2,
        Branch3,
        B,
        AccountCredit,
        Quote,
        INTL,
        QUAN,
        QUANTIZATION,
        RIGHTASSETS,
        LEFTASSETS,
        D,
        Wde,
        Wan,
        Virtual,
        职业经理人,
        JY,
        Broker,
        法人机构,
        Site,
        DTGHLOCALMM,
        DTGHSERVERMM,
        Yunying,
        Customer,
        TorrebexCustomer,
        Client,
        FundCompany,
        SecuritiesCompany,
        DMA,
        Be,
        Mlcj,
        SecufastStandardDmaC,
        仓管,
        主席,
        AmClient,
        AssetUst,
        AssetManagement,
        EMS,
        CRM,
        EMS1部,
        NodeType_SalesDept,
        NodeType_TraderManagerDept,
        ZJZH,
        ASSETCLIENT,
        ProductInnovation,
        // Node types that 072's transfer screens (another version's) compare with: no file gives their
        // values, so they take implicit ones that no counter login sets (compare-only).
        客户,
        ZenterenUser,
        ZenterenUserMarketing,
        ZenterenUserDevelop,
        ZenterenUserTest,
        PelnolioUser,
        PelnolioUserMarketing,
        PelnolioUserDevelop,
        Counter,
        CFCServer,
        // Node types that 033's repay-belt panel compares (no file gives them; nothing sets them).
        JINGDEZHEN,
        QINGDAO,
        HZTAIRUI,
        // Node types that 018's multi-account order screen compares (compare-only: their implicit values come
        // after every other type's).
        HJ,
        SG_GTA,
        SZ_HK,
        YX,
        XK,
        /// <summary>
        /// A node the grab limit-up screen compares the margin account with (compare-only: no login
        /// reports it).
        /// </summary>
        Granary,
        // Node types that 019's auto-import screen compares (compare-only, as above).
        DataCenter,
        OptSet,
        SecondCombiSub,
        SwapSet,
        // The node type 019's simple basket compares (compare-only: no login sets it, so its accounts are
        // always looked up by order kind).
        Trader,
    }
}
