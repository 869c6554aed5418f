/*
 * Builds the margin repay screen: an entrust panel plus a tabbed query group, taken from a stored
 * panel setting when one exists and otherwise assembled from plugins resolved through IoC. Both
 * paths give the deal query the same filter, which keeps only rows whose EntrustProp is not an
 * empty string. After the base registrations, MarginBeltModeMessage is passed to the contract
 * query tab, which is retitled and given the message's parameters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Margin.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{


    [PartCreationPolicy(CreationPolicy.NonShared)]

    [Export("RepayBeltViewModel", typeof(IPlugin))]
    public class RepayBeltViewModel : TradePlugin
    {
        public RepayBeltViewModel() : base() { UpdateGroup(151); }
        /// <summary>
        ///  初始化操作面板
        /// </summary>
        protected override void InitialPanels()
        {
            // The stored layout is looked up by the entrust panel key and the user's node type,
            // and the filter dictionary is passed in so the configured deal tab gets its filter by
            // plugin name.
            SettingMenuPlugin settingMenuPlugin = TradeHelper.GetSettingMenuPlugin(StaticParam.ENTRUSTPANEL, CreUser.NodeType, GetFilterDic());
            // With no stored setting, the hard-coded default layout is built instead and the
            // settings object is not used.
            if (!settingMenuPlugin.HasSetting)
            {
                InitialPanelsForDefaultSetting();
                return;
            }
            EntrustPanel = settingMenuPlugin.EntrustPanel;
            QueryGroupPanel = settingMenuPlugin.QueryGroupPanel;
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            // FilterMessage decides which of these messages reach UpdateParams.
            SubscribeMessage<MarginBeltModeMessage>(UpdateParams, FilterMessage);
        }

        private void UpdateParams(MarginBeltModeMessage obj)
        {
            // Only the contract tab, which reads the mode, is updated. Without it, nothing happens.
            IQueryPlugin queryPlugin = QueryGroupPanel.Panels.FirstOrDefault(p => p is QueryMarginContractViewModel);
            if (queryPlugin != null)
            {
                queryPlugin.Title = obj.Title;
                queryPlugin.UpdateParam(obj);
                // The contract tab is brought to the front only when IsPointCompact is set.
                if (obj.IsPointCompact)
                {
                    QueryGroupPanel.Select(queryPlugin);
                }
            }
        }

        /// <summary>
        /// // 初始化面板 默认方式
        /// </summary>
        private void InitialPanelsForDefaultSetting()
        {
            // TradeMenuId is set first because the contract and brokerage tabs below copy it.
            TradeMenuId = int.Parse(Constant.MENU_TRADE);
            EntrustPanel = new RepayBeltPanelViewModel();
            // Tabs are added in this order: entrust, today's deals, open contracts, and for the
            // admin employee, statement reconciliation.
            this.QueryGroupPanel = (IQueryGroupPanel)IoC.Get<IPlugin>("QueryGroupPanelViewModel");
            IQueryPlugin MarginEntrustQry = (IQueryPlugin)IoC.Get<IPlugin>("QueryMarginEntrustViewModel");
            MarginEntrustQry.Title = "委托信息查询";
            MarginEntrustQry.ShowRefresh = false;
            this.QueryGroupPanel.Panels.Add(MarginEntrustQry);
            IQueryPlugin MarginRealtimeDealQry = (IQueryPlugin)IoC.Get<IPlugin>("DealInfoQueryViewModel");
            MarginRealtimeDealQry.Title = "当日成交";
            MarginRealtimeDealQry.ShowRefresh = false;
            // Same predicate as GetFilterDic, applied directly here.
            MarginRealtimeDealQry.Filter = (o) => (o as MarginEntrustQryResponse).EntrustProp != "";
            this.QueryGroupPanel.Panels.Add(MarginRealtimeDealQry);
            IQueryPlugin MarginRepayContractQry = (IQueryPlugin)IoC.Get<IPlugin>("QueryMarginContractViewModel");
            MarginRepayContractQry.Title = "未了结合约";
            MarginRepayContractQry.ShowRefresh = false;
            MarginRepayContractQry.TradeMenuId = TradeMenuId;
            this.QueryGroupPanel.Panels.Add(MarginRepayContractQry);
            //如果是券商管理员启动可以显示券商对账单查询
            if (SettingService.Read<string>(StaticParam.EMPLOYEE_ID) == StaticParam.ADMIN)
            {
                IQueryPlugin BrokerageAccountQry = (IQueryPlugin)IoC.Get<IPlugin>("BrokerageAccountQryViewModel");
                BrokerageAccountQry.Title = "账单对账";
                BrokerageAccountQry.ShowRefresh = false;
                BrokerageAccountQry.TradeMenuId = TradeMenuId;
                this.QueryGroupPanel.Panels.Add(BrokerageAccountQry);
            }
        }
        /// <summary>
        /// 设置查询过滤器
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, Predicate<object>> GetFilterDic()
        {
            Dictionary<string, Predicate<object>> dic = new Dictionary<string, Predicate<object>>();
            Predicate<object> filterAction = (o) => (o as MarginEntrustQryResponse).EntrustProp != "";
            // The key must equal the export name "DealInfoQueryViewModel" for the filter to reach
            // the deal tab.
            dic.Add("DealInfoQueryViewModel", filterAction);
            return dic;
        }
    }
}
