namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 切换菜单消息
    /// </summary>
    public class SwitchMenuMessage
    {
        /// <summary>
        /// 菜单ID
        /// </summary>
        public string MenuId { get; set; }
    }
}
