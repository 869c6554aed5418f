/*
 * Sets up the margin-trading new-share subscription screen. When panels are initialised, it asks
 * TradeHelper for a saved "融资融券" layout for the current user's node type, passing filters keyed by
 * plugin export name. If no saved layout exists, it builds a default one: a subscription entrust
 * panel plus a query group holding four query plugins, each resolved from the IoC container,
 * titled and with refresh hidden.
 */
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("MarginNewShareShellViewModel", typeof(IPlugin))]
    public class MarginNewShareShellViewModel : TradePlugin
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MarginNewShareShellViewModel()
        {
            UpdateGroup(167);
        }



        /// <summary>
        /// 初始化板块信息
        /// </summary>
        protected override void InitialPanels()
        {
            // The filter dictionary from GetQueryFilters goes with the request, so a saved layout
            // is offered the same credit predicate that the default layout gives its credit panel.
            SettingMenuPlugin setting = TradeHelper.GetSettingMenuPlugin("融资融券", CreUser.NodeType, this.GetQueryFilters());
            if (!setting.HasSetting)
            {
                InitDefaultPanels();
            }else
            {
                // With a saved layout, both panels come straight from the setting and the default
                // plugins are never resolved.
                this.EntrustPanel = setting.EntrustPanel;
                this.QueryGroupPanel = setting.QueryGroupPanel;
            }
        }

        private void InitDefaultPanels()
        {
            this.EntrustPanel = new MarginNewShareGetViewModel();

            // Each export resolved here must implement the interface in its as-cast; otherwise the
            // cast yields null and the next member access throws.
            this.QueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel;

            var dealQueryPanel = (IoC.Get<IPlugin>("CreditNumberTradeViewModel") as IQueryPlugin);
            dealQueryPanel.Title = "可用额度";
            dealQueryPanel.ShowRefresh = false;
            // The predicate casts each row to MarginEntrustQryResponse and keeps only rows whose
            // EntrustProp equals "融资融券".
            dealQueryPanel.Filter = o => (o as MarginEntrustQryResponse).EntrustProp == "融资融券";
            // Panels are added to the group in the order they are built here.
            this.QueryGroupPanel.Panels.Add(dealQueryPanel);

            var todayEntrustedPanel = (IoC.Get<IPlugin>("MarginNewShareUsableQueryViewModel") as IQueryPlugin);
            todayEntrustedPanel.Title = "可申购新股";
            todayEntrustedPanel.ShowRefresh = false;
            this.QueryGroupPanel.Panels.Add(todayEntrustedPanel);
            var allDealQueryPanel = (IoC.Get<IPlugin>("MarginNewSharekzzQueryViewModel") as IQueryPlugin);
            allDealQueryPanel.Title = "可转债申购";
            allDealQueryPanel.ShowRefresh = false;
            this.QueryGroupPanel.Panels.Add(allDealQueryPanel);
            // 查询界面
            var queryModule = IoC.Get<IPlugin>("QueryNewStockViewModel") as IQueryPlugin;
            queryModule.Title = "新股信息";
            queryModule.ShowRefresh = false;
            this.QueryGroupPanel.Panels.Add(queryModule);
        }


        /// <summary>
        /// 不同节点对应不同查询页面
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, Predicate<object>> GetQueryFilters()
        {
            var dealStockEntrust = new Dictionary<string, Predicate<object>>();
            // This duplicates the credit filter set in InitDefaultPanels, keyed by the same export
            // name used there to resolve that panel.
            Predicate<object> creditFilter = o => (o as MarginEntrustQryResponse).EntrustProp == "融资融券";
            dealStockEntrust.Add("CreditNumberTradeViewModel", creditFilter);
            return dealStockEntrust;
        }

      
    }
}
