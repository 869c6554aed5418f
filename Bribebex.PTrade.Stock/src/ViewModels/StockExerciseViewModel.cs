/*
 * Builds the stock exercise-contract trading screen from a quotation panel, an entrust panel and a
 * query group whose entrust and deal lists keep only rows with EntrustProp "LM". InitialPanels
 * either takes a configured layout from TradeHelper.GetSettingMenuPlugin, which is handed the same
 * "LM" filters from GetCustomModules, or assembles the default panels itself. HandleShortcut
 * routes keys against whichever query panel is current: refresh awaits it, focus keys switch the
 * query group's tab, and publish-type keys go out through ShortcutPublish. Any key not listed
 * falls through to the base TradePlugin handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 股票行权合约交易
    /// </summary>
    [Export("StockExerciseViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StockExerciseViewModel : TradePlugin
    {
        public StockExerciseViewModel()
            : base()
        {
            this.UpdateGroup(194);
        }

        protected override void InitialPanels()
        {
            this.QuotationPanel = IoC.Get<IPlugin>("QuotationPanelViewModel") as IQuotationPanel;
            // The filters from GetCustomModules are keyed by plugin name; when the result reports
            // HasSetting, its entrust and query panels replace the default ones built in the
            // branch below.
            var setting = TradeHelper.GetSettingMenuPlugin(Constant.MENU_EXERCISE, this.SecuUser.NodeType, GetCustomModules());
            if (!setting.HasSetting)
            {
                // int.Parse throws FormatException if MENU_TRADE is not numeric; the parsed id is
                // also handed to the entrust query panel below.
                this.TradeMenuId = int.Parse(Constant.MENU_TRADE);
                this.EntrustPanel = new StockExercisePanelViewModel();
                this.QueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel;
                var queryALL = IoC.Get<IPlugin>("QueryStockEntrustViewModel") as IQueryPlugin;
                queryALL.Title = "行权合约";
                queryALL.ShowRefresh = false;
                // Only rows whose EntrustProp equals "LM" are shown; a row of any other type makes
                // the as-cast null, so the lambda throws NullReferenceException.
                queryALL.Filter = o => (o as EntrustQryResponse).EntrustProp == "LM";
                queryALL.TradeMenuId = this.TradeMenuId;
                this.QueryGroupPanel.Panels.Add(queryALL);
                var queryDeal = IoC.Get<IPlugin>("QueryStockDealViewModel") as IQueryPlugin;
                queryDeal.Title = "行权成交";
                queryDeal.ShowRefresh = false;
                queryDeal.Filter = o => (o as DealQryResponse).EntrustProp == "LM";
                this.QueryGroupPanel.Panels.Add(queryDeal);
            }
            else
            {
                this.EntrustPanel = setting.EntrustPanel;
                this.QueryGroupPanel = setting.QueryGroupPanel;
            }
        }

        /// <summary>
        /// Each predicate applies the same "LM" rule as the default query panels, so a configured
        /// layout shows the same rows.
        /// </summary>
        private Dictionary<string, Predicate<object>> GetCustomModules()
        {
            Dictionary<string, Predicate<object>> plugins = new Dictionary<string, Predicate<object>>();
            Predicate<object> query = o => (o as EntrustQryResponse).EntrustProp == "LM";
            plugins.Add("StockQueryEntrustViewModel", query);
            Predicate<object> queryDeal = o => (o as DealQryResponse).EntrustProp == "LM";
            plugins.Add("StockQueryDealViewModel", queryDeal);
            return plugins;
        }

        protected async override Task<bool> HandleShortcut(IShortcut shortcut)
        {
            bool handled = false;
            switch (shortcut.Key)
            {
                case Constant.SHORTCUT_REFRESH:
                    // A null Current or a null task from OnRefresh skips the await, but the
                    // shortcut is still reported as handled.
                    var refreshTask = this.QueryGroupPanel.Current?.OnRefresh();
                    if (refreshTask != null)
                        await refreshTask;
                    handled = true;
                    break;
                case Constant.SHORTCUT_WITHDRAW_ALL:
                case Constant.SHORTCUT_WITHDRAW_CHECKED:
                case Constant.SHORTCUT_WITHDRAW_CODE:
                case Constant.SHORTCUT_WITHDRAW_BUY:
                case Constant.SHORTCUT_WITHDRAW_SELL:
                case Constant.SHORTCUT_WITHDRAW_LAST:
                case Constant.SHORTCUT_CHECKED_ENTRUST:
                    // Cancel shortcuts are only consumed while an entrust list is showing;
                    // otherwise they fall out with handled false and are not passed to the base
                    // handler.
                    if (this.QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        this.ShortcutPublish(shortcut);
                        handled = true;
                    }
                    break;
                case ShKeys.EXPORT:
                    this.ShortcutPublish(shortcut);
                    handled = true;
                    break;
                case Constant.SHORTCUT_FOCUS_ENTRUST_GRID:
                    // The focus shortcuts count as handled whether or not the group holds a panel
                    // of the requested type.
                    this.QueryGroupPanel.Select<IQueryEntrustPlugin>();
                    handled = true;
                    break;
                case Constant.SHORTCUT_FOCUS_DEAL_GRID:
                    this.QueryGroupPanel.Select<IQueryDealPlugin>();
                    handled = true;
                    break;
                case Constant.SHORTCUT_POSITION_TO_SELL:
                    // Like the cancel keys, position-to-sell is consumed only while a position
                    // list is current; otherwise it returns false without reaching the base
                    // handler.
                    if (this.QueryGroupPanel.Current is IQueryPositionPlugin)
                    {
                        this.ShortcutPublish(shortcut);
                        handled = true;
                    }
                    break;
                case Constant.SHORTCUT_FOCUS_POSITION_GRID:
                    this.QueryGroupPanel.Select<IQueryPositionPlugin>();
                    handled = true;
                    break;
                case Constant.SHORTCUT_FOCUS_CAPITAL_GRID:
                    this.QueryGroupPanel.Select<IQueryCapitalPlugin>();
                    handled = true;
                    break;
                default:
                    {
                        handled = await base.HandleShortcut(shortcut);
                        break;
                    }
            }
            return handled;
        }
    }
}
