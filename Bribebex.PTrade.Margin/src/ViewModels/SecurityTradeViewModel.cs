/*
 * Sets up the panels of a margin securities trading plugin and routes its keyboard shortcuts.
 * InitialPanels always takes the stock quotation panel from the container. The entrust and query
 * panels come from a settings menu plugin when one has settings, and otherwise from a built-in set
 * of five query tabs. HandleShortcut then acts on whichever query tab is current, either
 * refreshing it, publishing the key or switching tabs. Other keys go to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Margin.ViewModels
{
  /// <summary>
  /// NonShared creation gives each import its own instance, so panels and the current tab are never
  /// shared between trade windows.
  /// </summary>
  [Export("SecurityTradeViewModel", typeof(IPlugin))]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  public class SecurityTradeViewModel : TradePlugin
  {
    public SecurityTradeViewModel()
    {
      this.UpdateGroup(150);
    }
    protected override void InitialPanels()
    {
      this.QuotationPanel = IoC.Get<IPlugin>("StockMarketViewModel") as IQuotationPanel;
      // The filter map is passed in so that panels built from settings filter their rows the same
      // way as the default tabs below.
      var  settingMenuPlugin = TradeHelper.GetSettingMenuPlugin("PTrade.Econtract", CreUser.NodeType, GetNodeTypeMapQueryPlugin());
      // Returning here keeps the built-in panels from being overwritten by a settings plugin that
      // has no settings.
      if (!settingMenuPlugin.HasSetting)
      {
        CreateSecurityTradeMenu();
        return;
      }
      EntrustPanel = settingMenuPlugin.EntrustPanel;
      QueryGroupPanel = settingMenuPlugin.QueryGroupPanel;
    }

    private void CreateSecurityTradeMenu()
    {
      // int.Parse throws a FormatException if the constant is not a plain integer.
      TradeMenuId = int.Parse(Constant.MENU_TRADE);
      this.EntrustPanel = new SecurityTradePanelViewModel();
      this.QueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel;
      var query = IoC.Get<IPlugin>("QueryMarginEntrustViewModel") as IQueryPlugin;
      query.Title = "$Query_Entrust";
      query.ShowRefresh = false;
      // Hides rows whose EntrustProp is "a". The cast expects every row to be a
      // MarginEntrustQryResponse.
      query.Filter = (o) => (o as MarginEntrustQryResponse).EntrustProp != "a";
      this.QueryGroupPanel.Panels.Add(query);
      query = IoC.Get<IPlugin>("QueryMarginDealViewModel") as IQueryPlugin;
      query.Title = "$Query_Deal";
      query.ShowRefresh = false;
      query.Filter = (o) => (o as MarginDealQryResponse).EntrustProp != "a";
      this.QueryGroupPanel.Panels.Add(query);
      query = IoC.Get<IPlugin>("QueryMarginPositionViewModel") as IQueryPlugin;
      query.Title = "$Query_Position";
      query.ShowRefresh = false;
      this.QueryGroupPanel.Panels.Add(query);
      // This is the only default tab that shows a refresh button and receives the trade menu id.
      query = IoC.Get<IPlugin>("QueryMarginEnSloSecuViewModel") as IQueryPlugin;
      query.Title = "$Query_Security";
      query.ShowRefresh = true;
      query.TradeMenuId = this.TradeMenuId;
      this.QueryGroupPanel.Panels.Add(query);
      query = IoC.Get<IPlugin>("QueryMarginCapitalViewModel") as IQueryPlugin;
      query.Title = "$Query_Capital";
      query.ShowRefresh = false;
      this.QueryGroupPanel.Panels.Add(query);
    }

    /// <summary>
    /// Maps a query plugin's registration name to a row filter. It holds the same two predicates
    /// that CreateSecurityTradeMenu sets on the entrust and deal tabs.
    /// </summary>
    private Dictionary<string, Predicate<object>> GetNodeTypeMapQueryPlugin()
    {
      var dict = new Dictionary<string, Predicate<object>>();
      Predicate<object> onlyMyEntrustFilter = (o) => (o as MarginEntrustQryResponse).EntrustProp != "a";
      dict.Add("QueryMarginEntrustViewModel", onlyMyEntrustFilter);

      Predicate<object> onlyMyDealFilter = (o) => (o as MarginDealQryResponse).EntrustProp != "a";
      dict.Add("QueryMarginDealViewModel", onlyMyDealFilter);

      return dict;
    }
    protected override async Task<bool> HandleShortcut(IShortcut shortcut)
    {
      var result = false;
      switch (shortcut.Key)
      {
        case "F1467":
          // When no tab is current, the null-conditional gives a null task, so nothing is awaited,
          // but the key still counts as handled.
          var refreshTask = this.QueryGroupPanel.Current?.OnRefresh();
          if (refreshTask != null)
            await refreshTask;
          result = true;
          break;
        case "F15050":  // 持仓帮助
          // Unlike the entrust keys below, this case publishes the whole shortcut rather than only
          // its key.
          if (this.QueryGroupPanel.Current is IQueryPositionPlugin)
          {
            this.ShortcutPublish(shortcut);
            result = true;
          }
          break;
        case "F15279":  // 撤单
          // If the current tab is not an entrust query, result stays false and the key is not
          // passed on to the base class.
          if (this.QueryGroupPanel.Current is IQueryEntrustPlugin)
          {
            this.ShortcutPublish(shortcut.Key);
            result = true;
          }
          break;
        case "F15031":  // 买入
          if (this.QueryGroupPanel.Current is IQueryEntrustPlugin)
          {
            this.ShortcutPublish(shortcut.Key);
            result = true;
          }
          break;
        case "F15038":  // 卖出
          if (this.QueryGroupPanel.Current is IQueryEntrustPlugin)
          {
            this.ShortcutPublish(shortcut.Key);
            result = true;
          }
          break;
        case "F282":  // 撤单
          if (this.QueryGroupPanel.Current is IQueryEntrustPlugin)
          {
            this.ShortcutPublish(shortcut.Key);
            result = true;
          }
          break;
        case "F1540":
          if (this.QueryGroupPanel.Current is IQueryEntrustPlugin)
          {
            this.ShortcutPublish(shortcut.Key);
            result = true;
          }
          break;
        case "F1936":
          if (this.QueryGroupPanel.Current is IQueryEntrustPlugin)
          {
            this.ShortcutPublish(shortcut.Key);
            result = true;
          }
          break;
        case "F15205":  // 行情页面
          this.ShortcutPublish(shortcut);
          result = true;
          break;
        case "F205":  // 交易页面
          // Select switches the current tab to the first panel implementing the given interface.
          this.QueryGroupPanel.Select<IQueryEntrustPlugin>();
          result = true;
          break;
        case "F282z":  // 历史成交
          this.QueryGroupPanel.Select<IQueryDealPlugin>();
          result = true;
          break;
        case "F67xz":
          this.QueryGroupPanel.Select<IQueryPositionPlugin>();
          result = true;
          break;
        case "F13982":
          this.QueryGroupPanel.Select<IQueryCapitalPlugin>();
          result = true;
          break;
        default:
          // Only keys with no case of their own reach the base handler.
          result = await base.HandleShortcut(shortcut);
          break;
      }
      return result;
    }
  }
}
