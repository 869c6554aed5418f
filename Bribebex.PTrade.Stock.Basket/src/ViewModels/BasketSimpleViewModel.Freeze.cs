/*
 * Runs three per-row basket actions: cancelling an order, freezing collateral and sending a
 * collateral transfer, and releasing a collateral freeze. Each method takes one
 * BasketImportEntrustInfo row, checks the user type and, for collateral work, the related
 * securities user, then sends its requests through the user's Api or the company service picked
 * for the credit user. Results are written onto the row's DealFlag and EntrustErrInfo. Rows that
 * end at once, whether failed or cancelled, go into _delayedCompleteInfoCol, while a submitted
 * transfer is put into _singleEntrustResultInfosByReference under a fresh request id and left
 * waiting. The secuEntrustWay and creditEntrustWay fields are shared caches that are filled on
 * first use.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using QUABERIX.Component.Quote;
using Microsoft.VisualBasic.FileIO;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.PTrade.Stock.Basket.Views;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using TORREBEX.Plus;
using CsvHelper;
using CsvHelper.Configuration;
using QUABERIX.Common.Models;
using Newtonsoft.Json;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    /// <summary>
    /// 篮子交易
    /// </summary>
    public partial class BasketSimpleViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Cancels one basket order. As an async void method it gives the caller nothing to await
        /// or catch, so the outcome is reported only through the row's DealFlag and EntrustErrInfo
        /// and by adding the row to _delayedCompleteInfoCol.
        /// </summary>
        private async void SecuCancelAsync(BasketImportEntrustInfo basketComponent, User user)
        {
            // secuEntrustWay acts as a lazy cache where zero means not yet looked up; the first
            // call stores the TradeHelper.GetMenuEntrustWay result and later calls reuse it,
            // though a lookup that returns zero is repeated on the next call.
            SecuprtWithdrawRequest request = new SecuprtWithdrawRequest(user)
            {
                OpEntrustWay = secuEntrustWay != 0 ? secuEntrustWay : (secuEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, user)),
                EntrustNo = basketComponent.EntrustNo,
                EntrustProp = basketComponent.EntrustProp,
                ExchangeType = basketComponent.ExchangeType,
                PtEntrustSrc = TradeMenuId
            };
            // Starts as an empty reply so the invalid-user branch has an object to put the error
            // on; the two Api branches replace it with the real response.
            Reply<SecuprtWithdrawResponse> reply = new Reply<SecuprtWithdrawResponse>();
            // Securities and credit users each have their own Api with a SecuprtWithdraw call, so
            // the cast picks which one gets the request; any other user type sends nothing.
            if (user is SecuUser)
            {
                reply = await (user as SecuUser).Api.SecuprtWithdraw(request);
            }
            else if (user is CreUser)
            {
                reply = await (user as CreUser).Api.SecuprtWithdraw(request);
            }
            else
            {
                reply.SetError(Resources.Common.UserTypeInvalid);
            }

            // Both outcomes set the reject flag and add the row to _delayedCompleteInfoCol; they
            // differ only in EntrustErrInfo, which holds the server error on failure and is
            // cleared on success, and only a failure is written to the log.
            if (reply.HasError)
            {
                basketComponent.EntrustErrInfo = reply.ErrorInfo;
                basketComponent.DealFlag=Resources.Common.DealFlagReject;
                _delayedCompleteInfoCol.Add(basketComponent);
                
                ImportLog(string.Format(Resources.Common.CancelFailedMsg, basketComponent.FundAccount,
                    basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
            }
            else
            {
                basketComponent.DealFlag=Resources.Common.DealFlagReject;
                basketComponent.EntrustErrInfo = "";
                _delayedCompleteInfoCol.Add(basketComponent);
                return;
            } 
        }

        /// <summary>
        /// Freezes collateral and submits a collateral transfer for one row. This requires a credit
        /// user and a logged-in related securities user. Every early failure marks the row
        /// rejected, adds it to _delayedCompleteInfoCol and writes to the screen log.
        /// </summary>
        private async void FreezeAsync(BasketImportEntrustInfo basketComponent, User user)
        {
            // Collateral transfer goes between a credit account and its paired securities account,
            // so only a credit user can start it.
            if (!(user is CreUser))
            {
                basketComponent.DealFlag = Resources.Common.DealFlagReject;
                basketComponent.EntrustErrInfo = Resources.Common.UserTypeInvalid;
                _delayedCompleteInfoCol.Add(basketComponent);
                
                ImportLog(string.Format(Resources.Common.FreezeFailedMsg, basketComponent.FundAccount,
                    basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
                
                return;
            }
            var creUser = user as CreUser;
            // Looked up by the credit user's ClientId; the as cast also yields null when the
            // related user is not a SecuUser, which takes the same not-logged-in path.
            var secuUser =
                MultiAccountService.GetRelatedSecuUser(creUser.ClientId) as SecuUser;
            if (secuUser == null)
            {
                basketComponent.DealFlag = Resources.Common.DealFlagReject;
                basketComponent.EntrustErrInfo = Resources.Common.RelatedSecuUserNotLogined;
                _delayedCompleteInfoCol.Add(basketComponent);
                
                ImportLog(string.Format(Resources.Common.FreezeFailedMsg, basketComponent.FundAccount,
                    basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
                
                return;
            }
            // Both accounts need a stock account on the row's exchange, because the requests below
            // read StockAccount and SeatNo through FirstOrDefault without null checks and depend
            // on this guard. This branch leaves EntrustErrInfo as it was, so the log line shows
            // whatever text the row already held.
            if (secuUser.TradeData.StockAccountInfos.FirstOrDefault(e => e.ExchangeType == basketComponent.ExchangeType) == null
                || creUser.TradeData.StockAccountInfos.FirstOrDefault(e => e.ExchangeType == basketComponent.ExchangeType) == null)
            {
                basketComponent.DealFlag = Resources.Common.DealFlagReject;
                _delayedCompleteInfoCol.Add(basketComponent);
                
                ImportLog(string.Format(Resources.Common.FreezeFailedMsg, basketComponent.FundAccount,
                    basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
                
                return;
            }
            //基础担保品冻结
            if (basketComponent.EntrustBS == '1')
            {
                // When EntrustBS is '1', the securities-side holding is frozen first, using the
                // securities stock account and OccurAmount equal to EntrustAmount, and the
                // transfer is sent only after the freeze succeeds.
                MarginCollateralFrozeRequest request = new MarginCollateralFrozeRequest(secuUser)
                {
                    ExchangeType = basketComponent.ExchangeType,
                    StockAccount = secuUser.TradeData.StockAccountInfos.FirstOrDefault(e => e.ExchangeType == basketComponent.ExchangeType).StockAccount,
                    StockCode = basketComponent.ComponentCode,
                    OccurAmount = basketComponent.EntrustAmount,
                    PtEntrustSrc = TradeMenuId
                };
                // Goes through the company object chosen for the credit user, even though the
                // request was built with the securities user.
                var reply = await CompanyService.Instance.GetCompany(creUser).SetCollateralFroze(request);
                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag=Resources.Common.DealFlagReject;
                    _delayedCompleteInfoCol.Add(basketComponent);
                    
                    ImportLog(string.Format(Resources.Common.FreezeFailedMsg, basketComponent.FundAccount,
                        basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
                    
                    return;
                }
                else
                {
                    // The freeze serial number is saved on the row and also sent in the commit;
                    // Unfreeze later reads it from the row to release this freeze.
                    basketComponent.SerialNo = reply.Response.SerialNo;
                    // Securities-side fields (FundAccount, StockAccount, SeatNo, ClientId,
                    // BranchNo) are paired with their Crdt credit-side fields. The int cast drops
                    // any fraction of EntrustAmount, so 100.9 becomes 100. creditEntrustWay is
                    // cached in the same way as secuEntrustWay.
                    MarginAssureCommitRequest commitRequest = new MarginAssureCommitRequest(creUser)
                    {
                        OpEntrustWay = creditEntrustWay != 0 ? creditEntrustWay : (creditEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, creUser)),
                        StockCode = basketComponent.ComponentCode,
                        ExchangeType = basketComponent.ExchangeType,
                        FundAccount = secuUser.FundAccount,
                        Password = secuUser.Password,
                        StockAccount = secuUser.TradeData.StockAccountInfos.FirstOrDefault(e => e.ExchangeType == basketComponent.ExchangeType).StockAccount,
                        FundAccountCrdt = creUser.FundAccount,
                        StockAccountCrdt = creUser.TradeData.StockAccountInfos.FirstOrDefault(e => e.ExchangeType == basketComponent.ExchangeType).StockAccount,
                        EntrustAmount = (int)basketComponent.EntrustAmount,
                        EntrustProp = basketComponent.EntrustProp,
                        EntrustBs = basketComponent.EntrustBS,
                        EntrustType = basketComponent.EntrustType,
                        AssetProp = creUser.AssetProp,
                        ClientId = secuUser.ClientId,
                        ClientIdCrdt = creUser.ClientId,
                        BranchNo = secuUser.BranchNo,
                        BranchNoCrdt = creUser.BranchNo,
                        CostPrice = (double)basketComponent.EntrustPrice,
                        SeatNo = secuUser.TradeData.StockAccountInfos.FirstOrDefault(e => e.ExchangeType == basketComponent.ExchangeType).SeatNo,
                        SeatNoCrdt = creUser.TradeData.StockAccountInfos.FirstOrDefault(e => e.ExchangeType == basketComponent.ExchangeType).SeatNo,
                        SerialNo = basketComponent.SerialNo,
                        UserToken = CompanyService.Instance.GetCompany(creUser).GetCollateraTranserUserToken(secuUser, creUser),
                        PtEntrustSrc = TradeMenuId
                    };
                    // The request id is put into _singleEntrustResultInfosByReference before the commit is sent. This lets
                    // the asynchronous response be matched back to this row, and the row stays in
                    // the waiting state until that response arrives.
                    int id = Bribebex.PBOXFAST.Infrastructure.RequestId.New();
                    this._singleEntrustResultInfosByReference.TryAdd(id, basketComponent);
                    basketComponent.DealFlag = Resources.Common.DealFlagWaiting;
                    basketComponent.EntrustErrInfo = "";
                    // Not awaited: the response comes back later under id, so the row is not added
                    // to _delayedCompleteInfoCol here and stays in the waiting state.
                    creUser.Api.MarginAssureCommitAsync(commitRequest, id);
                }
            }
            else
            {
                // Any EntrustBS other than '1' skips the freeze and sends the transfer straight
                // away, so this request carries no SerialNo.
                MarginAssureCommitRequest commitRequest = new MarginAssureCommitRequest(creUser)
                {
                    OpEntrustWay = creditEntrustWay != 0 ? creditEntrustWay : (creditEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, creUser)),
                    StockCode = basketComponent.ComponentCode,
                    ExchangeType = basketComponent.ExchangeType,
                    FundAccount = secuUser.FundAccount,
                    Password = secuUser.Password,
                    StockAccount = secuUser.TradeData.StockAccountInfos.FirstOrDefault(e => e.ExchangeType == basketComponent.ExchangeType).StockAccount,
                    FundAccountCrdt = creUser.FundAccount,
                    StockAccountCrdt = creUser.TradeData.StockAccountInfos.FirstOrDefault(e => e.ExchangeType == basketComponent.ExchangeType).StockAccount,
                    EntrustAmount = (int)basketComponent.EntrustAmount,
                    EntrustProp = basketComponent.EntrustProp,
                    EntrustBs = basketComponent.EntrustBS,
                    EntrustType = basketComponent.EntrustType,
                    AssetProp = creUser.AssetProp,
                    ClientId = secuUser.ClientId,
                    ClientIdCrdt = creUser.ClientId,
                    BranchNo = secuUser.BranchNo,
                    BranchNoCrdt = creUser.BranchNo,
                    CostPrice = (double)basketComponent.EntrustPrice,
                    SeatNo = secuUser.TradeData.StockAccountInfos.FirstOrDefault(e => e.ExchangeType == basketComponent.ExchangeType).SeatNo,
                    SeatNoCrdt = creUser.TradeData.StockAccountInfos.FirstOrDefault(e => e.ExchangeType == basketComponent.ExchangeType).SeatNo,
                    UserToken = CompanyService.Instance.GetCompany(creUser).GetCollateraTranserUserToken(secuUser, creUser),
                    PtEntrustSrc = TradeMenuId
                };
                // Same order as the freeze branch: the id is registered and the row marked waiting
                // before the request goes out, so a fast response still finds the row.
                var id = RequestId.New();
                _singleEntrustResultInfosByReference.TryAdd(id, basketComponent);
                basketComponent.DealFlag = Resources.Common.DealFlagWaiting;
                basketComponent.EntrustErrInfo = "";
                creUser.Api.MarginAssureCommitAsync(commitRequest, id);
            }

        }

        /// <summary>
        /// Releases a collateral freeze using the SerialNo stored on the row by FreezeAsync. The
        /// credit user is found by the row's FundAccount. Unlike the other methods, each failure
        /// appends to EntrustErrInfo with +=, so an earlier message such as a transfer error stays
        /// in front of the unfreeze error in both the row and the log.
        /// </summary>
        private async void Unfreeze(BasketImportEntrustInfo entrustInfo)
        {
            var user = MultiAccountService.GetUser(UserType.Credit, entrustInfo.FundAccount);
            if (user == null)
            {
                entrustInfo.DealFlag=Resources.Common.DealFlagReject;
                entrustInfo.EntrustErrInfo += Resources.Common.UserNotlogined;
                _delayedCompleteInfoCol.Add(entrustInfo);
                
                ImportLog(string.Format(Resources.Common.UnFreezeFailedMsg, entrustInfo.FundAccount,
                    entrustInfo.ComponentCode, entrustInfo.EntrustErrInfo));
                
                return;
            }
            var createUser = user as CreUser;
            // Found through user.ClientId, the same pairing FreezeAsync uses, so the release goes
            // to the securities account that was frozen.
            var secuUser =
                MultiAccountService.GetRelatedSecuUser(user.ClientId) as SecuUser;
            if (secuUser == null)
            {
                entrustInfo.DealFlag=Resources.Common.DealFlagReject;
                entrustInfo.EntrustErrInfo += Resources.Common.RelatedSecuUserNotLogined;
                _delayedCompleteInfoCol.Add(entrustInfo);
                
                ImportLog(string.Format(Resources.Common.UnFreezeFailedMsg, entrustInfo.FundAccount,
                    entrustInfo.ComponentCode, entrustInfo.EntrustErrInfo));
                
                return;
            }
            // OccurDate is today's local date as an eight-digit yyyyMMdd integer, so the freeze is
            // matched by this date together with SerialNo.
            MarginCollateralUnfrozeRequest request = new MarginCollateralUnfrozeRequest(secuUser)
            {
                OccurDate = int.Parse(DateTime.Now.ToString("yyyyMMdd")),
                SerialNo = entrustInfo.SerialNo,
                PtEntrustSrc = TradeMenuId
            };
            var reply = await CompanyService.Instance.GetCompany(createUser).SetCollateralUnfroze(request);
            // Only a failure changes the row and adds it to _delayedCompleteInfoCol; after a
            // successful release the row is left as it was.
            if (reply.HasError)
            {
                entrustInfo.DealFlag=Resources.Common.DealFlagReject;
                entrustInfo.EntrustErrInfo += reply.ErrorInfo;
                _delayedCompleteInfoCol.Add(entrustInfo);
                
                ImportLog(string.Format(Resources.Common.UnFreezeFailedMsg, entrustInfo.FundAccount,
                    entrustInfo.ComponentCode, entrustInfo.EntrustErrInfo));
            }
        }
    }
}
