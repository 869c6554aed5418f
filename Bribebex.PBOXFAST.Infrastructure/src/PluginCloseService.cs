/*
 * Keeps a static list of plugins to be closed together and closes them when Close runs. Plugins
 * join and leave through the extension methods, which ignore duplicate registrations and absent
 * entries.
 */
using System;
using System.Collections.Generic;
using TORREBEX.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public static class PluginCloseService
    {
        public static void Close()
        {
            // Each plugin is removed before TryClose runs, so a plugin that throws is logged and
            // not retried. The loop ends only when the list is empty, so it also closes plugins
            // registered while earlier ones were closing.
            while (PluginCloseService._plugins.Count > 0)
            {
                try
                {
                    IPlugin p = PluginCloseService._plugins[0];
                    PluginCloseService._plugins.Remove(p);
                    p.TryClose(null);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex, null);
                }
            }
        }

        public static void RegisterCloseService(this IPlugin plugin)
        {
            if (!PluginCloseService._plugins.Contains(plugin))
            {
                PluginCloseService._plugins.Add(plugin);
            }
        }

        public static void UnregisterCloseService(this IPlugin plugin)
        {
            if (PluginCloseService._plugins.Contains(plugin))
            {
                PluginCloseService._plugins.Remove(plugin);
            }
        }

        static PluginCloseService()
        {
            PluginCloseService._plugins = new List<IPlugin>();
        }

        private static List<IPlugin> _plugins;
    }
}
