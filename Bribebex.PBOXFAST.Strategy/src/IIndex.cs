using QUABERIX.Common.Models;

namespace Bribebex.PBOXFAST.Strategy
{
    /// <summary>
    /// 指标接口
    /// </summary>
    public interface IIndex
    {
        /// <summary>
        /// The snapshot has to be set before ProvideValue is called.
        /// </summary>
        QuoteSnapshot Snapshot { get; set; }
        /// <summary>
        /// 读取指标值
        /// </summary>
        /// <returns>指标当前值</returns>
        object ProvideValue();
    }
}
