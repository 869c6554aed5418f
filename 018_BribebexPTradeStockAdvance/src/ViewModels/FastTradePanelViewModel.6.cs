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
        /// Copies the focused side's instrument to the other side, then reloads that side's lookup.
        /// A new QuoteCode is built rather than sharing the reference, so later edits on one side
        /// do not change the other.
        /// </summary>
        private async void ConvertStockCode()
        {
            if (FocusedPanel == FocusedPanel.Buy)
            {
                if (HasStockCode('1'))
                {
                    QuoteCodeSell = new QuoteCode() { ProdCode = QuoteCodeBuy.ProdCode, MarketCode = QuoteCodeBuy.MarketCode };
                    StockCodeSell = QuoteCodeSell.ProdCode;

                    await RefreshInputConfirm('2');
                }
            }
            else
            {
                if (HasStockCode('2'))
                {
                    QuoteCodeBuy = new QuoteCode() { ProdCode = QuoteCodeSell.ProdCode, MarketCode = QuoteCodeSell.MarketCode };
                    StockCodeBuy = QuoteCodeBuy.ProdCode;

                    await RefreshInputConfirm('1');
                }
            }
        }

        /// <summary>
        /// Each check below stops the order silently on failure. A check returns early, so the
        /// shortcut after ProcessEntrust only runs once every rule has passed.
        /// </summary>
        private async Task Handle(char entrustBs)
        {
            if (!this.CanHandle(entrustBs))
            {
                return;
            }

            #region 委托价格

            // Only the buy side re-sends the price/prop change before the amount checks. The
            // result is kept in transmitResultBuy.
            if (entrustBs == '1')
            {
                this.transmitResultBuy = await this.TransmitEntrustPropChange(this.EntrustPriceBuy.Value);
            }

            #endregion

            #region 委托数量

            if (!this.IsEntrustAmountValid(entrustBs))
            {
                return;
            }

            // Lot-size rules depend on the instrument class. Stocks and bonds must be a whole
            // multiple of the amount unit, and funds a whole multiple of the quote unit amount.
            if (this.IsStockOrBond() && !this.IsIntegerMultipleOfAmountUnit(entrustBs))
            {
                return;
            }

            if (this.IsFund() && !this.IsIntegerMultipleOfQuoteUnitAmount(entrustBs))
            {
                return;
            }

            #endregion

            #region 委托金额

            if (!this.IsEntrustMoneyValid(entrustBs))
            {
                return;
            }

            #endregion

            #region 买入卖出数量联动

            if (this.IsAmountLinkageEnabled())
            {
                if (this.CheckAmountLinkage(entrustBs) == false)
                {
                    return;
                }
            }

            // When the sides are linked, submitting one side resets the opposite side's amount to
            // 0.
            if (entrustBs == '1' && this.IsSellRelation)
            {
                EntrustAmountSell = 0;
            }

            if (entrustBs == '2' && this.IsBuyRelation)
            {
                EntrustAmountBuy = 0;
            }

            #endregion

            // Error state is reset just before processing, so messages from an earlier attempt do
            // not carry into this order.
            this.HasError = false;
            this.errorMessages = new List<string>();

            this.ProcessEntrust(entrustBs);
            
            if (SettingService.Read<bool>("ShortcutEnabled"))
            {
                // The shortcut key follows the side: '1' maps to BuyOrder, anything else to
                // SellOrder.
                IShortcut shortcut = new Shortcut { Key = entrustBs == '1' ? "BuyOrder" : "SellOrder" };
                await HandleShortcut(shortcut);
            }
        }

        /// <summary>
        /// Async void: exceptions from EntrustAsync are not returned to the caller.
        /// </summary>
        private async void OnEntrust(char entrustBS)
        {
            await this.EntrustAsync(entrustBS);
        }

        private async void AdjustEntrustPriceBuy()
        {
            // In LatestPrice mode, a buy price that is null or 0 is nudged by one interval before
            // the max amount is queried. If EntrustPriceBuy is null, the sum stays null and the
            // default price is used below.
            if (SettingService.Read<Handicap>("HandicapSetting") == Handicap.LatestPrice)
            {
                if (DoubleHelper.DoubleEquals(this.EntrustPriceBuy ?? 0d, 0d))
                {
                    this.EntrustPriceBuy = this.EntrustPriceBuy + this.EntrustPriceBuyInterval;
                }
            }

            await this.QueryMaxBuyAmount(StockCodeBuy, ExchangeTypeBuy, this.EntrustPriceBuy ?? this.GetDefaultEntrustPrice(), this.EntrustPropBuy);
            this.RefreshEntrustAmount('1');
        }

        private async Task QueryInputConfirm(char entrustBs)
        {
            var operate = new Reply<InputConfirmResponse>();
            if (entrustBs == '1')
            {
                // The confirmed and max-amount flags are cleared before the request, so a failed
                // or in-flight lookup leaves the side marked unconfirmed.
                this.buyInputConfirmed = false;
                this.buyMaxAmountQueried = false;

                this.ExchangeTypeBuy = MarketExchangeTypeHelper.MarketCodeToExchangeType(this.QuoteCodeBuy.MarketCode);
                operate = await this.RequestInputConfirm(this.ExchangeTypeBuy, this.QuoteCodeBuy.ProdCode, this.EntrustPropBuy);
            }
            else
            {
                this.sellInputConfirmed = false;
                this.sellMaxAmountQueried = false;

                this.ExchangeTypeSell = MarketExchangeTypeHelper.MarketCodeToExchangeType(this.QuoteCodeSell.MarketCode);
                operate = await this.RequestInputConfirm(this.ExchangeTypeSell, this.QuoteCodeSell.ProdCode, this.EntrustPropSell);
            }

            if (operate.HasError)
            {
                // Error 101015 also triggers a price inquiry for that side. The error box is still
                // shown afterwards.
                if (operate.ErrorNo == 101015)
                {
                    InquiryPrice(entrustBs);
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
                this.EntrustPriceBuy = this.GetInitialEntrustPrice(entrustBs);
                // This property is set on the UI thread, as it is likely bound to a view control.
                Application.Current.Dispatcher.Invoke(() => this.SelectedNumberWorthBuy = defaultNumberWorth);

                // The max amount must be known before GetInitialEntrustAmount runs, so this query
                // is awaited first. Sell passes the whole lookup response, while buy passes code
                // and exchange.
                await this.QueryMaxBuyAmount(StockCodeBuy, ExchangeTypeBuy, this.EntrustPriceBuy ?? this.GetDefaultEntrustPrice(), this.EntrustPropBuy);
                this.EntrustAmountBuy = this.GetInitialEntrustAmount(entrustBs);
            }
            else
            {
                this.EntrustPriceSell = this.GetInitialEntrustPrice(entrustBs);
                Application.Current.Dispatcher.Invoke(() => this.SelectedNumberWorthSell = defaultNumberWorth);

                await this.QueryMaxSellAmount(this.sellInputConfirm, this.EntrustPriceSell ?? this.GetDefaultEntrustPrice(), this.EntrustPropSell);
                this.EntrustAmountSell = this.GetInitialEntrustAmount(entrustBs);
            }

            ///订阅盘口行情
            SubscribeHandicap(entrustBs == '1' ? QuoteCodeBuy : QuoteCodeSell);
        }

        /// <summary>
        /// Lighter refresh than QueryInputConfirm. It reuses the current exchange, code, prop and
        /// price, and only updates the cached lookup and the max amount. On error, that side's
        /// lookup is cleared.
        /// </summary>
        private async Task RefreshInputConfirm(char entrustBs)
        {
            if (!this.HasStockCode(entrustBs))
            {
                return;
            }

            string exchangeType = ((entrustBs == '1') ? this.ExchangeTypeBuy : this.ExchangeTypeSell);
            string stockCode = ((entrustBs == '1') ? this.StockCodeBuy : this.StockCodeSell);
            string entrustProp = ((entrustBs == '1') ? this.EntrustPropBuy : this.EntrustPropSell);
            // A null price falls back to the default price for the max-amount query.
            double entrustPrice = ((entrustBs == '1') ? this.EntrustPriceBuy : this.EntrustPriceSell) ?? this.GetDefaultEntrustPrice();

            var inputConfirmReply = await this.RequestInputConfirm(exchangeType, stockCode, entrustProp);

            if (inputConfirmReply.HasError)
            {
                this.ClearInputConfirm(entrustBs);
                return;
            }

            if (entrustBs == '1')
            {
                this.buyInputConfirm = inputConfirmReply.Response;

                await this.QueryMaxBuyAmount(stockCode, exchangeType, entrustPrice, entrustProp);
            }
            else
            {
                this.sellInputConfirm = inputConfirmReply.Response;

                await this.QueryMaxSellAmount(this.sellInputConfirm, entrustPrice, entrustProp);
            }
        }
        #endregion
    }
}
