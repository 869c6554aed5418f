/*
 * Runs the buy and sell sides of a quick order-entry view, with '1' meaning buy and '2' meaning
 * sell throughout. Refresh and submit paths both end in ValidateInput, which asks the trade API to
 * confirm the stock for one side. On success UpdateInputAvaliableValue stores the confirm response
 * and refreshes the side's name, intervals, units and entrust types. It then sets the default
 * price, queries the enable amount, sets the default amount and subscribes to snapshots. Each side
 * keeps its own fields, and later enable-amount and last-price queries read the stored sell
 * confirm response.
 */
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Bribebex.Core;
    using Bribebex.License;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.TradeApi;
    using Bribebex.WPF.Controls;
    using Bribebex.WPF.Core;
    using Application = System.Windows.Application;

    public partial class QuickEntrustViewModel : ToolPlugin
    {
        async private void OnSubmitExecuted()
        {
            // Under the FixedPrice handicap setting, a buy price of exactly zero is raised by one
            // interval, so 0 with an interval of 0.01 becomes 0.01. A null price stays null
            // because lifted addition with null yields null, and GetDefaultPrice covers that case
            // below.
            if (SettingService.Read<Handicap>(SettingItems.Handicap) == Handicap.FixedPrice)
            {
                if (this.EntrustPriceBuy.GetValueOrDefault().DoubleEquals(0))
                    this.EntrustPriceBuy = this.EntrustPriceBuy + this.EntrustPriceBuyInterval;
            }
            // Buy side passes the code and exchange type to GetBuyEnableAmount, while the sell side
            // passes the stored confirm reply instead. When no entrust price is set, GetDefaultPrice
            // supplies the price.
            await this.GetBuyEnableAmount(this.ExchangeTypeBuy, this.StockCodeBuy, this.EntrustPriceBuy ?? this.GetDefaultPrice('1'), this.EntrustPropBuy.Key, false);

            // CheckEntrust is async void and is not awaited, so this handler returns while
            // validation is still running. Validation starts only after the awaited enable-amount
            // query above has finished.
            this.CheckEntrust('1');

        }

        async private void RefreshInputBuy()
        {
            // The cash-group flag is cleared before the buy side is revalidated.
            this.IsCashGroupPropBuy = false;
            await this.ValidateInput('1');
        }

        async private void OnSubmitExecutedSell()
        {
            // This applies the same zero-price adjustment as the buy handler, using the sell price
            // and sell interval.
            if (SettingService.Read<Handicap>(SettingItems.Handicap) == Handicap.FixedPrice)
            {
                if (this.EntrustPriceSell.GetValueOrDefault().DoubleEquals(0))
                    this.EntrustPriceSell = this.EntrustPriceSell + this.EntrustPriceSellInterval;
            }
            // The enable-amount query is skipped when the sell entrust type is '0'. Validation at
            // the end still runs in every case.
            if (this.EntrustTypeSell.EntrustType != '0')
            {
                await this.GetSellEnableAmount(this._sellConfirmResponse, this.EntrustPriceSell ?? this.GetDefaultPrice('2'), this.EntrustPropSell.Key, false);
            }
            this.CheckEntrust('2');
        }

        async private void RefreshInputSell()
        {
            this.IsCashGroupPropSell = false;
            // For a sell entry with entrust type '7', the first entrust property whose key is a
            // substring of "T+" (for example "T" or "T+") becomes the selection before validation.
            // If no key matches, the current selection is kept.
            if (this.EntrustTypeSell.EntrustBS == '2'
                && this.EntrustTypeSell.EntrustType == '7')
            {
                if (this.EntrustPropsSell.Any( i => "T+".Contains( i.Key ) ))
                {
                    this.EntrustPropSell = this.EntrustPropsSell.First( i => "T+".Contains( i.Key ) );
                }
            }
            await this.ValidateInput('2');
        }

        async private void CheckEntrust(char entrustBS)
        {
            await this.ValidateInput(entrustBS);
        }

        /// <summary>
        /// Sends an input-confirm request for one side and, on success, passes the response to
        /// UpdateInputAvaliableValue. On failure the error text is shown in a message box and
        /// nothing else on that side is updated.
        /// </summary>
        private async Task ValidateInput( char entrustBs )
        {
            Reply<InputConfirmResponse> inputConfirmReply = new Reply<InputConfirmResponse>();

            if (entrustBs == '1')
            {
                // Both confirmed flags for the side are cleared before every confirm request,
                // whether that request later succeeds or fails.
                this._buyAmountConfirmed         = false;
                this._buyPriceConfirmed     = false;
                // The exchange type is derived from the quote's market code for the request.
                // UpdateInputAvaliableValue later overwrites it with the exchange type returned in
                // the response.
                this.ExchangeTypeBuy            = this.QuoteCodeBuy.MarketCode.MarketCodeToExchangeType();
                var inputConfirmRequest         = new InputConfirmRequest( this.SecuUser ) { ExchangeType = this.ExchangeTypeBuy, StockCode = this.QuoteCodeBuy.ProdCode , EntrustProp = this.EntrustPropBuy.Key };
                inputConfirmRequest.PtEntrustSrc = this.TradeMenuId; //委托来源，委托录入界面
                inputConfirmReply = await this.InputConfirm(inputConfirmRequest);
            }
            else
            {
                this._sellAmountConfirmed        = false;
                this._sellPriceConfirmed    = false;
                this.ExchangeTypeSell           = this.QuoteCodeSell.MarketCode.MarketCodeToExchangeType();
                var inputConfirmRequest         = new InputConfirmRequest( this.SecuUser ) { ExchangeType = this.ExchangeTypeSell, StockCode = this.QuoteCodeSell.ProdCode, EntrustProp = this.EntrustPropSell.Key };
                inputConfirmRequest.PtEntrustSrc = this.TradeMenuId; //委托来源，委托录入界面
                inputConfirmReply = await this.InputConfirm(inputConfirmRequest);
            }

            if (inputConfirmReply.HasError)
            {
                // Error 101015 additionally calls UpdateEntrustPropStatus for the side before the
                // message box is shown.
                if (inputConfirmReply.ErrorNo == 101015)
                    this.UpdateEntrustPropStatus(entrustBs);
                MessageBox.Error( inputConfirmReply.ErrorInfo, "验证错误" );
            }
            else
            {
                var inputConfirmResponse = inputConfirmReply.Response;

                await UpdateInputAvaliableValue(entrustBs, inputConfirmResponse);
            }
        }

        private async Task UpdateInputAvaliableValue( char entrustBs, InputConfirmResponse inputConfirm )
        {
            if (entrustBs == '1')
            {
                // The response is stored first because the sell enable-amount query below is
                // passed _sellConfirmResponse, so it works from the new response.
                this._buyConfirmResponse = inputConfirm;
                this._buyStockName = inputConfirm.StockName;
                this.StockTypeBuy = inputConfirm.StockType;
                this.ExchangeTypeBuy = inputConfirm.ExchangeType;
            }
            else
            {
                this._sellConfirmResponse = inputConfirm;
                this._sellStockName = inputConfirm.StockName;
                this.StockTypeSell = inputConfirm.StockType;
                this.ExchangeTypeSell = inputConfirm.ExchangeType;
            }


            this.UpdateEntrustBuyNameSellName(entrustBs);
            this.UpdateEntrustAmountPriceInterval(entrustBs);
            this.UpdateEntrustAmountUnit(entrustBs);
            this.UpdateEntrustTypeSource(entrustBs);
            if (entrustBs == '1')
            {
                // The default price is set before GetBuyEnableAmount so that the enable amount is computed from
                // it. The default amount is set afterwards, once the range is known.
                this.EntrustPriceBuy = this.GetEntrustPrice(entrustBs);
                // Dispatcher.Invoke runs the exchange-time initialisation on the UI thread and
                // blocks until it finishes, before the enable-amount query starts.
                Application.Current.Dispatcher.Invoke(() => this.InitCurrentExchangTimeBuy());
                // The last argument is true here, while the submit and last-price paths pass
                // false.
                await this.GetBuyEnableAmount(this.ExchangeTypeBuy, this.StockCodeBuy, this.EntrustPriceBuy ?? this.GetDefaultPrice('1'), this.EntrustPropBuy.Key, true);
                this.EntrustAmountBuy = this.GetEntrustAmount(entrustBs);
            }
            else
            {
                this.EntrustPriceSell = this.GetEntrustPrice(entrustBs);
                Application.Current.Dispatcher.Invoke(() => this.InitCurrentExchangTimeSell());
                await this.GetSellEnableAmount(this._sellConfirmResponse, this.EntrustPriceSell ?? this.GetDefaultPrice('2'), this.EntrustPropSell.Key, true);
                this.EntrustAmountSell = this.GetEntrustAmount(entrustBs);
            }

            // Subscribes to quote snapshots for the quote code of the side that was just
            // validated.
            this.SubscribeSnapshot((entrustBs == '1') ? this.QuoteCodeBuy : this.QuoteCodeSell);
        }

        /// <summary>
        /// 更新最新价相关信息
        /// </summary>
        /// <param name="entrustBs">区分买卖</param>
        /// <returns></returns>
        private async Task UpdateLastPrice( char entrustBs )
        {
            // Runs only when the side shows the non-fixed-price entrust-type control; otherwise
            // nothing is queried. It re-confirms the current code and recomputes the enable amount
            // at the entered price, or at the default price when none is entered.
            if (this.ShowNotFixedPriceEntrustTypeControl(entrustBs))
            {
                string exchangeType = entrustBs == '1' ? this.ExchangeTypeBuy : this.ExchangeTypeSell;
                string stockCode = entrustBs == '1' ? this.StockCodeBuy : this.StockCodeSell;
                string entrustProp = entrustBs == '1' ? this.EntrustPropBuy.Key : this.EntrustPropSell.Key;

                double price = entrustBs == '1' ? this.EntrustPriceBuy ?? this.GetDefaultPrice('1') : this.EntrustPriceSell ?? this.GetDefaultPrice('2');
                var request3 = new InputConfirmRequest(this.SecuUser) { ExchangeType = exchangeType, StockCode = stockCode, EntrustProp = entrustProp };
                request3.PtEntrustSrc = this.TradeMenuId; //委托来源，委托录入界面
                var confirmReply = await this.InputConfirm(request3);
                // A failed confirm is ignored here: no message is shown, and the stored confirm
                // response and enable amount stay as they were.
                if (!confirmReply.HasError)
                {
                    if (entrustBs == '1')
                    {
                        this._buyConfirmResponse = confirmReply.Response;
                        await this.GetBuyEnableAmount(exchangeType, stockCode, price, entrustProp, false);
                    }
                    else
                    {
                        this._sellConfirmResponse = confirmReply.Response;
                        await this.GetSellEnableAmount(this._sellConfirmResponse, price, entrustProp, false);
                    }
                }
            }
        }
    }
}
