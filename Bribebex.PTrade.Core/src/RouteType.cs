namespace Bribebex.PTrade.Core {
    /// <summary>
    /// Target kind of a navigation route.
    /// </summary>
    public enum RouteType {
        /// <summary>
        /// 菜单
        /// </summary>
        Menu,
        /// <summary>
        /// 插件
        /// </summary>
        Plugin
    }
}
