/*
 * Builds the stock order-entry screen as a MEF plugin. On panel setup it attaches a quotation
 * panel and an optional risk-notice panel. It then uses either a customised entrust/query layout
 * from TradeHelper or a default layout with entrust, deal, position and fund-flow tabs. Keyboard
 * shortcuts go to the current query tab when the type matches, otherwise to the base handler. When
 * a quote code arrives, the risk-notice panel is shown only if the code's market or static
 * snapshot maps to an entry in RiskNoticeDictionary, gated by the flag captured in InitialPanels.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using System.Windows.Input;
using System.Data;
using QUABERIX.Common.Models;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// Exported under a string contract with NonShared creation, so each IoC request for this name
    /// yields a separate instance.
    /// </summary>
    [Export("StockEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StockEntrustViewModel : TradePlugin
    {
        /// <summary>
        /// Caches whether the risk-notice panel was enabled before InitialPanels hid it;
        /// UpdateStockRiskNoticeParam does nothing while this is false.
        /// </summary>
        private bool _showStockRiskNoticePanel;

        /// <summary>
        /// Fixed to the same "融资融券" key that UpdateStockRiskNoticeParam uses for snapshots with
        /// RegFlag set.
        /// </summary>
        protected override string stockRiskNoticeKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "融资融券"; }

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StockEntrustViewModel()
          : base()
        {
            UpdateGroup(138); //委托下单
        }
        #region 重写父类方法

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitialPanels()
        {
            //初始化行情栏
            QuotationPanel = IoC.Get<IPlugin>("QuotationPanelViewModel") as IQuotationPanel;

            // The enabled flag is saved before the visible flag is cleared, so the panel starts
            // hidden and is revealed only once a matching quote code arrives.
            _showStockRiskNoticePanel = ShowStockRiskNoticePanel;
            if (_showStockRiskNoticePanel == true)
            {
                ShowStockRiskNoticePanel = false;
                StockRiskNoticePanel = IoC.Get<IPlugin>("RiskStockNoticeViewModel");
            }


            //特殊定制
            var settingPanel = TradeHelper.GetSettingMenuPlugin(Constant.PLUGIN_STOCK_ENTRUST, SecuUser.NodeType, GetCustomQueryPanels());
            // With a customisation present, its entrust and query panels replace the defaults and
            // InitExists is skipped; GetCustomQueryPanels supplies the row filters keyed by plugin
            // name.
            if (settingPanel.HasSetting)
            {
                EntrustPanel = settingPanel.EntrustPanel;
                QueryGroupPanel = settingPanel.QueryGroupPanel;
            }
            else
            {
                InitExists();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            // Returns true when the shortcut is consumed here; cases that break out of the switch
            // fall through to base.HandleShortcut.
            switch (shortcut.Key)
            {
                case Constant.SHORTCUT_REFRESH:
                    {
                        // When no tab is current, nothing is refreshed.
                        if (QueryGroupPanel.Current != null)
                            await QueryGroupPanel.Current.OnRefresh();
                        return true;
                    }
                case Constant.SHORTCUT_POSITION_TO_SELL:
                    {
                        // Position-to-sell is forwarded only while the position tab is active; otherwise
                        // the key falls through to the base handler.
                        if (QueryGroupPanel.Current is IQueryPositionPlugin)
                        {
                            ShortcutPublish(shortcut);
                            return true;
                        }
                        break;
                    }
                case Constant.SHORTCUT_WITHDRAW_ALL:
                case Constant.SHORTCUT_WITHDRAW_CHECKED:
                case Constant.SHORTCUT_WITHDRAW_CODE:
                case Constant.SHORTCUT_WITHDRAW_BUY:
                case Constant.SHORTCUT_WITHDRAW_SELL:
                case Constant.SHORTCUT_WITHDRAW_LAST:
                case Constant.SHORTCUT_CHECKED_ENTRUST:
                    {
                        // Withdraw and checked-entrust keys apply only to the entrust tab; a null
                        // or different current tab makes the is-test false, so the key goes to the
                        // base handler.
                        if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                        {
                            ShortcutPublish(shortcut);
                            return true;
                        }
                        break;
                    }
                // Clearing the entrust form is published whatever tab is current.
                case HotKeys.EntrustClear:
                    {
                        ShortcutPublish(shortcut);
                        return true;
                    }
                case Constant.SHORTCUT_FOCUS_ENTRUST_GRID:
                    {
                        // Each focus shortcut switches the query group to the tab of the given
                        // plugin type and always reports the key as handled.
                        QueryGroupPanel.Select<IQueryEntrustPlugin>();
                        return true;
                    }
                case Constant.SHORTCUT_FOCUS_DEAL_GRID:
                    {
                        QueryGroupPanel.Select<IQueryDealPlugin>();
                        return true;
                    }
                case Constant.SHORTCUT_FOCUS_POSITION_GRID:
                    {
                        QueryGroupPanel.Select<IQueryPositionPlugin>();
                        return true;
                    }
                case Constant.SHORTCUT_FOCUS_CAPITAL_GRID:
                    {
                        QueryGroupPanel.Select<IQueryCapitalPlugin>();
                        return true;
                    }
            }
            return await base.HandleShortcut(shortcut);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitExists()
        {
            // TradeMenuId is set first because the entrust and fund-flow plugins copy it below.
            TradeMenuId = int.Parse(Constant.MENU_TRADE);
            EntrustPanel = new StockEntrustPanelViewModel();
            QueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel;
            //查询委托
            var queryOrderPlugin = IoC.Get<IPlugin>("QueryStockEntrustViewModel") as IQueryPlugin;
            queryOrderPlugin.Title = "委托";
            queryOrderPlugin.ShowRefresh = false;
            // Each filter keeps rows whose ExchangeType is neither "SH" nor "GN"; for example a
            // row with "SZ" passes and one with "SH" is dropped.
            queryOrderPlugin.Filter = (o) => { var eo = o as EntrustQryResponse; return eo.ExchangeType != "SH" && eo.ExchangeType != "GN"; };
            queryOrderPlugin.TradeMenuId = TradeMenuId;
            // Tabs are added in this order: entrust, deal, position, fund flow.
            QueryGroupPanel.Panels.Add(queryOrderPlugin);

            //查询成交
            var queryDealPlugin = IoC.Get<IPlugin>("QueryStockDealViewModel") as IQueryPlugin;
            queryDealPlugin.Title = "成交";
            queryDealPlugin.ShowRefresh = false;
            queryDealPlugin.Filter = (o) => { var eo = o as DealQryResponse; return eo.ExchangeType != "SH" && eo.ExchangeType != "GN"; };
            QueryGroupPanel.Panels.Add(queryDealPlugin);

            //显示持仓
            var queryPositionPlugin = IoC.Get<IPlugin>("QueryStockPositionViewModel") as IQueryPlugin;
            queryPositionPlugin.Title = "持仓";
            queryPositionPlugin.ShowRefresh = false;
            // The position tab gets no filter, so its rows are not narrowed by exchange type.
            QueryGroupPanel.Panels.Add(queryPositionPlugin);

            //资金流水
            var queryCapitalPlugin = IoC.Get<IPlugin>("QueryFundEntryPluginViewModel") as IQueryPlugin;
            queryCapitalPlugin.Title = "流水";
            // Only the fund-flow tab shows a refresh control; the other three set ShowRefresh to
            // false.
            queryCapitalPlugin.ShowRefresh = true;
            queryCapitalPlugin.Filter = (o) => { var eo = o as PositionQryResponse; return eo.ExchangeType != "SH" && eo.ExchangeType != "GN"; };
            queryCapitalPlugin.TradeMenuId = TradeMenuId;
            QueryGroupPanel.Panels.Add(queryCapitalPlugin);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, Predicate<object>> GetCustomQueryPanels()
        {
            // Keys are plugin names handed to TradeHelper.GetSettingMenuPlugin, each mapped to the
            // same "SH"/"GN" exclusion as the default tabs; the keys are distinct, as
            // Dictionary.Add requires.
            var dic = new Dictionary<string, Predicate<object>>();
            dic.Add("StockQueryOrderPluginViewModel", (o) => { var eo = o as EntrustQryResponse; return eo.ExchangeType != "SH" && eo.ExchangeType != "GN"; });
            dic.Add("StockQueryDealPluginViewModel", (o) => { var eo = o as DealQryResponse; return eo.ExchangeType != "SH" && eo.ExchangeType != "GN"; });
            dic.Add("QueryFundEntryPluginViewModel", (o) => { var eo = o as PositionQryResponse; return eo.ExchangeType != "SH" && eo.ExchangeType != "GN"; });
            dic.Add("StockQueryHistoryDealPluginViewModel", (o) => { var eo = o as DealQryResponse; return eo.ExchangeType != "SH" && eo.ExchangeType != "GN"; });
            return dic;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnH5QuoteCodeMessage(H5QuoteCodeMessage message)
        {
            // Forwards the quote code from an H5QuoteCodeMessage so the risk notice follows the
            // selected security.
            UpdateStockRiskNoticeParam(message.QuoteCode);
        }

        /// <summary>
        /// 更新风险提示面板参数
        /// </summary>
        /// <param name="quoteCode"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateStockRiskNoticeParam(QuoteCode quoteCode)
        {
            if (_showStockRiskNoticePanel == true)
            {
                // The panel is hidden first on every call, so a null code or a code with no
                // matching notice leaves it hidden.
                ShowStockRiskNoticePanel = false;
                if (quoteCode == null)
                    return;
                // Splits into {"GN", "HK"}; a MarketCode of "HK" selects the "港股通" notice, and any
                // other market falls to the snapshot check.
                if ("GN;HK".Split(';').Contains(quoteCode.MarketCode))
                {
                    var key = "港股通";
                    // The panel is shown only when the dictionary holds the key, so an absent
                    // entry never reaches UpdateParam.
                    if (RiskNoticeDictionary.ContainsKey(key))
                    {
                        ShowStockRiskNoticePanel = true;
                        StockRiskNoticePanel.UpdateParam(RiskNoticeDictionary[key]);
                    }
                }
                else
                {
                    var ssn = QuoteHelper.GetStaticSnapshot(quoteCode.ProdCode, quoteCode.MarketCode);
                    // A missing snapshot or a false RegFlag leaves the panel hidden; with RegFlag
                    // true, the "融资融券" notice is shown if RiskNoticeDictionary has it.
                    if (ssn != null && ssn.RegFlag)
                    {
                        var key = "融资融券";
                        if (RiskNoticeDictionary.ContainsKey(key))
                        {
                            ShowStockRiskNoticePanel = true;
                            StockRiskNoticePanel.UpdateParam(RiskNoticeDictionary[key]);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
