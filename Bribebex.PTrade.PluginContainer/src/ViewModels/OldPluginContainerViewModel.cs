/*
 * Holds the plugin hosted inside an old-style container view. SetPlugin writes the argument's
 * runtime type name into the view's PluginTitle and keeps the argument as the bound IPlugin.
 * PluginView must be assigned before SetPlugin is called.
 */
using Bribebex.WPF.Core;
using TORREBEX.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.PluginContainer.ViewModels
{
    public class OldPluginContainerViewModel:BindableBase
    {
        private PluginBase _pluginView;

        public PluginBase PluginView
        {
            get { return _pluginView; }
            set { _pluginView = value; }
        }

        public IPlugin Plugin
        {
            get { return GetValue<IPlugin>(() => Plugin); }
            set { this.SetValue(() => Plugin, value); }
        }

        public void RegisterEvent()
        {
        }

        public void SetPlugin(object plugin)
        {
            PluginView.PluginTitle = plugin.GetType().ToString();
            // This cast throws if the object is not an IPlugin, and by then the title has already
            // been changed.
            Plugin = (IPlugin)plugin;
        }
    }
}
