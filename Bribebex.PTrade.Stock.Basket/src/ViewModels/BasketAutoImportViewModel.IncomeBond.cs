/*
 * Sends income-bond subscription and put-back orders, their withdrawals, and two Extfin entrust
 * requests for items of an imported basket, each through the logged-in user's trade Api. Every
 * method takes a User and one BasketImportEntrustInfo. It builds a request from the item's fields
 * plus the view model's OpEntrustWay and TradeMenuId and the user's AssetProp, awaits the Api
 * call, and writes the outcome back onto the item. The item is then appended to the shared
 * _resultEntrustBlockEntr list with DealFlag set to "1". Because the methods are async void, a
 * caller cannot await them, so each item is added only after its reply arrives, possibly after the
 * caller has moved on.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Interop;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Core.Helper;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.PTrade.Stock.Basket.Views;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    /// <summary>
    /// 篮子自动导入代码
    /// </summary>
    public partial class BasketAutoImportViewModel : ToolPlugin
    {
        #region 临时

        /// <summary>
        /// Submits one income-bond subscription for an imported basket item. Every path ends by
        /// setting DealFlag to "1" and adding the item to _resultEntrustBlockEntr, so each item appears in the
        /// result list exactly once, whether it succeeded, was rejected or had the wrong user type.
        /// </summary>
        private async void EntrustIncomeBond(User user, BasketImportEntrustInfo basketComponent)
        {
            // Only a SecuUser exposes the Api used below; any other User skips the request and
            // falls through to the identity-error branch at the end.
            if (user is SecuUser)
            {
                var secuUser = user as SecuUser;
             // OpStation comes from GetOpStation for this user, while QuoteNo and EntrustProp are
             // copied straight from the imported row. If EntrustAmount is a fractional number, the
             // int cast drops the fraction, e.g. 100.7 becomes 100.
             IncomeBondEntrustRequest requestPt = new IncomeBondEntrustRequest(secuUser)
             {
                 OpEntrustWay = OpEntrustWay,
                 StockCode= basketComponent.ComponentCode,
                 EntrustAmount = (int)basketComponent.EntrustAmount,
                 EntrustProp = basketComponent.EntrustProp,
                AssetProp=user.AssetProp,
                 PtEntrustSrc = TradeMenuId,
                 OpStation = GetOpStation(secuUser),
                QuoteNo= basketComponent.QuoteNo

              };

                var reply = await secuUser.Api.IncomeBondEntrust(requestPt); 
                // On an Api error the reply text becomes the item's error, and EntrustNo and
                // EntrustStatus are left as they were.
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = "1";
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;
                }
                // A successful reply supplies the order number. EntrustStatus '2' is set here
                // directly rather than read from the reply.
                basketComponent.EntrustNo = reply.Response.EntrustNo.ToString();
                basketComponent.DealFlag = "1";
                basketComponent.EntrustStatus = '2';
                // Clearing the text replaces any error already stored on the item, so a successful
                // item never shows an old message.
                basketComponent.EntrustErrInfo = "";
                _resultEntrustBlockEntr.Add(basketComponent);
                return;
            }
            // Reached only when user is not a SecuUser. No request is sent, and the message tells
            // the user their identity is wrong and to log in again.
            basketComponent.DealFlag = "1";
            basketComponent.EntrustErrInfo = "用户身份错误,请重新登录";
            _resultEntrustBlockEntr.Add(basketComponent);
            return ;

        }

        /// <summary>
        /// Cancels an income-bond subscription identified by the item's EntrustNo, so the item must
        /// already hold that number. On success only DealFlag and the error text change; EntrustNo
        /// and EntrustStatus are not touched.
        /// </summary>
        private async void WithdrawIncomeBond( User user, BasketImportEntrustInfo basketComponent)
        {
            if (user is SecuUser)
            {
                var secuUser = user as SecuUser;
                IncomeBondWithdrawRequest requestPt = new IncomeBondWithdrawRequest(secuUser)
                {
                    OpEntrustWay = OpEntrustWay,
                    EntrustNo=basketComponent.EntrustNo,
                    PtEntrustSrc = TradeMenuId
                };

                var reply = await secuUser.Api.IncomeBondWithdraw(requestPt);
                // Errors are recorded exactly as in the entrust methods, so a failed cancel and a
                // failed order look the same in the result list apart from the message.
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = "1";
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;
                }
                basketComponent.DealFlag = "1";
                basketComponent.EntrustErrInfo = "";
                _resultEntrustBlockEntr.Add(basketComponent);
                return;
            }
            basketComponent.DealFlag = "1";
            basketComponent.EntrustErrInfo = "用户身份错误,请重新登录";
            _resultEntrustBlockEntr.Add(basketComponent);
            return ;

        }
        /// <summary>
        /// Follows the same flow as EntrustIncomeBond but calls IncomeBondPutBackEntrust, copying
        /// the same set of fields from the item, OpStation and QuoteNo included.
        /// </summary>
        private async void EntrustIncomeBondPutBack( User user, BasketImportEntrustInfo basketComponent)
        {
            if (user is SecuUser)
            {
                var secuUser = user as SecuUser;
                IncomeBondPutBackEntrustRequest requestPt = new IncomeBondPutBackEntrustRequest(secuUser)
                {
                    OpEntrustWay = OpEntrustWay,
                    StockCode = basketComponent.ComponentCode,
                    EntrustAmount = (int)basketComponent.EntrustAmount,
                    EntrustProp = basketComponent.EntrustProp,
                    AssetProp = user.AssetProp,
                    PtEntrustSrc = TradeMenuId,
                    OpStation = GetOpStation(secuUser),
                    QuoteNo=basketComponent.QuoteNo
                 };

                var reply = await secuUser.Api.IncomeBondPutBackEntrust(requestPt);
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = "1";
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;

                }
                // As with the subscription, success stores the returned EntrustNo and marks the
                // item with status '2', which a later put-back withdrawal needs.
                basketComponent.EntrustNo = reply.Response.EntrustNo.ToString();
                basketComponent.DealFlag = "1";
                basketComponent.EntrustErrInfo = "";
                basketComponent.EntrustStatus = '2';
                _resultEntrustBlockEntr.Add(basketComponent);
                return;
            }
            basketComponent.DealFlag = "1";
            basketComponent.EntrustErrInfo = "用户身份错误,请重新登录";
            _resultEntrustBlockEntr.Add(basketComponent);
            return ;

        }
        /// <summary>
        /// Cancels a put-back order by EntrustNo. Like WithdrawIncomeBond, it leaves EntrustStatus
        /// unchanged on success.
        /// </summary>
        private async void WithdrawIncomeBondPutBack( User user, BasketImportEntrustInfo basketComponent)
        {
            if (user is SecuUser)
            {
                var secuUser = user as SecuUser;
                IncomeBondPutBackWithdrawRequest requestPt = new IncomeBondPutBackWithdrawRequest(secuUser)
                {
                    OpEntrustWay = OpEntrustWay,
                    EntrustNo = basketComponent.EntrustNo,
                    PtEntrustSrc = TradeMenuId
                };

                var reply = await secuUser.Api.IncomeBondPutBackWithdraw(requestPt);
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = "1";
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;

                }
                basketComponent.DealFlag = "1";
                basketComponent.EntrustErrInfo = "";
                _resultEntrustBlockEntr.Add(basketComponent);
                return;
            }
            basketComponent.DealFlag = "1";
            basketComponent.EntrustErrInfo = "用户身份错误,请重新登录";
            _resultEntrustBlockEntr.Add(basketComponent);
            return ;

        }

        /// <summary>
        /// Sends an Extfin Bpn entrust built from the item's counterparty, trader, rate, repurchase
        /// date and grace-day fields. Unlike the income-bond methods, it also sets ExchangeType,
        /// EntrustBalance and EntrustBs, and sends no OpStation or QuoteNo.
        /// </summary>
        private async void EntrustExtfinBpn(User user, BasketImportEntrustInfo basketComponent)
        {

            // The pattern match tests the type and binds secuUser in one step, in place of the
            // is/as pair used in the methods above.
            if (user is SecuUser secuUser)
            {
                var request = new ExtfinBpnEntrustRequest(secuUser)
                {
                    OpEntrustWay = OpEntrustWay,
                    ExchangeType = basketComponent.ExchangeType,
                    StockCode = basketComponent.ComponentCode,
                    EntrustAmount = (int)basketComponent.EntrustAmount,
                    EntrustBalance = basketComponent.EntrustBalance,
                    EntrustBs = basketComponent.EntrustBS,
                    ExpireYearRate = basketComponent.ExpireYearRate,
                    DateBack = basketComponent.RepurchaseDate,
                    CbpconferId = basketComponent.CbpconferId,
                    OppoAgency = basketComponent.OppoAgency,
                    OppoTraderId = basketComponent.OppoTraderId,
                    OppoBondInvestorId = basketComponent.OppoBondInvestorId,
                    TraderId = basketComponent.TraderId,
                    AgencyNo = basketComponent.AgencyNo,
                    AssetProp = user.AssetProp,
                    PtEntrustSrc = TradeMenuId,
                    GraceDays = basketComponent.GraceDays,
                    DisposalFlag = basketComponent.DisposalFlag
                };

                // The Api is cast to PTradeApi before calling ExtfinBpnEntrust, so secuUser.Api
                // must be a PTradeApi. Otherwise the cast throws InvalidCastException before any
                // request goes out.
                var reply = await ((PTradeApi)secuUser.Api).ExtfinBpnEntrust(request);
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = "1";
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;
                }

                // Success stores the returned EntrustNo but, unlike the income-bond entrusts, sets
                // no EntrustStatus.
                basketComponent.EntrustNo = reply.Response.EntrustNo.ToString();
                basketComponent.DealFlag = "1";
                basketComponent.EntrustErrInfo = "";
                _resultEntrustBlockEntr.Add(basketComponent);
                return;
            }
            basketComponent.DealFlag = "1";
            basketComponent.EntrustErrInfo = "用户身份错误,请重新登录";
            _resultEntrustBlockEntr.Add(basketComponent);
            return ;

        }

        /// <summary>
        /// Sends an Extfin Bpr entrust carrying the item's direction, trader, CsdcCbsFare, Repo,
        /// OptionalReprice and CorrectEntrust values. It sends no stock code, amount, OpStation or
        /// QuoteNo from the item.
        /// </summary>
        private async void EntrustExtfinBpr(User user, BasketImportEntrustInfo basketComponent)
        {

            if (user is SecuUser secuUser)
            {
                ExtfinBprEntrustRequest request = new ExtfinBprEntrustRequest(secuUser)
                {
                    OpEntrustWay = OpEntrustWay,
                    EntrustBs = basketComponent.EntrustBS,
                    TraderId = basketComponent.TraderId,
                    CsdcCbsFare = basketComponent.CsdcCbsFare,
                    Repo = basketComponent.Repo,
                    OptionalReprice = basketComponent.OptionalReprice,
                    CorrectEntrust = basketComponent.CorrectEntrust,
                    AssetProp = user.AssetProp,
                    PtEntrustSrc = TradeMenuId

                };
                var reply = await secuUser.Api.ExtfinBprEntrust(request);
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = "1";
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;
                }
                // The reply's order number is not read, so a successful Bpr item keeps whatever
                // EntrustNo it already had.
                basketComponent.DealFlag = "1";
                basketComponent.EntrustErrInfo = "";
                _resultEntrustBlockEntr.Add(basketComponent);
                return;
            }
            // This identity-error branch matches the other methods, so a non-SecuUser still yields
            // one flagged entry in the result list.
            basketComponent.DealFlag = "1";
            basketComponent.EntrustErrInfo = "用户身份错误,请重新登录";
            _resultEntrustBlockEntr.Add(basketComponent);
            return ;

        }
        #endregion

    }
}
