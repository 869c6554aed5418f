/*
 * Runs the input-confirm step for the buy ('1') or sell ('2') side of a trade entry panel, then
 * refreshes that side's state and the amount it can entrust. Entrust calls InputConfirm for the
 * chosen security and shows the error on failure. On success, EntrustInputConfirm stores the
 * response in the side's fields, refreshes the name, unit, portfolio visibility, price and
 * handicap, and then calls a GetApportionableAmount overload. The buy overload works from a code
 * and exchange type, and the sell overload works from the stored confirm response. Both clear the
 * side's enable amount first and write a result only if the side's code and exchange type still
 * match the request, so a late reply for a security that has since changed is dropped.
 */
using System;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using QUABERIX.Common.Models;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.License;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using System.Windows.Interactivity;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class GrabTradeEntrustPanelViewModel : ToolPlugin
    {
        /// <summary>
        /// Any character other than '1' takes the sell branch, which always sends '2' to
        /// InputConfirm.
        /// </summary>
        public async Task Entrust(char entrustBS)
        {
            Reply<InputConfirmResponse> inputConfirmReply = new Reply<InputConfirmResponse>();
            if ('1' == entrustBS)
            {
                // The exchange type is derived from the quote's market code before the request,
                // and the confirmed value replaces it later in EntrustInputConfirm.
                ExchangeTypeBuy = MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCodeBuy.MarketCode);
                inputConfirmReply = await InputConfirm(ExchangeTypeBuy, QuoteCodeBuy.ProdCode, EntrustPropBuy, '1');
            }
            else
            {
                ExchangeTypeSell = MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCodeSell.MarketCode);
                inputConfirmReply = await InputConfirm(ExchangeTypeSell, QuoteCodeSell.ProdCode, EntrustPropSell, '2');
            }
            if (inputConfirmReply.HasError)
            {
                // Error 101015 also resets the entrust property combo box for this side before the
                // error message is shown.
                if (inputConfirmReply.ErrorNo == 101015)
                {
                    this.ReSetEntrustPropComboBox(entrustBS);
                }
                Bribebex.WPF.Core.MessageBox.Error(inputConfirmReply.ErrorInfo, Properties.Resources.Title_Error);
            }
            else
            {
                await EntrustInputConfirm(entrustBS, inputConfirmReply.Response);
            }
        }

        private async Task EntrustInputConfirm(char entrustBS, InputConfirmResponse inputConfirm)
        {
            if (entrustBS == '1')
            {
                // The sell-side response kept here is what the sell overload of
                // GetApportionableAmount reads its code and exchange type from.
                inputConfirmBuy = inputConfirm;
                stockNameBuy = inputConfirm.StockName;
                StockTypeBuy = inputConfirm.StockType;
                ExchangeTypeBuy = inputConfirm.ExchangeType;
            }
            else
            {
                inputConfirmSell = inputConfirm;
                stockNameSell = inputConfirm.StockName;
                StockTypeSell = inputConfirm.StockType;
                ExchangeTypeSell = inputConfirm.ExchangeType;
            }
            // These refresh calls run after the side's fields are set, so they see the newly
            // confirmed security.
            this.GetQuoteBasicInfo(entrustBS);
            this.GetEntrustNameByDifferentConds(entrustBS);
            this.UpdateEntrustAmountUnit(entrustBS);
            this.DeterminePortfolioVisibility(entrustBS);

            if (entrustBS == '1')
            {
                // When the handicap price is null, GetDefaultPrice is used for the amount query
                // instead.
                EntrustPriceBuy = this.GetHandicapPrice(entrustBS);
                // Invoke runs GetHandicapBuy on the UI thread and blocks until it finishes.
                Application.Current.Dispatcher.Invoke(this.GetHandicapBuy);
                await GetApportionableAmount(this.StockCodeBuy, this.ExchangeTypeBuy, (double)(this.EntrustPriceBuy ?? this.GetDefaultPrice()), this.EntrustPropBuy);
            }
            else
            {
                EntrustPriceSell = this.GetHandicapPrice(entrustBS);
                Application.Current.Dispatcher.Invoke(this.GetHandicapSell);
                await GetApportionableAmount(this.inputConfirmSell, (double)(this.EntrustPriceSell ?? this.GetDefaultPrice()), this.EntrustPropSell);
            }
            this.PropMyStock(entrustBS);
        }



        /// <summary>
        /// Does nothing when CheckParamter fails for the side. On the sell side, InputConfirm is
        /// repeated to refresh inputConfirmSell first, and if it errors, EnableAmountSell keeps its
        /// previous value.
        /// </summary>
        private async Task CalEnableAmountAsync(char entrustBS)
        {
            if (this.CheckParamter(entrustBS))
            {
                string exchangeType = entrustBS == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
                string stockCode = entrustBS == '1' ? StockCodeBuy : StockCodeSell;
                string entrustPropTemp = entrustBS == '1' ? EntrustPropBuy : EntrustPropSell;

                // A null side price falls back to GetDefaultPrice, so the amount query always gets
                // a number.
                double entrustPriceTemp = 0;
                if (entrustBS == '1')
                {
                    entrustPriceTemp = EntrustPriceBuy ?? this.GetDefaultPrice();
                }
                else
                {
                    entrustPriceTemp = EntrustPriceSell ?? this.GetDefaultPrice();
                }

                if (entrustBS == '1')
                {
                    await this.GetApportionableAmount(stockCode, exchangeType, entrustPriceTemp, entrustPropTemp);
                }
                else
                {
                    var reply = await this.InputConfirm(exchangeType, stockCode, entrustPropTemp, entrustBS);
                    if (!reply.HasError)
                    {
                        this.inputConfirmSell = reply.Response;
                        await this.GetApportionableAmount(this.inputConfirmSell, entrustPriceTemp, entrustPropTemp);
                    }
                }
            }
        }

        private async Task GetApportionableAmount(string stockCode, string exchangeType, double entrustPrice, string entrustProp)
        {
            // Cleared first so that a failed check, an error reply or a stale reply leaves null
            // rather than the amount for a previous security.
            this.EnableAmountBuy = null;
            // The check is made for the buy side regardless of the arguments passed in.
            if (this.CheckParamter('1'))
            {
                if (this.UseCredit)
                {
                    var creditReply = await this.GetCreditEnableAmount(exchangeType, stockCode, entrustPrice, entrustProp, '1', this.GetCreditEntrustType('1'));
                    // The comparison is made after the await, because the user may have switched
                    // the buy security while the request was running.
                    if (!creditReply.HasError && StockCodeBuy == stockCode && ExchangeTypeBuy == exchangeType)
                    {
                        this.EnableAmountBuy = creditReply.Response.EnableBuyAmount;
                    }
                }
                else
                {
                    var reply = await this.GetEnableAmount(exchangeType, stockCode, entrustPrice, entrustProp);
                    if (!reply.HasError && StockCodeBuy == stockCode && ExchangeTypeBuy == exchangeType)
                    {
                        this.EnableAmountBuy = reply.Response.EnableBuyAmount;
                    }
                }
            }
        }

        private async Task GetApportionableAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp)
        {
            // As on the buy side, the amount is reset before the query, so a mismatch or credit
            // error leaves null.
            this.EnableAmountSell = null;
            if (this.UseCredit)
            {
                var creditReply = await this.GetCreditEnableAmount(inputConfirmResult.ExchangeType, inputConfirmResult.StockCode, entrustPrice, entrustProp, '2', this.GetCreditEntrustType('2'));
                if (!creditReply.HasError && StockCodeSell == inputConfirmResult.StockCode && ExchangeTypeSell == inputConfirmResult.ExchangeType)
                {
                    // The credit reply's EnableAmount is used for sells, while the buy side reads
                    // EnableBuyAmount.
                    this.EnableAmountSell = creditReply.Response.EnableAmount;
                }
            }
            else
            {
                // Without credit, the sellable amount comes from the company service for the
                // current user, built from the whole confirm response.
                var enableAmount = await CompanyService.Instance.GetCompany(this.SecuUser).GetEnableSellAmount(inputConfirmResult, entrustPrice, entrustProp);
                if (inputConfirmResult.StockCode == StockCodeSell && inputConfirmResult.ExchangeType == ExchangeTypeSell)
                {
                    this.EnableAmountSell = enableAmount;
                }
            }
        }
    }
}
