namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 设置界面菜单插件
    /// </summary>
    public class SettingMenuPlugin
    {
        /// <summary>
        /// 是否有设置项
        /// </summary>
        public bool HasSetting { get; set; }

        /// <summary>
        /// 下单面板
        /// </summary>
        public IEntrustPanel EntrustPanel { get; set; }

        /// <summary>
        /// 查询分组界面
        /// </summary>
        public IQueryGroupPanel QueryGroupPanel { get; set; }
    }
}
