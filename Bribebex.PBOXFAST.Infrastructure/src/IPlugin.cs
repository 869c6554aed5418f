using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// GroupId is read-only here and changes only by notification through UpdateGroup.
    /// </summary>
    public interface IPlugin : IViewAware
    {
        /// <summary>
        /// 当前的分组ID
        /// </summary>
        int GroupId { get; }
        /// <summary>
        /// title文本
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// 为true时不进行心跳，否则服务器30秒无操作即断开连接
        /// </summary>
        bool IsIdle { get; set; }
        /// <summary>
        /// 交易菜单ID
        /// </summary>
        int TradeMenuId { get; set; }
        /// <summary>
        /// 分组更新时触发
        /// </summary>
        void UpdateGroup(int groupId);
        /// <summary>
        /// 参数更新时触发
        /// </summary>
        void UpdateParam(object param);

        /// <summary>
        /// MENUID更新时触发
        /// </summary>
        void UpdateMenu(int menuid);
    }
}
