/*
 * Submits credit-account basket entries of three kinds: transfers between an ordinary securities
 * account and its linked credit account, unfreezing of an earlier freeze, and securities returns.
 * Each method first resolves the credit user, plus the related securities user where both accounts
 * are involved. On any failed check or rejected reply, it stamps the entry with a status and error
 * text and adds it to _resultEntrustBlockEntr. Transfers that pass are instead keyed by a fresh
 * request id in dicPendingOrder and sent without awaiting, so their outcome must be matched by
 * that id elsewhere. All three share the entrust way cached in _opEntrustWay.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using xHfNVOW46BrIQXAkl5;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketAutoImportViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Handles one transfer entry for the given user; the user must be a credit user, and the
        /// paired securities user is found through the credit user's client id.
        /// </summary>
        private async void DoSur(BasketImportEntrustInfo basketComponent, User user)
        {
            if (!(user is CreUser))
            {
                basketComponent.DealFlag = wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
                basketComponent.EntrustErrInfo = wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7988);
                _resultEntrustBlockEntr.Add(basketComponent);
                return;
            }
            var creUser = user as CreUser;
            var secuUser =
                MultiAccountService.GetRelatedSecuUser(creUser.ClientId) as SecuUser;

            // Without a related securities user there is no account to move holdings from or to,
            // so the entry is finished with an error.
            if (secuUser == null)
            {
                basketComponent.DealFlag = wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
                basketComponent.EntrustErrInfo = wDlnoncxKmE6kfdJvf.eN2vXpDCtS(22058);
                _resultEntrustBlockEntr.Add(basketComponent);
                return;
            }

            // Both accounts need a shareholder account on the entry's exchange; every
            // FirstOrDefault lookup below relies on this check having passed, since it reads
            // StockAccount and SeatNo straight off the match.
            if (secuUser.TradeData.StockAccountInfos.All(e => e.ExchangeType != basketComponent.ExchangeType) ||
                creUser.TradeData.StockAccountInfos.All(e => e.ExchangeType != basketComponent.ExchangeType))
            {
                basketComponent.DealFlag = wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
                // Readable text meaning no shareholder account exists for the matching market.
                basketComponent.EntrustErrInfo = "无对应市场的股东账户";
                _resultEntrustBlockEntr.Add(basketComponent);
                return;
            }
            // Only when EntrustBS is '1' is a freeze on the securities account done before the
            // commit; for any other value the commit is sent directly with no serial number.
            if (basketComponent.EntrustBS == '1')
            {
                var cRequest = new MarginCollateralFrozeRequest(secuUser)
                {
                    ExchangeType = basketComponent.ExchangeType,
                    StockAccount =
                        secuUser.TradeData.StockAccountInfos.FirstOrDefault(
                            e =>
                                e.ExchangeType == basketComponent.ExchangeType)
                            .StockAccount,
                    StockCode = basketComponent.ComponentCode,
                    OccurAmount = basketComponent.EntrustAmount
                };
                // Tags the freeze with this tool's menu id as the entrust source, as every request
                // in this file does.
                cRequest.PtEntrustSrc = TradeMenuId;

                // The freeze is awaited so its serial number is known before the commit is built;
                // a rejected freeze ends the entry and no commit is sent.
                var reply = await CompanyService.Instance.GetCompany(creUser).SetCollateralFroze(cRequest);

                if (reply.HasError)
                {
                    basketComponent.EntrustErrInfo = reply.ErrorInfo;
                    basketComponent.DealFlag = wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
                    _resultEntrustBlockEntr.Add(basketComponent);
                    return;
                }
                // Stored on the entry so the commit carries it and DoUSur can later unfreeze by
                // the same serial number.
                basketComponent.SerialNo = reply.Response.SerialNo;
                // OpEntrustWay is computed once: byte.MinValue (0) means not yet known, so the
                // first call stores GetMenuEntrustWay's result in _opEntrustWay and later calls
                // reuse it.
                var request = new MarginAssureCommitRequest(creUser)
                {
                    OpEntrustWay = _opEntrustWay!=byte.MinValue ? _opEntrustWay :(_opEntrustWay= TradeHelper.GetMenuEntrustWay(ToolMenuId, creUser)),
                    StockCode = basketComponent.ComponentCode,
                    ExchangeType = basketComponent.ExchangeType,
                    FundAccount = secuUser.FundAccount,
                    StockAccount =
                        secuUser.TradeData.StockAccountInfos.FirstOrDefault(
                            e =>
                                e.ExchangeType == basketComponent.ExchangeType)
                            .StockAccount,
                    FundAccountCrdt = creUser.FundAccount,
                    StockAccountCrdt =
                        creUser.TradeData.StockAccountInfos.FirstOrDefault(
                            e =>
                                e.ExchangeType == basketComponent.ExchangeType)
                            .StockAccount,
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
                    SeatNo =
                        secuUser.TradeData.StockAccountInfos.FirstOrDefault(
                            e =>
                                e.ExchangeType == basketComponent.ExchangeType)
                            .SeatNo,
                    SeatNoCrdt =
                        creUser.TradeData.StockAccountInfos.FirstOrDefault(
                            e =>
                                e.ExchangeType == basketComponent.ExchangeType)
                            .SeatNo,
                    SerialNo = basketComponent.SerialNo,
                    UserToken = CompanyService.Instance.GetCompany(creUser).GetCollateraTranserUserToken(secuUser, creUser),
                    PtEntrustSrc = TradeMenuId,
                    QuoteNo = basketComponent.QuoteNo
                };
                // The entry is registered under the request id before the send, so a reply
                // arriving for that id can always find it.
                var num = RequestId.New();
                dicPendingOrder.TryAdd(num, basketComponent);
                // Marks the entry with a status distinct from the failure code and clears any
                // earlier error text while the reply is outstanding.
                basketComponent.DealFlag = wDlnoncxKmE6kfdJvf.eN2vXpDCtS(5058);
                basketComponent.EntrustErrInfo = "";
                // Not awaited; completion is reported asynchronously against num, and the entry
                // stays only in dicPendingOrder until then.
                creUser.Api.MarginAssureCommitAsync(request, num);
            }
            else
            {
                // Same commit request as the freeze branch except that no SerialNo is set, because
                // no freeze was made for this direction.
                var request = new MarginAssureCommitRequest(creUser)
                {
                    OpEntrustWay = _opEntrustWay != byte.MinValue ? _opEntrustWay : (_opEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, creUser)),
                    StockCode = basketComponent.ComponentCode,
                    ExchangeType = basketComponent.ExchangeType,
                    FundAccount = secuUser.FundAccount,
                    StockAccount =
                        secuUser.TradeData.StockAccountInfos.FirstOrDefault(
                            e =>
                                e.ExchangeType == basketComponent.ExchangeType)
                            .StockAccount,
                    FundAccountCrdt = creUser.FundAccount,
                    StockAccountCrdt =
                        creUser.TradeData.StockAccountInfos.FirstOrDefault(
                            e =>
                                e.ExchangeType == basketComponent.ExchangeType)
                            .StockAccount,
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
                    SeatNo =
                        secuUser.TradeData.StockAccountInfos.FirstOrDefault(
                            e =>
                                e.ExchangeType == basketComponent.ExchangeType)
                            .SeatNo,
                    SeatNoCrdt =
                        creUser.TradeData.StockAccountInfos.FirstOrDefault(
                            e =>
                                e.ExchangeType == basketComponent.ExchangeType)
                            .SeatNo,
                    UserToken =
                        CompanyService.Instance.GetCompany(creUser)
                            .GetCollateraTranserUserToken(secuUser, creUser),
                    PtEntrustSrc = TradeMenuId,
                    QuoteNo = basketComponent.QuoteNo
                };
                // Registered before sending, exactly as in the freeze branch, so the asynchronous
                // reply can be matched.
                var num = RequestId.New();
                dicPendingOrder.TryAdd(num, basketComponent);
                basketComponent.DealFlag = wDlnoncxKmE6kfdJvf.eN2vXpDCtS(5058);
                basketComponent.EntrustErrInfo = "";
                creUser.Api.MarginAssureCommitAsync(request, num);
            }
            
            
        }

        /// <summary>
        /// Releases an earlier freeze for an entry, finding the credit user by the entry's fund
        /// account rather than taking a user argument.
        /// </summary>
        private async void DoUSur(BasketImportEntrustInfo entrustInfo)
        {
            var user = MultiAccountService.GetUser(UserType.Credit, entrustInfo.FundAccount);
            if (user == null)
            {
                entrustInfo.DealFlag = wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
                // Error text is appended with += here, unlike the other methods, so any text
                // already on the entry is kept.
                entrustInfo.EntrustErrInfo += wDlnoncxKmE6kfdJvf.eN2vXpDCtS(22084);
                _resultEntrustBlockEntr.Add(entrustInfo);
                return;
            }
            var creUser = user as CreUser;

            // The related securities user is looked up by the credit user's client id, the same
            // pairing DoSur uses.
            var secuUser =
                MultiAccountService.GetRelatedSecuUser(user.ClientId) as SecuUser;

            if (secuUser == null)
            {
                entrustInfo.DealFlag = wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
                entrustInfo.EntrustErrInfo += wDlnoncxKmE6kfdJvf.eN2vXpDCtS(22122);
                _resultEntrustBlockEntr.Add(entrustInfo);
                return;
            }
            // The unfreeze is sent on the securities user and identified by the serial number
            // DoSur stored from the freeze reply.
            var cRequest = new MarginCollateralUnfrozeRequest(secuUser)
            {
                OccurDate = int.Parse(DateTime.Now.ToString(wDlnoncxKmE6kfdJvf.eN2vXpDCtS(22160))),
                SerialNo = entrustInfo.SerialNo,
                PtEntrustSrc = TradeMenuId
            };
            // On an unfreeze error the broker's text is appended and the entry is finished;
            // otherwise it is added to neither the pending nor the finished list here.
            var reply = await CompanyService.Instance.GetCompany(creUser).SetCollateralUnfroze(cRequest);
            if (reply.HasError)
            {
                entrustInfo.DealFlag = wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
                entrustInfo.EntrustErrInfo += reply.ErrorInfo;
                _resultEntrustBlockEntr.Add(entrustInfo);
            }
        }

        /// <summary>
        /// Handles a securities-return entry; only the credit account is involved, so no securities
        /// user is looked up.
        /// </summary>
        private async void DoOle(BasketImportEntrustInfo basketComponent, User user)
        {
            if (!(user is CreUser))
            {
                basketComponent.DealFlag = wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
                basketComponent.EntrustErrInfo = wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7988);
                _resultEntrustBlockEntr.Add(basketComponent);
                return;
            }

            var creUser = user as CreUser;

            // The later FirstOrDefault lookup reads StockAccount directly, so it depends on this
            // check finding a shareholder account on the entry's exchange.
            if (creUser.TradeData.StockAccountInfos.All(e => e.ExchangeType != basketComponent.ExchangeType))
            {
                basketComponent.DealFlag = wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
                basketComponent.EntrustErrInfo = "无对应市场的股东账户";
                _resultEntrustBlockEntr.Add(basketComponent);
                return;
            }

            // The entry's EntrustNo is sent as the CompactId, and WithdrawFlag is fixed to '0'.
            var request = new MarginSecuReturnRequest(creUser)
            {
                OpEntrustWay = _opEntrustWay != byte.MinValue ? _opEntrustWay : (_opEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, creUser)),
                StockCode = basketComponent.ComponentCode,
                ExchangeType = basketComponent.ExchangeType,
                StockAccount =
                                   creUser.TradeData.StockAccountInfos.FirstOrDefault(
                                       e => e.ExchangeType == basketComponent.ExchangeType)
                                       .StockAccount,
                EntrustAmount = (int)basketComponent.EntrustAmount,
                EntrustProp = basketComponent.EntrustProp,
                EntrustType = basketComponent.EntrustType,
                CashGroupProp = basketComponent.CashGroupProp,
                CompactId = basketComponent.EntrustNo,
                EntrustBs = basketComponent.EntrustBS,
                WithdrawFlag = '0',
                AssetProp = creUser.AssetProp,
                PtEntrustSrc = TradeMenuId
            };

            // Unlike transfers, the return is awaited in place, so every path of this method ends
            // in the finished list.
            var reply = await creUser.Api.MarginSecuReturn(request);

            if (reply.HasError)
            {
                basketComponent.EntrustErrInfo = reply.ErrorInfo;
                basketComponent.DealFlag = wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
                _resultEntrustBlockEntr.Add(basketComponent);
                return;
            }
            // The entry's EntrustNo is overwritten with the reply's entrust number, replacing the
            // compact id it held.
            basketComponent.EntrustNo = reply.Response.EntrustNo.ToString();
            // The status code is the same one the failure paths use; success is distinguished only
            // by the empty error text.
            basketComponent.DealFlag = wDlnoncxKmE6kfdJvf.eN2vXpDCtS(7004);
            basketComponent.EntrustErrInfo = "";
            _resultEntrustBlockEntr.Add(basketComponent);
        }
    }
}
