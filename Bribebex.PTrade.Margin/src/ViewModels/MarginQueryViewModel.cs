/*
 * Builds the margin-trading panel's list of child plugins from the frame menu configuration when
 * the panel opens. LoadPlugins walks the FrameMenu items and finds the entry keyed
 * PC_MARGIN_TRADE. It takes that entry's first sub-item whose type attribute is "folder". For each
 * child of that folder the current user has a right to, it resolves a plugin from IoC by the
 * child's type attribute, titles it with the child's name and appends it to Plugins.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    [Export("MarginQueryViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MarginQueryViewModel : Plugin
    {
        public ObservableCollection<IPlugin> Plugins
        {
            get { return GetValue(() => Plugins); }
            set { SetValue(() => Plugins, value); }
        }
        public IPlugin Plugin
        {
            get { return GetValue(() => Plugin); }
            set { SetValue(() => Plugin, value); }
        }
        public MarginQueryViewModel()
        {
            Plugins = new ObservableCollection<IPlugin>();
        }
        public override void OnOpened()
        {
            LoadPlugins();
        }
        void LoadPlugins()
        {
            var menus = Global.MenuConfig["FrameMenu"];
            foreach (var item in menus.Items)
            {
                if (item.Key == Constant.PC_MARGIN_TRADE)
                {
                    var subMenu = item.Items.Find(c => c.GetAttribute("type") == "folder");
                    foreach (var subItem in subMenu.Items)
                    {
                        // Children the user lacks a right to are skipped, so they never show up as
                        // plugins.
                        if (HasRight(subItem, null, CreUser))
                        {
                            // The child's type attribute is used as the export contract name, so
                            // it must match a name some plugin is exported under.
                            var plugin = IoC.Get<IPlugin>(subItem.GetAttribute("type"));
                            plugin.Title = subItem.Name;
                            Plugins.Add(plugin);
                        }
                    }
                }
            }
        }
    }
}
