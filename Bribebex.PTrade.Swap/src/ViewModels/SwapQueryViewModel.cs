/*
 * Hosts query plugins chosen from the menu configuration. On open, LoadPlugins finds item "3"
 * under menu "1", takes its child whose Code is SingleWindow, and for each grandchild the user has
 * rights to, resolves a query plugin by that item's Code, titles it with the item's name and adds
 * it to Plugins.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Swap.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("SwapQueryViewModel",typeof(IPlugin))]
    public class SwapQueryViewModel:Plugin
    {
        public ObservableCollection<IQueryPlugin> Plugins
        {
            get { return GetValue(() => Plugins); }
            set { SetValue(() => Plugins, value); }
        }

        public IQueryPlugin Plugin
        {
            get { return GetValue(() => Plugin); }
            set { SetValue(() => Plugin, value); }
        }

        public SwapQueryViewModel():base()
        {
            // Created empty here; LoadPlugins only appends to it.
            Plugins = new ObservableCollection<IQueryPlugin>();
        }

        public override void OnOpened()
        {
           
            LoadPlugins();
        }
        private void LoadPlugins()
        {
            foreach (var parentItem in Global.MenuConfig["1"].Items)
            {
                if (parentItem.Key == "3")
                {
                    foreach(var childItem in parentItem.Items.Find(o=>o.GetAttribute("Code")=="SingleWindow").Items)
                    {
                        // Items the user has no right to are skipped, so no plugin is resolved for
                        // them.
                        if (this.HasRight(childItem)==false)
                            continue;
                        // The menu item's Code attribute doubles as the plugin's export name.
                        var plugin = IoC.Get<IQueryPlugin>(childItem.GetAttribute("Code"));
                        plugin.Title = childItem.Name;
                        Plugins.Add(plugin);
                    }
                }
            }
        }

    }
}
