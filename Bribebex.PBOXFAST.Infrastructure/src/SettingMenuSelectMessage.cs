namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// SettingMenuSelectMessage（系统设置菜单选中消息）
    /// </summary>
    public class SettingMenuSelectMessage : MessageBase
    {
        /// <summary>
        /// 是否父级菜单
        /// </summary>
        public bool IsParentMenu { get; set; }

        /// <summary>
        /// 选择菜单名称
        /// </summary>
        public string SelectMeunName { get; set; }
    }
}
