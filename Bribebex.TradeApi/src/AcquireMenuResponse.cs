namespace Bribebex.TradeApi
{
    /// <summary>
    /// 取菜单应答
    /// </summary>
    public class AcquireMenuResponse : IResponse
    {
        /// <summary>
        /// 菜单ID
        /// </summary>
        public string MenuId { get; set; }

        /// <summary>
        /// 菜单名称
        /// </summary>
        public string MenuName { get; set; }

        /// <summary>
        /// 菜单网址
        /// </summary>
        public string MenuSite { get; set; }

        /// <summary>
        /// 菜单父亲ID
        /// </summary>
        public string MenuParentId { get; set; }

        /// <summary>
        /// 菜单地址
        /// </summary>
        public string MenuPath { get; set; }

        /// <summary>
        /// 菜单图标
        /// </summary>
        public string MenuIcon { get; set; }

        /// <summary>
        /// 一级菜单标识
        /// </summary>
        public char CustomFlag { get; set; }
        public string CompanyName { get; set; }
    }
}
