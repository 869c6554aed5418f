/*
 * Consumes quick-entrust responses from a blocking collection and keeps those whose request id is
 * already in ErrorMsgLists, keyed by entrust number. For the buy and sell stock codes, it copies
 * the business amount into the matching entrust amount when the linked relation flag is set. It
 * starts the shared timer when a response matches either side's code and exchange type, and the
 * deal callback stops that timer after querying order data for both sides. Shortcut handling
 * dispatches on the key to refresh prices and focus, place entrusts, switch query plugins or move
 * focus, and otherwise delegates to the base class. A withdraw-success message is turned into the
 * "DeleteRefresh" or "Clear" shortcut and routed through the same handler.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using DevExpress.Xpf.Grid;
using QUABERIXCommon = QUABERIX.Common.Models;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using System.Windows;
using QUABERIX.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Component.Quote;
using Bribebex.TradeApi;
using System.Windows.Input;
using Bribebex.PTrade.Stock.Advance.Controls;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 市场交易
    /// </summary>
    public partial class FastTradePanelViewModel : ToolPlugin
    {
        /// <summary>
        /// 订阅委托返回
        /// </summary>
        private void SubscribeEntrustCallback()
        {
            // GetConsumingEnumerable blocks the calling thread while the collection is empty. The
            // loop ends only after adding is marked complete and the remaining items are drained.
            foreach (var item in _quickEntrustInfoCollection.GetConsumingEnumerable())
            {
                // The try sits inside the loop, so an exception on one item is logged and the loop
                // goes on to the next item instead of ending.
                try
                {
                    // Only responses whose request id is already in ErrorMsgLists are recorded.
                    // TryAdd keeps the first response for an entrust number, and later duplicates
                    // are not stored.
                    if (ErrorMsgLists.ContainsKey(item.RequestId) && !_quickEntrustInfoDict.ContainsKey(item.EntrustNo))
                    {
                        _quickEntrustInfoDict.TryAdd(item.EntrustNo, item);
                    }

                    // This also matches entrust numbers recorded by earlier responses, so later
                    // responses for a known entrust still update the amounts.
                    if (_quickEntrustInfoDict.ContainsKey(item.EntrustNo))
                    {
                        // A sell-code response with EntrustBS '1' updates the sell amount, and a
                        // buy-code response with '2' updates the buy amount. Each also needs its
                        // relation flag to be set.
                        if (item.StockCode == StockCodeSell && item.EntrustBS == '1' && IsSellRelation)
                        {
                            EntrustAmountSell = item.BusinessAmount;
                        }
                        if (item.StockCode == StockCodeBuy && item.EntrustBS == '2' && IsBuyRelation)
                        {
                            EntrustAmountBuy = item.BusinessAmount;
                        }
                    }
                    //开启成交订阅
                    if (!timer.Enabled)
                    {
                        // && binds tighter than ||, so this reads (buy code and buy exchange) or
                        // (sell code and sell exchange). A response for any other stock leaves the
                        // timer off.
                        if (item.StockCode == StockCodeBuy && item.ExchangeType == ExchangeTypeBuy || item.StockCode == StockCodeSell && item.ExchangeType == ExchangeTypeSell)
                        {
                            timer.Start();
                        }
                    }

                }
                catch (Exception ex)
                {
                    LogHelper.LogError(string.Format("ex={0}  FastTradePanelViewModel:SubscribeEntrustCallback", ex.Message));
                }
            }

        }

        /// <summary>
        /// This is async void, so an exception thrown after an await cannot reach a caller. The
        /// catch is the only place such errors get logged.
        /// </summary>
        async void SubscribeDealCallback()
        {
            try
            {
                await GetOrderData('1');
                // Side '2' is queried only after the side '1' query finishes. A failure in the
                // first call skips the second.
                await GetOrderData('2');
            }
            catch (Exception ex)
            {
                LogHelper.LogError(string.Format("SubscribeDealCallback：ex={0}", ex.Message));
            }
            finally
            {
                // Stopping the timer here, whether the queries succeed or fail, lets the next
                // matching entrust response start it again.
                timer.Stop();
            }
        }

        /// <summary>
        /// 执行快捷键
        /// </summary>
        /// <param name="shortcut"></param>
        /// <returns></returns>
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            // result tells the caller whether the shortcut was consumed. It stays false in the
            // query-shortcut case when the current plugin is not an entrust query plugin.
            var result = false;
            switch (shortcut.Key)
            {
                case "DeleteRefresh":
                    // The buy price is recalculated only when this setting is on and Check('1')
                    // passes. Focus moves to the buy panel either way.
                    if (SettingService.Read<bool>("RefreshEntrustWithbak"))
                    {
                        if (Check('1'))
                        {
                            // Clearing IsBuyChanged first marks the reloaded price as not
                            // user-edited.
                            IsBuyChanged = false;
                            this.EntrustPriceBuy = CalcutePrice('1');
                        }
                    }
                    //如果焦点不在买入面板，焦点定位到该委托面板
                    if (FocusedPanel != FocusedPanel.BuyPanel)
                    {
                        // The focused element is set before the panel, and nothing changes if the
                        // buy panel already has focus.
                        FocusedElement = FocusedElement.StockCodeBuy;
                        LogInfo("FocuseStockBuy");
                        FocusedPanel = FocusedPanel.BuyPanel;
                    }
                    result = true;
                    break;
                case "Clear":
                    // This mirrors "DeleteRefresh" for the sell side: it reloads the price with
                    // IsSellChanged cleared, then moves focus to the sell stock code.
                    if (SettingService.Read<bool>("RefreshEntrustWithbak") && Check('2'))
                    {
                        IsSellChanged = false;
                        this.EntrustPriceSell = CalcutePrice('2');
                    }
                    if (FocusedPanel != FocusedPanel.SellPanel)
                    {
                        FocusedElement = FocusedElement.StockCodeSell;
                        LogInfo("FocuseStockSell");
                        FocusedPanel = FocusedPanel.SellPanel;
                    }
                    result = true;
                    break;
                case "BuyEntrust":
                    await Entrust('1');
                    result = true;
                    break;
                case "SellEntrust":
                    await Entrust('2');
                    result = true;
                    break;
                case "QueryEntrustShortcut1":
                case "QueryEntrustShortcut2":
                case "QueryEntrustShortcut3":
                case "QueryEntrustShortcut4":
                case "QueryEntrustShortcut5":
                case "QueryEntrustShortcut6":
                    // Query shortcuts are forwarded only while an entrust query plugin is current.
                    // Otherwise they fall through unhandled, and the F5 fallback below can still
                    // apply.
                    if (QueryPlugins.Current is IQueryEntrustPlugin)
                    {
                        ShortcutPublish(shortcut);
                        result = true;
                    }
                    break;
                case "Ctrl + 7":
                    QueryPlugins.Select<IQueryEntrustPlugin>();
                    result = true;
                    break;
                case "Ctrl + 8":
                    QueryPlugins.Select<IQueryPositionPlugin>();
                    result = true;
                    break;
                case "Ctrl + 9":
                    QueryPlugins.Select<IQueryCapitalPlugin>();
                    result = true;
                    break;
                case "ResetPrice":
                    // Unlike the refresh keys, ResetPrice does not clear IsBuyChanged or
                    // IsSellChanged before reloading the prices.
                    if (Check('1')) this.EntrustPriceBuy = CalcutePrice('1');
                    if (Check('2')) this.EntrustPriceSell = CalcutePrice('2');
                    result = true;
                    break;
                case "ConfigShortCutKey":
                    var model = new QuickEntrustSettingViewModel();
                    model.UpdateGroup(191);
                    bool? dialogResult = WindowManager.ShowDialog(model);
                    if (dialogResult == true)
                    {
                        // After the dialog is confirmed, each stored shortcut value is reread and
                        // assigned only if it differs, so a setter runs only for a key that
                        // actually changed.
                        if (BuyEntrustShortcutValue != ShortcutService.ShortcutRead("BuyEntrust").Value)
                            BuyEntrustShortcutValue = ShortcutService.ShortcutRead("BuyEntrust").Value;
                        if (SellEntrustShortcutValue != ShortcutService.ShortcutRead("SellEntrust").Value)
                            SellEntrustShortcutValue = ShortcutService.ShortcutRead("SellEntrust").Value;
                    }
                    result = true;
                    break;
                case "MoveFocusPrev":
                    // The shortcut's Source is the starting point for finding the previous focus
                    // target.
                    Bribebex.PBOXFAST.Infrastructure.MoveFocusHelper.MovePrevFocus(shortcut.Source);
                    result = true;
                    break;
                case "MoveFocusNext":
                    Bribebex.PBOXFAST.Infrastructure.MoveFocusHelper.MoveNextFocus(shortcut.Source);
                    result = true;
                    break;
                default:
                    //内容模板或快捷委托模板快捷键下单
                    result = await base.HandleShortcut(shortcut);
                    break;
            }
            // F5 is a last resort. It goes to OnEntrustShortcut only when no case and no base
            // handler claimed the shortcut.
            if (!result && shortcut.Value == "F5")
            {
                OnEntrustShortcut(shortcut);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 撤单成功回报
        /// </summary>
        /// <param name="message"></param>
        public async void OnModifyStockSucceeded(WithdrawSuccessMessage message)
        {
            // Nothing happens unless the relation-code setting is enabled and the message carries
            // at least one withdraw record.
            if (SettingService.Read<bool>("EntrustWithRelationCode")
                && message.SecuWithdrawInfos != null
                && message.SecuWithdrawInfos.Count > 0)
            {
                var shortcut = new Shortcut();
                var items = message.SecuWithdrawInfos;
                // With several records, any sell ('2') record selects "Clear". For example,
                // records with EntrustBS '1' and '2' give "Clear", and all-'1' records give
                // "DeleteRefresh".
                if (items.Count > 1)
                {
                    shortcut.Key = items.Any(W => W.EntrustBS == '2') ? "Clear" : "DeleteRefresh";
                }
                else
                {
                    // With a single record, '1' gives "DeleteRefresh", and every other value gives
                    // "Clear".
                    shortcut.Key = items[0].EntrustBS == '1' ? "DeleteRefresh" : "Clear";
                }
                // The withdrawal goes through HandleShortcut, so it gets the same price refresh
                // and focus change as the matching key press.
                await HandleShortcut(shortcut);
            }
        }

        private void CreateEntrustPropsBuy()
        {
            // This needs GetEntrustProps to return at least one entry, because indexing [0] on an
            // empty collection throws. The first entry's key becomes the default selection.
            EntrustPropsBuy = GetEntrustProps(ExchangeTypeBuy, StockTypeBuy).GoObservableCollection();
            EntrustPropBuy = EntrustPropsBuy[0].Key;
        }
        private void CreateEntrustPropsSell()
        {
            // This is the sell-side counterpart. It uses the sell exchange and stock types and has
            // the same at-least-one-entry requirement.
            EntrustPropsSell = GetEntrustProps(ExchangeTypeSell, StockTypeSell).GoObservableCollection();
            EntrustPropSell = EntrustPropsSell[0].Key;
        }

    }
}
