/*
 * Modes of order splitting by business kind, with one alias and two explicit values.
 */
namespace Bribebex.PBOXFAST.Infrastructure.Enums
{
    /// <summary>
    /// 拆单模式
    /// </summary>
    public enum SplitModeEnum
    {
        [System.ComponentModel.Description("证券业务模式")]
        SecuSplit,
        [System.ComponentModel.Description("两融业务模式")]
        MarginSplit,
        [System.ComponentModel.Description("期权业务模式")]
        OptionSplit,
        /// <summary>
        /// BatchSplit equals OptionSplit (2) and reuses its label, so the two cannot be told apart
        /// at run time.
        /// </summary>
        [System.ComponentModel.Description("期权业务模式")]
        BatchSplit = OptionSplit,
        Passive = 3,
        不拆分 = 4,
    }
}
