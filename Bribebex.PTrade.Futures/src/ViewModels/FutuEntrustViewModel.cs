/*
 * Builds the futures order-entry screen from an order panel and a tabbed query group panel. The
 * panels come from the saved menu setting, or else from a default set of four query tabs. Each
 * futures login message may append close-position and reverse-open tabs, but only for two API
 * types and only once per query group panel instance. Keyboard shortcuts refresh or switch tabs,
 * or are forwarded, sometimes only when a certain kind of tab is current; the rest go to the base
 * plugin.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Xpf.Grid;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Futures.ViewModels
{
    /// <summary>
    /// 期货委托下单ViewModel
    /// 用于显示期货委托下单界面
    /// </summary>
    [NeedUser(UserType = UserType.Futu)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("FutuEntrustViewModel", typeof (IPlugin))]
    public class FutuEntrustViewModel : TradePlugin
    {
        /// <summary>
        /// Holds the query group panel that already got the two extra tabs; since it is compared by
        /// reference, a replaced panel gets them again while repeated messages on the same panel
        /// add nothing.
        /// </summary>
        private object _childPanelOwner;

        /// <summary>
        /// Each instance subscribes for its own lifetime; the two extra tabs are added once per
        /// query group panel on the futures login messages this instance receives.
        /// </summary>
        public FutuEntrustViewModel()
        {
            UpdateGroup(132);
            EventAggregator.GetEvent<PubSubEvent<FutureLoginMessage>>().Subscribe(FutureLoginMessagePublish);
        }

        /// <summary>
        /// Looks up the "Menu_FutuTraitEntrust" setting for the user's node type; without a saved
        /// setting the default panels are built instead.
        /// </summary>
        protected override void InitialPanels()
        {
            //取得菜单里的QueryGroupPanel子插件集和EntrustPanel，如果没有维护过菜单，取得默认的配置
            //SecuUser.NodeType，普通客户用到就是用户自己的，营业部管理员用的时候不知道是哪家营业部的，根据选择的营业部来取，Api会有对应的座席。
            var settingMenuPlugin = TradeHelper.GetSettingMenuPlugin("Menu_FutuTraitEntrust", SecuUser.NodeType);
            // Returning right after the fallback keeps the default panels from being overwritten
            // by the empty setting.
            if (!settingMenuPlugin.HasSetting)
            {
                OnMenuNotFound();
                return;
            }

            EntrustPanel = settingMenuPlugin.EntrustPanel;
            QueryGroupPanel = settingMenuPlugin.QueryGroupPanel;
        }

        private void AddPageV7ChildPanel()
        {
            // The owner starts null, so while QueryGroupPanel is still null this also returns
            // early and no tabs are added.
            if (ReferenceEquals(_childPanelOwner, QueryGroupPanel)) return;
            // For other API types the owner is left unchanged, so a later login message checks
            // again.
            if (FutuUser.Api is FutuUFTApi || FutuUser.Api is FutuPTradeApi)
            {
                _childPanelOwner = QueryGroupPanel;
                var p1 = (IQueryPlugin)IoC.Get<IPlugin>("FutuClosePosition");
                p1.Title = "平仓";
                p1.ShowRefresh = false;
                QueryGroupPanel.Panels.Add(p1);
                var p2 = (IQueryPlugin)IoC.Get<IPlugin>("FutuOptimalPosition");
                p2.Title = "反向开仓平仓";
                p2.ShowRefresh = false;
                QueryGroupPanel.Panels.Add(p2);
            }
        }

        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            switch (shortcut.Key)
            {
                case "F5":
                    // With no current tab a completed task is awaited, so F5 still counts as
                    // handled.
                    await (QueryGroupPanel.Current != null ? QueryGroupPanel.Current.OnRefresh() : Task.Delay(0));
                    return true;
                case "F1":
                    // Returning false leaves F1 unhandled here unless the current tab is a
                    // position query.
                    if (!(QueryGroupPanel.Current is IQueryPositionPlugin)) return false;
                    ShortcutPublish(shortcut);
                    return true;
                case "F9":
                    // F9, F10, Q, W and E are forwarded only while an order (entrust) query tab is
                    // current.
                    if (!(QueryGroupPanel.Current is IQueryEntrustPlugin)) return false;
                    ShortcutPublish(shortcut);
                    return true;
                case "F10":
                    if (!(QueryGroupPanel.Current is IQueryEntrustPlugin)) return false;
                    ShortcutPublish(shortcut);
                    return true;
                case "Q":
                    if (!(QueryGroupPanel.Current is IQueryEntrustPlugin)) return false;
                    ShortcutPublish(shortcut);
                    return true;
                case "W":
                    if (!(QueryGroupPanel.Current is IQueryEntrustPlugin)) return false;
                    ShortcutPublish(shortcut);
                    return true;
                case "E":
                    if (!(QueryGroupPanel.Current is IQueryEntrustPlugin)) return false;
                    ShortcutPublish(shortcut);
                    return true;
                // A is forwarded whatever tab is current.
                case "A":
                    ShortcutPublish(shortcut);
                    return true;
                case "Alt+W":
                    // Alt+W, Alt+E, Alt+R and Alt+T pick a tab by the query interface it
                    // implements, not by its position.
                    QueryGroupPanel.Select<IQueryEntrustPlugin>();
                    return true;
                case "Alt+E":
                    QueryGroupPanel.Select<IQueryDealPlugin>();
                    return true;
                case "Alt+R":
                    QueryGroupPanel.Select<IQueryPositionPlugin>();
                    return true;
                case "Alt+T":
                    QueryGroupPanel.Select<IQueryCapitalPlugin>();
                    return true;
                // ESC is consumed here with no action, so the base handler never sees it.
                case "ESC":
                    return true;
                default:
                    return await base.HandleShortcut(shortcut);
            }
        }

        private void OnMenuNotFound()
        {
            // Default layout, in tab order: today's orders, today's deals, positions, then
            // capital, each with its own refresh button hidden.
            EntrustPanel = new FutuEntrustPanelViewModel();
            QueryGroupPanel = (IQueryGroupPanel)IoC.Get<IPlugin>("QueryGroupPanel");
            var p1 = (IQueryPlugin)IoC.Get<IPlugin>("QueryFutuEntrustViewModel");
            p1.Title = "当日委托";
            p1.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(p1);

            var p2 = (IQueryPlugin)IoC.Get<IPlugin>("QueryFutuDealInfoViewModel");
            p2.Title = "当日成交";
            p2.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(p2);

            var p3 = (IQueryPlugin)IoC.Get<IPlugin>("QueryFutuPositionViewModel");
            p3.Title = "期货持仓";
            p3.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(p3);

            var p4 = (IQueryPlugin)IoC.Get<IPlugin>("QueryFutuCapitalViewModel");
            p4.Title = "资金信息";
            p4.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(p4);
        }

        #region 各类消息处理及订阅方法
        /// <summary>
        /// Runs on each login message; the two tabs are appended only once per query group panel.
        /// </summary>
        void FutureLoginMessagePublish(FutureLoginMessage msg)
        {
            AddPageV7ChildPanel();
        } 
        #endregion
    }
}
