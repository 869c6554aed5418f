/*
 * Base view model for trading panels. The constructor takes the global session and config data,
 * reads the keyboard settings and subscribes to messages, and each subscription made through
 * SubscribeMessage is recorded so that OnClosed can drop it. Panels that share a GroupId talk
 * through the event aggregator: ShortcutPublish sends a shortcut stamped with its sender and
 * group, and FilterMessage lets a panel handle only shortcuts that come from another panel of its
 * own group. Key presses reach HandleShortcut through PreviewKeyDownCommand, and derived panels
 * override HandleShortcut. TryEnterBusy takes the IsIdle flag under a lock.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QUABERIX.Common.Models;
using Bribebex.Core;
using System.Windows.Input;
using TORREBEX.WPF.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public abstract partial class Plugin : Screen, IPlugin
    {
        /// <summary>
        /// 系统全局变量
        /// </summary>
        public Global Global { get; private set; }
        public Plugin()
        {
            // This is an explicit cast, so a registered IGlobal of another type throws here.
            // SecuUser, FutuUser and the other account properties below all read through this
            // instance.
            Global = (Global)IoC.Get<IGlobal>();
            ConfigBindableData = Singleton<ConfigBindableData>.Instance;
            // The list must exist before RegisterMessages runs at the end of this constructor,
            // because SubscribeMessage adds each token to it.
            MessageRegisterInfos = new List<MessageRegisterInfo>();
            // Panels start idle, so the first TryEnterBusy call succeeds.
            IsIdle = true;
            IsUseKeyboard = SettingService.Read<bool>("DefaultConfig/IsUseKeyboard");

            // 输入助手
            if (Global.RunMode == RunMode.YTrader)
            {
                // YTrader不使用输入助手
                IsQuaberixQuoteKeyboardWizard = false;
            }
            else
            {
                // YTrader mode forces the wizard off. In other modes the setting is read here and
                // is re-read later by the ConfigChangedMessage handler in RegisterMessages.
                IsQuaberixQuoteKeyboardWizard = SettingService.Read<bool>("SystemSetting/IsQuaberixQuoteKeyboardWizard");
            }

            // RegisterMessages is virtual, so an override in a derived panel runs here before that
            // panel's own constructor body, and fields that body assigns are not yet set.
            RegisterMessages();
        }

        /// <summary>
        /// 功能名
        /// </summary>
        public string Name { get => GetType().Name.Replace("ViewModel", ""); }

        /// <summary>
        /// 页面组ID
        /// </summary>
        public int GroupId
        {
            // GroupId decides which shortcut messages FilterMessage accepts and which group
            // ShortcutPublish addresses. UpdateGroup sets it.
            get => GetValue<int>(() => GroupId);
            set => SetValue(() => GroupId, value);
        }

        /// <summary>
        /// 下单菜单Id
        /// </summary>
        public int TradeMenuId
        {
            // Set through UpdateMenu.
            get => GetValue<int>(() => TradeMenuId);
            set => SetValue(() => TradeMenuId, value);
        }

        /// <summary>
        /// 配置绑定数据
        /// </summary>
        public ConfigBindableData ConfigBindableData { get; private set; }

        /// <summary>
        /// 当前登录账户-A股
        /// </summary>
        public SecuUser SecuUser { get => Global.SecuUser; }

        /// <summary>
        /// 当前登录账户-期货
        /// </summary>
        public FutuUser FutuUser { get => Global.FutuUser; }

        /// <summary>
        /// 当前登录账户-期权
        /// </summary>
        public OptionUser OptionUser { get => (OptionUser)Global.OptionUser; }

        /// <summary>
        /// 当前登录账户-融资融券
        /// </summary>
        public CreUser CreUser { get => (CreUser)Global.CreUser; }

        /// <summary>
        /// 当前登录账户-代客管理
        /// </summary>
        public SwapUser SwapUser { get => Global.SwapUser; }

        /// <summary>
        /// 当前登录账户-场外柜台
        /// </summary>
        public OTCSwapUser OTCSwapUser { get => (OTCSwapUser)Global.OTCSwapUser; }
        /// <summary>
        /// 焦点元素
        /// </summary>
        public FocusedElement FocusedElement
        {
            get { return GetValue<FocusedElement>(() => FocusedElement); }
            set { SetValue(() => FocusedElement, value); }
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return GetValue<string>(() => Title); }
            set { SetValue(() => Title, value); }
        }

        /// <summary>
        /// 消息注册信息
        /// </summary>
        public List<MessageRegisterInfo> MessageRegisterInfos
        {
            get { return GetValue<List<MessageRegisterInfo>>(() => MessageRegisterInfos); }
            set { SetValue(() => MessageRegisterInfos, value); }
        }

        /// <summary>
        /// Read once from DefaultConfig/IsUseKeyboard in the constructor. No config-change handler
        /// in this class refreshes it.
        /// </summary>
        public bool IsUseKeyboard
        {
            get { return GetValue<bool>(() => IsUseKeyboard); }
            set { SetValue(() => IsUseKeyboard, value); }
        }
        public bool IsQuaberixQuoteKeyboardWizard { get { return GetValue<bool>(() => IsQuaberixQuoteKeyboardWizard); } set { SetValue(() => IsQuaberixQuoteKeyboardWizard, value); } }
        public ICommand PreviewKeyDownCommand
        {
            get
            {
                // Each read of this property builds a new DelegateCommand around OnPreviewKeyDown.
                return new DelegateCommand<KeyEventArgs>(OnPreviewKeyDown);
            }
        }
        /// <summary>
        /// The method is async void, so the key event does not wait for it, and args.Handled is
        /// assigned only after the awaited HandleShortcut completes.
        /// </summary>
        protected async virtual void OnPreviewKeyDown(KeyEventArgs args)
        {
            // Keys that ShortcutHandleHelper marks for shielding are dropped before any shortcut
            // lookup.
            if (ShortcutHandleHelper.ShouldShield(args))
            {
                // 应该屏蔽
                return;
            }
            // A null result means the gesture matches no configured shortcut, and the event is
            // left untouched.
            var shortcut = ShortcutService.FindShortcut(args);
            if (shortcut != null)
            {
                var handled = await HandleShortcut(shortcut);
                // Handled becomes true only when an override of HandleShortcut reports that it
                // consumed the key. The base version always returns false.
                args.Handled = handled;
            }
        }

        /// <summary>
        /// 忙闲状态
        /// </summary>
        public bool IsIdle
        {
            get { return GetValue<bool>(() => IsIdle); }
            set { SetValue(() => IsIdle, value); }
        }

        /// <summary>
        /// Used only by TryEnterBusy.
        /// </summary>
        private readonly object _idleLock = new object();

        /// <summary>
        /// Takes the busy state only when the panel is idle: IsIdle is checked and cleared under
        /// one lock, so two callers on different threads cannot both start.
        /// </summary>
        protected bool TryEnterBusy()
        {
            lock (_idleLock)
            {
                if (!IsIdle)
                    return false;
                // This class never sets IsIdle back to true; releasing the busy state is left to
                // the code that took it.
                IsIdle = false;
                return true;
            }
        }

        /// <summary>
        /// 插件打开事件
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
            // Paired with UnregisterCloseService in OnClosed.
            PluginCloseService.RegisterCloseService(this);
        }

        /// <summary>
        /// 插件关闭事件
        /// </summary>
        public override void OnClosed()
        {
            base.OnClosed();
            PluginCloseService.UnregisterCloseService(this);
            // Only subscriptions made through SubscribeMessage are in this list and released here.
            foreach (var messageRegisterInfo in MessageRegisterInfos)
            {
                messageRegisterInfo.Event.Unsubscribe(messageRegisterInfo.Token);
            }
        }

        /// <summary>
        /// 注册消息
        /// </summary>
        protected virtual void RegisterMessages()
        {
            // Shortcuts published by other panels of the same group arrive here. They go to the
            // same HandleShortcut as local key presses, and its result is discarded.
            SubscribeMessage<ShortcutMessage>(async msg =>
            {
                await HandleShortcut(msg.Shortcut);
            }, FilterMessage);

            // Reacts only to the keyboard-wizard setting; every other ConfigName is ignored.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ConfigChangedMessage>>().Subscribe(msg =>
            {
                if (msg.ConfigName == "SystemSetting/IsQuaberixQuoteKeyboardWizard")
                {
                    IsQuaberixQuoteKeyboardWizard = SettingService.Read<bool>("SystemSetting/IsQuaberixQuoteKeyboardWizard");
                }
            });
        }

        /// <summary>
        /// 消息过滤
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        protected virtual bool FilterMessage(MessageBase message)
        {
            // Example: a panel with GroupId 2 accepts a message from another panel with GroupId 2.
            // It rejects its own published message and any message with GroupId 3.
            return message.Source != this && message.GroupId == GroupId;
        }

        /// <summary>
        /// 处理快捷键(只在相同GroupId的情况下调用)
        /// </summary>
        /// <param name="shortcut"></param>
        /// <returns></returns>
        protected virtual async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            // The default yields briefly and then reports the shortcut as not handled.
            await Task.Delay(1);
            return false;
        }

        /// <summary>
        /// 通过消息推送快捷键(只推送到相同GroupId下)
        /// </summary>
        /// <param name="shortcut"></param>
        protected void ShortcutPublish(IShortcut shortcut)
        {
            // Setting Source to this lets FilterMessage drop the message in the publisher's own
            // subscription.
            var msg = new ShortcutMessage { Shortcut = shortcut, Source = this, GroupId = GroupId };
            EventAggregator.GetEvent<PubSubEvent<ShortcutMessage>>().Publish(msg);
        }

        /// <summary>
        /// 通过消息推送快捷键(只推送到相同GroupId下)
        /// </summary>
        /// <param name="shortcutKey"></param>
        protected void ShortcutPublish(string shortcutKey)
        {

            // This overload carries only the key and group, with no Source. It uses the
            // ShortcutsMessage event type, so the ShortcutMessage handler in RegisterMessages does
            // not receive it.
            var msg = new ShortcutsMessage { ShortcutKey = shortcutKey, GroupId = GroupId };
            EventAggregator.GetEvent<PubSubEvent<ShortcutsMessage>>().Publish(msg);
        }
        /// <summary>
        /// 订阅消息
        /// </summary>
        /// <typeparam name="TMessage"></typeparam>
        /// <param name="action"></param>
        protected void SubscribeMessage<TMessage>(Action<TMessage> action) where TMessage : MessageBase
        {
            // With a null filter, the handler receives every message of this type from all groups.
            SubscribeMessage(action, null);
        }

        /// <summary>
        /// 订阅消息
        /// </summary>
        /// <typeparam name="TMessage"></typeparam>
        /// <param name="action"></param>
        /// <param name="filter"></param>
        protected void SubscribeMessage<TMessage>(Action<TMessage> action, Predicate<TMessage> filter) where TMessage : MessageBase
        {
            // PublisherThread runs the handler synchronously on the thread that published the
            // message.
            SubscribeMessage(action, filter, ThreadOption.PublisherThread);
        }

        /// <summary>
        /// 订阅消息
        /// </summary>
        /// <typeparam name="TMessage"></typeparam>
        /// <param name="action"></param>
        /// <param name="filter"></param>
        /// <param name="threadOption"></param>
        protected void SubscribeMessage<TMessage>(Action<TMessage> action, Predicate<TMessage> filter, ThreadOption threadOption) where TMessage : MessageBase
        {
            var event_ = EventAggregator.GetEvent<PubSubEvent<TMessage>>();
            // The returned token is what OnClosed passes to Unsubscribe.
            var token = event_.Subscribe(action, filter, threadOption);
            MessageRegisterInfos.Add(new MessageRegisterInfo { Event = event_, Token = token });
        }

        /// <summary>
        /// 更新菜单
        /// </summary>
        /// <param name="menuid"></param>
        public virtual void UpdateMenu(int menuid)
        {
            TradeMenuId = menuid;
        }

        /// <summary>
        /// 更新组
        /// </summary>
        /// <param name="groupId"></param>
        public virtual void UpdateGroup(int groupId)
        {
            GroupId = groupId;
        }

        /// <summary>
        /// 更新参数
        /// </summary>
        /// <param name="param"></param>
        public virtual void UpdateParam(object param)
        {

        }

        public bool HasRight(ConfigItem item, string module = null, User user = null)
        {
            // Delegates to RightHelper, passing null module and user through unchanged.
            return RightHelper.HasRight(item, module, user);
        }
        /// <summary>
        /// 获取编号显示
        /// </summary>
        /// <param name="entrustNo"></param>
        /// <returns></returns>
        public string GetEntrustNoView(string entrustNo)
        {
            // Keeps the part before the first '&'. For example, "1234&5678" gives "1234", a value
            // without '&' comes back whole, and null stays null.
            return entrustNo?.Split('&')[0];
        }
    }
}
