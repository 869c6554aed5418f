/*
 * A MEF-exported trading plugin for reverse-repo orders. It pairs an order entry panel with a
 * tabbed query group, taken either from the menu settings for the user's node type or built by
 * default with order and deal queries. Both default queries keep only rows whose EntrustProp
 * equals ENTRUSTPROP_RZMR. Keyboard shortcuts are routed to the active query tab, published, or
 * passed to the base plugin.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a fresh instance for each import, so every open view keeps its
    /// own panels and query state.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("ReverseRepoEntrustViewModel", typeof(IPlugin))]
    public class ReverseRepoEntrustViewModel : TradePlugin
    {
        public IPlugin QueryReverseRepo
        {
            get { return GetValue<IPlugin>(() => QueryReverseRepo); }
            set { SetValue(() => QueryReverseRepo, value); }
        }

        public ReverseRepoEntrustViewModel()
            : base()
        {
            // The group id is set as soon as the plugin is built, which also forwards it to
            // QueryReverseRepo.
            UpdateGroup(140);
        }
        public override void UpdateGroup(int groupId)
        {
            base.UpdateGroup(groupId);
            // Keeps the extra query plugin in the same group as this plugin.
            this.QueryReverseRepo.UpdateGroup(groupId);
        }

        protected override void InitialPanels()
        {
            QueryReverseRepo = IoC.Get<IPlugin>(HSConstant.Menu_HSGGQYWT);
            // The relation dictionary supplies the row filters keyed by query view name, matching
            // the names used for the default panels.
            var panel = TradeHelper.GetSettingMenuPlugin(Constant.MENU_TRADE, SecuUser.NodeType, GetRelationDic());
            // Without a configured layout the hard-coded default panels are used; otherwise the
            // configured entrust and query panels are taken as they are.
            if (!panel.HasSetting)
            {
                InitialDefaultPanels();
            }
            else
            {
                EntrustPanel = panel.EntrustPanel;
                QueryGroupPanel = panel.QueryGroupPanel;
            }
        }
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            bool handled = false;
            switch (shortcut.Key)
            {
                case Constant.SHORTCUT_REFRESH:
                    // With no current tab, or when OnRefresh returns null, nothing is awaited, yet
                    // the shortcut still counts as handled.
                    var refresh = QueryGroupPanel.Current?.OnRefresh();
                    if (refresh != null)
                        await refresh;
                    handled = true;
                    break;
                case Constant.SHORTCUT_WITHDRAW_ALL:
                case Constant.SHORTCUT_WITHDRAW_CHECKED:
                case Constant.SHORTCUT_WITHDRAW_CODE:
                case Constant.SHORTCUT_WITHDRAW_BUY:
                case Constant.SHORTCUT_WITHDRAW_SELL:
                case Constant.SHORTCUT_WITHDRAW_LAST:
                case Constant.SHORTCUT_CHECKED_ENTRUST:
                    // Withdraw and checked-order shortcuts act only while the order query tab is
                    // current; otherwise handled stays false and the base plugin never sees them.
                    if (!(QueryGroupPanel.Current is IQueryEntrustPlugin)) break;
                    ShortcutPublish(shortcut);
                    handled = true;
                    break;
                case Constant.SHORTCUT_SHUJXJYCX_CHOICE:
                    ShortcutPublish(shortcut);
                    handled = true;
                    break;
                // Switches the query group to the order tab; the next case does the same for the
                // deal tab.
                case Constant.SHORTCUT_FOCUS_ENTRUST_GRID:
                    QueryGroupPanel.Select<IQueryEntrustPlugin>();
                    handled = true;
                    break;
                case Constant.SHORTCUT_FOCUS_DEAL_GRID:
                    QueryGroupPanel.Select<IQueryDealPlugin>();
                    handled = true;
                    break;
                default:
                    handled = await base.HandleShortcut(shortcut);
                    break;
            }
            return handled;
        }
        #region helper
        /// <summary>
        /// Builds the default layout: a reverse-repo entrust panel plus a query group holding an
        /// order tab and a deal tab.
        /// </summary>
        void InitialDefaultPanels()
        {
            TradeMenuId = int.Parse(Constant.MENU_TRADE);
            EntrustPanel = new ReverseRepoEntrustPanelViewModel();
            QueryGroupPanel = IoC.Get<IPlugin>(Constant.MENU_VIEW_QUERYENTRUST) as IQueryGroupPanel;
            var entrust = IoC.Get<IPlugin>("VIEW_QUERY_REVERSEREPO_ENTRUST") as IQueryPlugin;
            entrust.Title = "委托";
            entrust.ShowRefresh = false;
            // The filter casts each row with as, so it expects EntrustQryResponse objects.
            entrust.Filter = o =>
            {
                var vm = o as EntrustQryResponse;
                return vm.EntrustProp == Constant.ENTRUSTPROP_RZMR;
            };
            // Only the order query gets the trade menu id parsed from MENU_TRADE.
            entrust.TradeMenuId = TradeMenuId;
            QueryGroupPanel.Panels.Add(entrust);
            var deal = IoC.Get<IPlugin>("VIEW_QUERY_REVERSEREPO_DEAL") as IQueryPlugin;
            deal.Title = "成交";
            deal.ShowRefresh = false;
            deal.Filter = o =>
            {
                var vm = o as DealQryResponse;
                return vm.EntrustProp == Constant.ENTRUSTPROP_RZMR;
            };
            QueryGroupPanel.Panels.Add(deal);
        }
        /// <summary>
        /// The keys and predicates here are the same as the view names and filters set up in
        /// InitialDefaultPanels.
        /// </summary>
        Dictionary<string, System.Predicate<object>> GetRelationDic()
        {
            var entrustDic = new Dictionary<string, System.Predicate<object>>();
            System.Predicate<object> entrustFilter = o =>
            {
                var vm = o as EntrustQryResponse;
                return vm.EntrustProp == Constant.ENTRUSTPROP_RZMR;
            };
            entrustDic.Add("VIEW_QUERY_REVERSEREPO_ENTRUST", entrustFilter);
            System.Predicate<object> dealFilter = o =>
            {
                var vm = o as DealQryResponse;
                return vm.EntrustProp == Constant.ENTRUSTPROP_RZMR;
            };
            entrustDic.Add("VIEW_QUERY_REVERSEREPO_DEAL", dealFilter);
            return entrustDic;
        }
        #endregion
    }
}
