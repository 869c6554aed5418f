/*
 * Exported as a non-shared plugin, this view model sets its Id and group when it is built. When
 * asked for its panels, it uses the entrust and query-group panels from a bond-bid menu setting if
 * one exists. Otherwise it builds a default layout: a BondBidEntrustPanelViewModel and a query
 * group panel resolved from IoC. That group panel is filled with three query plugins in a fixed
 * order, each with refresh hidden.
 */
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    [Export("BondBidEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BondBidEntrustViewModel : TradePlugin
    {
        public BondBidEntrustViewModel()
        {
            Id = Constant.BOND_BID_ENTRUST_ID;
            UpdateGroup(188);
        }

        protected override void InitialPanels()
        {
            var settingMenuPlugin = TradeHelper.GetSettingMenuPlugin(Constant.MENU_BOND_BID, SecuUser.NodeType, null);

            // The setting's panels are used as they are, and TradeMenuId is assigned only on the
            // default path.
            if (!settingMenuPlugin.HasSetting)
            {
                this.InitialDefaultPanel();
            }
            else
            {
                EntrustPanel = settingMenuPlugin.EntrustPanel;
                QueryGroupPanel = settingMenuPlugin.QueryGroupPanel;
            }
        }

        private void InitialDefaultPanel()
        {
            // TradeMenuId must be set before the second and third plugins copy it, because the
            // first plugin never receives it. int.Parse throws if the constant is not numeric.
            TradeMenuId = int.Parse(Constant.MENU_TRADE);
            EntrustPanel = new BondBidEntrustPanelViewModel();
            this.QueryGroupPanel = IoC.Get<IPlugin>(Constant.BOND_BID_ID_QUERY_GROUP_PANEL) as IQueryGroupPanel;

            // If the resolved plugin is not an IQueryPlugin, the `as` cast gives null and the next
            // property assignment throws. Panels are added in this order.
            var plugin1 = IoC.Get<IPlugin>("QueryBondTradeEntrustViewModel") as IQueryPlugin;
            plugin1.Title = "自己报价";
            plugin1.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(plugin1);

            var plugin2 = IoC.Get<IPlugin>("QueryBondBidBookViewModel") as IQueryPlugin;
            plugin2.Title = "机构报价";
            plugin2.ShowRefresh = false;
            plugin2.TradeMenuId = TradeMenuId;
            QueryGroupPanel.Panels.Add(plugin2);

            var plugin3 = IoC.Get<IPlugin>(Constant.BOND_BID_ID_WITHDRAW) as IQueryPlugin;
            plugin3.Title = "价差预警";
            plugin3.ShowRefresh = false;
            plugin3.TradeMenuId = TradeMenuId;
            QueryGroupPanel.Panels.Add(plugin3);
        }
    }
}
