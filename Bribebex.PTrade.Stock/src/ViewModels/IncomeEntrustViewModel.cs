/*
 * Hosts an entrust screen made of an entrust panel, a quotation panel and a group of query panels,
 * and sends keyboard shortcuts and timed refresh messages to them. InitialPanels builds these
 * panels in one of two ways. If the settings-menu entry for the user's node type has settings, its
 * panels are used. Otherwise fresh panels are built, and the query group gets an available-cash
 * plugin and a withdrawable-amount plugin. Shortcuts refresh or switch the current query panel, or
 * are republished, and unmatched keys go to the base plugin. A refresh message with mode 1
 * re-queries capital and then every query panel in turn.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Bribebex.Core;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Models;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("IncomeEntrustViewModel", typeof(IPlugin))]
    public class IncomeEntrustViewModel : TradePlugin
    {
        #region Constructor
        public IncomeEntrustViewModel() : base()
        {
            this.UpdateGroup(181);
        }
        #endregion

        #region Method
        protected override void InitialPanels()
        {
            //这样写可以支持交易用户代下委托，不管他下级是什么样的类型
            this.QuotationPanel = IoC.Get<IPlugin>("QuotationPanelViewModel") as IQuotationPanel;
            // The entry is looked up under the fixed name AHstockEntrustViewModel plus the user's
            // node type. When that entry has settings, its panels replace everything the other
            // branch would build.
            SettingMenuPlugin settingMenu = TradeHelper.GetSettingMenuPlugin("AHstockEntrustViewModel", this.SecuUser.NodeType);
            if (!settingMenu.HasSetting)
            {
                this.EntrustPanel = new IncomeEntrustPanelViewModel();
                this.QueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanel") as IQueryGroupPanel;
                // Each of the two query plugins shows a single property and has no refresh button.
                // QueryProp names the value shown: CashSum here and PosCanUseAmount for the second
                // plugin.
                var capitalPlugin = IoC.Get<IPlugin>("QueryStockCapitalViewModel") as IQueryPlugin;
                capitalPlugin.Title = "可用余额";
                capitalPlugin.ShowRefresh = false;
                capitalPlugin.QueryProp = "CashSum";
                this.QueryGroupPanel.Panels.Add(capitalPlugin);
                var positionPlugin = IoC.Get<IPlugin>("IncomePositionPlugin") as IQueryPlugin;
                positionPlugin.Title = "可取金额";
                positionPlugin.ShowRefresh = false;
                positionPlugin.QueryProp = "PosCanUseAmount";
                this.QueryGroupPanel.Panels.Add(positionPlugin);
            }
            else
            {
                this.EntrustPanel = settingMenu.EntrustPanel;
                this.QueryGroupPanel = settingMenu.QueryGroupPanel;
            }
        }

        /// <summary>
        /// 快捷键处理
        /// </summary>
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            switch (shortcut.Key)
            {
                case "F5":  //刷新
                    // When no query panel is selected, nothing is refreshed; the key is still
                    // reported as handled.
                    if (this.QueryGroupPanel.Current != null)
                        await this.QueryGroupPanel.Current.OnRefresh();
                    return true;
                case "Tab":
                    // Tab and Q are claimed only while the matching query panel is current.
                    // Otherwise the method returns false, so the key can reach other handlers. W
                    // is republished whatever panel is current.
                    if (!(this.QueryGroupPanel.Current is IQueryPositionPlugin))
                        return false;
                    this.ShortcutPublish(shortcut);
                    return true;
                case "Q":
                    if (!(this.QueryGroupPanel.Current is IQueryEntrustPlugin))
                        return false;
                    this.ShortcutPublish(shortcut);
                    return true;
                case "W":
                    this.ShortcutPublish(shortcut);
                    return true;
                case "E": //查委托
                    this.QueryGroupPanel.Select<IQueryEntrustPlugin>();
                    return true;
                case "R": //查成交
                    this.QueryGroupPanel.Select<IQueryDealPlugin>();
                    return true;
                case "T": //查持仓
                    this.QueryGroupPanel.Select<IQueryPositionPlugin>();
                    return true;
                case "Y": //查资金
                    this.QueryGroupPanel.Select<IQueryCapitalPlugin>();
                    return true;
            }
            return await base.HandleShortcut(shortcut);
        }
        #endregion

        #region Events
        /// <summary>
        /// This is async void, so callers cannot await it. Capital info is queried before any panel
        /// refreshes, and the panels then refresh one after another. Any mode other than 1 does
        /// nothing.
        /// </summary>
        private async void RefreshOnTimer(int mode)
        {
            if (mode == 1)
            {
                await this.SecuUser.TradeData.QueryCapitalInfo();
                foreach (var item in this.QueryGroupPanel.Panels)
                {
                    await item.OnRefresh();
                }
            }
        }
        #endregion

        #region MessageHandle
        /// <summary>
        /// 交易高级刷新
        /// </summary>
        private void HandleAHStockRefreshMessage(AHStockRefreshMessage message)
        {
            // The call is not awaited, so this handler returns before the refresh finishes.
            this.RefreshOnTimer(message.Mode);
        }
        #endregion
    }
}
