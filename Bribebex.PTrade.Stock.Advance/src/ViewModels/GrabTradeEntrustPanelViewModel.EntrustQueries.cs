/*
 * Builds and sends buy and sell orders for a panel with separate buy and sell inputs, and runs the
 * queries that come before an order. For every call, UseCredit chooses between a credit path
 * through CreUser and an ordinary securities path through SecuUser. The order methods read the
 * side-specific panel fields by the direction char: '1' selects the buy side, and any other value
 * selects the sell side. Prices come from GetEntrustPrice. Single orders go out through the user's
 * Api and split orders through the user's BatchEntrust. The Enter shortcut calls
 * SubmitEntrustAsync once focus is on a ratio input. Every request built here, except the margin
 * max-buy and agreement queries, is tagged with TradeMenuId as its entrust source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

using dYbRdGlvEJfuD2uOgG;
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class GrabTradeEntrustPanelViewModel : ToolPlugin
    {
        internal async Task<Reply> EntrustAsync(char entrustBs)
        {
            // The collateral ratio result is sent only as the EntrustType of credit orders; the
            // ordinary request does not carry it.
            char entrustType = GetCollateralRatio(entrustBs);
            string stockType = entrustBs == '1' ? StockTypeBuy : StockTypeSell;
            string entrustProp = entrustBs == '1' ? EntrustPropBuy : EntrustPropSell;
            string exchangeType = entrustBs == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            string stockCode = entrustBs == '1' ? StockCodeBuy : StockCodeSell;
            // A null amount on the chosen side is sent as 0 and is not rejected here. For example,
            // EntrustAmountSell null with entrustBs '2' gives 0.
            int entrustAmount = entrustBs == '1' ? (EntrustAmountBuy ?? 0) : (EntrustAmountSell ?? 0);
            // The price is resolved from the same stock type, price type and market that were just
            // picked, so it matches the side the request is for.
            double entrustPrice = GetEntrustPrice(entrustBs, stockType, entrustProp, exchangeType);
            if (UseCredit)
            {
                var marginRequest = new MarginEntrustRequest(CreUser) {
                    ExchangeType = exchangeType,
                    StockCode = stockCode,
                    EntrustAmount = entrustAmount,
                    EntrustPrice = entrustPrice,
                    EntrustBs = entrustBs,
                    EntrustProp = entrustProp,
                    EntrustType = entrustType,
                };
                // Credit orders also carry the account's asset property and a '1' or '0' flag. The
                // flag comes from a boolean setting read at call time, so a changed setting
                // applies to the next order.
                marginRequest.AssetProp = CreUser.AssetProp;
                marginRequest.RegisteSureFlag = SettingService.Read<bool>(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(98614)) ? '1' : '0';
                marginRequest.PtEntrustSrc = TradeMenuId;
                return await CreUser.Api.MarginEntrust(marginRequest);
            }
            else
            {
                // Ordinary orders carry only the common fields and the entrust source; they have
                // no entrust type, asset property or flag.
                var request = new EntrustRequest(SecuUser) {
                    ExchangeType = exchangeType,
                    StockCode = stockCode,
                    EntrustPrice = entrustPrice,
                    EntrustAmount = entrustAmount,
                    EntrustBs = entrustBs,
                    EntrustProp = entrustProp,
                };
                request.PtEntrustSrc = TradeMenuId;
                return await SecuUser.Api.Entrust(request);
            }
        }

        /// <summary>
        /// Splits one order into one request per entry in amountList. All requests share side,
        /// code, market, price type and price. For example, amountList [300, 200] with entrustBs
        /// '1' gives two buy requests, one for 300 and one for 200, at one price. The panel's own
        /// amount does not become a request amount.
        /// </summary>
        internal async Task<Reply> BatchEntrustAsync(char entrustBs, List<int> amountList)
        {
            // The side fields and price are computed once before the requests are built, so
            // GetEntrustPrice runs once per batch and every split request gets the same result.
            var order = new { 
                entrustType = GetCollateralRatio(entrustBs),
                entrustProp = entrustBs == '1' ? EntrustPropBuy : EntrustPropSell,
                exchangeType = entrustBs == '1' ? ExchangeTypeBuy : ExchangeTypeSell,
                stockCode = entrustBs == '1' ? StockCodeBuy : StockCodeSell,
                entrustAmount = entrustBs == '1' ? (EntrustAmountBuy ?? 0) : (EntrustAmountSell ?? 0),
                entrustPrice = GetEntrustPrice(entrustBs, entrustBs == '1' ? StockTypeBuy : StockTypeSell, entrustBs == '1' ? EntrustPropBuy : EntrustPropSell, entrustBs == '1' ? ExchangeTypeBuy : ExchangeTypeSell),
            };
            if (UseCredit)
            {
                var marginRequests = amountList.Select(amount => new MarginEntrustRequest(CreUser) {
                    ExchangeType = order.exchangeType,
                    StockCode = order.stockCode,
                    EntrustAmount = amount,
                    EntrustPrice = order.entrustPrice,
                    EntrustBs = entrustBs,
                    EntrustProp = order.entrustProp,
                    EntrustType = order.entrustType,
                }).ToList();
                // The credit-only fields are set after construction, as in EntrustAsync. The flag
                // setting is read again for each request.
                marginRequests.ForEach(request => {
                    request.AssetProp = CreUser.AssetProp;
                    request.RegisteSureFlag = SettingService.Read<bool>(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(98614)) ? '1' : '0';
                    request.PtEntrustSrc = TradeMenuId;
                });
                // The whole list goes out in one call, and a single Reply comes back for the
                // batch.
                return await CreUser.BatchEntrust(marginRequests);
            }
            else
            {
                var requests = amountList.Select(amount => new EntrustRequest(SecuUser) {
                    ExchangeType = order.exchangeType,
                    EntrustBs = entrustBs,
                    StockCode = order.stockCode,
                    EntrustPrice = order.entrustPrice,
                    EntrustAmount = amount,
                    EntrustProp = order.entrustProp,
                }).ToList();
                requests.ForEach(request => request.PtEntrustSrc = TradeMenuId);
                return await SecuUser.BatchEntrust(requests);
            }
        }

        /// <summary>
        /// This handler is async void, so the shortcut caller cannot await it or see a failure of
        /// SubmitEntrustAsync through a task.
        /// </summary>
        private async void OnEnterShortcut(IShortcut shortcut)
        {
            // Enter submits only when the focused element is that panel's ratio input. On any
            // other element it moves focus to the next control. With neither panel focused, it
            // does nothing.
            if (FocusedPanel == FocusedPanel.BuyPanel)
            {
                if (FocusedElement == FocusedElement.InputBuyRatio)
                {
                    await SubmitEntrustAsync('1');
                }
                else
                {
                    MoveFocusHelper.MoveNextFocus(shortcut.Source);
                }
            }
            else if (FocusedPanel == FocusedPanel.SellPanel)
            {
                if (FocusedElement == FocusedElement.InputSellRatio)
                {
                    // The sell panel submits with direction '2'; the buy panel uses '1'.
                    await SubmitEntrustAsync('2');
                }
                else
                {
                    MoveFocusHelper.MoveNextFocus(shortcut.Source);
                }
            }
        }

        /// <summary>
        /// Fetches stock details for the code-entry step. The credit path sends direction, asset
        /// property and CashGroupProp '1'. The ordinary path sends only market, code and price
        /// type.
        /// </summary>
        private async Task<Reply<InputConfirmResponse>> QueryStockInfoAsync(string account, string stockCode, char entrustBs, string exchangeType, string entrustProp)
        {
            if (UseCredit)
            {
                var marginRequest = new SecuCodeEnterRequest(CreUser) {
                    EntrustProp = entrustProp,
                };
                marginRequest.AssetProp = CreUser.AssetProp;
                marginRequest.StockCode = stockCode;
                marginRequest.EntrustBs = entrustBs;
                marginRequest.ExchangeType = exchangeType;
                marginRequest.CashGroupProp = '1';
                marginRequest.PtEntrustSrc = TradeMenuId;
                // The service object comes from CompanyService for the current user, so the same
                // call can resolve to different implementations per user.
                return await CompanyService.Instance.GetCompany(CreUser).GetMarglorneVexInfo(marginRequest);
            }
            else
            {
                var request = new InputConfirmRequest(SecuUser) {
                    ExchangeType = exchangeType,
                    StockCode = stockCode,
                    EntrustProp = entrustProp,
                };
                request.PtEntrustSrc = TradeMenuId;
                return await CompanyService.Instance.GetCompany(SecuUser).GetStockInfo(request);
            }
        }

        //查单只股票可买
        internal async Task<Reply<EnableBuyQryResponse>> QueryEnableBuyAsync(string stockCode, string exchangeType, double price, string entrustProp)
        {
            // Direction is fixed to '1' because this query asks only how much can be bought. It
            // always uses SecuUser, whatever UseCredit is.
            var request = new EnableBuyQryRequest(SecuUser) {
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = price,
                EntrustProp = entrustProp,
                EntrustBs = '1',
            };
            request.PtEntrustSrc = TradeMenuId;
            return await CompanyService.Instance.GetCompany(SecuUser).GetEnableBuyQuery(request);
        }

        //融资融券查询最大可买
        internal async Task<Reply<EnableBuyQryResponse>> QueryMarginMaxBuyAsync(string stockCode, string exchangeType, double price, char entrustBs, string entrustProp, char entrustType)
        {
            // The caller supplies direction and entrust type, and the request goes straight to
            // CreUser.Api with CashGroupProp '1'.
            var request = new SecuMaxBuyQryRequest(CreUser) {
                ExchangeType = exchangeType,
                StockCode = stockCode,
                EntrustPrice = price,
                EntrustBs = entrustBs,
                EntrustProp = entrustProp,
                EntrustType = entrustType,
            };
            request.AssetProp = CreUser.AssetProp;
            request.CashGroupProp = '1';
            return await CreUser.Api.QuerySecuMaxBuy(request);
        }

        // 融资融券用
        internal async Task<Reply<ExteilgOfAgreementModelQryResponse>> QueryAgreementModelAsync(string stockCode, string exchangeType)
        {
            // The account-exchange type is the market code prefixed with "A0". For example,
            // exchangeType "2" gives "A02".
            var request = new ExteilgOfAgreementModelQryRequest(CreUser) {
                AcctExchType = $"A0{exchangeType}",
                StockCode = stockCode,
            };
            return await CreUser.Api.QryExteilgOfAgreementModel(request);
        }
    }
}
