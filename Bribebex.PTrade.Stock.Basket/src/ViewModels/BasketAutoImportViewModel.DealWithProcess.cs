/*
 * Places one imported basket row per call with the trading back end and records the result on the
 * row itself. Each method first checks the runtime account type. It then builds a request from the
 * row's fields, awaits the matching API call, sets DealFlag to "已处理", fills EntrustErrInfo (and
 * EntrustNo where the reply carries one) and appends the row to the shared _resultEntrustBlockEntr
 * collection. Four of the five methods read an entrust way that is looked up once per account
 * category and cached in _secuEntrustWay, _creditEntrustWay or _optionEntrustWay for all later
 * rows. Because the methods are async void, callers cannot await them and see completion only as
 * rows arrive in that collection.
 */
using System;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using TORREBEX.WPF.Controls;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using Microsoft.Win32;
using Microsoft.VisualBasic.FileIO;
using System.ComponentModel.Composition;
using TORREBEX.Log;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using System.ComponentModel.Composition.Hosting;

using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using CsvHelper;
using Bribebex.TradeApi;
using System.Runtime.CompilerServices;
using Bribebex.PTrade.Algorithm;

namespace Bribebex.PTrade.Stock.Basket.ViewModels {
    /// <summary>
    /// 股票篮子导入ViewModel(股票委托、篮子归档、债券质押、期权备兑开仓、逆回购)
    /// </summary>
    public partial class BasketAutoImportViewModel : ToolPlugin, IPartImportsSatisfiedNotification {
        /// <summary>
        /// Each entry ends up marked "已处理" and added to _resultEntrustBlockEntr exactly once, whether the
        /// broker accepts it, rejects it, or the account type does not match. Because the method is
        /// async void, the add happens after the await. Entries can therefore reach the list in a
        /// different order from the calls. If the awaited call throws, the entry is neither marked
        /// nor added.
        /// </summary>
        public async void DealWithProcess(
            User user, BasketImportEntrustInfo basketComponent) {
            // Only SecuUser accounts reach the API; any other account type is recorded at once
            // with a fixed error text and no request is sent.
            if (user is SecuUser) {
                var securt = user as SecuUser;
                // The entrust way is fetched through TradeHelper.GetMenuEntrustWay only while the
                // cache still holds default(char) ('\0'), and the assignment expression stores it.
                // Every later row reuses that value even when it comes from a different SecuUser.
                // The (int) cast drops any fractional part of EntrustAmount, so 100.7 is sent as
                // 100. ReductionType takes the first character of StockProperty, so "12" gives
                // '1', while null or "" gives '0'.
                var reply = await securt.Api.SecuprtEntrust(
                    new SecuprtEntrustRequest(user) {
                        OpEntrustWay = _secuEntrustWay == default(char) ? (_secuEntrustWay =
                            TradeHelper.GetMenuEntrustWay(ToolMenuId, securt)) : _secuEntrustWay,
                        ExchangeType = basketComponent.ExchangeType,
                        StockCode = basketComponent.ComponentCode,
                        EntrustPrice = (double)basketComponent.EntrustPrice,
                        EntrustAmount = (int)basketComponent.EntrustAmount,
                        EntrustBS = basketComponent.EntrustBS,
                        EntrustProp = basketComponent.EntrustProp,
                        AssetProp = user.AssetProp,
                        PtEntrustSrc = TradeMenuId,
                        RelationName = basketComponent.RelationName,
                        CbpconferId = basketComponent.CbpconferId,
                        PropSeatNo = basketComponent.PropSeatNo,
                        Relation_Tel = basketComponent.RelationTel,
                        OpStation = GetOpStation(securt),
                        QuoteNo = basketComponent.QuoteNo,
                        ReductionType = string.IsNullOrEmpty(basketComponent.StockProperty)
                            ? '0' : basketComponent.StockProperty[0],
                    });
                // A rejected order leaves EntrustNo as it was and stores only the broker's error
                // text.
                if (reply.HasError) {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = "已处理";
                    _resultEntrustBlockEntr.Add(basketComponent);
                }
                else {
                    // On success the numeric entrust number is stored as text and the error text
                    // is cleared, so a row that failed on an earlier run does not keep its old
                    // message.
                    basketComponent.EntrustNo = reply.Response.EntrustNo.ToString();
                    basketComponent.DealFlag = "已处理";
                    basketComponent.EntrustErrInfo = "";
                    _resultEntrustBlockEntr.Add(basketComponent);
                }
            }
            else {
                basketComponent.DealFlag = "已处理";
                basketComponent.EntrustErrInfo = "暂只支持证券户逆回购交易";
                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }

        /// <summary>
        /// Follows the same flow as DealWithProcess but sends the row through IncomeEntrust.
        /// Instead of the contact fields it carries counterparty fields (OppoAgency, OppoTraderId)
        /// and the settle way taken from BidDealWay. It shares the _secuEntrustWay cache with
        /// DealWithProcess.
        /// </summary>
        public async void BondDealWithProcess(
            User user, BasketImportEntrustInfo basketComponent) {
            if (user is SecuUser) {
                var securt = user as SecuUser;
                // IncomeEntrust is reached through an explicit cast to PTradeApi. If the account's
                // Api is another type, the cast throws InvalidCastException, and the row is
                // neither marked nor added.
                var reply = await ((PTradeApi)securt.Api).IncomeEntrust(
                   new IncomeEntrustRequest(user) {
                       OpEntrustWay = _secuEntrustWay == default(char) ? (_secuEntrustWay =
                           TradeHelper.GetMenuEntrustWay(ToolMenuId, securt)) : _secuEntrustWay,
                       ExchangeType = basketComponent.ExchangeType,
                       StockCode = basketComponent.ComponentCode,
                       EntrustPrice = (double)basketComponent.EntrustPrice,
                       EntrustAmount = (int)basketComponent.EntrustAmount,
                       EntrustBs = basketComponent.EntrustBS,
                       EntrustProp = basketComponent.EntrustProp,
                       AssetProp = user.AssetProp,
                       PtEntrustSrc = TradeMenuId,
                       OppoAgency = basketComponent.OppoAgency,
                       CbpconferId = basketComponent.CbpconferId,
                       OppoTraderId = basketComponent.OppoTraderId,
                       OpStation = GetOpStation(securt),
                       QuoteNo = basketComponent.QuoteNo,
                       SettleWay = basketComponent.BidDealWay
                   });
                // The result handling matches DealWithProcess: an error keeps the old EntrustNo,
                // and success replaces it and clears the error text.
                if (reply.HasError) {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = "已处理";
                    _resultEntrustBlockEntr.Add(basketComponent);
                }
                else {
                    basketComponent.EntrustNo = reply.Response.EntrustNo.ToString();
                    basketComponent.DealFlag = "已处理";
                    basketComponent.EntrustErrInfo = "";
                    _resultEntrustBlockEntr.Add(basketComponent);
                }
            }
            else {
                basketComponent.DealFlag = "已处理";
                basketComponent.EntrustErrInfo = "暂只支持证券户逆回购交易";
                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }

        /// <summary>
        /// Sends a cash repayment for a credit account only. EntrustAmount is passed uncast as
        /// OccurBalance, the row's EntrustNo is read as the compact id, and MoneyType is fixed to
        /// "0".
        /// </summary>
        private async void BatchMarginCashReturn(
            User user, BasketImportEntrustInfo basketComponent) {
            if (user is CreUser) {
                var securt = user as CreUser;
                // Credit accounts use their own _creditEntrustWay cache, which is filled on first
                // use just like the securities one.
                var reply = await securt.Api.MarginCashReturn(
                    new MarginCashReturnRequest(securt) {
                        OpEntrustWay = _creditEntrustWay == default(char) ? (_creditEntrustWay =
                            TradeHelper.GetMenuEntrustWay(ToolMenuId, securt)) : _creditEntrustWay,
                        MoneyType = "0",
                        OccurBalance = basketComponent.EntrustAmount,
                        CashGroupProp = basketComponent.CashGroupProp,
                        CompactId = basketComponent.EntrustNo,
                        AssetProp = user.AssetProp,
                        PtEntrustSrc = TradeMenuId
                    });
                if (reply.HasError) {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = "已处理";
                    _resultEntrustBlockEntr.Add(basketComponent);
                }
                else {
                    // On success EntrustNo is not overwritten, so it still holds the compact id
                    // that the row supplied as input.
                    basketComponent.DealFlag = "已处理";
                    basketComponent.EntrustErrInfo = "";
                    _resultEntrustBlockEntr.Add(basketComponent);
                }
            }
            else {
                basketComponent.DealFlag = "已处理";
                basketComponent.EntrustErrInfo = "暂只支持证券户逆回购交易";
                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }

        /// <summary>
        /// Submits a compact extension request for a credit account. OrigReportID becomes the
        /// compact id string, OriginalDate the open date and RefTerm the requested days. Unlike the
        /// other requests, it sets no entrust way, asset property or entrust source.
        /// </summary>
        private async void BatchMarginCompactApply(
            User user, BasketImportEntrustInfo basketComponent) {
            if (user is CreUser) {
                var creUser = user as CreUser;
                var reply = await creUser.Api.MarginCompactApply(
                    new MarginCompactApplyRequest(creUser) {
                        CompactIdStr = basketComponent.OrigReportID,
                        ExchangeType = basketComponent.ExchangeType,
                        OpenDate = basketComponent.OriginalDate,
                        ContractApplyDays = basketComponent.RefTerm
                    });
                if (reply.HasError) {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = "已处理";
                    _resultEntrustBlockEntr.Add(basketComponent);
                }
                else {
                    // The reply carries no entrust number here, so success only marks the row and
                    // clears its error text.
                    basketComponent.DealFlag = "已处理";
                    basketComponent.EntrustErrInfo = "";
                    _resultEntrustBlockEntr.Add(basketComponent);
                }
            }
            else {
                basketComponent.DealFlag = "已处理";
                basketComponent.EntrustErrInfo = "暂只支持证券户逆回购交易";
                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }

        /// <summary>
        /// 期权备兑开仓
        /// </summary>
        /// <param name="user"></param>
        /// <param name="basketComponent"></param>
        public async void OptionCoveredTransDealWithProcess(
            User user, BasketImportEntrustInfo basketComponent) {
            // A covered-call opening needs a SecuUser whose client also has an option account. The
            // stock account is kept for its fund account, and the order itself goes through the
            // option account.
            if (user is SecuUser) {
                // The option account is matched on ClientId among
                // MultiAccountService.Instance.MultiOptionUsers, and the first match wins when
                // several share the client.
                var secu = MultiAccountService.Instance.MultiOptionUsers.FirstOrDefault(
                    e => e.ClientId == user.ClientId);
                // With no matching option account the row is recorded with an error and the method
                // returns before any request is made.
                if (secu == null) {
                    basketComponent.DealFlag = "已处理";
                    basketComponent.EntrustErrInfo = "期权账户不存在";
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;
                }
                var optionUser = secu as OptionUser;
                // The request pairs both fund accounts: FundAccount from the stock user and
                // FundAccountOpt from the option user. EntrustBS is sent as LockDirection. The
                // entrust way is looked up with the option user and cached in _optionEntrustWay.
                var reply = await optionUser.Api.OptionCoveredTrans(
                    new OptionCoveredTransRequest(optionUser) {
                        OpEntrustWay = _optionEntrustWay == default(char) ? (_optionEntrustWay =
                            TradeHelper.GetMenuEntrustWay(ToolMenuId, optionUser)) : _optionEntrustWay,
                        ExchangeType = basketComponent.ExchangeType,
                        StockCode = basketComponent.ComponentCode,
                        EntrustAmount = (int)basketComponent.EntrustAmount,
                        FundAccount = user.FundAccount,
                        FundAccountOpt = optionUser.FundAccount,
                        LockDirection = basketComponent.EntrustBS
                    });
                if (reply.HasError) {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = "已处理";
                    _resultEntrustBlockEntr.Add(basketComponent);
                }
                else {
                    // A successful covered open stores the returned entrust number, just as an
                    // ordinary stock order does.
                    basketComponent.EntrustNo = reply.Response.EntrustNo.ToString();
                    basketComponent.DealFlag = "已处理";
                    basketComponent.EntrustErrInfo = "";
                    _resultEntrustBlockEntr.Add(basketComponent);
                }
            }
            else {
                // Non-securities accounts get the same fixed error text as in the other methods,
                // and no option lookup is made.
                basketComponent.DealFlag = "已处理";
                basketComponent.EntrustErrInfo = "暂只支持证券户逆回购交易";
                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }
    }
}
