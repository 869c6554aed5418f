/*
 * Sets up a margin-trading plugin screen with a quotation panel, an entrust panel and a tabbed
 * query group, and maps keyboard shortcuts onto those tabs. InitialPanels always resolves the
 * quotation panel from the IoC container. It then asks TradeHelper for a settings plugin, passing
 * the module name, the user's node type and the row filters from GetComparisonFilter. If no saved
 * setting exists, InitialDefaultPanels builds a fixed set of five query tabs; otherwise the
 * entrust and query panels are taken from the settings plugin. HandleShortcut reads
 * QueryGroupPanel, so it relies on the panels having been set up first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// 员额交易视图模型
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared), Export("FinanceTradeViewModel", typeof(IPlugin))]
    public class FinanceTradeViewModel : TradePlugin
    {
        /// <summary>
        /// 员额交易
        /// </summary>
        public FinanceTradeViewModel()
        {
            this.UpdateGroup(149);
        }

        /// <summary>
        /// 初始化面板
        /// </summary>
        protected override void InitialPanels()
        {
            this.QuotationPanel = (IQuotationPanel)IoC.Get<IPlugin>("StockMarketViewModel");

            var setPlugin = TradeHelper.GetSettingMenuPlugin("Bribebex.PTrade.Margin", CreUser.NodeType, GetComparisonFilter());

            // TradeMenuId is assigned only on the default path; when a saved setting is used it is
            // not set here.
            if (!setPlugin.HasSetting)
            {
                InitialDefaultPanels();
            }
            else
            {
                EntrustPanel = setPlugin.EntrustPanel;
                QueryGroupPanel = setPlugin.QueryGroupPanel;
            }
        }

        /// <summary>
        /// 处理快捷键事件
        /// </summary>
        /// <param name="shortcut">组合键对象</param>
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            // Stays false for a matched key whose tab condition fails; such keys are reported as
            // unhandled and are not passed on to the base handler.
            var isHandle = false;
            switch (shortcut.Key)
            {
                case "Enter":
                    // Refreshes whichever tab is selected; Enter counts as handled even when no
                    // tab is selected.
                    var current = QueryGroupPanel.Current;
                    if (current != null)
                    {
                        await current.OnRefresh();
                    }
                    isHandle = true;
                    break;
                case "Delete":
                    // Delete is published with the whole shortcut object, and only while the
                    // position tab is active.
                    if (QueryGroupPanel.Current is IQueryPositionPlugin)
                    {
                        ShortcutPublish(shortcut);
                        isHandle = true;
                    }
                    break;
                case "C":
                    // C, W, E, R, ShortcutKey5 and ShortcutKey6 follow the same rule: they are
                    // published as the key string, and only while an entrust query tab is active.
                    if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut.Key);
                        isHandle = true;
                    }
                    break;
                case "W":
                    if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut.Key);
                        isHandle = true;
                    }
                    break;
                case "E":
                    if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut.Key);
                        isHandle = true;
                    }
                    break;
                case "R":
                    if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut.Key);
                        isHandle = true;
                    }
                    break;
                case "ShortcutKey5":
                    if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut.Key);
                        isHandle = true;
                    }
                    break;
                case "ShortcutKey6":
                    if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut.Key);
                        isHandle = true;
                    }
                    break;
                case "F5":
                    // F5 is published whatever tab is selected.
                    ShortcutPublish(shortcut);
                    isHandle = true;
                    break;
                case "F1":
                    // F1 to F4 switch tabs by plugin interface: entrust, deal, position and
                    // capital.
                    QueryGroupPanel.Select<IQueryEntrustPlugin>();
                    isHandle = true;
                    break;
                case "F2":
                    QueryGroupPanel.Select<IQueryDealPlugin>();
                    isHandle = true;
                    break;
                case "F3":
                    QueryGroupPanel.Select<IQueryPositionPlugin>();
                    isHandle = true;
                    break;
                case "F4":
                    QueryGroupPanel.Select<IQueryCapitalPlugin>();
                    isHandle = true;
                    break;
                default:
                    // Any key not listed above falls through to TradePlugin's handling, which
                    // decides the result.
                    isHandle = await base.HandleShortcut(shortcut);
                    break;
            }

            return isHandle;
        }

        /// <summary>
        /// 初始默认面板
        /// </summary>
        private void InitialDefaultPanels()
        {
            // int.Parse throws FormatException if the constant is not a whole number; the parsed
            // id is handed to the capital tab below.
            TradeMenuId = int.Parse(Constant.MENU_TRADE);  //交易菜单ID

            EntrustPanel = new FinanceTradePanelViewModel();

            QueryGroupPanel = (IQueryGroupPanel)IoC.Get<IPlugin>("QueryGroupPanelViewModel");

            var entrust = (IQueryPlugin)IoC.Get<IPlugin>("QueryMarginEntrustViewModel");

            entrust.Title = "委托";
            entrust.ShowRefresh = false;
            // Items reaching this filter are assumed to be MarginEntrustQryResponse; rows whose
            // EntrustProp is "XD" are hidden from the tab.
            entrust.Filter = o => (o as MarginEntrustQryResponse).EntrustProp != "XD";
            QueryGroupPanel.Panels.Add(entrust);


            var deal = (IQueryPlugin)IoC.Get<IPlugin>("QueryMarginDealViewModel");

            deal.Title = "成交";
            deal.ShowRefresh = false;
            // Applies the same "XD" exclusion to deal rows, which are assumed to be
            // MarginDealQryResponse.
            deal.Filter = o => (o as MarginDealQryResponse).EntrustProp != "XD";
            QueryGroupPanel.Panels.Add(deal);

            var position = (IQueryPlugin)IoC.Get<IPlugin>("QueryMarginPositionViewModel");
            position.Title = "持仓";
            position.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(position);

            var capital = (IQueryPlugin)IoC.Get<IPlugin>("QueryMarginCapitalViewModel");
            capital.Title = "资金";
            capital.ShowRefresh = false;
            // Hands the menu id parsed above to the capital tab.
            capital.TradeMenuId = TradeMenuId;
            QueryGroupPanel.Panels.Add(capital);


            // Resolves the entrust export a second time for a separate cancel tab. This tab shows
            // its refresh button, and no filter is assigned to it here.
            var cancel = (IQueryPlugin)IoC.Get<IPlugin>("QueryMarginEntrustViewModel");
            cancel.Title = "撤单";
            cancel.ShowRefresh = true;
            QueryGroupPanel.Panels.Add(cancel);
        }

        /// <summary>
        /// Builds a new dictionary on each call, keyed by the same export names used for the
        /// default entrust and deal tabs. The predicates repeat the "XD" exclusion used there.
        /// Because Dictionary.Add throws on a repeated key, each name can be added only once.
        /// </summary>
        private Dictionary<string, Predicate<object>> GetComparisonFilter()
        {
            var filters = new Dictionary<string, Predicate<object>>();
            filters.Add("QueryMarginEntrustViewModel", (o) =>
            {
                var item = o as MarginEntrustQryResponse;
                return item.EntrustProp != "XD";
            });
            filters.Add("QueryMarginDealViewModel", (o) =>
            {
                var item = o as MarginDealQryResponse;
                return item.EntrustProp != "XD";
            });
            return filters;
        }
    }
}
