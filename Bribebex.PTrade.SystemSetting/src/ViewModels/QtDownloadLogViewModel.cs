/*
 * Holds a log plugin for binding. UpdateParam stores its argument as LogPlugin only when that
 * argument is an ILogPlugin, and any other argument, null included, leaves the current value
 * unchanged.
 */
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    [Export("QtDownloadLogViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QtDownloadLogViewModel : Plugin
    {
        public ILogPlugin LogPlugin
        {
            get => GetValue(() => LogPlugin);
            set => SetValue(() => LogPlugin, value);
        }
        public QtDownloadLogViewModel()
        {
        }

        public override void UpdateParam(object plugin)
        {
            if (plugin is ILogPlugin logPlugin)
            {
                LogPlugin = logPlugin;
            }
        }
    }
}
