/*
 * Strategy run modes for the quant module; None (0) means no mode was chosen.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 量化模块策略执行模式
    /// </summary>
    public enum QuantModeEnum
    {
        [System.ComponentModel.Description("未选择")]
        None,
        [System.ComponentModel.Description("服务端模式")]
        Service,
        [System.ComponentModel.Description("本地化模式")]
        Local,
        /// <summary>
        /// CloudMode and StandaloneMode alias Service (1) and Local (2), with the same labels.
        /// </summary>
        [System.ComponentModel.Description("服务端模式")]
        CloudMode = Service,
        [System.ComponentModel.Description("本地化模式")]
        StandaloneMode = Local
    }
}
