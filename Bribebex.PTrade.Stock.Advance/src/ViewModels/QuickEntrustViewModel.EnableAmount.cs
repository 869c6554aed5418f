/*
 * Works out the buy and sell quantities the quick order panel may enter, refreshes entrust prices
 * from quote snapshots, and decides what the Enter shortcut does. Each side branches on its
 * entrust type: type '0' uses the ordinary enable query or the company service, and any other type
 * needs a margin login and uses the max query. The enable amount methods clear the bound amount
 * first and write a result back only if the panel's code and exchange still match the request, so
 * a late reply for a previous stock is dropped. GetEntrustAmountBuy can clamp the typed buy amount
 * to the queried limit.
 */
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Algorithm;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class QuickEntrustViewModel : ToolPlugin
    {
        private async Task GetBuyEnableAmount(string exchangeType, string stockCode, double entrustPrice, string entrustProp, bool isTip)
        {
            // Clearing first leaves the field empty while the query runs, and it stays empty on a
            // query error, a missing quote code or a non-margin account.
            EnableAmountBuy = null;
            if (!HasQuoteCode('1')) return;

            if (EntrustTypeBuy.EntrustType == '0')
            {
                var reply = await GetEnableQuery(stockCode, exchangeType, entrustPrice, entrustProp);
                if (!reply.HasError)
                {
                    // Key25 is read as a percentage: with 50 and an enable amount of 1000, amount
                    // is 500, which is then rounded with the buy amount interval and cast to int.
                    var marginRatio = SettingService.Read<double>(SysSettingKeys.Key25) / 100.0;
                    var amount = reply.Response.EnableBuyAmount * marginRatio;
                    // The stock and exchange may have changed while awaiting, so a stale reply is
                    // discarded here.
                    if (StockCodeBuy == stockCode && ExchangeTypeBuy == exchangeType)
                        EnableAmountBuy = (int)Utility.Round(amount, EntrustAmountBuyInterval);
                }
            }
            else if (IsCrdtLogined)
            {
                // Non-zero entrust types pass the side's direction and type to the max query, and
                // the result is scaled by the same Key25 percentage.
                var reply = await GetEnableQueryMax(exchangeType, stockCode, entrustPrice, EntrustTypeBuy.EntrustBS, entrustProp, EntrustTypeBuy.EntrustType);
                if (!reply.HasError)
                {
                    var marginRatio = SettingService.Read<double>(SysSettingKeys.Key25) / 100.0;
                    var amount = reply.Response.EnableBuyAmount * marginRatio;
                    if (StockCodeBuy == stockCode && ExchangeTypeBuy == exchangeType)
                        EnableAmountBuy = (int)Utility.Round(amount, EntrustAmountBuyInterval);
                }
            }
            else
            {
                // isTip decides whether a non-margin account gets an error dialog or returns
                // silently with the amount left null.
                if (isTip)
                    MessageBox.Error("非两融账户无法使用两融下单功能", "提示");
                return;
            }
        }

        private async Task GetSellEnableAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp, bool isTip)
        {
            EnableAmountSell = null;
            if (!HasQuoteCode('2')) return;

            if(EntrustTypeSell.EntrustType == '0')
            {
                // For ordinary sells the company service for the current user supplies the amount;
                // its result is assigned without an error check here.
                var isConfirm = await CompanyService.Instance.GetCompany(SecuUser).GetEnableSellAmount(inputConfirmResult, entrustPrice, entrustProp);
                if (inputConfirmResult.StockCode == StockCodeSell && inputConfirmResult.ExchangeType == ExchangeTypeSell)
                    EnableAmountSell = isConfirm;
            }
            else if (IsCrdtLogined)
            {
                var reply = await GetEnableQueryMax(inputConfirmResult.ExchangeType, inputConfirmResult.StockCode, entrustPrice, EntrustTypeSell.EntrustBS, entrustProp, EntrustTypeSell.EntrustType);
                if (!reply.HasError)
                {
                    // Unlike the buy side, the sell amount from the max query is used as returned,
                    // with no Key25 scaling or rounding.
                    if (inputConfirmResult.StockCode == StockCodeSell && inputConfirmResult.ExchangeType == ExchangeTypeSell)
                        EnableAmountSell = reply.Response.EnableAmount;
                }
            }
            else 
            {
                if (isTip)
                    MessageBox.Error("非两融账户无法使用两融下单功能", "提示");
                return;
            }
        }

        /// <summary>
        /// A side's price is updated only when that side has a quote code, the snapshot's product
        /// and exchange match it, and the mouse is not over that side's price box.
        /// </summary>
        private async void OnSnapshotChanged(QuoteSnapshot snapshot)
        {
            string exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(snapshot.MarketCode);
            if (HasQuoteCode('1') && snapshot.ProdCode == StockCodeBuy && exchangeType == ExchangeTypeBuy && !isMouseOverBuyEntrustPrice)
            {
                // Key20 picks which handicap level feeds the buy price; Handicap.None turns
                // automatic pricing off.
                Handicap handicap = SettingService.Read<Handicap>(SysSettingKeys.Key20);
                if (handicap != Handicap.None)
                {
                    EntrustPriceBuy = QuoteHelper.GetHandicapPrice(snapshot, handicap);
                    // 买入五档动态切换导致鼠标滚轮失效
                    if (FocusedElement == FocusedElement.EntrustTextBox_Buy)
                    {
                        // Resetting and, after 30 ms, restoring the focus makes the text box take
                        // focus again after the price is replaced.
                        FocusedElement = FocusedElement.Reset;
                        await Task.Delay(30);
                        FocusedElement = FocusedElement.EntrustTextBox_Buy;
                    }
                }
            }

            if (HasQuoteCode('2') && snapshot.ProdCode == StockCodeSell && exchangeType == ExchangeTypeSell && !isMouseOverSellEntrustPrice)
            {
                // Key21 is the sell side's handicap setting, handled the same way as the buy side.
                Handicap handicap = SettingService.Read<Handicap>(SysSettingKeys.Key21);
                if (handicap != Handicap.None)
                {
                    EntrustPriceSell = QuoteHelper.GetHandicapPrice(snapshot, handicap);
                    // 卖出五档动态切换导致鼠标滚轮失效
                    if (FocusedElement == FocusedElement.EntrustTextBox_Sell)
                    {
                        FocusedElement = FocusedElement.Reset;
                        await Task.Delay(30);
                        FocusedElement = FocusedElement.EntrustTextBox_Sell;
                    }
                }
            }
        }

        /// <summary>
        /// Enter either submits an order for the focused panel or moves focus to the next control;
        /// no other panel reacts.
        /// </summary>
        private async void BuyButtonEnterEvent(IShortcut shortcut)
        {
            if (FocusedPanel == FocusedPanel.BuyPanel)
            {
                if (FocusedElement == FocusedElement.EntrustTextBox_Buy)
                {
                    // When Key109 is on, Enter in the text box submits directly, but only if a
                    // positive amount is entered; otherwise it moves focus.
                    if (SettingService.Read<bool>(SysSettingKeys.Key109) && (EntrustAmountBuy ?? 0) > 0)
                        await StartEntrust('1');
                    else
                        MoveFocusHelper.MoveNextFocus(shortcut.Source);
                }
                else if(FocusedElement == FocusedElement.EntrustButton_Buy)
                {
                    await StartEntrust('1');
                }
                else
                {
                    MoveFocusHelper.MoveNextFocus(shortcut.Source);
                }
            }
            else if (FocusedPanel == FocusedPanel.SellPanel)
            {
                if (FocusedElement == FocusedElement.EntrustTextBox_Sell)
                {
                    if (SettingService.Read<bool>(SysSettingKeys.Key109) && (EntrustAmountSell ?? 0) > 0)
                        await StartEntrust('2');
                    else
                        MoveFocusHelper.MoveNextFocus(shortcut.Source);
                }
                else if (FocusedElement == FocusedElement.EntrustButton_Sell)
                {
                    await StartEntrust('2');
                }
                else
                {
                    MoveFocusHelper.MoveNextFocus(shortcut.Source);
                }
            }
        }

        private async Task<int> GetEntrustAmountBuy(double entrustBuyPrice)
        {
            // Key111 turns on clamping the typed amount to what the account can buy; when it is
            // off the typed amount is returned as is.
            if (SettingService.Read<bool>(SysSettingKeys.Key111))
            {
                int value;
                if(EntrustTypeBuy.EntrustType == '0')
                {
                    var result = await GetEnableQuery(StockCodeBuy, ExchangeTypeBuy, entrustBuyPrice, EntrustPropBuy.Key);
                    // For example, an enable amount of 800 and a typed 1000 give 800; the enable
                    // amount is used unscaled, and on error the typed amount is kept.
                    if (!result.HasError)
                        value = Math.Min(result.Response.EnableBuyAmount, (EntrustAmountBuy ?? 0));
                    else
                        value = (EntrustAmountBuy ?? 0);
                }
                else
                {
                    // This branch prices with EntrustPriceBuy, or the default buy price when it is
                    // null, instead of the parameter, and always sends entrust prop "0".
                    var result = await GetEnableQueryMax(ExchangeTypeBuy, StockCodeBuy, (EntrustPriceBuy ?? GetDefaultPrice('1')), EntrustTypeBuy.EntrustBS, "0", EntrustTypeBuy.EntrustType);
                    if (!result.HasError)
                        value = Math.Min(result.Response.EnableBuyAmount, (EntrustAmountBuy ?? 0));
                    else
                        value = (EntrustAmountBuy ?? 0);
                }
                return value;
            }
            else
            {
                return EntrustAmountBuy ?? 0;
            }
        }
    }
}
