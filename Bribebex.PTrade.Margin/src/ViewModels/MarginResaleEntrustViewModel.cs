/*
 * Sets up the margin short-sell (融券卖出) order screen as a MEF-exported plugin, with a new instance
 * created for each import. The constructor binds the plugin to the MarginofSell trade group.
 * InitialPanels then builds the quotation, order entry and query panels, either from a settings
 * plugin or from a built-in default layout. Both paths keep only order and deal rows whose
 * EntrustProp is MarginSell or MarginSellCredit. HandleShortcut routes keyboard shortcuts to the
 * query group, using the currently selected tab for some keys, and hands unknown keys to the base
 * plugin.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// 两融融券交易服务
    /// </summary>
    [Export("MarginResaleEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MarginResaleEntrustViewModel : TradePlugin
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MarginResaleEntrustViewModel()
        {

            // The enum value is cast to int because UpdateGroup takes a numeric group id.
            this.UpdateGroup((int)TradeApiType.MarginofSell);

        }

        /// <summary>
        /// 初始面板
        /// </summary>
        protected override void InitialPanels()
        {
            // With `as`, a resolved plugin that is not an IQuotationPanel leaves QuotationPanel
            // null instead of throwing.
            QuotationPanel = IoC.Get<IPlugin>(MediaGroupIds.MARGINSERVICE_ID) as IQuotationPanel;

            // The filters from CreateParams go to the settings plugin, so a configured layout
            // filters its order and deal tabs the same way as the default branch below.
            SettingMenuPlugin settingPlugin = TradeHelper.GetSettingMenuPlugin(MediaGroupIds.PROPERTY_MENU, CreUser.NodeType, CreateParams());

            // When settings exist, the settings plugin supplies both panels and none of the
            // default tabs below are built.
            if (settingPlugin.HasSetting)
            {
                EntrustPanel = settingPlugin.EntrustPanel;
                QueryGroupPanel = settingPlugin.QueryGroupPanel;
            }
            else
            {
                // int.Parse throws FormatException if the constant is not a plain integer string.
                TradeMenuId = int.Parse(Constant.MENU_TRADE);

                EntrustPanel = new MarginResaleEntrustPanelViewModel();

                QueryGroupPanel = IoC.Get<IPlugin>(MediaGroupIds.MARGIN_QUERYGROUP_ID) as IQueryGroupPanel;

                // This direct cast throws InvalidCastException when the resolved plugin is not an
                // IQueryPlugin, unlike the `as` casts above, which yield null.
                IQueryPlugin query1 = (IQueryPlugin)IoC.Get<IPlugin>(MediaGroupIds.MARGINHOLD_ENTRUST_ID);
                query1.Title = "委托";
                query1.ShowRefresh = false;
                query1.UpdateParam(false);
                // The filter casts with `as`, so it expects every row to be a
                // MarginEntrustQryResponse; any other row type becomes null, and reading
                // EntrustProp on it throws.
                query1.Filter = (o) =>
                {
                    MarginEntrustQryResponse entrust = o as MarginEntrustQryResponse;
                    return entrust.EntrustProp == EntrustAttribute.MarginSell || entrust.EntrustProp == EntrustAttribute.MarginSellCredit;
                };
                // Tabs appear in the order they are added: the order tab first, then the deal tab.
                QueryGroupPanel.Panels.Add(query1);

                IQueryPlugin query2 = (IQueryPlugin)IoC.Get<IPlugin>(MediaGroupIds.MARGINDEAL_ID);
                query2.Title = "成交";
                query2.ShowRefresh = false;
                query2.Filter = (o) =>
                {
                    MarginDealQryResponse entrust = o as MarginDealQryResponse;
                    return entrust.EntrustProp == EntrustAttribute.MarginSell || entrust.EntrustProp == EntrustAttribute.MarginSellCredit;
                };
                QueryGroupPanel.Panels.Add(query2);
            }

        }

        /// <summary>
        /// 参数设置
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, Predicate<object>> CreateParams()
        {
            // Each key is a query plugin id, added only once here; Dictionary.Add throws
            // ArgumentException on a duplicate key.
            Dictionary<string, Predicate<object>> predicates = new Dictionary<string, Predicate<object>>();

            Predicate<object> entrust = (o) =>
            {
                MarginEntrustQryResponse entrustInfo = o as MarginEntrustQryResponse;
                return entrustInfo.EntrustProp == EntrustAttribute.MarginSell || entrustInfo.EntrustProp == EntrustAttribute.MarginSellCredit;
            };
            predicates.Add(MediaGroupIds.MARGINHOLD_ENTRUST_ID, entrust);

            Predicate<object> deal = (o) =>
            {
                MarginDealQryResponse dealInfo = o as MarginDealQryResponse;
                return dealInfo.EntrustProp == EntrustAttribute.MarginSell || dealInfo.EntrustProp == EntrustAttribute.MarginSellCredit;
            };
            predicates.Add(MediaGroupIds.MARGINDEAL_ID, deal);

            return predicates;
        }

        /// <summary>
        /// 处理单子的快捷键
        /// </summary>
        /// <param name="shortcut"></param>
        /// <returns></returns>
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            // Returning true marks the shortcut as handled; returning false leaves it unhandled so
            // it can be processed elsewhere.
            switch (shortcut.Key)
            {
                case Constant.SHORTCUT_REFRESH:
                    // Refresh still counts as handled when no tab is selected.
                    if (QueryGroupPanel.Current != null)
                        await QueryGroupPanel.Current.OnRefresh();
                    return true;
                case Constant.SHORTCUT_POSITION:
                    if (QueryGroupPanel.Current is IQueryPositionPlugin)
                    {
                        // The position shortcut publishes the whole shortcut object, while the
                        // order-tab keys below publish only shortcut.Key.
                        ShortcutPublish(shortcut);
                        return true;
                    }
                    return false;
                // This key and the five after it act only when the selected tab is an order query;
                // on any other tab they return false.
                case Constant.SHORTCUT_CANCEL:
                    if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut.Key);
                        return true;
                    }
                    return false;
                case Constant.SHORTCUT_CANCEL_BUY:
                    if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut.Key);
                        return true;
                    }
                    return false;
                case Constant.SHORTCUT_CANCEL_SELL:
                    if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut.Key);
                        return true;
                    }
                    return false;
                case Constant.SHORTCUT_NEGATIVE_CONTROL:
                    if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut.Key);
                        return true;
                    }
                    return false;
                case Constant.SHORTCUT_CIRCLE:
                    if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut.Key);
                        return true;
                    }
                    return false;
                case Constant.SHORTCUT_MODIFY:
                    if (QueryGroupPanel.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut.Key);
                        return true;
                    }
                    return false;
                case Constant.SHORTCUT_CANCEL_ALL:
                    // Cancel-all is published whatever tab is selected.
                    ShortcutPublish(shortcut);
                    return true;
                case Constant.SHORTCUT_ENTRUST:
                    // Selects the first tab of the given plugin type and reports the shortcut as
                    // handled.
                    QueryGroupPanel.Select<IQueryEntrustPlugin>();
                    return true;
                case Constant.SHORTCUT_DEAL:
                    QueryGroupPanel.Select<IQueryDealPlugin>();
                    return true;
                default:
                    // Keys not matched above go to the base TradePlugin handler, which decides the
                    // result.
                    return await base.HandleShortcut(shortcut);
            }
        }
    }
}
