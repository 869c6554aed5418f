/*
 * Sets up a MEF-exported trading plugin for a bond entrust screen. The constructor checks the
 * purchased license list and, only when the required function is present, places the plugin in the
 * securities tab group. InitialPanels takes the quotation panel from the IoC container, then
 * builds the entrust panel and a query group that holds three query panels: orders, trades and
 * available quantity.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using Bribebex.PBOXFAST;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.Core;
using Localization = System.String;
namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// NonShared tells MEF to create a new instance for each import instead of reusing one.
    /// </summary>
    [Export("BondConsultEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BondConsultEntrustViewModel : TradePlugin
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BondConsultEntrustViewModel()
        {
            try
            {
                // If the license lookup throws, the catch shows a different error. In both failure
                // paths the constructor returns before UpdateGroup, so the instance never joins a
                // group.
                if (!Bribebex.PTrade.Stock.License.BuyedLicenses(true).Contains(FunNanos.Ptrade_Stock_ConsultTrade))
                {
                    Bribebex.WPF.Core.MessageBox.Show("没有权限打开投资者可参与沽空机制债券回购委托功能！");
                    return;
                }
            }
            catch
            {
                Bribebex.WPF.Core.MessageBox.Show("STOCK-011:初始化授权信息失败，请稍后重试。。。");
                return;
            }
            UpdateGroup((int)Bribebex.PBOXFAST.Infrastructure.TabId.证券);

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitialPanels()
        {
            this.QuotationPanel = IoC.Get<Bribebex.PBOXFAST.Infrastructure.IPlugin>(PluginIds.QuotePanel) as IQuotationPanel;
            this.InitEntrustPanel();
        }
 
        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitEntrustPanel()
        {
            // TradeMenuId is set here before the trade and available-quantity panels copy it.
            // int.Parse throws if the constant is not numeric.
            TradeMenuId = int.Parse(Constant.MENU_TRADE);
            this.EntrustPanel = new BondConsultEntrustPanelViewModel();

            this.QueryGroupPanel = IoC.Get<Bribebex.PBOXFAST.Infrastructure.IPlugin>(PluginIds.TradeBusinessQueryGroupPanel) as IQueryGroupPanel;
            // Unlike the other two panels, the order panel gets QueryProp rather than TradeMenuId.
            // Each `as` cast yields null if the container returns a plugin of another type, and
            // the property sets that follow would then throw.
            var order = IoC.Get<Bribebex.PBOXFAST.Infrastructure.IPlugin>(PluginIds.OrderQueryPanel) as IQueryPlugin;
            order.Title = "委托查询";
            order.ShowRefresh = false;
            order.QueryProp = "Delegate";
            this.QueryGroupPanel.Panels.Add(order);
            var tradeQuery = IoC.Get<Bribebex.PBOXFAST.Infrastructure.IPlugin>(PluginIds.TradeQueryPanel) as IQueryPlugin;
            tradeQuery.Title = "成交查询";
            tradeQuery.ShowRefresh = false;
            tradeQuery.TradeMenuId = TradeMenuId;
            this.QueryGroupPanel.Panels.Add(tradeQuery);
            var delegateQuery = IoC.Get<Bribebex.PBOXFAST.Infrastructure.IPlugin>(PluginIds.DelegateQueryPanel) as IQueryPlugin;
            delegateQuery.Title = "可委数量查询";
            delegateQuery.ShowRefresh = false;
            delegateQuery.TradeMenuId = TradeMenuId;
            this.QueryGroupPanel.Panels.Add(delegateQuery);
        }
    }
}
