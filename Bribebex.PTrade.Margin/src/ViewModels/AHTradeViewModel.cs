/*
 * A trade plugin, exported through MEF, that builds its quotation, order-entry and query panels
 * and then routes keyboard shortcuts among them. InitialPanels takes the quotation panel from IoC
 * and asks TradeHelper for a settings-driven layout. Without settings, it builds a default order
 * panel and a query group whose two query plugins show only records with EntrustProp "JC". The
 * same "JC" tests go to TradeHelper as named predicates. RefreshAsync reloads capital info before
 * refreshing the query panels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// 证券融资交易 A股
    /// </summary>
    [Export("AHTradeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AHTradeViewModel : TradePlugin
    {
        public AHTradeViewModel()
        {
            UpdateGroup(160);
        }

        protected override void InitialPanels()
        {
            //行情组
            QuotationPanel = (IQuotationPanel)IoC.Get<IPlugin>("QuotationPanelViewModel");
            //交易设置插件
            var settingMenuPlugin = TradeHelper.GetSettingMenuPlugin("AHTradeViewModel", CreUser.NodeType, GetTradePredicates());
            // With no setting, the default panels are built here; otherwise the settings plugin's
            // order panel and query group are used as they stand, and no filters are added in this
            // class.
            if (!settingMenuPlugin.HasSetting)
            {
                InitTradePluginsNoSetting();
            }
            else
            {
                //交易下单
                EntrustPanel = settingMenuPlugin.EntrustPanel;
                //查询组
                QueryGroupPanel = settingMenuPlugin.QueryGroupPanel;
            }
        }

        private void InitTradePluginsNoSetting()
        {
            //交易下单
            EntrustPanel = new AHTradePanelViewModel();
            //查询组
            QueryGroupPanel = (IQueryGroupPanel)IoC.Get<IPlugin>("QueryGroupPanelViewModel");
            var q1 = (IQueryPlugin)IoC.Get<IPlugin>("AHQueryEntrustViewModel");
            q1.Title = "未成交";
            q1.ShowRefresh = false;
            // Rows are cast with as, so this filter expects MarginEntrustQryResponse items and
            // keeps only those whose EntrustProp is "JC".
            q1.Filter = o => (o as MarginEntrustQryResponse).EntrustProp == "JC";
            QueryGroupPanel.Panels.Add(q1);
            var q2 = (IQueryPlugin)IoC.Get<IPlugin>("AHQueryDealViewModel");
            q2.Title = "今日成交";
            q2.ShowRefresh = false;
            q2.Filter = o => (o as MarginDealQryResponse).EntrustProp == "JC";
            QueryGroupPanel.Panels.Add(q2);
        }

        /// <summary>
        /// The keys name the query plugins that the settings layout can apply these tests to; each
        /// test matches a filter set in InitTradePluginsNoSetting.
        /// </summary>
        private Dictionary<string, Predicate<object>> GetTradePredicates()
        {
            Dictionary<string, Predicate<object>> predicates = new Dictionary<string, Predicate<object>>();
            predicates.Add("QueryEntrustPluginForA", o => (o as MarginEntrustQryResponse).EntrustProp == "JC");
            predicates.Add("DealQueryPluginForA", o => (o as MarginDealQryResponse).EntrustProp == "JC");
            return predicates;
        }

        private async void RefreshAsync(int mode)
        {
            // Only mode 1 does anything: capital info is queried first, then each query panel is
            // refreshed in turn, with each one awaited before the next starts.
            if (mode == 1)
            {
                await CreUser.TradeData.QueryCapitalInfo();
                foreach (var item in QueryGroupPanel.Panels)
                {
                    await item.OnRefresh();
                }
            }
        }

        /// <summary>
        /// 刷新AHStockRefreshMessage消息响应处理
        /// </summary>
        private void OnAHStockRefresh(AHStockRefreshMessage message)
        {
            RefreshAsync(message.Mode);
        }

        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            bool handled = false;
            switch (shortcut.Key)
            {
                case "ctrl+f2":
                    // When no query panel is current, the already-completed Task.FromResult(0) is
                    // awaited instead, and the key still counts as handled.
                    await (QueryGroupPanel.Current?.OnRefresh() ?? Task.FromResult(0));
                    handled = true;
                    break;
                case "ctrl+f1":
                case "ctrl+f3":
                case "ctrl+f5":
                case "ctrl+f6":
                case "ctrl+f7":
                case "ctrl+z":
                    // These keys are published only while the current query panel is an entrust
                    // query; otherwise handled stays false and the base class is not asked.
                    if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut);
                        handled = true;
                    }
                    break;
                // Unlike the group above, ctrl+f4 is published whichever query panel is current.
                case "ctrl+f4":
                    ShortcutPublish(shortcut);
                    handled = true;
                    break;
                case "ctrl+f8":
                    // Switches the query group to its entrust query panel; ctrl+f9 below does the
                    // same for the deal query panel.
                    QueryGroupPanel.Select<IQueryEntrustPlugin>();
                    handled = true;
                    break;
                case "ctrl+f9":
                    QueryGroupPanel.Select<IQueryDealPlugin>();
                    handled = true;
                    break;
                default:
                    // Any other key is left to the base class, whose result is returned unchanged.
                    handled = await base.HandleShortcut(shortcut);
                    break;
            }
            return handled;
        }

    }
}
