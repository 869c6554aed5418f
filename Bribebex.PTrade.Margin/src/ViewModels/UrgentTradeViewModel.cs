/*
 * Trading screen plugin, exported by name with a non-shared policy so each import creates a fresh
 * instance. InitialPanels builds the order-entry panel and a query group whose tabs, in order, are
 * capital, position, cash group, today's entrusts and entrust history, each fetched by name from
 * IoC. HandleShortcut sends keyboard shortcuts to those tabs, often only when the current tab has
 * the matching query interface. Any key it does not handle goes on to the base TradePlugin
 * handler.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("UrgentTradeViewModel", typeof(IPlugin))]
    public class UrgentTradeViewModel : TradePlugin
    {
        public UrgentTradeViewModel()
        {
            // The constructor only passes 149 to UpdateGroup; panels are built separately in
            // InitialPanels.
            UpdateGroup(149);
        }
        protected override void InitialPanels()
        {
            // This must run before the entrust tab is set up, because that tab copies TradeMenuId.
            // int.Parse throws if the constant is not numeric text.
            TradeMenuId = int.Parse(Constant.MENU_TRADE);
            //指令区
            EntrustPanel = new UrgentTradePanelViewModel();

            // The group panel must be resolved before any tab is added. Each IoC lookup must yield
            // the right interface, since the as-cast gives null and the next member access would
            // throw.
            QueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel;
            //默认持仓
            var queryCapitalViewModel = IoC.Get<IPlugin>("QueryMarginCapitalViewModel") as IQueryPlugin;
            queryCapitalViewModel.Title = "资金";
            queryCapitalViewModel.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(queryCapitalViewModel);
            var queryPositionViewModel = IoC.Get<IPlugin>("QueryMarginPositionViewModel") as IQueryPlugin;
            queryPositionViewModel.Title = "持仓";
            queryPositionViewModel.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(queryPositionViewModel);
            var queryCashGroupViewModel = IoC.Get<IPlugin>("QueryCashGroupViewModel") as IQueryPlugin;
            queryCashGroupViewModel.Title = "现金全组";
            queryCashGroupViewModel.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(queryCashGroupViewModel);
            var queryEntrustViewModel = IoC.Get<IPlugin>("QueryMarginEntrustViewModel") as IQueryPlugin;
            queryEntrustViewModel.Title = "当日委托";
            queryEntrustViewModel.ShowRefresh = false;
            queryEntrustViewModel.TradeMenuId = TradeMenuId;
            QueryGroupPanel.Panels.Add(queryEntrustViewModel);

            var queryEntrustHisroyViewModel = IoC.Get<IPlugin>("QueryMarginHisEntrustViewModel") as IQueryPlugin;
            queryEntrustHisroyViewModel.Title = "历史委托";
            // Of the five tabs, only history shows a refresh control.
            queryEntrustHisroyViewModel.ShowRefresh = true;
            QueryGroupPanel.Panels.Add(queryEntrustHisroyViewModel);
        }

        /// <summary>
        /// Returns true when a key is handled here. For query keys whose tab check fails, the
        /// switch breaks out and the key reaches the base handler instead of being swallowed.
        /// </summary>
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            switch(shortcut.Key)
            {
                case ShortcutKey.Keys.KeyF5:
                    // With no current tab, nothing is refreshed.
                    if (QueryGroupPanel.Current != null)
                        await QueryGroupPanel.Current.OnRefresh();
                    return true;
                case ShortcutKey.Keys.Query.End:
                    // End is forwarded only while a position tab is current, and it publishes the
                    // whole shortcut object, while the entrust keys below publish only
                    // shortcut.Key.
                    if (QueryGroupPanel.Current is IQueryPositionPlugin)
                    {
                        ShortcutPublish(shortcut);
                        return true;
                    }
                    break;
                case ShortcutKey.Keys.Query.Refresh:
                    // Refresh, the three revoke keys and Export share one rule: they are published
                    // only while an entrust tab is current. For example, Revoke pressed on the
                    // capital tab falls through to the base handler.
                    if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut.Key);
                        return true;
                    }                    
                    break;
                case ShortcutKey.Keys.Query.Revoke:
                    if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut.Key);
                        return true;
                    }
                    break;
                case ShortcutKey.Keys.Query.RevokeBuy:
                    if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut.Key);
                        return true;
                    }
                    break;
                case ShortcutKey.Keys.Query.RevokeSell:
                    if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut.Key);
                        return true;
                    }
                    break;
                case ShortcutKey.Keys.Query.RevokeAll:
                    if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut.Key);
                        return true;
                    }
                    break;
                case ShortcutKey.Keys.Query.Export:
                    if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut.Key);
                        return true;
                    }
                    break;
                case ShortcutKey.Keys.Query.Detail:
                    // Detail has no tab check and is always published and marked handled.
                    ShortcutPublish(shortcut);
                    return true;
                case ShortcutKey.Keys.Tabs.TradeEntrust:
                    // The tab keys pick a tab by interface type rather than by position, so their
                    // result does not depend on the order of adds in InitialPanels.
                    QueryGroupPanel.Select<IQueryEntrustPlugin>();
                    return true;
                case ShortcutKey.Keys.Tabs.TradeDeal:
                    QueryGroupPanel.Select<IQueryDealPlugin>();
                    return true;
                case ShortcutKey.Keys.Tabs.TradePosition:
                    QueryGroupPanel.Select<IQueryPositionPlugin>();
                    return true;
                case ShortcutKey.Keys.Tabs.TradeCapital:
                    QueryGroupPanel.Select<IQueryCapitalPlugin>();
                    return true;
                default:
                    break;
            }
            return await base.HandleShortcut(shortcut);
        }
    }
}
