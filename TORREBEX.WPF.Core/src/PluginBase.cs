using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;

namespace TORREBEX.WPF.Core
{
    /// <summary>
    /// A view that PluginOper opens into a PluginPanel; SetParams receives the caller's parameters.
    /// </summary>
    public class PluginBase : UserControl
    {
        public string PluginTitle { get; set; }

        public virtual void SetParams(object[] innerParams)
        {
        }
    }

    /// <summary>
    /// The place, found by its Name, that PluginOper shows a plugin in.
    /// </summary>
    public class PluginPanel : ContentControl
    {
        private static readonly Dictionary<string, WeakReference<PluginPanel>> panels = new Dictionary<string, WeakReference<PluginPanel>>();

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (!string.IsNullOrEmpty(Name))
            {
                lock (panels)
                    panels[Name] = new WeakReference<PluginPanel>(this);
            }
        }

        internal static PluginPanel Find(string name)
        {
            lock (panels)
                return panels.TryGetValue(name, out var reference) && reference.TryGetTarget(out var panel) ? panel : null;
        }
    }

    /// <summary>
    /// Opens plugins: creates the PluginBase named by assembly and class, hands it its parameters
    /// and shows it in the named PluginPanel.
    /// </summary>
    public class PluginOperator
    {
        public PluginBase OpenPlugin(string assemblyName, string className, string panelName, object[] innerParams)
        {
            var panel = PluginPanel.Find(panelName)
                ?? throw new InvalidOperationException("No plugin panel named " + panelName);
            var type = Assembly.Load(assemblyName).GetType(className, true);
            var plugin = (PluginBase)Activator.CreateInstance(type);
            plugin.SetParams(innerParams);
            panel.Content = plugin;
            return plugin;
        }
    }
}
