/*
 * Builds the panel layout for a cancel screen. InitialPanels first asks TradeHelper for a setting
 * menu plugin matched to the user's node type. If that plugin has settings, its entrust and query
 * group panels are reused; otherwise InitialDefaultPanels creates a query group with two query
 * panels.
 */
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
  [PartCreationPolicy(CreationPolicy.NonShared)]
  [Export("BondTradeCancelViewModel", typeof (IPlugin))]
  public class BondTradeCancelViewModel : TradePlugin
  {
    public BondTradeCancelViewModel() => this.UpdateGroup(198);

    protected override void InitialPanels()
    {
      SettingMenuPlugin settingMenuPlugin = TradeHelper.GetSettingMenuPlugin(StringTable.Get(17206), this.SecuUser.NodeType);
      if (!settingMenuPlugin.HasSetting)
      {
        this.InitialDefaultPanels();
      }
      else
      {
        this.EntrustPanel = settingMenuPlugin.EntrustPanel;
        this.QueryGroupPanel = settingMenuPlugin.QueryGroupPanel;
      }
    }

    private void InitialDefaultPanels()
    {
      // TradeMenuId must be set first because the first query panel copies it below. This default
      // path assigns no EntrustPanel.
      this.TradeMenuId = int.Parse(Constant.MENU_TRADE);
      this.QueryGroupPanel = (IQueryGroupPanel) IoC.Get<IPlugin>(StringTable.Get(15550));
      IQueryPlugin instance = (IQueryPlugin) IoC.Get<IPlugin>(StringTable.Get(17258));
      instance.Title = StringTable.Get(15804);
      instance.ShowRefresh = false;
      instance.TradeMenuId = this.TradeMenuId;
      this.QueryGroupPanel.Panels.Add(instance);
      IQueryPlugin queryPlugin = (IQueryPlugin) IoC.Get<IPlugin>(StringTable.Get(17314));
      queryPlugin.Title = StringTable.Get(16200);
      queryPlugin.ShowRefresh = false;
      // Only the second panel gets a QueryProp, and only the first panel receives the menu id.
      queryPlugin.QueryProp = StringTable.Get(17368);
      this.QueryGroupPanel.Panels.Add(queryPlugin);
    }
  }
}
