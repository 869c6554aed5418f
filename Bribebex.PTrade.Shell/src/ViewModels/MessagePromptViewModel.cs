/*
 * Receives prompt messages published on the event aggregator and hands each one to one of nine
 * notification panel view models held as public properties. The constructor creates all nine
 * panels before anything else can run, and RegisterMessages subscribes a single handler that
 * switches on the message's NotificationType to choose a target. Eight named types each map to a
 * dedicated panel, Submit is dropped, and every other type falls to the general NotifyPlugin. The
 * panels share no state with each other; this class only routes, and each panel's Notify decides
 * what to show.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using TORREBEX.WPF.Core;
using System;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.ViewModels
{
    /// <summary>
    /// Routes each prompt message to one notification panel chosen by its type.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("MessagePromptViewModel", typeof(IPlugin))]
    public class MessagePromptViewModel : Plugin
    {
        /// <summary>
        /// The general fallback panel, the only one reached through the default case; each of the
        /// other eight properties holds the panel for exactly one named type, and all nine are
        /// stored through the base class's GetValue and SetValue.
        /// </summary>
        public NotificationViewModel NotifyPlugin
        {
            get { return GetValue(() => NotifyPlugin); }
            set { SetValue(() => NotifyPlugin, value); }
        }

        public SecuReturnNotificationViewModel SecuReturnNotifyPlugin
        {
            get { return GetValue(() => SecuReturnNotifyPlugin); }
            set { SetValue(() => SecuReturnNotifyPlugin, value); }
        }

        public FutuReturnNotificationViewModel FutuReturnNotifyPlugin
        {
            get { return GetValue(() => FutuReturnNotifyPlugin); }
            set { SetValue(() => FutuReturnNotifyPlugin, value); }
        }

        public OptionReturnNotificationViewModel OptionReturnNotifyPlugin
        {
            get { return GetValue(() => OptionReturnNotifyPlugin); }
            set { SetValue(() => OptionReturnNotifyPlugin, value); }
        }

        public MarketWarnNotificationViewModel MarketWarnNotifyPlugin
        {
            get { return GetValue(() => MarketWarnNotifyPlugin); }
            set { SetValue(() => MarketWarnNotifyPlugin, value); }
        }

        public RiskWarnPushViewModel RiskWarnPushPlugin
        {
            get { return GetValue(() => RiskWarnPushPlugin); }
            set { SetValue(() => RiskWarnPushPlugin, value); }
        }

        public SwapReturnNotificationViewModel SwapReturnNotifyPlugin
        {
            get { return GetValue(() => SwapReturnNotifyPlugin); }
            set { SetValue(() => SwapReturnNotifyPlugin, value); }
        }

        public StrategyNotificationViewModel StrategyNotifyPlugin
        {
            get { return GetValue(() => StrategyNotifyPlugin); }
            set { SetValue(() => StrategyNotifyPlugin, value); }
        }

        public LoginNotificationViewModel LoginNotifyPlugin
        {
            get { return GetValue(() => LoginNotifyPlugin); }
            set { SetValue(() => LoginNotifyPlugin, value); }
        }

        /// <summary>
        /// Every panel is built here, so the routing switch always finds an instance to notify.
        /// </summary>
        public MessagePromptViewModel()
        {
            // The general panel is the only one built with a constructor argument; the other eight
            // are created with none.
            NotifyPlugin = new NotificationViewModel(0);
            SecuReturnNotifyPlugin = new SecuReturnNotificationViewModel();
            FutuReturnNotifyPlugin = new FutuReturnNotificationViewModel();
            OptionReturnNotifyPlugin = new OptionReturnNotificationViewModel();
            MarketWarnNotifyPlugin = new MarketWarnNotificationViewModel();
            RiskWarnPushPlugin = new RiskWarnPushViewModel();
            SwapReturnNotifyPlugin = new SwapReturnNotificationViewModel();
            StrategyNotifyPlugin = new StrategyNotificationViewModel();
            LoginNotifyPlugin = new LoginNotificationViewModel();
        }

        /// <summary>
        /// The handler reads the panel properties at the moment each message arrives, so if a
        /// property is later set to a new panel, messages from then on go to the new instance.
        /// </summary>
        protected override void RegisterMessages()
        {
            // Each message goes to exactly one panel; a type that gains its own panel needs its
            // own case here.
            EventAggregator.GetEvent<PubSubEvent<PromptMessage>>().Subscribe(arg =>
            {
                // For example, a message whose NotificationType is Futu matches the Futu case, so
                // only FutuReturnNotifyPlugin.Notify runs, and the break ends the switch before
                // the default, so the general panel never receives it.
                switch (arg.NotificationType)
                {
                    case NotificationType.Secu:
                        SecuReturnNotifyPlugin.Notify(arg);
                        break;
                    case NotificationType.Futu:
                        FutuReturnNotifyPlugin.Notify(arg);
                        break;
                    case NotificationType.Option:
                        OptionReturnNotifyPlugin.Notify(arg);
                        break;
                    case NotificationType.MarketWarn:
                        MarketWarnNotifyPlugin.Notify(arg);
                        break;
                    case NotificationType.RiskWarn:
                        RiskWarnPushPlugin.Notify(arg);
                        break;
                    case NotificationType.Swap:
                        SwapReturnNotifyPlugin.Notify(arg);
                        break;
                    // The enum names here differ from the property names, so StrategyMonitor pairs
                    // with StrategyNotifyPlugin and LoginNotice pairs with LoginNotifyPlugin; keep
                    // these pairings when renaming either side.
                    case NotificationType.StrategyMonitor:
                        StrategyNotifyPlugin.Notify(arg);
                        break;
                    case NotificationType.LoginNotice:
                        LoginNotifyPlugin.Notify(arg);
                        break;
                    // Submit messages are dropped and reach no panel, not even the general one.
                    case NotificationType.Submit:
                        break;
                    // Any type without its own case falls back to the general notification panel.
                    default:
                        NotifyPlugin.Notify(arg);
                        break;
                }

            });
        }
    }
}
