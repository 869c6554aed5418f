/*
 * Sends each imported basket line to the trading API that matches the user's account type, as an
 * asynchronous order, an order withdrawal or a covered-to-close transfer, for credit, option and
 * futures accounts. In all of them except MarginCompactApply, a user of the wrong type gets no
 * request: the line is marked "J" and added to _resultEntrustBlockEntr. Otherwise a request is
 * built from the line's fields, the line is registered in dicPendingOrder under a fresh request
 * id, its DealFlag and error text are reset, and the request is sent with that id. The entrust way
 * for each account family is looked up once and cached in a shared field. MarginCompactApply
 * instead awaits its API call and, on success, records the report sequence and runs UpdateProcess
 * through CallWithOverride.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    #region  导入 View
    /// <summary>
    /// 篮子导入
    /// </summary>
    public partial class BasketAutoImportViewModel
    {


        #region 下单与撤单事件处理

        #region 普通委托下单与撤单
        /// <summary>
        /// 普通委托下单
        /// </summary>
        /// <param name="basketComponent"></param>
        /// <param name="user"></param>
        private void EntrustApply(BasketImportEntrustInfo basketComponent, User user)
        {

            ///普通股票:信保易
            if (user is Bribebex.PBOXFAST.Infrastructure.CreUser)
            {
                // The preceding `is` check guarantees the `as` cast succeeds, so creUser is
                // non-null inside this branch.
                Bribebex.PBOXFAST.Infrastructure.CreUser creUser = user as Bribebex.PBOXFAST.Infrastructure.CreUser;
                // OpEntrustWay is cached in marginEntrustWay, where '\0' means "not looked up
                // yet": on the first call the field is '\0', so GetMenuEntrustWay runs and its
                // result is both stored and used, and later calls, including MarginEntrustApply,
                // reuse it without a lookup. The (int) cast on EntrustAmount drops any fraction,
                // so 100.9 becomes 100. CompactId is filled from the line's EntrustNo.
                MarginEntrustRequest request = new MarginEntrustRequest(creUser)
                {
                    OpEntrustWay = marginEntrustWay != '\0' ? marginEntrustWay : (marginEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, creUser)),
                    ExchangeType = basketComponent.ExchangeType,
                    StockCode = basketComponent.ComponentCode,
                    EntrustAmount = (int)basketComponent.EntrustAmount,
                    EntrustPrice = (double)basketComponent.EntrustPrice,
                    EntrustBs = basketComponent.EntrustBS,
                    EntrustProp = basketComponent.EntrustProp,
                    EntrustType = basketComponent.EntrustType,
                    AssetProp = creUser.AssetProp,
                    RegisteSureFlag = registeFlag,
                    CompactId = basketComponent.EntrustNo,
                    CashGroupProp = basketComponent.CashGroupProp,
                    QuoteNo = basketComponent.QuoteNo, //行情源
                    PtEntrustSrc = TradeMenuId,
                    OpStation = GetOpStation(creUser),
                    CreateTime =basketComponent.CreateTime // 保持数据库与内存时间一致
                };

                // The line's AccountCode replaces the request's value only when it is non-empty; a
                // null or empty code leaves whatever the request got from being built for creUser.
                if (!string.IsNullOrEmpty(basketComponent.AccountCode))
                {
                    request.AccountCode = basketComponent.AccountCode;
                }

                // The request is registered under its id before the async call is sent, so a
                // response that arrives at once can still find its basket line in dicPendingOrder;
                // registering after the send could lose that lookup.
                int requestId = RequestId.New();
                dicPendingOrder.TryAdd(requestId, basketComponent);
                // Resetting to "N" and clearing the error text clears any earlier "J" state on the
                // line before the new request goes out.
                basketComponent.DealFlag = "N";
                basketComponent.EntrustErrInfo = "";
                // The call only queues the request; its outcome arrives later, tied to this line
                // only by requestId.
                creUser.Api.MarginEntrustAsync(request, requestId);
            }
            else
            {
                // A user of the wrong account type never reaches the API: the line is marked "J"
                // with an error text and queued in _resultEntrustBlockEntr for update, and no request id is
                // issued.
                basketComponent.DealFlag = "J";
                // No request id is created on this path, so dicPendingOrder gets no entry for the
                // line.
                basketComponent.EntrustErrInfo = "账户主体类型不正确";
                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }

        /// <summary>
        /// 信用委托撤单
        /// </summary>
        /// <param name="basketComponent"></param>
        /// <param name="user"></param>
        private void MarginEntrustApply(BasketImportEntrustInfo basketComponent, User user)
        {

            ///普通股票:信保易
            if (user is Bribebex.PBOXFAST.Infrastructure.CreUser)
            {
                // Safe cast guarded by the type check above; creUser is non-null here.
                Bribebex.PBOXFAST.Infrastructure.CreUser creUser = user as Bribebex.PBOXFAST.Infrastructure.CreUser;
                // A withdrawal names the order to cancel by the line's EntrustNo and carries no
                // amount or price; it shares the cached marginEntrustWay with MarginEntrustApply.
                MarginWithdrawRequest request = new MarginWithdrawRequest(creUser)
                {
                    OpEntrustWay = marginEntrustWay != '\0' ? marginEntrustWay : (marginEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, creUser)),
                    EntrustNo = basketComponent.EntrustNo,
                    ExchangeType = basketComponent.ExchangeType,
                    AssetProp = creUser.AssetProp,
                    PtEntrustSrc = TradeMenuId,
                    OpStation = GetOpStation(creUser),
                    QuoteNo = basketComponent.QuoteNo //行情源
                };

                // As in EntrustApply, a null or empty AccountCode keeps the request's own value.
                if (!string.IsNullOrEmpty(basketComponent.AccountCode))
                {
                    request.AccountCode = basketComponent.AccountCode;
                }

                // Registration in dicPendingOrder happens before the send, for the same reason as
                // in EntrustApply.
                int requestId = RequestId.New();
                dicPendingOrder.TryAdd(requestId, basketComponent);
                basketComponent.DealFlag = "N";
                basketComponent.EntrustErrInfo = "";
                // The withdrawal is sent through the company object for creUser, while the credit
                // order in EntrustApply goes through creUser.Api.
                CompanyService.Instance.GetCompany(creUser).MarginWithdrawAsync(request, requestId);
                // Withdrawn lines are also kept in _queryCashEntrBlockEntr; this withdraw goes through the
                // company service for the user rather than through creUser.Api.
                _queryCashEntrBlockEntr.Add(basketComponent);
            }
            else
            {
                basketComponent.DealFlag = "J";
                basketComponent.EntrustErrInfo = "账户主体类型不正确";
                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }


        #endregion

        #region 期权委托下单与撤单
        /// <summary>
        /// 期权委托下单
        /// </summary>
        /// <param name="basketComponent"></param>
        /// <param name="user"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OptionEntrustApply(BasketImportEntrustInfo basketComponent, User user)
        {
            // Option lines with a non-option user fail the same way as credit lines: marked "J",
            // queued in _resultEntrustBlockEntr, and the method returns.
            if (!(user is OptionUser))
            {
                // Same failure marking as the credit methods; the early return means no request id
                // is issued and nothing is sent.
                basketComponent.DealFlag = "J";
                basketComponent.EntrustErrInfo = "账户主体类型不正确";
                _resultEntrustBlockEntr.Add(basketComponent);
                return;
            }

            // Non-null here because the check above returned for any other user type.
            Bribebex.PBOXFAST.Infrastructure.OptionUser optionUser = user as Bribebex.PBOXFAST.Infrastructure.OptionUser;
            // Option orders use EntrustPropPT rather than EntrustProp, and the open/close flag
            // EntrustOC. AccountCode is copied unconditionally, so an empty code on the line is
            // sent as is. The entrust way is cached in optionApplyEntrustWay, shared by all three
            // option methods.
            Bribebex.TradeApi.OptionEntrustRequest request = new OptionEntrustRequest(optionUser)
            {
                OpEntrustWay = optionApplyEntrustWay != '\0' ? optionApplyEntrustWay : (optionApplyEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, optionUser)),
                ExchangeType = basketComponent.ExchangeType,
                OptionCode = basketComponent.ComponentCode,
                EntrustAmount = (int)basketComponent.EntrustAmount,
                EntrustPrice = (double)basketComponent.EntrustPrice,
                EntrustBS = basketComponent.EntrustBS,
                EntrustOC = basketComponent.EntrustOC,
                EntrustProp = basketComponent.EntrustPropPT,
                CoveredFlag = basketComponent.CoveredFlag,
                AssetNo = basketComponent.AssetNo,
                CombiNo = basketComponent.CombiNo,
                AccountCode = basketComponent.AccountCode,
                QuoteNo = basketComponent.QuoteNo, //行情源
                CreateTime = basketComponent.CreateTime // 保持数据库与内存时间一致
            };

            // The line is registered under the new id before EntrustAsync is called, so the
            // response can be matched to it.
            int requestId = RequestId.New();
            dicPendingOrder.TryAdd(requestId, basketComponent);
            basketComponent.DealFlag = "N";
            basketComponent.EntrustErrInfo = "";
            // Option orders go through OptionApiService, whereas OptionCancle sends its withdrawal
            // through optionUser.Api.
            optionUser.OptionApiService.EntrustAsync(request, requestId);    //委托        
        }

        /// <summary>
        /// 期权撤单
        /// </summary>
        /// <param name="basketComponent"></param>
        /// <param name="user"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OptionCancle(BasketImportEntrustInfo basketComponent, User user)
        {
            if (!(user is OptionUser))
            {
                // Wrong account type: the line is failed locally and never reaches an option API.
                basketComponent.DealFlag = "J";
                basketComponent.EntrustErrInfo = "账户主体类型不正确";
                _resultEntrustBlockEntr.Add(basketComponent);
                return;
            }

            // The check above has already returned for other user types, so the cast yields a
            // non-null OptionUser.
            OptionUser optionUser = user as OptionUser;
            // Only the order number, exchange and entrust way are set; unlike the option order, no
            // AccountCode, AssetNo or CombiNo is copied.
            OptionWithdrawRequest request = new OptionWithdrawRequest(optionUser)
            {
                OpEntrustWay = optionApplyEntrustWay != '\0' ? optionApplyEntrustWay : (optionApplyEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, optionUser)),
                EntrustNo = basketComponent.EntrustNo,
                ExchangeType = basketComponent.ExchangeType
            };

            // Registered in dicPendingOrder before WithdrawAsync so the withdrawal's response can
            // find this line.
            int requestId = RequestId.New();
            dicPendingOrder.TryAdd(requestId, basketComponent);
            basketComponent.DealFlag = "N";
            basketComponent.EntrustErrInfo = "";
            // The withdrawal uses optionUser.Api, not OptionApiService.
            optionUser.Api.WithdrawAsync(request, requestId);
            // As with credit withdrawals, the line is kept in _queryCashEntrBlockEntr after the withdraw is
            // sent.
            _queryCashEntrBlockEntr.Add(basketComponent);   //参照期货（EntrustResponse处理时）修改
        }

        /// <summary>
        /// 代为平仓转调
        /// </summary>
        /// <param name="basketComponent"></param>
        /// <param name="user"></param>
        protected void OptionCoverTransfer(BasketImportEntrustInfo basketComponent, User user)
        {
            #region 备兑转平仓

            // Unlike the other option methods, this one is protected and uses an if/else rather
            // than an early return, with the same failure handling in the else branch.
            if (user is Bribebex.PBOXFAST.Infrastructure.OptionUser)
            {
                // Inside the `is` branch, so optionUser is non-null.
                Bribebex.PBOXFAST.Infrastructure.OptionUser optionUser = user as Bribebex.PBOXFAST.Infrastructure.OptionUser;

                // The transfer carries a position (PositionId, PositionAmount truncated to int)
                // rather than an order amount, and its price comes from CancelEntrustPrice, not
                // EntrustPrice.
                OptionCoveredCoverTransferRequest request = new OptionCoveredCoverTransferRequest(optionUser)
                {
                    OpEntrustWay = optionApplyEntrustWay != '\0' ? optionApplyEntrustWay : (optionApplyEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, optionUser)),
                    PositionId = basketComponent.PositionId,
                    PositionAmount = (int) basketComponent.PositionAmount,
                    OptionCode = basketComponent.ComponentCode,
                    ExchangeType = basketComponent.ExchangeType,
                    DealType = basketComponent.DealType,
                    CoveredFlag = basketComponent.CoveredFlag,
                    CanAppFlag = basketComponent.CanAppFlag,
                    AssetNo = basketComponent.AssetNo,
                    CombiNo = basketComponent.CombiNo,
                    AccountCode = basketComponent.AccountCode,
                    EntrustPrice = (double) basketComponent.CancelEntrustPrice,
                    CreateTime =basketComponent.CreateTime // 保持数据库与内存时间一致
                };

                // Same order as the other senders: take an id, register the line under it, reset
                // its state, then send.
                int requestId = RequestId.New();
                dicPendingOrder.TryAdd(requestId, basketComponent);
                //委托号返回为空
                basketComponent.DealFlag = "N";
                basketComponent.EntrustErrInfo = "";
                // Sent through OptionApiService with the same request id that keys the line in
                // dicPendingOrder.
                optionUser.OptionApiService.OptionCoveredCoverTransferAsync(request, requestId);
            }
            else
            {
                // No transfer is attempted for a non-option user; the line fails locally.
                basketComponent.DealFlag = "J";
                basketComponent.EntrustErrInfo = "账户主体类型不正确";
                _resultEntrustBlockEntr.Add(basketComponent);
            }
            #endregion
        }
        #endregion

        #region 期货委托下单与撤单

        /// <summary>
        /// 期货委托下单
        /// </summary>
        /// <param name="basketComponent"></param>
        /// <param name="user"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FuturesEntrustApply(BasketImportEntrustInfo basketComponent, User user)
        {
            // Futures lines need a FutuUser; any other user type fails the line locally and
            // returns.
            if (!(user is FutuUser))
            {
                basketComponent.DealFlag = "J";
                basketComponent.EntrustErrInfo = "账户主体类型不正确";
                _resultEntrustBlockEntr.Add(basketComponent);
                return;
            }

            // Non-null because every other user type returned above.
            FutuUser futuUser = user as FutuUser;
            // FrontId and SessionId come from the futures user, not the basket line.
            // FuturesDirection is filled from the line's EntrustOC, and EntrustProp from
            // EntrustPropPT. The entrust way is cached in futuEntrustWay, which FuturesCancle
            // shares.
            FutuEntrustRequest request = new FutuEntrustRequest(futuUser)
            {
                OpEntrustWay = futuEntrustWay != '\0' ? futuEntrustWay : (futuEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, futuUser)),
                FrontId = futuUser.FrontId,
                SessionId = futuUser.SessionId,
                ExchangeType = basketComponent.ExchangeType,
                ContractCode = basketComponent.ComponentCode,
                HedgeType = basketComponent.HedgeType,
                EntrustBS = basketComponent.EntrustBS,
                FuturesDirection = basketComponent.EntrustOC,
                EntrustPrice = (double)basketComponent.EntrustPrice,
                EntrustAmount = (int)basketComponent.EntrustAmount,
                EntrustProp = basketComponent.EntrustPropPT,
                VolumeCondition = basketComponent.VolumeCondition,
                TimeCondition = basketComponent.TimeCondition,
                FexMinVolume = basketComponent.FexMinVolume,
                AccountCode = basketComponent.AccountCode,
                AssetNo = basketComponent.AssetNo,
                CombiNo = basketComponent.CombiNo,
            };

            // The line is registered under the id before EntrustAsync so its response can be
            // matched.
            int requestId = RequestId.New();
            dicPendingOrder.TryAdd(requestId, basketComponent);
            basketComponent.DealFlag = "N";
            basketComponent.EntrustErrInfo = "";
            // Fire-and-forget send; the result is matched back through requestId.
            futuUser.Api.EntrustAsync(request, requestId);
        }

        /// <summary>
        /// 期货撤单
        /// </summary>
        /// <param name="basketComponent"></param>
        /// <param name="user"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FuturesCancle(BasketImportEntrustInfo basketComponent, User user)
        {
            if (!(user is FutuUser))
            {
                // Same local failure as FuturesEntrustApply; nothing is sent and no id is issued.
                basketComponent.DealFlag = "J";
                basketComponent.EntrustErrInfo = "账户主体类型不正确";
                _resultEntrustBlockEntr.Add(basketComponent);
                return;
            }

            // The type check guarantees a non-null FutuUser.
            FutuUser futuUser = user as FutuUser;
            // The futures withdrawal identifies the order by EntrustNo and also passes
            // AccountCode, AssetNo and CombiNo, which the option withdrawal does not.
            FutuWithdrawRequest request = new FutuWithdrawRequest(futuUser)
            {
                OpEntrustWay = futuEntrustWay != '\0' ? futuEntrustWay : (futuEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, futuUser)),
                ExchangeType = basketComponent.ExchangeType,
                EntrustNo = basketComponent.EntrustNo,
                AccountCode = basketComponent.AccountCode,
                AssetNo = basketComponent.AssetNo,
                CombiNo = basketComponent.CombiNo
            };

            // Unlike credit and option withdrawals, a futures withdrawal is not added to
            // _queryCashEntrBlockEntr.
            int requestId = RequestId.New();
            dicPendingOrder.TryAdd(requestId, basketComponent);
            basketComponent.DealFlag = "N";
            basketComponent.EntrustErrInfo = "";
            // Sent with the id that keys this line in dicPendingOrder.
            futuUser.Api.WithdrawAsync(request, requestId);
        }
        #endregion

        #endregion

        #region 开启处理成交委托返回线程
        /// <summary>
        /// 合约申请
        /// 行情到达
        /// 个股策略、时机图形等特殊
        /// </summary>
        /// <param name="basketComponent"></param>
        /// <param name="user"></param>
        public async void MarginCompactApply(BasketImportEntrustInfo basketComponent, User user)
        {
            // Unlike the other methods, a non-credit user here returns silently: the line is
            // neither marked "J" nor queued.
            Bribebex.PBOXFAST.Infrastructure.CreUser creUser = user as Bribebex.PBOXFAST.Infrastructure.CreUser;
            if (creUser == null)
                return;
            // ExchangeType is passed as a string here, while the other requests take it directly.
            var request = new MarginCompactApplyRequest(creUser)
            {
                ExchangeType = basketComponent.ExchangeType.ToString(),
                EntrustNo = basketComponent.EntrustNo,
                StockCode = basketComponent.ComponentCode,
                EntrustAmount = (int)basketComponent.EntrustAmount
            };

            // QuoteNo and TunnelProfLink are set only when the line has a non-empty value, so
            // empty ones leave the request's defaults.
            if (!string.IsNullOrEmpty(basketComponent.QuoteNo))
            {
                request.QuoteNo = basketComponent.QuoteNo;
            }

            if (!string.IsNullOrEmpty(basketComponent.TunnelProfLink))
            {
                request.TunnelProfLink = basketComponent.TunnelProfLink;
            }

            // The caller regains control at this await; everything below runs only after the API
            // replies.
            var response = await creUser.Api.MarginCompactApply(request);
            // On a non-zero ErrorNo the line is marked "J" with an error text and queued in
            // _resultEntrustBlockEntr for update, and the method returns.
            if (response.ErrorNo != 0)
            {
                basketComponent.DealFlag = "J";
                // The error text carries the numeric code, so ErrorNo -51 gives "合约申请失败:-51".
                basketComponent.EntrustErrInfo = "合约申请失败:" + response.ErrorNo;
                _resultEntrustBlockEntr.Add(basketComponent);
                return;
            }
            // The report sequence is read from the request object after the call, not from the
            // response.
            basketComponent.ReportSeq = request.ReportSeq.ToString();
            // UpdateProcess runs inside CallWithOverride, and only after a zero ErrorNo.
            CallWithOverride(() =>
            {
                UpdateProcess(basketComponent, false);
            });

        }
        #endregion
    }
    #endregion
}
