/*
 * Builds the instrument side toolbar. The menu config's "instrument" items are read into a table
 * keyed by contract. The user's saved item list is then walked in its saved order, and each entry
 * is filtered by rights, swap mode, run mode and one special tool. Survivors become lazily created
 * plugins placed in a container obtained from IoC, and entries with child items get a nested
 * container of their own. On close, the order of the sorted and floating items is written back to
 * user config, and the config dialog appends newly chosen plugins and records their contracts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bribebex.PTrade.Menu.Instrument.ViewModels
{
    using Core;
    using Bribebex.Core;
    using Bribebex.PBOXFAST.Infrastructure;
    using Models;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows.Input;
    using WPF.Core;

    public class InstrumentViewModel : Plugin
    {
        /// <summary>
        /// Maps each menu config item's "contract" attribute to its item, and LoadPlugins and
        /// ConfigPluginCommandExcute look contracts up here.
        /// </summary>
        Dictionary<string, ConfigItem> toolTable;

        //全速专用版
        string[] quickOps;

        //完整版本默认加载元学公式
        bool hadDefaultEasyMacros = false;

        public InstrumentViewModel() : base()
        {
            toolTable = new Dictionary<string, ConfigItem>();
            // In lite or no-quote run mode, LoadPlugins keeps only tools whose config Name is in
            // this list.
            quickOps = new string[] { "元学过滤", "元学公式", "突破神探", "异动解析" };
            // The order matters here: LoadPlugins, called from LoadToolBar, looks every contract
            // up in toolTable, so the table must be filled first.
            this.RegisterCloseService();
            LoadToolTableFromConfig();
            LoadToolBar();

            // hadDefaultEasyMacros is only set inside LoadPlugins during LoadToolBar, so it is
            // read after the toolbar is built.
            if (hadDefaultEasyMacros)
            {
                // One-shot timer: the handler stops it after its first tick, so the default
                // selection runs once, about 5 seconds later, on the dispatcher thread, in
                // addition to the call made in OnOpened.
                var timer = new System.Windows.Threading.DispatcherTimer();
                timer.Tick += (s, e) =>
                {
                    LoadAlreadySelectedEasyMacros();
                    timer.Stop();
                };
                timer.Interval = TimeSpan.FromSeconds(5);
                timer.Start();
            }
                
        }

        /// <summary>
        /// Holds the toolbar container, which is assigned once the plugin list is built in
        /// LoadToolBar.
        /// </summary>
        public IPluginContainer Container
        {
            get { return GetValue(() => Container); }
            set { SetValue(() => Container, value); }
        }

        public override void OnOpened()
        {
            base.OnOpened();
            // Selects a default plugin each time the view opens, if either of the two named
            // plugins is present.
            LoadAlreadySelectedEasyMacros();
        }

        public override void OnClosed()
        {
            // The layout is saved before base.OnClosed runs, while Container and its item lists
            // are still available.
            SavePluginData();
            base.OnClosed();
        }

        /// <summary>
        /// 加载已选公式
        /// </summary>
        private void LoadAlreadySelectedEasyMacros()
        {
            // LoadPlugins swaps a matching plugin to index 0, so this normally finds the first
            // plugin; if neither name is present, nothing is selected.
            LazyPlugin selectedPlugin = Container.Plugins.FirstOrDefault(e => e.Name == "元学过滤" || e.Name == "元学公式");
            if (selectedPlugin != null)
            {
                Container.AttemptSelectedPlugin = selectedPlugin; // 默认元学过滤
                LogHelper.LogInfo("ViewModel", "欢迎您：开始加载已选过滤和公式！");
            }
        }


        /// <summary>
        /// 加载工具条数据
        /// </summary>
        private void LoadToolTableFromConfig()
        {
            // If two items share a contract, the first one is kept and later ones are ignored.
            var items = Global.MenuConfig["instrument"].Items;
            foreach (var item in items)
            {
                var contract = item.GetAttribute("contract");
                if (!toolTable.ContainsKey(contract))
                {
                    toolTable.Add(contract, item);
                }
            }
        }

        /// <summary>
        /// 加载工具条数据
        /// </summary>
        private void LoadToolBar()
        {
            // 初始化资源管理器
            IPluginContainer container = IoC.Get<IPluginContainer>();
            // The plugin list is materialized into a new observable collection before the
            // container is published through Container.
            container.Plugins = new ObservableCollection<LazyPlugin>(LoadPlugins());
            container.EnableContextMenus = true;
            // The container's configure command opens the plugin config dialog handled by
            // ConfigPluginCommandExcute.
            container.ConfigPluginCommand = new DelegateCommand(ConfigPluginCommandExcute);
            Container = container;
        }

        /// <summary>
        /// 保存工具条数据
        /// </summary>
        private void SavePluginData()
        {
            // Setting the key to null, then fetching it and clearing its children, leaves an empty
            // list to rebuild, so stale entries are not kept.
            Global.UserConfig.SetItem("Menu.Instrument.Items", null);
            var parentItem = Global.UserConfig.GetItem("Menu.Instrument.Items");
            parentItem.Items.Clear();
            // SortedItems is null-checked here; FloatItems below is used without a check.
            if (Container.SortedItems != null)
            {
                foreach (var plugin in Container.SortedItems.Cast<LazyPlugin>())
                {
                    var configItem = new ConfigItem();
                    configItem.Name = plugin.Name;
                    configItem.SetAttribute("contract", plugin.Contract);
                    parentItem.Items.Add(configItem);
                }
            }
            // Floating items are appended after the sorted ones, so on the next load they come
            // last; only Name and contract are saved for each.
            foreach (var plugin in Container.FloatItems.Cast<LazyPlugin>())
            {
                var configItem = new ConfigItem();
                configItem.Name = plugin.Name;
                configItem.SetAttribute("contract", plugin.Contract);
                parentItem.Items.Add(configItem);
            }
        }

        /// <summary>
        /// 获取全部插件（根据配置文件中的顺序）
        /// </summary>
        private IEnumerable<LazyPlugin> LoadPlugins()
        {
            var plugins = new List<LazyPlugin>();
            // With no saved entry, plugins stays empty, FindIndex below returns -1, and no default
            // selection is scheduled.
            var items = Global.UserConfig.GetItem("Menu.Instrument.Items");
            if (items != null)
            {
                foreach (var item in items.Items)
                {
                    var contract = item.GetAttribute("contract");
                    // Saved contracts that are no longer in the menu config are skipped silently.
                    if (toolTable.ContainsKey(contract))
                    {
                        //空壳工具
                        if (toolTable[contract].Key == Constant.TOOL_ABNORMAL_BEHAVIOR_RISK)
                        {
                            // This tool skips the HasRight check and is shown only while the
                            // abnormal behavior service reports it enabled.
                            if (AbnormalBehaviorRiskService.IsEnableAbnormalBehavior)
                            {
                                LazyPlugin plugin = new LazyPlugin
                                {
                                    Name = item.Name,
                                    Contract = contract,
                                    Plugin = new Lazy<IPlugin>(() => IoC.Get<IPlugin>(contract))
                                };

                                // EnableCopy is read from the menu config item, not the user's
                                // saved item, and only a case-insensitive "True" turns it on.
                                string enableCopy = toolTable[contract].GetAttribute("EnableCopy");
                                if ("True".Equals(enableCopy, StringComparison.OrdinalIgnoreCase))
                                {
                                    plugin.EnableCopy = true;
                                }
                                plugins.Add(plugin);
                            }
                        }
                        else if (HasRight(toolTable[contract], Constant.MENU_INSTRUMENT))
                        {
                            // In swap mode, every tool other than the one named here is dropped.
                            if (Global.IsSwapMode && toolTable[contract].Name != "元学过滤")
                            {
                                continue; //掉期只支持元学过滤
                            }

                            // For example, in lite mode a tool named outside quickOps is skipped
                            // even if the user saved it.
                            if (Global.RunMode.IsLiteOrNoQuote() && !quickOps.Contains(toolTable[contract].Name))
                            {
                                continue; //轻量版、无图版只支持指定右侧栏
                            }

                            LazyPlugin plugin = new LazyPlugin
                            {
                                Name = item.Name,
                                Contract = contract
                            };

                            //判断是否有子项
                            if (toolTable[contract].Items != null && toolTable[contract].Items.Count > 0)
                            {
                                //子项按钮
                                var pluginContainer = IoC.Get<IPluginContainer>();
                                // Children are collected into their own container, which is itself
                                // exposed as the parent's plugin.
                                pluginContainer.Plugins = new ObservableCollection<LazyPlugin>();
                                pluginContainer.IsTryClose = true;
                                foreach (var subConfig in toolTable[contract].Items)
                                {
                                    // A child's right is checked against the parent item's Key
                                    // rather than the instrument menu constant.
                                    if (HasRight(subConfig, toolTable[contract].Key))
                                    {
                                        var subPlugin = new LazyPlugin()
                                        {
                                            Name = subConfig.Name,
                                            Contract = subConfig.GetAttribute("contract")
                                        };
                                        // The lambda reads subPlugin.Contract only when the Lazy
                                        // is first evaluated, which resolves the child plugin on
                                        // demand.
                                        subPlugin.Plugin = new Lazy<IPlugin>(() => IoC.Get<IPlugin>(subPlugin.Contract));
                                        pluginContainer.Plugins.Add(subPlugin);
                                    }
                                }
                                // The Lazy returns the container already built here instead of
                                // resolving a new plugin.
                                plugin.Plugin = new Lazy<IPlugin>(() => pluginContainer);
                            }
                            else
                            {
                                plugin.Plugin = new Lazy<IPlugin>(() => IoC.Get<IPlugin>(contract));
                            }

                            var enableCopy = toolTable[contract].GetAttribute("EnableCopy");
                            if ("True".Equals(enableCopy, StringComparison.OrdinalIgnoreCase))
                            {
                                plugin.EnableCopy = true;
                            }
                            plugins.Add(plugin);
                        }
                    }
                }
            }
            // The first plugin with either name is swapped into index 0. For example, [A, B, F]
            // with F at index 2 becomes [F, B, A]; if the match is already at index 0, it swaps
            // with itself.
            var index = plugins.FindIndex(e => e.Name == "元学过滤" || e.Name == "元学公式");
            if (index >= 0)
            {
                var temp = plugins[0]; // 默认真实的
                plugins[0] = plugins[index];
                plugins[index] = temp;
                // This tells the constructor to schedule the delayed default selection.
                hadDefaultEasyMacros = true;
                LogHelper.LogInfo("ViewModel", "欢迎您：开始加载默认元学公式！");
            }
            return plugins;
        }

        /// <summary>
        /// 配置插件
        /// </summary>
        private void ConfigPluginCommandExcute()
        {
            var vm = new PluginConfigViewModel();
            vm.SetCheckedItems(GetCheckedItems());
            // ShowDialog returns a nullable bool, and only true (confirmed) applies the additions;
            // false or null leaves the toolbar unchanged.
            var result = this.WindowManager.ShowDialog(vm, null, true, false);

            if (result == true)
            {
                // Only items newly checked in the dialog are returned; items that were unchecked
                // are not removed here.
                var addItems = vm.GetAddedItems();
                for (int i = 0; i < addItems.Count; i++)
                {
                    var item = addItems[i];
                    LazyPlugin plugin = new LazyPlugin
                    {
                        Name = item.Name,
                        Contract = item.Contract
                    };

                    //判断是否有子项
                    if (item.Items != null && item.Items.Count > 0)
                    {
                        //子项按钮
                        var pluginContainer = IoC.Get<IPluginContainer>();
                        pluginContainer.Plugins = new ObservableCollection<LazyPlugin>(); 
                        pluginContainer.IsTryClose = true;
                        // Unlike LoadPlugins, children added from the dialog are not filtered with
                        // HasRight.
                        foreach (var subConfig in item.Items)
                        {
                            var subPlugin = new LazyPlugin()
                            {
                                Name = subConfig.Name,
                                Contract = subConfig.GetAttribute("contract")
                            };
                            subPlugin.Plugin = new Lazy<IPlugin>(() => IoC.Get<IPlugin>(subPlugin.Contract));
                            pluginContainer.Plugins.Add(subPlugin);
                        }
                        plugin.Plugin = new Lazy<IPlugin>(() => pluginContainer);
                    }
                    else
                    {
                        plugin.Plugin = new Lazy<IPlugin>(() => IoC.Get<IPlugin>(item.Contract));
                    }

                    // Requires the added contract to be a key in toolTable, because the dictionary
                    // indexer throws KeyNotFoundException otherwise.
                    var enableCopy = toolTable[item.Contract].GetAttribute("EnableCopy");
                    if ("True".Equals(enableCopy, StringComparison.OrdinalIgnoreCase))
                    {
                        plugin.EnableCopy = true;
                    }
                    Container.Plugins.Add(plugin);
                    // Records the contract at once, so it is in user config even before
                    // SavePluginData rewrites the list on close.
                    AddUserConfig(item);

                    // The first newly added plugin becomes the selection, and clearing to null
                    // first makes the assignment a change from an empty selection.
                    if (i == 0) // 默认第一个
                    {
                        //切换图标
                        Container.AttemptSelectedPlugin = null;
                        Container.AttemptSelectedPlugin = plugin;
                    }
                }
            }
        }

        /// <summary>
        /// 获取选中项
        /// </summary>
        private IEnumerable<string> GetCheckedItems()
        {
            // Contracts from both docked and floating items are concatenated without removing
            // duplicates, and they seed the dialog's checked state.
            var col1 = Container.Plugins.Select(e => e.Contract);
            var col2 = Container.FloatItems.Cast<LazyPlugin>().Select(e => e.Contract);
            return col1.Concat(col2);
        }

        /// <summary>
        /// 更新用户配置
        /// </summary>
        private void AddUserConfig(PluginConfigItem item)
        {
            // When the key is missing, SetItem creates it, and its return value is used as the
            // parent.
            var parentItem = Global.UserConfig.GetItem("Menu.Instrument.Items");
            if (parentItem == null)
            {
                parentItem = Global.UserConfig.SetItem("Menu.Instrument.Items", null);
            }
            // Duplicates are detected by contract only; the new entry stores just the contract,
            // with no Name, until SavePluginData rewrites the list.
            var tempItem = parentItem.Items.Any(e => e.GetAttribute("contract") == item.Contract);
            if (!tempItem)
            {
                var configItem = new ConfigItem();
                configItem.SetAttribute("contract", item.Contract);
                parentItem.Items.Add(configItem);
            }
        }
    }
}
