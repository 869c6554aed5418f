/*
 * Two ways of choosing an end date, each member carrying a Chinese display label through its
 * Description attribute.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 结束日期模式
    /// </summary>
    public enum EndDateMode
    {
        [System.ComponentModel.Description("当天")]
        Today,
        [System.ComponentModel.Description("最近一个工作日")]
        LastWorkingDay
    }
}
