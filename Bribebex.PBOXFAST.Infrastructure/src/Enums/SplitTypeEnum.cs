/*
 * Ways of splitting an order, by amount or by balance, labelled through Description.
 */
namespace Bribebex.PBOXFAST.Infrastructure.Enums
{
    public enum SplitTypeEnum
    {
        [System.ComponentModel.Description("不拆单")]
        NoSplit,
        [System.ComponentModel.Description("数量递减")]
        AmountDecSplit,
        [System.ComponentModel.Description("区间随机")]
        RandomSplit,
        [System.ComponentModel.Description("固定数量")]
        FixedAmountSplit,
        [System.ComponentModel.Description("金额递减")]
        BalanceDecSplit,
        [System.ComponentModel.Description("金额区间随机")]
        BalanceRandomSplit,
        [System.ComponentModel.Description("固定金额")]
        FixedBalanceSplit,
        /// <summary>
        /// None is an alias of NoSplit, value 0 and the default, so both names stand for not
        /// splitting the order.
        /// </summary>
        [System.ComponentModel.Description("不拆单")]
        None = NoSplit,
    }
}
