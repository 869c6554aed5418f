/*
 * Builds the root menu container for scheme control and monitoring from the global menu
 * configuration. The constructor reads the PlatformTrade section, takes the TabFolder item from
 * the securities trade entry and the MDIFolder item from the margin trade entry, renames both and
 * tags the margin one with UserType Margin. GetPlugins turns them into a LazyPlugin tree,
 * recursing into folder items, and the filled container becomes MenuQueryContainer.
 */
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Models;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.Windows.Input;
using System.Collections.ObjectModel;
using TORREBEX.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("MenuQueryViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MenuQueryViewModel: Bribebex.PTrade.Core.Plugin
    {
        /// <summary>
        /// 查询回测菜单容器
        /// </summary>
        public IPluginContainer MenuQueryContainer
        {
            get
            {
                return this.GetValue(() => this.MenuQueryContainer);
            }
            set
            {
                this.SetValue(() => this.MenuQueryContainer, value);
            }
        }

        /// <summary>
        /// 菜单查询界面
        /// </summary>
        public MenuQueryViewModel()
        {
            InitMenu();
        }

        private void InitMenu()
        {
            // The container is resolved from IoC under the plugin-container key and is exposed
            // only after its plugins are filled.
            var container = Bribebex.WPF.Core.IoC.Get<IPluginContainer>(CorePlugins.PLUGINCONTAINER);
            var analyzeConfig = base.Global.MenuConfig;
            var config = new List<Bribebex.Core.ConfigItem>();

            // Each entry is used only when it has items; when both have items, the TabFolder node
            // comes first.
            if (analyzeConfig["PlatformTrade"][Constant.PC_SECU_TRADE].Items.Count > 0)
            {
                var menu = analyzeConfig["PlatformTrade"][Constant.PC_SECU_TRADE].Items.FirstOrDefault(i => i.GetAttribute("Key") == "TabFolder");
                menu.Name = "方案控制";
                config.Add(menu);
            }
            if (analyzeConfig["PlatformTrade"][Constant.PC_MARGIN_TRADE].Items.Count > 0)
            {
                var menu = analyzeConfig["PlatformTrade"][Constant.PC_MARGIN_TRADE].Items.FirstOrDefault(i => i.GetAttribute("Key") == "MDIFolder");
                menu.Name = "方案监控";
                // This attribute makes GetPlugins give the node NeedUser Margin.
                menu.SetAttribute("UserType", "Margin");
                config.Add(menu);
            }

            container.Plugins = new ObservableCollection<LazyPlugin>(this.GetPlugins(config));
            container.IsRoot = true;
            this.MenuQueryContainer = container;
        }

        /// <summary>
        /// 获取目录树
        /// </summary>
        /// <param name="items">指定菜单列表</param>
        private IEnumerable<LazyPlugin> GetPlugins(IEnumerable<ConfigItem> items)
        {
            var lazyPlugin = new List<LazyPlugin>();

            foreach (var item in items)
            {
                // Id falls back to the Key attribute when the item's Key is empty; NeedQuotation
                // is set only for the exact string True.
                var temp = new LazyPlugin
                {
                    Name = item.Name,
                    Id = string.IsNullOrEmpty(item.Key) ? item.GetAttribute("Key") : item.Key,
                };

                if (item.GetAttribute("NeedMarket") == "True")
                {
                    temp.NeedQuotation = true;
                }

                var userType = item.GetAttribute("UserType");
                if (string.IsNullOrEmpty(userType))
                {
                    temp.NeedUser = UserType.None;
                }
                else
                {
                    // Enum.Parse throws for a name that is not a UserType member, which stops the
                    // whole menu build.
                    temp.NeedUser = (UserType)Enum.Parse(typeof(UserType), userType);
                }

                // Folder items get their own container, filled now by recursing into their
                // children, so the folder tree is built eagerly and the Lazy just returns it.
                if (item.GetAttribute("Key") == "TabFolder" || item.GetAttribute("Key") == "MDIFolder")
                {
                    var subPlugin = Bribebex.WPF.Core.IoC.Get<IPluginContainer>(CorePlugins.PLUGINCONTAINER);
                    subPlugin.Menus = item.Items;
                    subPlugin.Plugins = new ObservableCollection<LazyPlugin>(this.GetPlugins(item.Items));
                    temp.Plugin = new Lazy<IPlugin>(() => subPlugin);
                }
                else
                {
                    // Leaf plugins are resolved from IoC by their Key attribute only when the Lazy
                    // value is first read.
                    temp.Plugin = new Lazy<IPlugin>(() => Bribebex.WPF.Core.IoC.Get<IPlugin>(item.GetAttribute("Key")));
                }

                lazyPlugin.Add(temp);
            }

            return lazyPlugin;
        }
    }
}
