/*
 * Handles the buy and sell sides of a quick-trade panel when a security code is entered or
 * switched. It looks up the security and stores the response per side. It then updates the price
 * cage, order types, amount precision and order status, recomputes the price and the enable
 * amount, and subscribes to quotes. The side is chosen by a char: '1' selects the buy fields, and
 * any other value selects the sell fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QUABERIX.Common.Models;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class FastTradePanelViewModel : ToolPlugin
    {
        #region Methods
        /// <summary>
        /// Copies the focused side's security to the other side so both panels trade the same code,
        /// then refreshes only the other side. A new QuoteCode is built rather than sharing the
        /// instance, and nothing happens if Check fails for the focused side. Because this method
        /// is async void, callers cannot await it or catch its exceptions.
        /// </summary>
        private async void ConvertStockCode()
        {
            if (FocusedPanel == FocusedPanel.BuyPanel)
            {
                if (Check('1'))
                {
                    QuoteCodeSell = new QuoteCode() { ProdCode = QuoteCodeBuy.ProdCode, MarketCode = QuoteCodeBuy.MarketCode };
                    StockCodeSell = QuoteCodeSell.ProdCode;

                    await RefreshInputConfirm('2');
                }
            }
            else
            {
                if (Check('2'))
                {
                    QuoteCodeBuy = new QuoteCode() { ProdCode = QuoteCodeSell.ProdCode, MarketCode = QuoteCodeSell.MarketCode };
                    StockCodeBuy = QuoteCodeBuy.ProdCode;

                    await RefreshInputConfirm('1');
                }
            }
        }

        /// <summary>
        /// An async void wrapper so a command or event can start Entrust without awaiting it. An
        /// exception from Entrust surfaces on the synchronization context instead of reaching the
        /// caller.
        /// </summary>
        private async void OnEntrust(char entrustBS)
        {
            await this.Entrust(entrustBS);
        }

        private async void AdjustEntrustPriceBuy()
        {
            // Under the LastPrice handicap setting, a zero buy price is moved up by one interval;
            // for example, 0 with an interval of 0.01 becomes 0.01.
            if (SettingService.Read<Handicap>("HandicapSetting") == Handicap.LastPrice)
            {
                if (DoubleHelper.DoubleEquals(this.EntrustPriceBuy ?? 0d, 0d))
                {
                    this.EntrustPriceBuy = this.EntrustPriceBuy + this.EntrustPriceBuyInterval;
                }
            }

            // Falls back to the default price when the buy price is null. The amount watch then
            // runs after the refresh so it sees the new enable amount.
            await this.RefreshEnableAmountBuy(ExchangeTypeBuy, StockCodeBuy, this.EntrustPriceBuy ?? this.GetDefaultEntrustPrice(), this.EntrustPropBuy);
            this.EntrustAmountBuyChangedWatch();
        }

        /// <summary>
        /// Resets the side's confirmed and max-queried flags before the lookup, so stale results
        /// are not treated as current. The exchange type is derived from the market code and is
        /// later overwritten by the response.
        /// </summary>
        private async Task QueryInputConfirm(char entrustBs)
        {
            var operate = new Reply<InputConfirmResponse>();
            if (entrustBs == '1')
            {
                this.buyInputConfirmed = false;
                this.buyMaxAmountQueried = false;

                this.ExchangeTypeBuy = MarketExchangeTypeHelper.MarketCodeToExchangeType(this.QuoteCodeBuy.MarketCode);
                operate = await this.GetStockInfo(this.ExchangeTypeBuy, this.QuoteCodeBuy.ProdCode, this.EntrustPropBuy);
            }
            else
            {
                this.sellInputConfirmed = false;
                this.sellMaxAmountQueried = false;

                this.ExchangeTypeSell = MarketExchangeTypeHelper.MarketCodeToExchangeType(this.QuoteCodeSell.MarketCode);
                operate = await this.GetStockInfo(this.ExchangeTypeSell, this.QuoteCodeSell.ProdCode, this.EntrustPropSell);
            }

            if (operate.HasError)
            {
                // Error 101015 also clears the side's entry info. Every error shows a message box
                // and stops before HandleInputConfirm.
                if (operate.ErrorNo == 101015)
                {
                    ClearEntrustInfo(entrustBs);
                }

                MessageBox.Error(operate.ErrorInfo, "查询标的失败");
                return;
            }

            InputConfirmResponse inputConfirm = operate.Response;
            await this.HandleInputConfirm(entrustBs, inputConfirm);
        }

        private async Task HandleInputConfirm(char entrustBs, InputConfirmResponse inputConfirm)
        {
            #region 查询标的响应

            if (entrustBs == '1')
            {
                // The stored response is reused later by RefreshEnableAmountSell and by any later
                // refresh.
                this.buyInputConfirm = inputConfirm;

                ///标的名称
                stockNameBuy = inputConfirm.StockName;
                this.StockTypeBuy = inputConfirm.StockType;
                this.ExchangeTypeBuy = inputConfirm.ExchangeType;
            }
            else
            {
                this.sellInputConfirm = inputConfirm;

                ///标的名称
                stockNameSell = inputConfirm.StockName;
                this.StockTypeSell = inputConfirm.StockType;
                this.ExchangeTypeSell = inputConfirm.ExchangeType;
            }

            #endregion

            ///价格笼子&&报单类型
            UpdatePriceCage(entrustBs);

            ///报单类型
            UpdateEntrustPropList(entrustBs);

            ///报单数量精度
            UpdateEntrustAmountUnit(entrustBs);

            ///报单状态检查
            this.CheckEntrustStatus(entrustBs);

            if (entrustBs == '1')
            {
                this.EntrustPriceBuy = this.CalcutePrice(entrustBs);
                // Invoke runs the setter on the UI thread and blocks until it finishes, because
                // code after an await may not resume on the UI thread.
                Application.Current.Dispatcher.Invoke(() => this.SelectedNumberWorthBuy = defaultNumberWorth);

                // The max amount must be known before CalculateEnableAmount runs, so this query
                // is awaited first. Sell passes the whole lookup response, while buy passes code
                // and exchange.
                await this.RefreshEnableAmountBuy(ExchangeTypeBuy, StockCodeBuy, this.EntrustPriceBuy ?? this.GetDefaultEntrustPrice(), this.EntrustPropBuy);
                this.EntrustAmountBuy = this.CalculateEnableAmount(entrustBs);
            }
            else
            {
                this.EntrustPriceSell = this.CalcutePrice(entrustBs);
                Application.Current.Dispatcher.Invoke(() => this.SelectedNumberWorthSell = defaultNumberWorth);

                await this.RefreshEnableAmountSell(this.sellInputConfirm, this.EntrustPriceSell ?? this.GetDefaultEntrustPrice(), this.EntrustPropSell);
                this.EntrustAmountSell = this.CalculateEnableAmount(entrustBs);
            }

            ///订阅盘口行情
            Subscribe(entrustBs == '1' ? QuoteCodeBuy : QuoteCodeSell);
        }

        /// <summary>
        /// Performs a lighter re-query than HandleInputConfirm. It reuses the side's current code,
        /// exchange and order type, stores the new response, and refreshes the enable amount. It
        /// does not recompute the price or subscribe to quotes. When the side's price is null, the
        /// default price is used.
        /// </summary>
        private async Task RefreshInputConfirm(char entrustBs)
        {
            if (!this.Check(entrustBs))
            {
                return;
            }

            string exchangeType = ((entrustBs == '1') ? this.ExchangeTypeBuy : this.ExchangeTypeSell);
            string stockCode = ((entrustBs == '1') ? this.StockCodeBuy : this.StockCodeSell);
            string entrustProp = ((entrustBs == '1') ? this.EntrustPropBuy : this.EntrustPropSell);
            double entrustPrice = ((entrustBs == '1') ? this.EntrustPriceBuy : this.EntrustPriceSell) ?? this.GetDefaultEntrustPrice();

            var inputConfirmReply = await this.GetStockInfo(exchangeType, stockCode, entrustProp);

            if (inputConfirmReply.HasError)
            {
                // Unlike QueryInputConfirm, a failed lookup here clears the confirm screen without
                // showing a message.
                this.ClearConfirmScreen(entrustBs);
                return;
            }

            if (entrustBs == '1')
            {
                this.buyInputConfirm = inputConfirmReply.Response;

                await this.RefreshEnableAmountBuy(exchangeType, stockCode, entrustPrice, entrustProp);
            }
            else
            {
                this.sellInputConfirm = inputConfirmReply.Response;

                await this.RefreshEnableAmountSell(this.sellInputConfirm, entrustPrice, entrustProp);
            }
        }
        #endregion
    }
}
