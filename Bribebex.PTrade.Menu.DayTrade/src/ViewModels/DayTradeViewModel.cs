/*
 * Hosts a day-trading workspace that opens, tracks and restores child plugin windows, and passes
 * incoming trade messages to a shared day-trade service. The constructor loads settings, creates
 * the two plugin collections, binds the service and adds the query plugin. OnOpened refreshes the
 * service in the background and reopens the saved layout, and OnClosed writes the layout back.
 * Both the open-window command and layout restore create windows through OnOpenWindow, which
 * numbers them per type. Action messages from child windows choose the current entrust plugin or
 * move focus to another trade window, and a change of entrust plugin is published as a relative
 * message with the group id.
 */
using TORREBEX.WPF.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Menu.DayTrade.ViewModels
{
    public class DayTradeViewModel : Plugin
    {
        /// <summary>
        /// Taken only in OnOpenWindow, around the id lookup, the instance creation and the add to
        /// OpenedPlugins.
        /// </summary>
        protected readonly object PluginLocker;

        /// <summary>
        /// Subclasses can return false to skip both saving and restoring the window layout.
        /// </summary>
        protected virtual bool EnableLayout => true;

        public DayTradeService DayTradeService
        {
            get => GetValue(() => DayTradeService);
            set => SetValue(() => DayTradeService, value);
        }
        public bool EnableCredit
        {
            get => GetValue(() => EnableCredit);
            set => SetValue(() => EnableCredit, value, () =>
            {
                // 如果切换为信用账号
                if (EnableCredit && !CheckUser())
                {
                    // Reverting to false goes back through this setter, whose false branch does
                    // the save, the helper notification and the service rebind, hence the early
                    // return here.
                    EnableCredit = false;
                    return;
                }

                SettingService.Save(Constant.DAYTRADE_ENABLE_CREDIT, EnableCredit);
                DayTradeHelper.HandleEnableCreditChanged(EnableCredit);
                // The service is re-read from DayTradeHelper.Instance after the helper has handled
                // the credit switch.
                InitDayTradeService();
            });
        }
        public bool EnableAccountExchange
        {
            get => GetValue(() => EnableAccountExchange);
            set => SetValue(() => EnableAccountExchange, value);
        }

        public ObservableCollection<IDayTradePlugin> OpenedPlugins
        {
            get => GetValue(() => OpenedPlugins);
            set => SetValue(() => OpenedPlugins, value);
        }
        public IDayTradeEntrustPlugin EntrustPlugin
        {
            get => GetValue(() => EntrustPlugin);
            // A change of entrust plugin, including a change to null from SwitchTradeView,
            // publishes a DayTradeRelitiveMessage with the new value.
            set => SetValue(() => EntrustPlugin, value, InvokeRelitiveMessage);
        }
        public ObservableCollection<IDayTradeQueryPlugin> Plugins
        {
            get => GetValue(() => Plugins);
            set => SetValue(() => Plugins, value);
        }

        public DayTradeViewModel()
        {
            PluginLocker = new object();

            // Read from the setting keyed by the property name.
            EnableAccountExchange = SettingService.Read<bool>(nameof(EnableAccountExchange));

            OpenedPlugins = new ObservableCollection<IDayTradePlugin>();
            Plugins = new ObservableCollection<IDayTradeQueryPlugin>();
            InitDayTradeService();
            InitPlugins();

            UpdateGroup(134);
        }

        public override void OnOpened()
        {
            base.OnOpened();

            // Refresh returns at once because the service refresh runs on a pool thread, so layout
            // restore does not wait for it.
            Refresh();

            RestoreOpenedPlugins();
        }

        public override void OnClosed()
        {
            SaveOpenedPlugins();

            base.OnClosed();
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            SubscribeMessage<InitDataMessage>(e => HandleInitDataMessage(e));
            // Calls use ?. so a message that arrives while DayTradeService is null is dropped.
            SubscribeMessage<ConfigChangedMessage>(e => DayTradeService?.HandleConfigChanged(e.ConfigName));
            SubscribeMessage<DayTradePluginActionMessage>(e => HandlePluginActionMessage(e), FilterMessage);
            SubscribeMessage<EntrustInfoUpdateMessage>(e => DayTradeService?.HandleEntrustInfoUpdateMessage(e));
            SubscribeMessage<DealInfoUpdateMessage>(e => DayTradeService?.HandleDealInfoUpdateMessage(e));
            SubscribeMessage<TimingUpdateMessage>(e => DayTradeService?.HandleTimingUpdateMessage(e));
        }

        protected override async System.Threading.Tasks.Task<bool> HandleShortcut(IShortcut shortcut)
        {
            switch (shortcut.Key)
            {
                // FOCUS returns true even with no entrust plugin, so the base handler never sees
                // this key.
                case "FOCUS":
                    if (EntrustPlugin != null)
                        WindowManager.ActiveWindow(EntrustPlugin);
                    return true;
            }

            return await base.HandleShortcut(shortcut);
        }

        public ICommand OpenWindowCommand
        {
            get
            {
                // A new command is built on each get, and the parameter is converted with None as
                // the value passed to CastTo.
                return new DelegateCommand<object>((e) =>
                {
                    OnOpenWindow(e.CastTo(DayTradePluginType.None));
                });
            }
        }

        public ICommand InitDateCommand
        {
            get
            {
                return new DelegateCommand(DayTradeHelper.HandleInitData);
            }
        }

        protected virtual IDayTradePlugin OnOpenWindow(DayTradePluginType pluginType)
        {
            var pluginId = 0;
            IDayTradePlugin plugin;
            lock (PluginLocker)
            {
                // Only the newest window of the type is checked. If it is single-instance it is
                // reused. Otherwise the new id is its id plus one, and the first window of a type
                // gets 0. With ids 0 and 1 open, the next gets 2. If 1 is closed and 0 remains,
                // the next gets 1 again.
                var openedPlugins = OpenedPlugins.LastOrDefault(e => e.PluginType == pluginType);
                if (openedPlugins != null && openedPlugins.IsSingle)
                {
                    WindowManager.ShowWindow(openedPlugins);
                    return openedPlugins;
                }
                else if (openedPlugins != null)
                {
                    pluginId = openedPlugins.PluginId + 1;
                }

                // 创建实例
                // Creation and the collection change happen under the same lock as the id read,
                // so concurrent opens of the same type get distinct ids; showing happens outside.
                plugin = IoC.Get<IDayTradePlugin>(DayTradeHelper.GetPluginViewModel(pluginType));
                plugin.SetPluginInfo(pluginType, pluginId);
                plugin.UpdateGroup(GroupId);

                OpenedPlugins.Add(plugin);
            }

            // 打开窗口
            WindowManager.ShowWindow(plugin);

            // The relative message is sent with the current EntrustPlugin, which opening a window
            // does not change. It changes only when an Active message arrives.
            if (plugin.IsTradePlugin())
            {
                InvokeRelitiveMessage();
            }

            return plugin;
        }

        protected virtual void InitPlugins()
        {
            // 初始化查询区域
            var queryPlugin = IoC.Get<IDayTradeQueryPlugin>(DayTradeHelper.GetPluginViewModel(DayTradePluginType.EntrustQuery));
            // Query plugins live in Plugins, not OpenedPlugins, so they are neither saved nor
            // restored with the layout.
            Plugins.Add(queryPlugin);
        }

        protected virtual void Refresh()
        {
            // IsIdle stops overlapping refreshes; a second call while one is running is ignored.
            // IsIdle is restored even if the service refresh throws; the exception is logged.
            if (IsIdle)
            {
                IsIdle = false;
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        DayTradeService.Refresh();
                    }
                    catch (Exception e)
                    {
                        UcfContext.LogException(e, "RefreshError");
                    }
                    finally
                    {
                        IsIdle = true;
                    }
                });
            }
        }

        protected virtual void HandleInitDataMessage(InitDataMessage message)
        {
            DayTradeHelper.HandleInitData();
        }

        protected virtual void RestoreOpenedPlugins()
        {
            if (EnableLayout)
                System.Threading.Tasks.Task.Run(() =>
                {
                    // Polls every 100 ms on a pool thread until the shell is ready, so OnOpened is
                    // not blocked while it waits.
                    while (!Global.IsShellReady)
                        System.Threading.Thread.Sleep(100);
                    
                    var layoutInfos = DataHelper.LoadUserJsonData<List<LayoutInfo>>(nameof(OpenedPlugins));
                    if (layoutInfos != null)
                        foreach (var item in layoutInfos)
                        {
                            // An exception while reading the type, opening the window or restoring
                            // its layout is logged, and the loop goes on with the next entry.
                            try
                            {
                                var pluginType = item.ViewModelSettings[nameof(DayTradePluginType)].CastTo(DayTradePluginType.None);

                                // Restored windows get their ids through OnOpenWindow in saved
                                // order, so ids follow that order and not the ids that were saved.
                                // A single-instance type saved twice yields one window restored
                                // twice.
                                var plugin = OnOpenWindow(pluginType);
                                ((ILayout)plugin)?.RestoreLayout(item);
                            }
                            catch (Exception e)
                            {
                                UcfContext.LogException(e, "LayoutRestorationError");
                            }
                        }
                });
        }

        protected virtual void HandlePluginActionMessage(DayTradePluginActionMessage message)
        {
            switch (message.PluginAction)
            {
                case PluginAction.Active:
                    // 028 DayTradePlugin announces an activated window as Active. Only trade
                    // plugins become the current entrust plugin; other windows leave it unchanged.
                    var entrustPlugin = OpenedPlugins.FirstOrDefault(p => p.PluginType == message.PluginType && p.PluginId == message.PluginId && DayTradeHelper.IsTradePlugin(p));
                    if (entrustPlugin != null)
                    {
                        EntrustPlugin = (IDayTradeEntrustPlugin)entrustPlugin;
                    }
                    break;
                case PluginAction.BeforeClosed:
                    // The closing window is still in OpenedPlugins here, so SwitchTradeView finds
                    // its position and moves to the next trade window of the same type.
                    SwitchTradeView(message.PluginType, message.PluginId);
                    break;
                case PluginAction.Close:
                    var closedPlugin = OpenedPlugins.FirstOrDefault(p => p.PluginType == message.PluginType && p.PluginId == message.PluginId);
                    if (closedPlugin != null)
                    {
                        OpenedPlugins.Remove(closedPlugin);
                        // The window is removed first, so FindIndex returns -1 and the index
                        // becomes 0. The first remaining trade window of that type is activated,
                        // or the first trade window of any type if none of that type is left.
                        SwitchTradeView(message.PluginType, message.PluginId);
                    }
                    break;
            }
        }

        protected virtual void SwitchTradeView(DayTradePluginType pluginType, int pluginId)
        {
            // This fallback is used when no trade window of the given type remains. With no trade
            // window at all, the entrust plugin is cleared instead.
            var tradeViewPlugin = OpenedPlugins.FirstOrDefault(p => DayTradeHelper.IsTradePlugin(p));
            if (tradeViewPlugin == null)
            {
                EntrustPlugin = null;
                return;
            }

            var foundPlugins = OpenedPlugins.Where(p => p.PluginType == pluginType && DayTradeHelper.IsTradePlugin(p)).ToList();
            int length = foundPlugins.Count;
            if (length > 0)
            {
                // Cycles to the next window of the type and wraps around. With ids [0,1,2],
                // closing 1 gives index 2 (id 2), closing 2 gives index 3, which wraps to 0. An id
                // that is not found gives 0.
                var index = foundPlugins.FindIndex(p => p.PluginId == pluginId) + 1;
                if (index > length - 1)
                    index = 0;
                tradeViewPlugin = foundPlugins[index];
            }

            WindowManager.ActiveWindow(tradeViewPlugin);
        }

        protected virtual void SaveOpenedPlugins()
        {
            if (!EnableLayout)
                return;

            var plugins = new List<LayoutInfo>();
            // Saved in OpenedPlugins order, which RestoreOpenedPlugins replays to rebuild the
            // windows and their ids.
            foreach (var item in OpenedPlugins)
            {
                var layoutInfo = item.GetLayoutInfo();
                plugins.Add(layoutInfo);
            }
            // Uses the same key that RestoreOpenedPlugins loads from.
            DataHelper.SaveUserJsonData(nameof(OpenedPlugins), plugins);
        }

        private bool CheckUser()
        {
            var userType = UserType.Credit;
            // LoginHelper returns the user type still required, and None means the credit login is
            // already satisfied.
            userType = LoginHelper.CheckUser(userType);
            if (userType != UserType.None)
            {
                var message = new NeedUserMessage { UserType = userType };
                EventAggregator.GetEvent<PubSubEvent<NeedUserMessage>>().Publish(message);

                // Read right after Publish returns, so the result reflects only what subscribers
                // set on the message during that call.
                return message.IsSuccess;
            }

            return true;
        }

        private void InvokeRelitiveMessage()
        {
            // Carries the current EntrustPlugin, which may be null, along with this view model and
            // its GroupId.
            EventAggregator.GetEvent<PubSubEvent<DayTradeRelitiveMessage>>().Publish(new DayTradeRelitiveMessage
            {
                Source = this,
                GroupId = GroupId,
                EntrustPlugin = EntrustPlugin
            });
        }

        private void InitDayTradeService()
        {
            // Each call takes DayTradeHelper.Instance again and does not build a service of its
            // own.
            DayTradeService = DayTradeHelper.Instance;
        }
    }
}
