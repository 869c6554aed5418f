/*
 * Base view model for day-trade plugins: it tracks the shared day-trade service, announces its
 * lifecycle and saves its window layout. The constructor subscribes to
 * DayTradeHelper.ServiceSwitch so that DayTradeService follows credit switching, and OnClosed
 * unsubscribes before publishing a Close message. Activation, the switch-view shortcut and closing
 * each publish a DayTradePluginActionMessage carrying the group, id and type, so listeners can
 * tell which plugin acted.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public class DayTradePlugin : Plugin, IDayTradePlugin, ILayout
    {
        public DayTradeService DayTradeService
        {
            get { return GetValue(() => DayTradeService); }
            set { SetValue(() => DayTradeService, value); }
        }

        public virtual bool IsSingle
        {
            get { return false; }
        }

        public DayTradePluginType PluginType
        {
            get { return GetValue(() => PluginType); }
            set { SetValue(() => PluginType, value); }
        }

        public int PluginId
        {
            get { return GetValue(() => PluginId); }
            set { SetValue(() => PluginId, value); }
        }

        public DayTradePlugin()
        {
            UpdateGroup(134);
            // The static delegate keeps this plugin reachable until OnClosed removes the handler.
            DayTradeHelper.ServiceSwitch += InitDayTradeService;
            // Called directly once so that the property is set before any switch happens.
            InitDayTradeService();
        }

        public override void OnClosed()
        {
            DayTradeHelper.ServiceSwitch -= InitDayTradeService;
            DayTradePluginActionMessage msg = new DayTradePluginActionMessage()
            {
                Source = this,
                GroupId = GroupId,
                PluginId = PluginId,
                PluginType = PluginType,
                PluginAction = PluginAction.Close
            };
            EventAggregator.GetEvent<PubSubEvent<DayTradePluginActionMessage>>().Publish(msg);
            base.OnClosed();
        }

        /// <summary>
        /// Only the switch-view key is handled here; every other key goes to the base handler, and
        /// its result is returned.
        /// </summary>
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            bool isHandle = false;
            switch (shortcut.Key)
            {
                case "DTSwitchTradeView":
                    DayTradePluginActionMessage msg = new DayTradePluginActionMessage()
                    {
                        Source = this,
                        GroupId = GroupId,
                        PluginId = PluginId,
                        PluginType = PluginType,
                        PluginAction = PluginAction.Switch
                    };
                    EventAggregator.GetEvent<PubSubEvent<DayTradePluginActionMessage>>().Publish(msg);
                    isHandle = true;
                    break;
                default:
                    isHandle = await base.HandleShortcut(shortcut);
                    break;
            }
            return isHandle;
        }

        public ICommand PluginActivedCommand
        {
            get
            {
                // Each read builds a new command instance.
                return new DelegateCommand(OnPluginActived);
            }
        }

        protected virtual void OnPluginActived()
        {
            DayTradePluginActionMessage msg = new DayTradePluginActionMessage()
            {
                Source = this,
                GroupId = GroupId,
                PluginId = PluginId,
                PluginType = PluginType,
                PluginAction = PluginAction.Active
            };
            EventAggregator.GetEvent<PubSubEvent<DayTradePluginActionMessage>>().Publish(msg);
        }

        public virtual void SetPluginInfo(DayTradePluginType pluginType, int pluginId)
        {
            PluginType = pluginType;
            PluginId = pluginId;
        }

        /// <summary>
        /// Only window views are recorded; for any other view the returned layout is empty. The
        /// plugin type is saved by name next to the view settings.
        /// </summary>
        public virtual LayoutInfo GetLayoutInfo()
        {
            LayoutInfo layoutInfo = new LayoutInfo();
            if (View is Window view)
            {
                layoutInfo.ViewSettings = LayoutHelper.CreateViewSettings(view);
                layoutInfo.ViewModelSettings.Add("PluginType", PluginType.ToString());
            }
            return layoutInfo;
        }

        public virtual void RestoreLayout(LayoutInfo layoutInfo)
        {
            // Only view settings are restored here; this method does not read back the stored
            // plugin type.
            if (View is Window view)
            {
                LayoutHelper.RestoreViewSettings(view, layoutInfo.ViewSettings);
            }
        }

        /// <summary>
        /// Reading Instance creates the securities service if none exists yet.
        /// </summary>
        protected virtual void InitDayTradeService() => DayTradeService = DayTradeHelper.Instance;
    }
}
