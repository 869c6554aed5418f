using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core {
    /// <summary>
    /// Day-trade plugin that also saves and restores its layout. PluginType with PluginId
    /// identifies one instance.
    /// </summary>
    public interface IDayTradePlugin: IPlugin, IViewAware, ILayout
    {
        /// <summary>
        /// 是否只使用一次
        /// </summary>
        bool IsSingle { get;}
        /// <summary>
        /// 当日打板插件类型
        /// </summary>
        DayTradePluginType PluginType { get;}
        /// <summary>
        /// 当日打板插件唯一标识
        /// </summary>
        int PluginId { get;}
        /// <summary>
        /// 设置插件信息，插件类型+插件标识
        /// </summary>
        /// <param name="pluginType"></param>
        /// <param name="pluginId"></param>
        void SetPluginInfo(DayTradePluginType pluginType, int pluginId);
    }
}
