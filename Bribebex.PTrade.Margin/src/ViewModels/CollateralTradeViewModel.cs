/*
 * Builds the collateral trading screen as a MEF-exported trade plugin and maps keyboard shortcuts
 * onto its query tabs. The constructor calls UpdateGroup with 148. InitialPanels takes the stock
 * quotation panel from the container. It then either adopts the entrust and query panels from the
 * menu setting returned by TradeHelper.GetSettingMenuPlugin, or, when that setting has none,
 * builds four default query tabs in ReSetPanels. ExtendPanelPredicates hands that lookup the same
 * row filters that ReSetPanels attaches itself. HandleShortcut reads QueryGroupPanel, so it relies
 * on InitialPanels having filled it.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// NonShared makes MEF build a fresh instance for each import of this contract name, so each
    /// screen holds its own panels.
    /// </summary>
    [Export("CollateralTradeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CollateralTradeViewModel : TradePlugin
    {
        public CollateralTradeViewModel()
        {
            this.UpdateGroup(148);
        }

        protected override void InitialPanels()
        {
            // The quotation panel is resolved the same way on both paths, before the setting
            // lookup.
            this.QuotationPanel = (IQuotationPanel)IoC.Get<IPlugin>("StockMarketViewModel");

            // The current user's node type and the filter map go to the lookup. When HasSetting is
            // true, the configured EntrustPanel and QueryGroupPanel are used as they are and
            // ReSetPanels never runs, so this class does not assign TradeMenuId on that path.
            var cfgPlugin = TradeHelper.GetSettingMenuPlugin("CollateralTradeViewModel", this.CreUser.NodeType, ExtendPanelPredicates());
            if (!cfgPlugin.HasSetting)
            {
                this.ReSetPanels();
            }
            else
            {
                this.EntrustPanel = cfgPlugin.EntrustPanel;
                this.QueryGroupPanel = cfgPlugin.QueryGroupPanel;
            }
        }

        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            // Each case either returns true (handled), returns false (not handled) or breaks to
            // the base handler. The cases that return false skip the base handler entirely.
            switch (shortcut.Key)
            {
                case "F5":
                    // With no current tab, nothing is refreshed.
                    if (QueryGroupPanel.Current != null)
                        await QueryGroupPanel.Current.OnRefresh();
                    return true;
                // '2b' is forwarded only while the position tab is current, and the whole shortcut
                // object is published rather than just its key.
                case "2b":
                    if (QueryGroupPanel.Current is IQueryPositionPlugin)
                    {
                        ShortcutPublish(shortcut);
                        return true;
                    }
                    return false;
                // These keys, like stkname and pbu below, are published by key only while the
                // entrust tab is current. With any other tab, or none, the method returns false.
                case "exchangeid":
                case "secuid":
                case "stksortid":
                case "bs":
                    if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut.Key);
                        return true;
                    }
                    return false;
                case "stkname":
                    if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut.Key);
                        return true;
                    }
                    return false;
                case "pbu":
                    if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut.Key);
                        return true;
                    }
                    return false;
                // reqsno is published whichever tab is current.
                case "reqsno":
                    ShortcutPublish(shortcut);
                    return true;
                #region 快捷键切换查询页
                // Each ctrl combination asks the query group to select the tab of the given query
                // interface type, so the tab order does not matter.
                case "ctrl+e":
                    QueryGroupPanel.Select<IQueryEntrustPlugin>();
                    return true;
                case "ctrl+c":
                    QueryGroupPanel.Select<IQueryDealPlugin>();
                    return true;
                case "ctrl+d":
                    QueryGroupPanel.Select<IQueryPositionPlugin>();
                    return true;
                case "ctrl+y":
                    QueryGroupPanel.Select<IQueryCapitalPlugin>();
                    return true;
                #endregion 快捷键切换查询页
                default:
                    break;
            }
            // Only keys not listed above reach the base handler.
            return await base.HandleShortcut(shortcut);
        }

        private void ReSetPanels()
        {
            // int.Parse throws if the constant is not a whole number. TradeMenuId must be set
            // before the capital tab copies it below.
            TradeMenuId = int.Parse(Constant.MENU_TRADE);
            this.EntrustPanel = new CollateraTradePanelViewModel();

            // Tabs are added in the order entrust, deal, position, capital.
            this.QueryGroupPanel = (IQueryGroupPanel)IoC.Get<IPlugin>("QueryGroupPanel");

            IQueryPlugin queryPanelEntrust = (IQueryPlugin)IoC.Get<IPlugin>("QueryMarginEntrustViewModel");
            queryPanelEntrust.Title = "信用委托";
            queryPanelEntrust.ShowRefresh = false;
            // Entrust rows whose EntrustProp equals "F" are hidden. For example, a row with "F" is
            // dropped, while a row with any other value, including null, is kept.
            queryPanelEntrust.Filter = o => (o as MarginEntrustQryResponse).EntrustProp != "F";
            this.QueryGroupPanel.Panels.Add(queryPanelEntrust);

            IQueryPlugin queryPanelDealEntrust = (IQueryPlugin)IoC.Get<IPlugin>("QueryMarginDealViewModel");
            queryPanelDealEntrust.Title = "信用成交";
            queryPanelDealEntrust.ShowRefresh = false;
            queryPanelDealEntrust.Filter = o => (o as MarginDealQryResponse).EntrustProp != "F";
            this.QueryGroupPanel.Panels.Add(queryPanelDealEntrust);

            IQueryPlugin queryPanelPosition = (IQueryPlugin)IoC.Get<IPlugin>("QueryMarginPositionViewModel");
            queryPanelPosition.Title = "信用持仓";
            queryPanelPosition.ShowRefresh = false;
            this.QueryGroupPanel.Panels.Add(queryPanelPosition);

            IQueryPlugin queryPanelCapital = (IQueryPlugin)IoC.Get<IPlugin>("QueryMarginCapitalViewModel");
            queryPanelCapital.Title = "资金流水";
            // Only the capital flow tab shows a refresh button and receives the screen's menu id.
            queryPanelCapital.ShowRefresh = true;
            queryPanelCapital.TradeMenuId = this.TradeMenuId;
            this.QueryGroupPanel.Panels.Add(queryPanelCapital);
        }

        /// <summary>
        /// The map is keyed by the export names resolved in ReSetPanels and carries the same
        /// EntrustProp filters for the entrust and deal panels, while position and capital get
        /// none. Dictionary.Add throws on a repeated key, so each name appears once.
        /// </summary>
        private Dictionary<string, System.Predicate<object>> ExtendPanelPredicates()
        {
            var predicates = new Dictionary<string, System.Predicate<object>>();
            System.Predicate<object> deaEntrust = o => (o as MarginEntrustQryResponse).EntrustProp != "F";
            predicates.Add("QueryMarginEntrustViewModel", deaEntrust);
            System.Predicate<object> deaDeal = o => (o as MarginDealQryResponse).EntrustProp != "F";
            predicates.Add("QueryMarginDealViewModel", deaDeal);
            return predicates;
        }
    }
}
