/*
 * Sets up the bond inquiry trade screen. The constructor picks the bond inquiry query group.
 * InitialPanels creates the entrust panel and fills the query group panel with three tabs in
 * order: an offer panel taken from the container, then buy and sell progress lists.
 */
using System.ComponentModel.Composition;

using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 债券询价
    /// </summary>
    [Export("BondInquiryEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BondInquiryEntrustViewModel : TradePlugin
    {
        public BondInquiryEntrustViewModel()
        {
            UpdateGroup((int)EntrustKind.QueryBondInquiry);
        }

        protected override void InitialPanels()
        {
            TradeMenuId = int.Parse(Constant.MENU_TRADE);
            EntrustPanel = new BondInquiryEntrustPanelViewModel();
            QueryGroupPanel = IoC.Get<IPlugin>(PreFixPluginName.BondEntrust) as IQueryGroupPanel;
            // Only the two progress lists created here get this screen's menu id; the first tab is
            // the container's instance and keeps its own.
            var plugin = IoC.Get<IPlugin>(PreFixPluginName.BondOffer) as IQueryPlugin;
            plugin.Title = "最优价格行情";   
            plugin.ShowRefresh = false;    
            QueryGroupPanel.Panels.Add(plugin);
            plugin = new BondQueryBidOfferOptimalListViewModel();
            plugin.Title = "买入进度";   
            plugin.ShowRefresh = false;    
            plugin.TradeMenuId = TradeMenuId;
            QueryGroupPanel.Panels.Add(plugin);
            plugin = new BondQuerySellOfferOptimalListViewModel();
            plugin.Title = "卖出进度";   
            plugin.ShowRefresh = false;    
            plugin.TradeMenuId = TradeMenuId;
            QueryGroupPanel.Panels.Add(plugin);
        }
    }
}
