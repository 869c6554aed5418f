/*
 * Enumerations that name the choices in a file-export setting: which data set is exported, which
 * unit, code kind and contract scope apply. Each member carries a System.ComponentModel
 * Description attribute holding a Chinese display label, which can be read back through
 * reflection. The file has no methods or shared state.
 */
using System.ComponentModel;

namespace Bribebex.PTrade.SystemSetting.Models
{
    /// <summary>
    /// Values are set explicitly from 1 to 29 with no gaps, so default(FileExportType), which is 0,
    /// matches no member. Renumbering a member changes what any stored integer maps to.
    /// </summary>
    public enum FileExportType
    {
        [Description("委托")]
        Entrust = 1,
        [Description("成交")]
        Deal = 2,
        [Description("持仓")]
        Position = 3,
        [Description("资金")]
        Capital = 4,
        [Description("资金流水")]
        CapitalFlow = 5,
        [Description("新股申购额度")]
        Purchase = 6,
        /// <summary>
        /// The label here is securities-lending liability, and Finance below is labelled financing
        /// liability; go by the labels, not the member names.
        /// </summary>
        [Description("融券负债")]
        Contract = 7,
        [Description("融资负债")]
        Finance = 8,
        [Description("两融利率")]
        CrdtRate = 9,
        [Description("两融证券")]
        CrdtStock = 10,
        [Description("信用资产")]
        CrdtAsset = 11,
        [Description("担保证券")]
        Collateral = 12,
        [Description("期货费率")]
        FutureRate = 13,
        [Description("期货保证金")]
        FutureDeposit = 14,
        [Description("交割信息")]
        Deliver = 15,
        [Description("历史资金流水")]
        HisCapitalFlow = 16,
        [Description("中签信息")]
        NewStockGet = 17,
        [Description("算法委托")]
        AlgoEntrust = 18,
        [Description("算法成交")]
        AlgoDeal = 19,
        [Description("两融合约流水")]
        CompactFlow = 20,
        [Description("期权估值表")]
        SwapOptiValueTable = 21,
        [Description("期权交易明细")]
        SwapDealDetail = 22,
        [Description("期权预付金余额")]
        SwapOptiPrePay = 23,
        [Description("期权预付金流水")]
        SwapOptiPrepayFlow = 24,
        [Description("期权结构明细")]
        SwapOptiStruDetail = 25,
        [Description("盘后拆分成交")]
        SwapSplitDeal = 26,
        [Description("收益互换标的")]
        SwapStock = 27,
        [Description("可融券标的")]
        CrdtEnableStock = 28,
        [Description("互换合约关系")]
        ContractRelation = 29,

    }
    //
    // 摘要:
    //     导出格式
    public enum ExportTypeEnum
    {
        //
        // 摘要:
        //     默认模式
        [Description("默认模式")]
        Default,
        //
        // 摘要:
        //     Oplus模式
        [Description("Oplus模式")]
        Oplus,
        //
        // 摘要:
        //     Oplus精准模式
        [Description("Oplus精准模式")]
        OplusEX,
        //
        // 摘要:
        //     高可用模式
        [Description("高可用模式")]
        HighUseable,
    }

    /// <summary>
    /// Values are implicit: SecuUnit is 0, which is also the default, and CreUnit is 1.
    /// </summary>
    public enum TradeUnitEnum
    {
        [Description("证券交易单元")] SecuUnit,
        [Description("信用交易单元")] CreUnit,
    }

    /// <summary>
    /// ExchangeType is 0 (market code) and ExchangeRegion is 1 (region code). Adding a member
    /// before these would shift their values.
    /// </summary>
    public enum ExchangeTypeEnum
    {
        [Description("市场码")] ExchangeType,
        [Description("地区码")] ExchangeRegion,
    }
    /// <summary>
    /// Values are implicit 0, 1 and 2, so AllContarct is 2. Member names are kept as spelled.
    /// </summary>
    public enum ContractTypeEnum
    {
        [Description("子合约")] Contarct,
        [Description("组合约")] ParentContarct,
        [Description("全部合约")] AllContarct,
    }
}
