/*
 * Sets up a trading screen from an entrust panel and a query group holding four query panels, each
 * resolved from the IoC container by a string-table key. InitialPanels builds the layout.
 * OnStockRefresh reloads capital data and then refreshes each query panel in turn.
 */
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
  /// <summary>
  /// NonShared makes the container create a fresh instance for every import, so panel state is
  /// never shared between screens.
  /// </summary>
  [PartCreationPolicy(CreationPolicy.NonShared)]
  [Export("BondRepoSZEntrustViewModel", typeof (IPlugin))]
  public class BondRepoSZEntrustViewModel : TradePlugin
  {
    public BondRepoSZEntrustViewModel() => this.UpdateGroup(183);

    protected override void InitialPanels()
    {
      this.TradeMenuId = int.Parse(Constant.MENU_TRADE);
      this.EntrustPanel = new BondRepoSZEntrustPanelViewModel();
      this.QueryGroupPanel = (IQueryGroupPanel) IoC.Get<IPlugin>(StringTable.Get(15550));
      // Each of the four query panels goes through the same steps: resolve it, set its title, hide
      // its own refresh button, then add it. The panels appear in the order they are added.
      IQueryPlugin queryPlugin1 = (IQueryPlugin) IoC.Get<IPlugin>(StringTable.Get(16850));
      queryPlugin1.Title = StringTable.Get(15738);
      queryPlugin1.ShowRefresh = false;
      this.QueryGroupPanel.Panels.Add(queryPlugin1);
      IQueryPlugin queryPlugin2 = (IQueryPlugin) IoC.Get<IPlugin>(StringTable.Get(16916));
      queryPlugin2.Title = StringTable.Get(16984);
      queryPlugin2.ShowRefresh = false;
      this.QueryGroupPanel.Panels.Add(queryPlugin2);
      IQueryPlugin queryPlugin3 = (IQueryPlugin) IoC.Get<IPlugin>(StringTable.Get(16992));
      queryPlugin3.Title = StringTable.Get(17062);
      queryPlugin3.ShowRefresh = false;
      this.QueryGroupPanel.Panels.Add(queryPlugin3);
      IQueryPlugin queryPlugin4 = (IQueryPlugin) IoC.Get<IPlugin>(StringTable.Get(17074));
      queryPlugin4.Title = StringTable.Get(17144);
      queryPlugin4.ShowRefresh = false;
      this.QueryGroupPanel.Panels.Add(queryPlugin4);
    }

    private async void OnStockRefresh(AHStockRefreshMessage e)
    {
      BondRepoSZEntrustViewModel entrustViewModel = this;
      // Capital info is awaited before any panel refreshes, and the panels then refresh one at a
      // time in collection order.
      await entrustViewModel.SecuUser.TradeData.QueryCapitalInfo();
      foreach (IQueryPlugin panel in entrustViewModel.QueryGroupPanel.Panels)
        await panel.OnRefresh();
    }
  }
}
