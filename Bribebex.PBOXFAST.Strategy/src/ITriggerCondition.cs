namespace Bribebex.PBOXFAST.Strategy
{
    /// <summary>
    /// 触发条件
    /// </summary>
    public interface ITriggerCondition
    {
        /// <summary>
        /// 判断触发条件
        /// </summary>
        /// <returns>true为触发</returns>
        bool Judge();
    }
}
