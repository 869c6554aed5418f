/*
 * Sends basket entrust and withdraw requests to the trading API, one basket item at a time, and
 * records the outcome on that item. Each of the five methods follows the same path. It checks that
 * the user is a SecuUser, builds a request from the item's fields, and awaits the matching Api
 * call. It then writes EntrustErrInfo, DealFlag and, for new entrusts, EntrustNo back onto the
 * item before adding it to _resultEntrustBlockEntr. All five share the cached _menuIEW value, and
 * being async void they cannot be awaited, so callers see completion only when items reach
 * _resultEntrustBlockEntr.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using CsvHelper;
using CsvHelper.TypeConversion;
using TORREBEX.Communication;
using TORREBEX.Log;
using Microsoft.Win32;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketAutoImportViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Submits an ExtfinBprEntrust that refers to an earlier report by OrigReportID and
        /// OriginalDate; no code, quantity or balance from the item is sent.
        /// </summary>
        private async void ImportBasketEntrustAsync(User user, BasketImportEntrustInfo basketComponent)
        {
            if (user is SecuUser)
            {
                var securUser = user as SecuUser;

                // _menuIEW is a lazy cache where zero means not yet looked up. The first call
                // fetches the entrust way for ToolMenuId and stores it through the assignment
                // inside the conditional, and later calls by any of these methods reuse it. If the
                // lookup itself returns zero, it is repeated on every call.
                var req = new ExtfinBprEntrustRequest(securUser)
                {
                    OpEntrustWay = _menuIEW != 0 ? _menuIEW : (_menuIEW = TradeHelper.GetMenuEntrustWay(ToolMenuId, securUser)),
                    OrigReportId = basketComponent.OrigReportID,
                    OriginalDate = basketComponent.OriginalDate
                };

                // Control returns to the caller here and the rest runs when the response arrives,
                // so with several items in flight, results may be added in a different order than
                // the calls were made.
                var resp = await securUser.Api.ExtfinBprEntrust(req);

                if (resp.HasError)
                {
                    // The item's fields are filled in before it is added, so anything reading
                    // _resultEntrustBlockEntr sees the finished status rather than a half-updated
                    // item.
                    basketComponent.EntrustErrInfo = resp.ErrorInfo;
                    basketComponent.DealFlag = LanguageMapping.GetLang(LangKeyConst.mrwtsb);
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;
                }

                // The returned entrust number is kept as text on the item; the withdraw methods in
                // this file read EntrustNo to name the entrust they target.
                basketComponent.EntrustNo = resp.Response.EntrustNo.ToString();
                basketComponent.DealFlag = LanguageMapping.GetLang(LangKeyConst.mrwtsb);
                // Clearing the error text on success means an item that failed before and is
                // submitted again does not keep its old message.
                basketComponent.EntrustErrInfo = "";
                _resultEntrustBlockEntr.Add(basketComponent);

                return;
            }
            // Users that are not SecuUser get no request at all; the item is still added with a
            // localized error message so it appears in the results.
            basketComponent.DealFlag = LanguageMapping.GetLang(LangKeyConst.mrwtsb);
            basketComponent.EntrustErrInfo = LanguageMapping.GetLang(LangKeyConst.cyzbqmzqlcsb);
            _resultEntrustBlockEntr.Add(basketComponent);
        }

        /// <summary>
        /// Builds an ExtfinCbsEntrust from the item's repurchase date, balance, rate, direction,
        /// conference id, disposal and grace fields, unlike ImportBasketEntrustAsync, which sends
        /// only the original report reference.
        /// </summary>
        private async void CbsEntrustImportAsync(User user, BasketImportEntrustInfo basketComponent)
        {
            if (user is SecuUser)
            {
                var secuUser = user as SecuUser;
                // The item's RepurchaseDate is sent as DateBack here, while ImportEntrustAsync
                // sends the same field as RepurchaseDate.
                var req = new ExtfinCbsEntrustRequest(secuUser)
                {
                    OpEntrustWay = _menuIEW != 0 ? _menuIEW : (_menuIEW = TradeHelper.GetMenuEntrustWay(ToolMenuId, secuUser)),
                    DateBack = basketComponent.RepurchaseDate,
                    EntrustBalance = basketComponent.EntrustBalance,
                    ExpireYearRate = basketComponent.ExpireYearRate,
                    OriginalDate = basketComponent.OriginalDate,
                    OrigReportId = basketComponent.OrigReportID,
                    EntrustBs = basketComponent.EntrustBS,
                    CbpconferId = basketComponent.CbpconferId,
                    DisposalFlag = basketComponent.DisposalFlag,
                    GraceDays = basketComponent.GraceDays
                };

                var resp = await secuUser.Api.ExtfinCbsEntrust(req);
                if (resp.HasError)
                {
                    basketComponent.EntrustErrInfo = resp.ErrorInfo;
                    basketComponent.DealFlag = LanguageMapping.GetLang(LangKeyConst.mrwtsb);
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;
                }

                basketComponent.EntrustNo = resp.Response.EntrustNo.ToString();
                basketComponent.DealFlag = LanguageMapping.GetLang(LangKeyConst.mrwtsb);
                basketComponent.EntrustErrInfo = "";
                _resultEntrustBlockEntr.Add(basketComponent);

                return;
            }
            basketComponent.DealFlag = LanguageMapping.GetLang(LangKeyConst.mrwtsb);
            basketComponent.EntrustErrInfo = LanguageMapping.GetLang(LangKeyConst.cyzbqmzqlcsb);
            _resultEntrustBlockEntr.Add(basketComponent);
        }

        /// <summary>
        /// Cancels an existing entrust through ExtfinWithdraw, identified by the item's EntrustNo
        /// and ExchangeType. EntrustNo is left as it was, since this method reads no number from
        /// the response.
        /// </summary>
        private async void WithdrawAllEntrustAsync(User user, BasketImportEntrustInfo basketComponent)
        {
            if (user is SecuUser)
            {
                var secuUser = user as SecuUser;

                // OpEntrustWay is derived from ToolMenuId while PtEntrustSrc is set from
                // TradeMenuId, so the two fields can carry different menu ids.
                var req = new ExtfinWithdrawRequest(secuUser)
                {
                    OpEntrustWay = _menuIEW != 0 ? _menuIEW : (_menuIEW = TradeHelper.GetMenuEntrustWay(ToolMenuId, secuUser)),
                    EntrustNo = basketComponent.EntrustNo,
                    ExchangeType = basketComponent.ExchangeType,
                    PtEntrustSrc = this.TradeMenuId
                };

                var resp = await secuUser.Api.ExtfinWithdraw(req);

                if (resp.HasError)
                {
                    basketComponent.EntrustErrInfo = resp.ErrorInfo;
                    basketComponent.DealFlag = LanguageMapping.GetLang(LangKeyConst.mrwtsb);
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;
                }

                basketComponent.DealFlag = LanguageMapping.GetLang(LangKeyConst.mrwtsb);
                basketComponent.EntrustErrInfo = "";
                _resultEntrustBlockEntr.Add(basketComponent);
                return;
            }
            basketComponent.DealFlag = LanguageMapping.GetLang(LangKeyConst.mrwtsb);
            basketComponent.EntrustErrInfo = LanguageMapping.GetLang(LangKeyConst.cyzbqmzqlcsb);
            _resultEntrustBlockEntr.Add(basketComponent);
        }

        /// <summary>
        /// Places a new entrust through SecuBprBpnEntrust using the item's code, amount, balance,
        /// direction, counterparty and trader fields, plus the asset property taken from the user
        /// rather than the item.
        /// </summary>
        private async void ImportEntrustAsync(User user, BasketImportEntrustInfo basketComponent)
        {
            if (user is SecuUser)
            {
                var secuUser = user as SecuUser;

                // EntrustAmount is cast to int and ExpireYearRate to decimal; if the amount holds
                // a fraction, the explicit cast drops it toward zero, so 100.9 becomes 100.
                var req = new SecuBprEntrustRequest(secuUser)
                {
                    OpEntrustWay = _menuIEW != 0 ? _menuIEW : (_menuIEW = TradeHelper.GetMenuEntrustWay(ToolMenuId, secuUser)),
                    ExchangeType = basketComponent.ExchangeType,
                    StockCode = basketComponent.ComponentCode,
                    EntrustAmount = (int)basketComponent.EntrustAmount,
                    EntrustBalance = basketComponent.EntrustBalance,
                    EntrustBs = basketComponent.EntrustBS,
                    EntrustProp = basketComponent.EntrustProp,
                    ExpireYearRate = (decimal)basketComponent.ExpireYearRate,
                    CbpconferId = basketComponent.CbpconferId,
                    RepurchaseDate = basketComponent.RepurchaseDate,
                    OppoAgency = basketComponent.OppoAgency,
                    OppoTraderId = basketComponent.OppoTraderId,
                    OppoAgencyName = basketComponent.OppoAgencyName,
                    TraderId = basketComponent.TraderId,
                    AgencyNo = basketComponent.AgencyNo,
                    AssetProp = user.AssetProp,
                    PtEntrustSrc = this.TradeMenuId
                };

                var resp = await secuUser.Api.SecuBprBpnEntrust(req);

                if (resp.HasError)
                {
                    basketComponent.EntrustErrInfo = resp.ErrorInfo;
                    basketComponent.DealFlag = LanguageMapping.GetLang(LangKeyConst.mrwtsb);
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;
                }

                // The new entrust number is stored on the item so it can later be passed in a
                // withdraw request's EntrustNo.
                basketComponent.EntrustNo = resp.Response.EntrustNo.ToString();
                basketComponent.DealFlag = LanguageMapping.GetLang(LangKeyConst.mrwtsb);
                basketComponent.EntrustErrInfo = "";
                _resultEntrustBlockEntr.Add(basketComponent);

                return;
            }
            basketComponent.DealFlag = LanguageMapping.GetLang(LangKeyConst.mrwtsb);
            basketComponent.EntrustErrInfo = LanguageMapping.GetLang(LangKeyConst.cyzbqmzqlcsb);
            _resultEntrustBlockEntr.Add(basketComponent);
        }

        /// <summary>
        /// Cancels the entrust named by the item's EntrustNo and ExchangeType through
        /// SecuBprWithdraw, the Secu counterpart of the ExtfinWithdraw call in
        /// WithdrawAllEntrustAsync.
        /// </summary>
        private async void ExecuteEntrustAsync(User user, BasketImportEntrustInfo basketComponent)
        {
            if (user is SecuUser)
            {
                var secuUser = user as SecuUser;

                var req = new SecuBprWithdrawRequest(secuUser)
                {
                    OpEntrustWay = _menuIEW != 0 ? _menuIEW : (_menuIEW = TradeHelper.GetMenuEntrustWay(ToolMenuId, secuUser)),
                    EntrustNo = basketComponent.EntrustNo,
                    ExchangeType = basketComponent.ExchangeType,
                    PtEntrustSrc = this.TradeMenuId
                };

                var resp = await secuUser.Api.SecuBprWithdraw(req);

                if (resp.HasError)
                {
                    basketComponent.EntrustErrInfo = resp.ErrorInfo;
                    basketComponent.DealFlag = LanguageMapping.GetLang(LangKeyConst.mrwtsb);
                    _resultEntrustBlockEntr.Add(basketComponent);

                    return;
                }

                // A successful withdraw leaves EntrustNo unchanged and only clears the error text.
                basketComponent.DealFlag = LanguageMapping.GetLang(LangKeyConst.mrwtsb);
                basketComponent.EntrustErrInfo = "";
                _resultEntrustBlockEntr.Add(basketComponent);

                return;
            }

            // Same fallback as the other methods: no request is sent for a non-SecuUser, and the
            // item is recorded with the localized error message.
            basketComponent.DealFlag = LanguageMapping.GetLang(LangKeyConst.mrwtsb);
            basketComponent.EntrustErrInfo = LanguageMapping.GetLang(LangKeyConst.cyzbqmzqlcsb);
            _resultEntrustBlockEntr.Add(basketComponent);
        }

    }
}
