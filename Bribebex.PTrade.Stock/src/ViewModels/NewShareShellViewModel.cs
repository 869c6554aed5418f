/*
 * Builds the new-share subscription trading screen from plugins resolved through the IoC
 * container. InitialPanels first asks TradeHelper for a configured "newShare" menu for the user's
 * node type, passing a dictionary of row filters. If a setting exists, the entrust and query-group
 * panels come from that result. Otherwise StaticLoadPlugin resolves a fixed entrust panel and four
 * query tabs. Either way, a risk notice panel is created only when ShowStockRiskNoticePanel is
 * true. HandleShortcut refreshes the current query tab on F2 and passes every other key to the
 * base class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    ///     新股申购视图模型
    /// </summary>
    [Export("NewShareShellViewModel", typeof(IPlugin))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class NewShareShellViewModel : TradePlugin
    {
        /// <summary>
        ///     重载股票风险提示key
        /// </summary>
        protected override string stockRiskNoticeKey
        {
            get
            {
                // The risk notice panel receives the entry of RiskNoticeDictionary stored under
                // this key, in both InitialPanels and StaticLoadPlugin, so the dictionary must
                // contain it whenever the notice panel is shown.
                return "HG-XG";
            }
        }

        /// <summary>
        ///     构造函数
        /// </summary>
        public NewShareShellViewModel()
        {
            this.UpdateGroup(106);
        }

        /// <summary>
        ///     初始化面板
        /// </summary>
        protected override void InitialPanels()
        {
            var data = TradeHelper.GetSettingMenuPlugin(
                "newShare",
                this.SecuUser.NodeType,
                this.GetSettingExtendParameterDictionary());
            // Without a configured setting, the fixed layout in StaticLoadPlugin is built instead
            // and the configured panels below are never assigned.
            if (!data.HasSetting)
            {
                // 静态加载
                this.StaticLoadPlugin();
                return;
            }

            this.EntrustPanel = data.EntrustPanel;
            if (this.ShowStockRiskNoticePanel)
            {
                this.StockRiskNoticePanel = IoC.Get<IPlugin>("RiskStockNoticeViewModel");
                this.StockRiskNoticePanel.UpdateParam(this.RiskNoticeDictionary[this.stockRiskNoticeKey]);
            }

            this.QueryGroupPanel = data.QueryGroupPanel;
        }

        /// <summary>
        ///     处理快捷键
        /// </summary>
        /// <param name="shortcut"></param>
        /// <returns></returns>
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            var ret = false;
            switch (shortcut.Key)
            {
                case "F2":
                    // If no tab is current, nothing is awaited, yet the key still counts as
                    // handled because ret is set to true below.
                    var refreshTask = this.QueryGroupPanel.Current?.OnRefresh();
                    if (refreshTask != null)
                    {
                        await refreshTask;
                    }

                    ret = true;
                    break;
                default:
                    // For any key other than F2, the base class decides whether the shortcut was
                    // handled.
                    ret = await base.HandleShortcut(shortcut);
                    break;
            }

            return ret;
        }

        /// <summary>
        ///     静态加载插件
        /// </summary>
        private void StaticLoadPlugin()
        {
            // The menu id is set before the tabs are created so the PushedIPO tab can copy it
            // below.
            this.TradeMenuId = int.Parse(Constant.MENU_TRADE);

            this.EntrustPanel = (IEntrustPanel)IoC.Get<IPlugin>("NewShareEntrustViewModel");

            if (this.ShowStockRiskNoticePanel)
            {
                this.StockRiskNoticePanel = IoC.Get<IPlugin>("RiskStockNoticeViewModel");
                this.StockRiskNoticePanel.UpdateParam((this.RiskNoticeDictionary[this.stockRiskNoticeKey]));
            }

            this.QueryGroupPanel =
                (IQueryGroupPanel)IoC.Get<IPlugin>("QueryGroupPanelViewModel");
            var panel = (IQueryPlugin)IoC.Get<IPlugin>("PushedIPO");
            panel.Title = "中签记录";
            panel.ShowRefresh = false;
            // Only rows whose EntrustProp is "SgWait" or "WHSG" are kept. This is the same rule
            // that GetSettingExtendParameterDictionary supplies for the configured path.
            panel.Filter = o =>
            {
                var data = o as EntrustQryResponse;
                return data.EntrustProp == "SgWait" || data.EntrustProp == "WHSG";
            };
            panel.TradeMenuId = this.TradeMenuId;
            this.QueryGroupPanel.Panels.Add(panel);

            // The remaining tabs get only a title and a hidden refresh button, and are added to
            // Panels in this order after the PushedIPO tab.
            var panel1 = (IQueryPlugin)IoC.Get<IPlugin>("UnFinishedNewSharesEntrustQueryViewModel");
            panel1.Title = "不中签新股";
            panel1.ShowRefresh = false;
            this.QueryGroupPanel.Panels.Add(panel1);

            var panel2 = (IQueryPlugin)IoC.Get<IPlugin>("NewShareGetQueryViewModel");
            panel2.Title = "新股申购中签记录";
            panel2.ShowRefresh = false;
            this.QueryGroupPanel.Panels.Add(panel2);

            var panel3 = (IQueryPlugin)IoC.Get<IPlugin>("CancelOrderQryViewModel");
            panel3.Title = "新股申购撤销记录";
            panel3.ShowRefresh = false;
            this.QueryGroupPanel.Panels.Add(panel3);
        }

        /// <summary>
        ///     设置扩展参数字典
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, Predicate<object>> GetSettingExtendParameterDictionary()
        {
            // The dictionary is keyed by plugin name. It is passed to
            // TradeHelper.GetSettingMenuPlugin in InitialPanels so a configured layout can attach
            // this filter to its PushedIPO plugin.
            var predicateDictionary = new Dictionary<string, Predicate<object>>();

            Predicate<object> filter = o =>
            {
                var data = o as EntrustQryResponse;
                return data.EntrustProp == "SgWait" || data.EntrustProp == "WHSG";
            };
            predicateDictionary.Add("PushedIPO", filter);

            return predicateDictionary;
        }
    }
}
