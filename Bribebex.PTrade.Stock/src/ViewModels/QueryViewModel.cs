/*
 * When the view opens, walks the "Layout" menu configuration to the trade node's "Query" entry
 * and, for each child item that passes HasRight, resolves a plugin by its PluginName through IoC,
 * titles it with the item's name and adds it to Plugins.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a new instance for each import rather than reusing one.
    /// </summary>
    [Export("QueryViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryViewModel : Plugin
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

        public QueryViewModel()
        {
            // Created here so InitData can add to it directly.
            Plugins = new ObservableCollection<IPlugin>();
        }

        public override void OnOpened()
        {
            InitData();
        }

        /// <summary>
        /// 根据当前用户的权限生成相应的查询
        /// </summary>
        private void InitData()
        {
            foreach (var subItem in Global.MenuConfig["Layout"].Items)
            {
                if (subItem.Key == Constant.PC_SECU_TRADE)
                {
                    // The child items are the individual queries; their PluginName attribute is
                    // the IoC key for each query's plugin.
                    foreach (var item in subItem.Items.Find(c => c.GetAttribute("PluginName") == "Query").Items)
                    {
                        if (HasRight(item))
                        {
                            var plugin = IoC.Get<IPlugin>(item.GetAttribute("PluginName"));
                            // The menu item's name becomes the plugin's Title.
                            plugin.Title = item.Name;
                            Plugins.Add(plugin);
                        }
                    }
                }
            }
        }
    }
}
