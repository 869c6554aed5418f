/*
 * Builds the collateral transfer screen as a MEF-exported trade plugin. It follows the trade
 * screen's pattern but uses group 170, a transfer entrust panel and no shortcut handling of its
 * own. InitialPanels uses the configured setting when GetSettingMenuPlugin reports one; otherwise
 * ReSetPanels adds three query tabs: entrust, contract and debit.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.Margin.ViewModels
{
    [Export("CollateralTranserViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CollateralTranserViewModel : TradePlugin
    {
        public CollateralTranserViewModel()
        {
            this.UpdateGroup(170);
        }

        protected override void InitialPanels()
        {
            this.QuotationPanel = (IQuotationPanel)IoC.Get<IPlugin>("StockMarketViewModel");

            // When HasSetting is true, the configured panels are used as they are and this class
            // does not assign TradeMenuId.
            var cfgPlugin = TradeHelper.GetSettingMenuPlugin("CollateralTranserViewModel", this.CreUser.NodeType, ExtendPanelPredicates());
            if (!cfgPlugin.HasSetting)
            {
                ReSetPanels();
            }
            else
            {
                this.EntrustPanel = cfgPlugin.EntrustPanel;
                this.QueryGroupPanel = cfgPlugin.QueryGroupPanel;
            }
        }


        private void ReSetPanels()
        {
            // This is set first because the contract and debit tabs below both copy it.
            TradeMenuId = int.Parse(Constant.MENU_TRADE);
            this.EntrustPanel = new CollateraTranserPanelViewModel();

            this.QueryGroupPanel = (IQueryGroupPanel)IoC.Get<IPlugin>("QueryGroupPanel");

            IQueryPlugin queryPanelEntrust = (IQueryPlugin)IoC.Get<IPlugin>("QueryMarginEntrustViewModel");
            queryPanelEntrust.Title = "信用委托";
            queryPanelEntrust.ShowRefresh = false;
            // As on the trade screen, rows with EntrustProp "F" are hidden from the entrust tab.
            queryPanelEntrust.Filter = o => (o as MarginEntrustQryResponse).EntrustProp != "F";
            this.QueryGroupPanel.Panels.Add(queryPanelEntrust);

            // The credit contracts tab is the margin contract query panel, with this screen's menu id.
            IQueryPlugin queryPanelCompact = (IQueryPlugin)IoC.Get<IPlugin>("QueryMarginCompactViewModel");
            queryPanelCompact.Title = "信用合约";
            queryPanelCompact.ShowRefresh = false;
            queryPanelCompact.TradeMenuId = this.TradeMenuId;
            this.QueryGroupPanel.Panels.Add(queryPanelCompact);

            // The debit tab comes from the contract view model export, while the earlier tab uses
            // the compact export. Both receive the menu id but no filter.
            IQueryPlugin queryPanelDebit = (IQueryPlugin)IoC.Get<IPlugin>("QueryMarginContractViewModel");
            queryPanelDebit.Title = "信用负债";
            queryPanelDebit.ShowRefresh = false;
            queryPanelDebit.TradeMenuId = this.TradeMenuId;
            this.QueryGroupPanel.Panels.Add(queryPanelDebit);
        }

        /// <summary>
        /// Only the entrust panel gets a predicate here, matching the single filter set in
        /// ReSetPanels.
        /// </summary>
        private Dictionary<string, System.Predicate<object>> ExtendPanelPredicates()
        {
            var predicates = new Dictionary<string, System.Predicate<object>>();
            System.Predicate<object> deaEntrust = o => (o as MarginEntrustQryResponse).EntrustProp != "F";
            predicates.Add("QueryMarginEntrustViewModel", deaEntrust);
            return predicates;
        }
    }
}
