/*
 * Builds an ETF subscription and redemption order screen from an order panel and a group of query
 * tabs. InitialPanels first asks TradeHelper for a configured layout under the key
 * "stock_etfEntrust", passing filter predicates so that configured query tabs show only ETF
 * redemption entrusts and deals. Without such a layout, it builds the order panel and two query
 * tabs itself, using the same company filters. HandleShortcut sends shortcuts to the selected
 * query tab or republishes them, and passes any key it does not know to the base plugin.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// MEF exports this under the contract name as an IPlugin, and NonShared gives each import a
    /// new instance, so every screen owns its own panels.
    /// </summary>
    [Export("ETFEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ETFEntrustViewModel : TradePlugin
    {

        public ETFEntrustViewModel()
        {
            // Passes the group code 0x8e to the base class, which decides what it selects.
            UpdateGroup(0x8e);
        }

        protected override void InitialPanels()
        {
            SettingMenuPlugin settingMenuPlugin = TradeHelper.GetSettingMenuPlugin("stock_etfEntrust", base.SecuUser.NodeType, this.CreateMonitoringPluginDictionary());
            // A configured layout supplies both panels, so the default branch runs only when none
            // exists.
            if (settingMenuPlugin.HasSetting)
            {
                base.EntrustPanel = settingMenuPlugin.EntrustPanel;
                base.QueryGroupPanel = settingMenuPlugin.QueryGroupPanel;
            }
            else
            {
                base.EntrustPanel = new ETFEntrustPanelViewModel();
                // In the default path the query group and both tabs are resolved from the
                // container by name; each tab gets its refresh button hidden and the
                // company-specific filter for the current user.
                base.QueryGroupPanel = (IQueryGroupPanel)IoC.Get<IPlugin>("QueryGroupPanelViewModel");
                IQueryPlugin view = (IQueryPlugin)IoC.Get<IPlugin>("QueryStockEntrustViewModel");
                view.Title = "申赎委托";
                view.ShowRefresh = false;
                view.Filter = CompanyService.Instance.GetCompany(base.SecuUser).GetETFRedemptionEntrustQueryFilter();
                base.QueryGroupPanel.Panels.Add(view);
                IQueryPlugin dealView = (IQueryPlugin)IoC.Get<IPlugin>("QueryStockDealViewModel");
                dealView.Title = "申赎成交";
                dealView.ShowRefresh = false;
                dealView.Filter = CompanyService.Instance.GetCompany(base.SecuUser).GetETFRedemptionDealQueryFilter();
                base.QueryGroupPanel.Panels.Add(dealView);
            }
        }

        /// <summary>
        /// Returns true when this plugin consumes the shortcut. For "stock_new" it returns false
        /// when the selected tab is not an entrust query, which leaves the key for other handlers.
        /// </summary>
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            switch (shortcut.Key)
            {
                case "entrust_panel_query_refresh":
                    // Refreshes only the tab that is currently selected.
                    await base.QueryGroupPanel.Current.OnRefresh();
                    return true;
                case "stock_new":
                    if (base.QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        base.ShortcutPublish(shortcut);
                        return true;
                    }
                    return false;
                case "stock_etfEntrust":
                    base.ShortcutPublish(shortcut);
                    return true;
                case "blotter_entrustTab":
                    base.QueryGroupPanel.Select<IQueryEntrustPlugin>();
                    return true;
                default:
                    return await base.HandleShortcut(shortcut);
            }
        }

        /// <summary>
        /// Maps the monitoring keys to the same entrust and deal filters that the default tabs use,
        /// so configured layouts filter the same way. Each call asks CompanyService again for the
        /// current user's company.
        /// </summary>
        private Dictionary<string, Predicate<object>> CreateMonitoringPluginDictionary()
        {
            Dictionary<string, Predicate<object>> dictionary = new Dictionary<string, Predicate<object>>();
            Predicate<object> entrustFilter = CompanyService.Instance.GetCompany(base.SecuUser).GetETFRedemptionEntrustQueryFilter();
            dictionary.Add("stock_query_etfRedemp_entrust", entrustFilter);
            Predicate<object> dealFilter = CompanyService.Instance.GetCompany(base.SecuUser).GetETFRedemptionDealQueryFilter();
            dictionary.Add("stock_query_etfRedemp_deal", dealFilter);
            return dictionary;
        }

    }
}
