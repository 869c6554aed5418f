/*
 * Trade plugin for bond click trading. It combines the quotation panel, a
 * BondClickEntrustPanelViewModel, and a query group with tabs for holdings, entrusts and deals.
 * All sub-panels are created in InitialPanels.
 */
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    [Export("BondClickEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BondClickEntrustViewModel: TradePlugin
    {
        public BondClickEntrustViewModel():base()
        {
            UpdateGroup(178);
        }


        protected override void InitialPanels()
        {

            QuotationPanel = IoC.Get<IPlugin>("QuotationPanelViewModel") as IQuotationPanel;
            InitialBondPanels();
        }

        private void InitialBondPanels()
        {

            // Set before the query panels are built so that the entrust and deal panels receive
            // this menu id.
            TradeMenuId = int.Parse(Constant.MENU_TRADE);
            EntrustPanel = new BondClickEntrustPanelViewModel();

            QueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel;

            //查询里面放的面板
            var holdingPanel = IoC.Get<IPlugin>("QueryStockPositionViewModel") as IQueryPlugin;
            holdingPanel.Title = "持仓";
            holdingPanel.ShowRefresh = false;

            // Tabs appear in the order they are added: holdings, entrusts, deals.
            QueryGroupPanel.Panels.Add(holdingPanel);

            var entrustPanel = IoC.Get<IPlugin>("QueryBondTradeEntrustViewModel") as IQueryPlugin;
            entrustPanel.Title = "委托";
            entrustPanel.ShowRefresh = false;
            entrustPanel.TradeMenuId = TradeMenuId;
            QueryGroupPanel.Panels.Add(entrustPanel);


            var tradePanel = IoC.Get<IPlugin>("QueryBondTradeDealViewModel") as IQueryPlugin;
            tradePanel.Title = "成交";
            tradePanel.ShowRefresh = false;
            tradePanel.TradeMenuId = TradeMenuId;
            QueryGroupPanel.Panels.Add(tradePanel);
        }
    }
}
