/*
 * Client risk levels with explicit numbers, each labelled through Description.
 */
namespace Bribebex.PBOXFAST.Infrastructure.Enums
{
    /// <summary>
    /// 风险等级
    /// 对应数据库：CPT_Client_RiskLevel中的RiskLevel
    /// </summary>
    public enum RiskLevelEnum
    {
        [System.ComponentModel.Description("默认型")]
        Default = 0,
        [System.ComponentModel.Description("保守型")]
        Conservative = 1,
        [System.ComponentModel.Description("稳健型")]
        Robustness = 2,
        [System.ComponentModel.Description("积极型")]
        Positive = 3,
        [System.ComponentModel.Description("激进型")]
        Radical = 4,
        [System.ComponentModel.Description("谨慎型")]
        Cautious = 5,
        [System.ComponentModel.Description("成长型")]
        Growth = 6,
        /// <summary>
        /// Values 7 to 98 have no name; a stored number there still casts to this enum but matches
        /// no member and has no label.
        /// </summary>
        [System.ComponentModel.Description("专业投资者")]
        Professional = 99,
        [System.ComponentModel.Description("自定义风险类型")]
        Custom = 100
    }
}
