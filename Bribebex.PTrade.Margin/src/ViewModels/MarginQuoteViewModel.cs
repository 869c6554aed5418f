/*
 * Builds the margin quota trade page from an adjustment entry panel and a query group that holds
 * one quota query panel; both of these panels are resolved by export name from the IoC container.
 */
using System.ComponentModel.Composition;

using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Margin.ViewModels;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// 融资融券额度页面
    /// </summary>
    [Export("MarginQuoteViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MarginQuoteViewModel : TradePlugin
    {
        public MarginQuoteViewModel()
            : base()
        {
            this.UpdateGroup(207);
        }

        protected override void InitialPanels()
        {
            this.TradeMenuId = int.Parse(Bribebex.PBOXFAST.Infrastructure.Constant.MENU_TRADE);
            this.EntrustPanel = new MarginQuoteAdjustViewModel();
            this.QueryGroupPanel = (IQueryGroupPanel)IoC.Get<IPlugin>("QueryGroupPanelViewModel");
            // The query panel is titled before it is added, so the group shows it as "额度".
            var panel = (IQueryPlugin)IoC.Get<IPlugin>("MarginQuoteAdjustQryViewModel");
            panel.Title = "额度";
            this.QueryGroupPanel.Panels.Add(panel);
        }
    }
}
