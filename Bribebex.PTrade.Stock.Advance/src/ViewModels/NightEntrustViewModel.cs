/*
 * Builds the night-entrust trading tool. On panel initialization it resolves its menu permission
 * id, creates the entrust panel, and takes query panels from the IoC container. The night panel
 * gets the day's entrust query, and the group panel gets deal, history and position queries.
 * Several queries get filters that hide second-board and new-third-board records. A refresh
 * message with mode 0 re-runs each query in the night panel, one after another.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.Core;
using Bribebex.PTrade.Stock.Advance.Views;
using TORREBEX.Communication;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("NightEntrustViewModel", typeof(IPlugin))]
    public class NightEntrustViewModel : TradePlugin, IToolPlugin
    {
        public NightEntrustViewModel()
        {
            UpdateGroup(165);
        }


        public IQueryGroupPanel QueryNightPanel
        {
            get { return GetValue(() => QueryNightPanel); }
            set { SetValue(() => QueryNightPanel, value); }
        }

        public int ToolMenuId
        {
            get { return GetValue(() => ToolMenuId); }
            set { SetValue(() => ToolMenuId, value); }
        }

        protected override void InitialPanels()
        {
            // This must run first because the entrust panel constructor reads ToolMenuId; if no
            // menu entry matches this class's name, the id is 0.
            UpdateToolMenuId(GetType().Name);
            EntrustPanel = new NightEntrustPanelViewModel(ToolMenuId);
            QueryNightPanel = IoC.Get<IPlugin>("QueryGroupPanel")as IQueryGroupPanel;
            QueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanel") as IQueryGroupPanel;
            QuotationPanel = IoC.Get<IPlugin>("QuotationPanelViewModel") as IQuotationPanel;

            QueryNightPanel.Title = "历史查询";
            // TradeMenuId is set here so it is ready before UpdateMenu and before it is copied
            // onto the deal and position queries below.
            TradeMenuId = int.Parse(Constant.TOOL_NIGHT_ENTRUST);

            EntrustPanel.UpdateMenu(TradeMenuId);

            var queryEntrust = IoC.Get<IPlugin>("QueryNightEntrustViewModel")as IQueryPlugin;
            queryEntrust.Title =  "当日委托";
            queryEntrust.ShowRefresh = false;
            // Only this query goes into the night panel, so it is the only one RefreshQueryGroup
            // reloads.
            QueryNightPanel.Panels.Add(queryEntrust);

            var queryDeals = IoC.Get<IPlugin>("QueryStockDealViewModel") as IQueryPlugin;
            queryDeals.Title = "当日成交";
            queryDeals.ShowRefresh = false;
            // Keeps a row only when its exchange type is neither SecondBoard nor NewThirdBoard.
            queryDeals.Filter = o => { return (o as EntrustQryResponse).ExchangeType != ExchangeType.SecondBoard && (o as EntrustQryResponse).ExchangeType != ExchangeType.NewThirdBoard; };
            queryDeals.TradeMenuId = TradeMenuId;
            QueryGroupPanel.Panels.Add(queryDeals);

            var queryHisDel = IoC.Get<IPlugin>("QueryHisDeliveryPanel") as IQueryPlugin;
            queryHisDel.Title = "历史委托";
            queryHisDel.ShowRefresh = false;
            queryHisDel.Filter = o => { return (o as DealQryResponse).ExchangeType != ExchangeType.SecondBoard && (o as DealQryResponse).ExchangeType != ExchangeType.NewThirdBoard; };
            QueryGroupPanel.Panels.Add(queryHisDel);


            var queryHisDeal = IoC.Get<IPlugin>("QueryHisDealsPanel") as IQueryPlugin;
            queryHisDeal.Title = "历史成交";
            queryHisDeal.ShowRefresh = false;
            // No filter is set, so history deals from every board are kept.
            QueryGroupPanel.Panels.Add(queryHisDeal);

            var queryPositon = IoC.Get<IPlugin>("QueryShareHolderPositionPanel") as IQueryPlugin;
            queryPositon.Title = "当日持仓";
            queryPositon.ShowRefresh = false;
            queryPositon.Filter = o => { return (o as PositionQryResponse).ExchangeType != ExchangeType.SecondBoard && (o as PositionQryResponse).ExchangeType != ExchangeType.NewThirdBoard; };
            queryPositon.TradeMenuId = TradeMenuId;
            QueryGroupPanel.Panels.Add(queryPositon);
        }

        /// <summary>
        /// Any mode other than 0 does nothing. Each panel's refresh is awaited before the next one
        /// starts, so the queries run in sequence rather than all at once.
        /// </summary>
        private async void RefreshQueryGroup(int mode)
        {
            if (mode != 0) { return; }
            foreach (var panel in QueryNightPanel.Panels)
            {
                await panel.OnRefresh();
            }
        }

        /// <summary>
        /// 刷新菜单权限Id
        /// </summary>
        /// <param name="type"></param>
        public void UpdateToolMenuId(string type)
        {
            // Matches the item's MenuType attribute against the type name with an exact,
            // case-sensitive comparison.
            var menuType = Global.MenuConfig["MenuType"].Items.FirstOrDefault(i => string.Equals(i.GetAttribute("MenuType"), type));
            ToolMenuId = menuType == null ? 0 : int.Parse(menuType.Key);
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="msg"></param>
        private void ahRefreshMessageHandler(AHStockRefreshMessage msg)
        {
            // Passes the message's mode through, so only mode 0 messages trigger a reload.
            RefreshQueryGroup(msg.Mode);
        }
    }
}
