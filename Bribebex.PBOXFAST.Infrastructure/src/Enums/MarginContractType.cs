/*
 * Filters for margin contract lists, split into open or closed financing and securities debts,
 * plus other debts.
 */
namespace Bribebex.PBOXFAST.Infrastructure.Enums
{
    /// <summary>
    /// 合约类别
    /// </summary>
    public enum MarginContractType
    {
        /// <summary>
        /// AllContract is 0, the default, so an unset filter covers every contract.
        /// </summary>
        [System.ComponentModel.Description("全部合约")]
        AllContract,
        [System.ComponentModel.Description("未了结融资负债")]
        OpenFinancingContract,
        [System.ComponentModel.Description("未了结融券负债")]
        OpenSecuritiesContract,
        [System.ComponentModel.Description("已了结融资负债")]
        ClosedFinancingContract,
        [System.ComponentModel.Description("已了结融券负债")]
        ClosedSecuritiesContract,
        [System.ComponentModel.Description("其他负债")]
        OtherContract,
    }
}
