using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Icon values are plain strings; only HasNotice raises change notification.
    /// </summary>
    public class MenuHeader : Bribebex.WPF.Core.BindableBase
    {
        /// <summary>
        /// 图标类型
        /// </summary>
        public string IconType { get; set; }
        /// <summary>
        /// 图标色
        /// </summary>
        public string Icon { get; set; }
        /// <summary>
        /// 悬浮图标色
        /// </summary>
        public string IconHover { get; set; }
        /// <summary>
        /// 插件名
        /// </summary>
        public string PluginName { get; set; }
        /// <summary>
        /// 是否有标记
        /// </summary>
        public bool HasNotice
        {
            // Notifies bindings so a notice mark can appear or clear without rebuilding the menu.
            get { return base.GetValue(() => HasNotice); }
            set { base.SetValue(() => HasNotice, value); }
        }
    }
}
