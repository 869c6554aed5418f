/*
 * Builds the AH stock trade view as a trade plugin and routes keyboard shortcuts to its panels.
 * InitialPanels sets up the quotation panel and then takes one of two paths. If a saved setting
 * menu exists, its entrust panel and query group are used. If not, a default entrust panel is
 * built with two query tabs, for entrusts and for deals. In both paths each query tab carries the
 * "PTrade" QueryProp and keeps only records whose EntrustProp is "PTrade". HandleShortcut consumes
 * the keys it knows and passes the rest to the base handler. A refresh message with mode 1 reloads
 * capital information and then refreshes every query tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// NonShared means each import gets a new instance, so the panels built in InitialPanels belong
    /// to that instance alone.
    /// </summary>
    [Export("AHStockTradeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class AHStockTradeViewModel:TradePlugin
    {
        public AHStockTradeViewModel():base()
        {
            UpdateGroup(152);
        }


         #region 重写方法
        protected override void InitialPanels()
        {
            QuotationPanel = IoC.Get<IPlugin>("QuotationPanelViewModel") as IQuotationPanel;

            // NewFilters supplies predicates keyed by plugin name. When HasSetting is false, the
            // returned panel is ignored and the defaults are built instead.
            var panel = TradeHelper.GetSettingMenuPlugin("AHStockResultPanelViewModel", SecuUser.NodeType, this.NewFilters());
            if (!panel.HasSetting)
            {
                //默认界面
                InitialDefault();
            }
            else
            {
                EntrustPanel = panel.EntrustPanel;
                QueryGroupPanel = panel.QueryGroupPanel;
                // Saved tabs get the same QueryProp as the default tabs, so both paths query the
                // same property.
                foreach (var v in QueryGroupPanel.Panels)
                {
                    v.QueryProp = "PTrade";
                }

            }
        }
        /// <summary>
        /// Returning true marks the shortcut as consumed. Keys not matched below fall through to
        /// the base handler.
        /// </summary>
        protected async override Task<bool> HandleShortcut(IShortcut shortcut)
        {
            switch (shortcut.Key)
            {
                case "F5":
                    // F5 refreshes only the selected query tab. It is still consumed when no tab
                    // is selected.
                    if (this.QueryGroupPanel.Current != null)
                        await this.QueryGroupPanel.Current.OnRefresh();
                    return true;
                case "ddd":
                case "GGG":
                case "g170":
                case "kk13":
                case "yj":
                case "jjhb":
                case "clwt":
                    // These keys are published only while an entrust query tab is selected.
                    // Otherwise false is returned without calling the base handler.
                    if (this.QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        this.ShortcutPublish(shortcut);
                        return true;
                    }
                    return false;
                // Unlike the keys above, "cddd" is published whatever tab is selected.
                case "cddd":
                    this.ShortcutPublish(shortcut);
                    return true;
                case "wt":
                    // Switches the query group to the tab implementing the given plugin interface.
                    this.QueryGroupPanel.Select<IQueryEntrustPlugin>();
                    return true;
                case "cj":
                    this.QueryGroupPanel.Select<IQueryDealPlugin>();
                    return true;
            }

            return await base.HandleShortcut(shortcut);
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 执行委托查询、资金查询
        /// </summary>
        private async void RefreshQuery(int mode)
        {
            //先取得
            if (mode == 1)
            {
                // Capital info is awaited before the tabs refresh, and the tabs then refresh one
                // at a time in list order. Any mode other than 1 does nothing.
                await this.SecuUser.TradeData.QueryCapitalInfo();
                foreach (var v in QueryGroupPanel.Panels)
                {
                    await v.OnRefresh();
                }
            }
        }
        private void InitialDefault()
        {
            EntrustPanel = new AHStockTradePanelViewModel(); //委托面板。
            QueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel;

            var entrustPlugin = IoC.Get<IPlugin>("AHStockQueryEntrustViewModel") as IQueryPlugin;
            entrustPlugin.Title = "当日委托";
            entrustPlugin.ShowRefresh = false;
            entrustPlugin.QueryProp = "PTrade";
            entrustPlugin.Filter = (o) => ((o as EntrustQryResponse).EntrustProp == "PTrade");
            QueryGroupPanel.Panels.Add(entrustPlugin);

            var dealPlugin = IoC.Get<IPlugin>("AHStockQueryDealViewModel") as IQueryPlugin;
            dealPlugin.Title = "历史成交";
            dealPlugin.ShowRefresh = false;
            dealPlugin.QueryProp = "PTrade";
            dealPlugin.Filter = (o) => ((o as DealQryResponse).EntrustProp == "PTrade");
            QueryGroupPanel.Panels.Add(dealPlugin);
        }
        
        /// <summary>
        /// 交易条款过滤。
        /// </summary>
        private Dictionary<string, Predicate<object>> NewFilters()
        {
            // Keys must match the plugin names the setting menu looks up. Add throws on a
            // duplicate key, so each key appears once.
            Dictionary<string, Predicate<object>> filters = new Dictionary<string, Predicate<object>>();
            Predicate<object> filter1 = (o) => ((o as EntrustQryResponse).EntrustProp == "PTrade");
            filters.Add("QueryEntrustPlugin", filter1);

            Predicate<object> filter2 = (o) => ((o as DealQryResponse).EntrustProp == "PTrade");
            filters.Add("QueryDealPlugin", filter2);

            return filters;
        }
       
       
        private void OnRefreshFieldHandler(AHStockRefreshMessage msg)
        {
            // Only mode 1 leads to any work in RefreshQuery.
            RefreshQuery(msg.Mode);
        }
        #endregion
    }




}
