/*
 * Actions that can be applied to a plugin, such as activating, switching, opening and closing it,
 * setting data or adjusting quota. BeforeClosed is the only member without a Description
 * attribute.
 */
using System.ComponentModel;

namespace Bribebex.PTrade.Core
{
    public enum PluginAction
    {
        [Description("激活")]
        Active,

        [Description("切换")]
        Switch,

        [Description("关闭")]
        Close,

        [Description("打开")]
        Open,

        [Description("切换到指定窗口")]
        SwitchToPlugin,

        [Description("设置数据")]
        SetData,

        [Description("手动调整额度")]
        ManualQuota,

        BeforeClosed
    }
}
