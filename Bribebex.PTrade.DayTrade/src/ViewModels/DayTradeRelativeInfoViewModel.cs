/*
 * View model for a day-trade related-info panel. When opened, it builds a list of column toggles
 * from system config, with saved user config taking priority. When closed, it writes those toggles
 * back. It takes its linked entrust plugin from incoming DayTradeRelitiveMessage messages and
 * pushes its own only-cancellable flag to that plugin. Shortcuts either switch tabs or are
 * republished to the group with the linked plugin as their source.
 */
using System;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Bribebex.PTrade.DayTrade.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Bribebex.PTrade.DayTrade.ViewModels
{
    [Export("DayTradeRelativeInfoViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DayTradeRelativeInfoViewModel : DayTradePlugin
    {
        public override bool IsSingle
        {
            get { return true; }
        }

        /// <summary>
        /// 今日成交对象
        /// </summary>
        public DayTradeEntrustPlugin DayTradeInfo
        {
            get { return GetValue(() => DayTradeInfo); }
            set { SetValue(() => DayTradeInfo, value); }
        }
        /// <summary>
        /// 标签页索引
        /// </summary>
        public int CTabSelectedIndex
        {
            get { return GetValue(() => CTabSelectedIndex); }
            set { SetValue(() => CTabSelectedIndex, value); }
        }

        public ObservableCollection<Field> Fields
        {
            get { return GetValue(() => Fields); }
            set { SetValue(() => Fields, value); }
        }

        public bool OnlyShowCanCancel
        {
            get { return GetValue(() => OnlyShowCanCancel); }
            // ChangeShowMode runs as the setter's callback, so a new flag reaches the linked
            // plugin at once. If no plugin is linked yet, the flag is applied when one arrives
            // through a message.
            set { SetValue(() => OnlyShowCanCancel, value, ChangeShowMode); }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public DayTradeRelativeInfoViewModel()
        {
            // Created here so that Init, which only adds entries, always has a collection to fill.
            Fields = new ObservableCollection<Field>();
        }
        /// <summary>
        /// 事件：显示插件后
        /// </summary>
        public override void OnOpened()
        {
            Init();
        }
        /// <summary>
        /// 事件：关闭插件前
        /// </summary>
        public override void OnClosed()
        {
            Destroy();
            base.OnClosed();
        }
        /// <summary>
        /// 指定快捷键处理函数
        /// </summary>
        /// <param name="shortcut">快捷键</param>
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            bool result = false;
            switch (shortcut.Key)
            {
                case "alt+2":
                    this.CTabSelectedIndex = 1;
                    result = true;
                    break;
                case "alt+1":
                    this.CTabSelectedIndex = 0;
                    result = true;
                    break;
                // These trading keys are not handled here. They are published with the linked
                // plugin as Source and this panel's GroupId, so subscribers can act on that
                // plugin, and they count as handled. Source is null if no message has linked a
                // plugin yet.
                case Shortcut.TickCentA:
                case Shortcut.TickCentD:
                case Shortcut.TickCancelA:
                case Shortcut.TickCancelD:
                case "ctrl+b":
                case "ctrl+s":
                case "alt+enter":
                    ShortcutMessage msg = new ShortcutMessage { Shortcut = shortcut };
                    msg.Source = this.DayTradeInfo;
                    msg.GroupId = this.GroupId;
                    EventAggregator.GetEvent<PubSubEvent<ShortcutMessage>>()
                        .Publish(msg);
                    result = true;
                    break;
                default:
                    // Keys not matched above fall through to the base handler, which decides the
                    // result.
                    result = await base.HandleShortcut(shortcut);
                    break;
            }
            return result;
        }

        private void Init()
        {
            Global global = (Global)IoC.Get<IGlobal>();
            var entrust = global.SystemConfig.GetItem("DayTradeViewFields");
            var userconfig = global.UserConfig.GetItem("DayTradeViewFields");
            // Each system-config item becomes one Field. A saved per-field user value under
            // "DayTradeViewField-" plus the key overrides the item's default. For example, a
            // default of "True" with a saved false gives Value false.
            foreach (var item in entrust.Items)
            {
                var config_field = global.UserConfig.GetItem("DayTradeViewField-" + item.Key);
                Fields.Add(new Field { Name = item.Key, Value = Convert.ToBoolean(config_field == null ? item.Value : config_field.Value), Description = item.Name });

            }
        }
        private void Destroy()
        {
            // Each field's Value is stored under the same key Init reads, so the next open
            // restores the user's column choices.
            for (int i = 0; i < this.Fields.Count; i++)
            {
                base.Global.UserConfig.SetItem("DayTradeViewField-" + this.Fields[i].Name, this.Fields[i].Value);
            }
        }
        private void FindAndActiveCTabItem(string name)
        {
            // Searches the view's visual tree for a tab item with this name, then selects and
            // focuses it. Nothing happens if none is found.
            CTabItem ctab = VisualHelper.FindVisualChild<CTabItem>(this.View, name);
            if (ctab != null)
            {
                ctab.IsSelected = true;
                ctab.Focus();
            }
        }

        /// <summary>
        /// 切换仅显示可撤单记录
        /// </summary>
        private void ChangeShowMode()
        {
            if (this.DayTradeInfo != null)
            {
                this.DayTradeInfo.OnlyShowCanCancel = this.OnlyShowCanCancel;
            }
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            // FilterMessage decides which incoming messages reach the handler.
            SubscribeMessage<DayTradeRelitiveMessage>(OnDayTradeInfoMessageFilter, FilterMessage);
        }

        /// <summary>
        /// 指定信息
        /// </summary>
        /// <param name="msg">消息体</param>
        private void OnDayTradeInfoMessageFilter(DayTradeRelitiveMessage msg)
        {
            // The `as` cast gives null when the message carries another plugin type.
            // ChangeShowMode then does nothing, but it otherwise re-applies the current flag to
            // the newly linked plugin.
            this.DayTradeInfo = msg.EntrustPlugin as DayTradeEntrustPlugin;
            ChangeShowMode();
        }
    }
}
