/*
 * Sends basket option and futures orders, cancels, covered transfers, exercise, abandon,
 * waive-entry and expiry-month checks, and runs the loops that keep the basket components up to
 * date. Each send method first checks the user type. On a mismatch it marks the component failed,
 * logs it and queues it to _delayedCompleteInfoCol. On a match it builds a request, maps a new
 * request id to the component in _singleEntrustResultInfosByReference, marks it sent and calls the
 * trading API. RefreshEntrustData copies changed order status from the user's trade data onto
 * components, ProcessingImportData turns queued import text into components, and
 * ProcessingEntrustData drains the statistics queue. SaveTradeData stores the trading day and the
 * component list for the account.
 */
namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using TORREBEX.WPF.Core;
    using Newtonsoft.Json;

    using Bribebex.Debug;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.PTrade.Stock.Basket.Models;
    using Bribebex.TradeApi;

    /// <summary>
    /// 一篮子轻量级交易界面
    /// </summary>
    public partial class BasketSimpleViewModel : ToolPlugin, System.ComponentModel.Composition.IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// 委托-期权交易
        /// </summary>
        /// <param name="basketComponent">篮子交易成分股</param>
        /// <param name="user">交易用户</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OptionEntrustAsync(BasketImportEntrustInfo basketComponent, User user)
        {
            //判断用户类型
            if (!(user is OptionUser))
            {
                // DealFlag "2" marks the component as failed. It is queued to _delayedCompleteInfoCol so
                // ProcessingEntrustData still runs ToolStatistics on it. No request id is
                // registered, so no response can ever be matched to it.
                basketComponent.DealFlag = "2";
                // 请选择期权交易币种 asks the user to choose the option trading currency; this text becomes
                // the component's visible error and is also written into the log line below.
                basketComponent.EntrustErrInfo = "请选择期权交易币种";
                // Nothing is sent on this path, so the component's EntrustNo and trading fields
                // are left as they were.
                this._delayedCompleteInfoCol.Add(basketComponent);

                // With FundAccount "F1" and ComponentCode "10000001" the log reads
                // "[F1]期权[10000001]委托失败[请选择期权交易币种]".
                this.ImportLog(string.Format("[{0}]期权[{1}]委托失败[{2}]", basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
                return;
            }

            // The is-check above means this as-cast cannot yield null here.
            OptionUser optionUser = user as OptionUser;

            // OpEntrustWay is looked up from the menu only while optionEntrustWay is '\0'. After that it
            // is cached in the field and reused for every later option request. Futures requests
            // keep their own cache in futuEntrustWay. The amount and price casts drop any fractional
            // part, so an amount of 10.7 is sent as 10.
            OptionEntrustRequest request = new OptionEntrustRequest(optionUser)
            {
                OpEntrustWay = this.optionEntrustWay = this.optionEntrustWay == '\0' ? TradeHelper.GetMenuEntrustWay(ToolMenuId, optionUser) : this.optionEntrustWay,
                ExchangeType = basketComponent.ExchangeType,
                OptionCode = basketComponent.ComponentCode,
                EntrustAmount = (int)basketComponent.EntrustAmount,
                EntrustPrice = (double)basketComponent.EntrustPrice,
                EntrustBS = basketComponent.EntrustBS,
                EntrustOC = basketComponent.EntrustOC,
                EntrustProp = basketComponent.EntrustPropPT,
                CoveredFlag = basketComponent.CoveredFlag,
                //新增的option股四个字段
                AssetNo = basketComponent.AssetNo,
                CombiNo = basketComponent.CombiNo,
                AccountCode = basketComponent.AccountCode,
                QuoteNo = basketComponent.QuoteNo
            };

            //绑定ID
            int requestId = RequestId.New();

            //访问队列添加
            _singleEntrustResultInfosByReference.TryAdd(requestId, basketComponent);

            // The request id is added to _singleEntrustResultInfosByReference before the send, so a response arriving for
            // this id can find its component. TryAdd leaves the map unchanged if the id is already
            // present, which relies on RequestId.New never repeating. DealFlag "1" marks the
            // request as sent, and the old error text is cleared for a retried component.
            basketComponent.DealFlag = "1";
            basketComponent.EntrustErrInfo = "";
            //委托
            optionUser.OptionApiService.EntrustAsync(request, requestId);
        }

        /// <summary>
        /// 期权买卖撤单
        /// </summary>
        /// <param name="b">篮子成分股</param>
        /// <param name="c">用户信息</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OptionWithdrawAsync(BasketImportEntrustInfo b, User c)
        {
            // Cancels also need an OptionUser. The failure path marks, queues and logs the
            // component just like a failed order, with the same 委托失败 wording, so the log does not
            // show that it was a cancel.
            if (!(c is OptionUser))
            {
                b.DealFlag = "2";
                b.EntrustErrInfo = "请选择期权交易币种";
                this._delayedCompleteInfoCol.Add(b);

                this.ImportLog(string.Format("[{0}]期权[{1}]委托失败[{2}]", b.FundAccount, b.ComponentCode, b.EntrustErrInfo));
                return;
            }

            // The option order goes through OptionApiService, but this cancel is sent through
            // opUser.Api. Both share the optionEntrustWay cache and the same request-id map.
            OptionUser opUser = c as OptionUser;

            // Only EntrustNo and ExchangeType name the order to cancel, so the component must
            // still hold the entrust number of its earlier order. No amount, price or account
            // fields are sent.
            OptionWithdrawRequest request = new OptionWithdrawRequest(opUser)
            {
                OpEntrustWay = this.optionEntrustWay = this.optionEntrustWay == '\0' ? TradeHelper.GetMenuEntrustWay(ToolMenuId, opUser) : this.optionEntrustWay,
                EntrustNo = b.EntrustNo,
                ExchangeType = b.ExchangeType
            };

            //绑定ID
            int requestId = RequestId.New();
            //设值reqId与委托号的映射关系
            _singleEntrustResultInfosByReference.TryAdd(requestId, b);

            // The cancel reuses the component object that carried the order, so this overwrites
            // its earlier DealFlag and error text. Its reply is matched through the new request id
            // drawn above, not the order's id.
            b.DealFlag = "1";
            b.EntrustErrInfo = "";
            //委托
            opUser.Api.WithdrawAsync(request, requestId);
        }

        /// <summary>
        /// 期权备兑转换
        /// </summary>
        /// <param name="basketComponent">成分股的期权合约</param>
        /// <param name="user">交易用户</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected async void OptionCoverTransfer(BasketImportEntrustInfo basketComponent, User user)
        {
            //判断用户类型
            if (!(user is OptionUser))
            {
                // The log label on this path is 期权备兑划转 (option covered transfer), not the plain 期权
                // label that OptionEntrustAsync uses.
                basketComponent.DealFlag = "2";
                basketComponent.EntrustErrInfo = "请选择期权交易币种";
                this._delayedCompleteInfoCol.Add(basketComponent);

                this.ImportLog(string.Format("[{0}]期权备兑划转[{1}]委托失败[{2}]", basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
                return;
            }
            OptionUser optionUser = user as OptionUser;
            // The request is an OptionEntrustRequest filled field for field like the one in
            // OptionEntrustAsync, so whether the order is covered depends only on the component's
            // CoveredFlag.
            OptionEntrustRequest request = new OptionEntrustRequest(optionUser)
            {
                OpEntrustWay = this.optionEntrustWay = this.optionEntrustWay == '\0' ? TradeHelper.GetMenuEntrustWay(ToolMenuId, optionUser) : this.optionEntrustWay,
                ExchangeType = basketComponent.ExchangeType,
                OptionCode = basketComponent.ComponentCode,
                EntrustAmount = (int)basketComponent.EntrustAmount,
                EntrustPrice = (double)basketComponent.EntrustPrice,
                EntrustBS = basketComponent.EntrustBS,
                EntrustOC = basketComponent.EntrustOC,
                EntrustProp = basketComponent.EntrustPropPT,
                CoveredFlag = basketComponent.CoveredFlag,
                //新增的option股四个字段
                AssetNo = basketComponent.AssetNo,
                CombiNo = basketComponent.CombiNo,
                AccountCode = basketComponent.AccountCode,
                QuoteNo = basketComponent.QuoteNo
            };

            //绑定ID
            int requestId = RequestId.New();

            //访问队列添加
            _singleEntrustResultInfosByReference.TryAdd(requestId, basketComponent);

            // The send does not wait for the answer, which comes back under the request id; the
            // component already shows DealFlag "1".
            basketComponent.DealFlag = "1";
            basketComponent.EntrustErrInfo = "";
            //委托
            optionUser.OptionApiService.EntrustAsync(request, requestId);
        }

        /// <summary>
        /// 委托-期货交易
        /// </summary>
        /// <param name="b">篮子交易成分股</param>
        /// <param name="c">交易用户</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FutuEntrustAsync(BasketImportEntrustInfo b, User c)
        {
            //判断用户类型
            if (!(c is FutuUser))
            {
                // Futures methods test for FutuUser, so an OptionUser passed here takes this
                // failure path; the error and log texts are the option texts used above.
                b.DealFlag = "2";
                b.EntrustErrInfo = "请选择期权交易币种";
                this._delayedCompleteInfoCol.Add(b);

                this.ImportLog(string.Format("[{0}]期权[{1}]委托失败[{2}]", b.FundAccount, b.ComponentCode, b.EntrustErrInfo));
                return;
            }

            // The futures user supplies the entrust way lookup and also the FrontId and SessionId
            // copied into the request.
            FutuUser futuUser = c as FutuUser;

            // FuturesDirection takes the component's EntrustOC, and HedgeType, VolumeCondition,
            // TimeCondition and FexMinVolume come straight from the component. Amount and price
            // are cast as for options, so 3.9 lots go out as 3.
            FutuEntrustRequest request = new FutuEntrustRequest(futuUser)
            {
                OpEntrustWay = this.futuEntrustWay = futuEntrustWay == '\0' ? TradeHelper.GetMenuEntrustWay(ToolMenuId, futuUser) : this.futuEntrustWay,
                FrontId = (futuUser).FrontId,
                SessionId = (futuUser).SessionId,
                ExchangeType = b.ExchangeType,
                ContractCode = b.ComponentCode,
                HedgeType = b.HedgeType,
                EntrustBS = b.EntrustBS,
                FuturesDirection = b.EntrustOC,
                EntrustPrice = (double)b.EntrustPrice,
                EntrustAmount = (int)b.EntrustAmount,
                EntrustProp = b.EntrustPropPT,
                VolumeCondition = b.VolumeCondition,
                TimeCondition = b.TimeCondition,
                FexMinVolume = b.FexMinVolume,
                //新增的future股三个字段
                AccountCode = b.AccountCode,
                AssetNo = b.AssetNo,
                CombiNo = b.CombiNo,
            };

            //绑定ID
            int requestId = RequestId.New();

            //访问队列添加
            _singleEntrustResultInfosByReference.TryAdd(requestId, b);

            // From here the component counts as sent; its reply will be found by requestId in
            // _singleEntrustResultInfosByReference, which was filled just before.
            b.DealFlag = "1";
            b.EntrustErrInfo = "";
            //委托
            futuUser.Api.EntrustAsync(request, requestId);
        }

        /// <summary>
        /// 委托-期货买卖撤单
        /// </summary>
        /// <param name="b">篮子成分股</param>
        /// <param name="c">用户信息</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FutuWithdrawAsync(BasketImportEntrustInfo b, User c)
        {
            //判断用户类型
            if (!(c is FutuUser))
            {
                b.DealFlag = "2";
                b.EntrustErrInfo = "请选择期权交易币种";
                this._delayedCompleteInfoCol.Add(b);

                this.ImportLog(string.Format("[{0}]期权[{1}]委托失败[{2}]", b.FundAccount, b.ComponentCode, b.EntrustErrInfo));
                return;
            }

            FutuUser futuUser = c as FutuUser;

            // Unlike the option cancel, a futures cancel carries AccountCode, AssetNo and CombiNo
            // besides EntrustNo and ExchangeType. It takes its entrust way from the futuEntrustWay
            // cache.
            FutuWithdrawRequest request = new FutuWithdrawRequest(futuUser)
            {
                OpEntrustWay = this.futuEntrustWay = this.futuEntrustWay == '\0' ? TradeHelper.GetMenuEntrustWay(ToolMenuId, futuUser) : this.futuEntrustWay,
                ExchangeType = b.ExchangeType,
                EntrustNo = b.EntrustNo,
                //新增的Future股3个字段
                AccountCode = b.AccountCode,
                AssetNo = b.AssetNo,
                CombiNo = b.CombiNo,
            };

            //绑定ID
            int requestId = RequestId.New();
            //设值reqId与委托号的映射关系
            _singleEntrustResultInfosByReference.TryAdd(requestId, b);

            // As with the option cancel, the same component object now stands for the cancel, so
            // its earlier DealFlag and error text are replaced.
            b.DealFlag = "1";
            b.EntrustErrInfo = "";
            //委托
            futuUser.Api.WithdrawAsync(request, requestId);
        }

        /// <summary>
        /// 期权备兑划转
        /// </summary>
        /// <param name="b">成分股的期权合约</param>
        /// <param name="c">交易用户</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OptionTransferAsync(BasketImportEntrustInfo b, User c)
        {
            //判断用户类型
            if (!(c is OptionUser))
            {
                b.DealFlag = "2";
                b.EntrustErrInfo = "请选择期权交易币种";
                this._delayedCompleteInfoCol.Add(b);

                this.ImportLog(string.Format("[{0}]期权备兑划转[{1}]委托失败[{2}]", b.FundAccount, b.ComponentCode, b.EntrustErrInfo));
                return;
            }
            OptionUser optionUser = c as OptionUser;
            // A covered transfer sends no price. The request carries code, amount, buy/sell and
            // open/close plus the three account fields, and its entrust way comes from the shared
            // option cache.
            OptionTransferRequest request = new OptionTransferRequest(optionUser)
            {
                OpEntrustWay = this.optionEntrustWay = this.optionEntrustWay == '\0' ? TradeHelper.GetMenuEntrustWay(ToolMenuId, optionUser) : this.optionEntrustWay,
                ExchangeType = b.ExchangeType,
                OptionCode = b.ComponentCode,
                EntrustAmount = (int)b.EntrustAmount,
                EntrustBS = b.EntrustBS,
                EntrustOC = b.EntrustOC,
                AssetNo = b.AssetNo,
                CombiNo = b.CombiNo,
                AccountCode = b.AccountCode,
            };

            //绑定ID
            int requestId = RequestId.New();

            //访问队列添加
            _singleEntrustResultInfosByReference.TryAdd(requestId, b);

            // DealFlag is set before the await begins, so the component already shows as sent
            // while ExerciseCoveredTransferAsync runs. Because the method returns void, callers
            // cannot wait for that send to finish.
            b.DealFlag = "1";
            b.EntrustErrInfo = "";
            //委托
            await optionUser.OptionApiService.ExerciseCoveredTransferAsync(request, requestId);
        }

        /// <summary>
        /// 期货备兑划转
        /// </summary>
        /// <param name="b">成分股的期权合约</param>
        /// <param name="c">交易用户</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void FutuCoverTransferAsync(BasketImportEntrustInfo b, User c)
        {
            //判断用户类型
            if (!(c is FutuUser))
            {
                // Futures covered-transfer failures use the option currency prompt and the 期权备兑划转
                // log label.
                b.DealFlag = "2";
                b.EntrustErrInfo = "请选择期权交易币种";
                this._delayedCompleteInfoCol.Add(b);

                this.ImportLog(string.Format("[{0}]期权备兑划转[{1}]委托失败[{2}]", b.FundAccount, b.ComponentCode, b.EntrustErrInfo));
                return;
            }
            FutuUser futuUser = c as FutuUser;
            // Mirrors the option covered transfer, mapping ComponentCode to ContractCode and
            // EntrustOC to FuturesDirection, again with no price.
            FutuTransferRequest request = new FutuTransferRequest(futuUser)
            {
                OpEntrustWay = this.futuEntrustWay = this.futuEntrustWay == '\0' ? TradeHelper.GetMenuEntrustWay(ToolMenuId, futuUser) : this.futuEntrustWay,
                ExchangeType = b.ExchangeType,
                ContractCode = b.ComponentCode,
                EntrustAmount = (int)b.EntrustAmount,
                EntrustBS = b.EntrustBS,
                FuturesDirection = b.EntrustOC,
                AssetNo = b.AssetNo,
                CombiNo = b.CombiNo,
                AccountCode = b.AccountCode,
            };

            //绑定ID
            int requestId = RequestId.New();

            //访问队列添加
            _singleEntrustResultInfosByReference.TryAdd(requestId, b);

            b.DealFlag = "1";
            b.EntrustErrInfo = "";
            //委托
            await futuUser.Api.ExerciseCoveredTransferAsync(request, requestId);
        }

        /// <summary>
        /// 委托-期权自动弃权
        /// </summary>
        /// <param name="b">篮子交易成分股</param>
        /// <param name="c">交易用户</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OptionAbandonEntrustAsync(BasketImportEntrustInfo b, User c)
        {
            //判断用户类型
            if (!(c is OptionUser))
            {
                // The abandon and exercise methods below share this failure path and the 期权备兑划转
                // log label.
                b.DealFlag = "2";
                b.EntrustErrInfo = "请选择期权交易币种";
                this._delayedCompleteInfoCol.Add(b);

                this.ImportLog(string.Format("[{0}]期权备兑划转[{1}]委托失败[{2}]", b.FundAccount, b.ComponentCode, b.EntrustErrInfo));
                return;
            }

            OptionUser optionUser = c as OptionUser;

            // Only entrust way, exchange, code and amount are sent. The component's buy/sell,
            // open/close, price and account fields are not used.
            OptionAbandonEntrustRequest request = new OptionAbandonEntrustRequest(optionUser)
            {
                OpEntrustWay = this.optionEntrustWay = this.optionEntrustWay == '\0' ? TradeHelper.GetMenuEntrustWay(ToolMenuId, optionUser) : this.optionEntrustWay,
                ExchangeType = b.ExchangeType,
                OptionCode = b.ComponentCode,
                EntrustAmount = (int)b.EntrustAmount,
            };

            //绑定ID
            int requestId = RequestId.New();

            //访问队列添加
            _singleEntrustResultInfosByReference.TryAdd(requestId, b);

            b.DealFlag = "1";
            b.EntrustErrInfo = "";
            //委托
            await optionUser.OptionApiService.AbandonEntrustAsync(request, requestId);

        }

        /// <summary>
        /// 委托-期权自动行权
        /// </summary>
        /// <param name="b">篮子交易成分股</param>
        /// <param name="c">交易用户</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OptionExercisEntrustAsync(BasketImportEntrustInfo b, User c)
        {
            //判断用户类型
            if (!(c is OptionUser))
            {
                b.DealFlag = "2";
                b.EntrustErrInfo = "请选择期权交易币种";
                this._delayedCompleteInfoCol.Add(b);

                this.ImportLog(string.Format("[{0}]期权备兑划转[{1}]委托失败[{2}]", b.FundAccount, b.ComponentCode, b.EntrustErrInfo));
                return;
            }

            OptionUser optionUser = c as OptionUser;

            // Built with the same four fields as the abandon request; only the API method called
            // differs.
            OptionExercisEntrustRequest request = new OptionExercisEntrustRequest(optionUser)
            {
                OpEntrustWay = this.optionEntrustWay = this.optionEntrustWay == '\0' ? TradeHelper.GetMenuEntrustWay(ToolMenuId, optionUser) : this.optionEntrustWay,
                ExchangeType = b.ExchangeType,
                OptionCode = b.ComponentCode,
                EntrustAmount = (int)b.EntrustAmount,
            };

            //绑定ID
            int requestId = RequestId.New();

            //访问队列添加
            _singleEntrustResultInfosByReference.TryAdd(requestId, b);

            b.DealFlag = "1";
            b.EntrustErrInfo = "";
            //委托
            await optionUser.OptionApiService.ExercisEntrustAsync(request, requestId);

        }

        /// <summary>
        /// 期权放弃入组
        /// </summary>
        /// <param name="b">成分股的期权合约</param>
        /// <param name="c">交易用户</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OptionWaiveEnterAsync(BasketImportEntrustInfo b, User c)
        {
            //判断用户类型
            if (!(c is OptionUser))
            {
                b.DealFlag = "2";
                b.EntrustErrInfo = "请选择期权交易币种";
                this._delayedCompleteInfoCol.Add(b);

                this.ImportLog(string.Format("[{0}]期权备兑划转[{1}]委托失败[{2}]", b.FundAccount, b.ComponentCode, b.EntrustErrInfo));
                return;
            }
            OptionUser optionUser = c as OptionUser;
            // Waiving entry adds EntrustProp and QuoteNo to the minimal fields. It is sent through
            // OptionEnterRecordAbandonAsync on the user object, not through OptionApiService.
            OptionWaiveEnterRequeset request = new OptionWaiveEnterRequeset(optionUser)
            {
                OpEntrustWay = this.optionEntrustWay = this.optionEntrustWay == '\0' ? TradeHelper.GetMenuEntrustWay(ToolMenuId, optionUser) : this.optionEntrustWay,
                ExchangeType = b.ExchangeType,
                EntrustProp = b.EntrustPropPT,
                OptionCode = b.ComponentCode,
                EntrustAmount = (int)b.EntrustAmount,
                QuoteNo = b.QuoteNo
            };

            //绑定ID
            int requestId = RequestId.New();

            //访问队列添加
            _singleEntrustResultInfosByReference.TryAdd(requestId, b);

            b.DealFlag = "1";
            b.EntrustErrInfo = "";
            //委托
            await optionUser.OptionEnterRecordAbandonAsync(request, requestId);


        }

        /// <summary>
        /// 期货放弃入组
        /// </summary>
        /// <param name="b">成分股的期货合约</param>
        /// <param name="c">交易用户</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void FutuEnterRecordAbandonAsync(BasketImportEntrustInfo b, User c)
        {
            //判断用户类型
            if (!(c is FutuUser))
            {
                b.DealFlag = "2";
                // This futures path uses the futures prompt 请选择期货交易币种 and logs under 期货备兑划转.
                b.EntrustErrInfo = "请选择期货交易币种";
                this._delayedCompleteInfoCol.Add(b);

                this.ImportLog(string.Format("[{0}]期货备兑划转[{1}]委托失败[{2}]", b.FundAccount, b.ComponentCode, b.EntrustErrInfo));
                return;
            }
            FutuUser futuUser = c as FutuUser;
            // Unlike the option waive request, no QuoteNo is sent, and the call goes to
            // futuUser.Api.EnterRecordAbandonAsync.
            FutuWaiveEnterRequest request = new FutuWaiveEnterRequest(futuUser)
            {
                OpEntrustWay = this.futuEntrustWay = this.futuEntrustWay == '\0' ? TradeHelper.GetMenuEntrustWay(ToolMenuId, futuUser) : this.futuEntrustWay,
                ExchangeType = b.ExchangeType,
                EntrustProp = b.EntrustPropPT,
                ContractCode = b.ComponentCode,
                EntrustAmount = (int)b.EntrustAmount,
            };

            //绑定ID
            int requestId = RequestId.New();

            //访问队列添加
            _singleEntrustResultInfosByReference.TryAdd(requestId, b);

            b.DealFlag = "1";
            b.EntrustErrInfo = "";
            //委托
            await futuUser.Api.EnterRecordAbandonAsync(request, requestId);

        }

        /// <summary>
        /// 期货自动弃权
        /// </summary>
        /// <param name="b">成分股的期货合约</param>
        /// <param name="c">交易用户</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void FutuAbandonEntrustAsync(BasketImportEntrustInfo b, User c)
        {
            //判断用户类型
            if (!(c is FutuUser))
            {
                b.DealFlag = "2";
                b.EntrustErrInfo = "请选择期权交易币种";
                this._delayedCompleteInfoCol.Add(b);

                this.ImportLog(string.Format("[{0}]期权备兑划转[{1}]委托失败[{2}]", b.FundAccount, b.ComponentCode, b.EntrustErrInfo));
                return;
            }

            FutuUser futuUser = c as FutuUser;

            // Futures abandon requests carry only exchange, ContractCode and amount besides the
            // cached futures entrust way.
            FutuAbandonEntrustRequest request = new FutuAbandonEntrustRequest(futuUser)
            {
                OpEntrustWay = this.futuEntrustWay = futuEntrustWay == '\0' ? TradeHelper.GetMenuEntrustWay(ToolMenuId, futuUser) : this.futuEntrustWay,
                ExchangeType = b.ExchangeType,
                ContractCode = b.ComponentCode,
                EntrustAmount = (int)b.EntrustAmount,
            };

            //绑定ID
            int requestId = RequestId.New();

            //访问队列添加
            _singleEntrustResultInfosByReference.TryAdd(requestId, b);

            b.DealFlag = "1";
            b.EntrustErrInfo = "";
            //委托
            await futuUser.Api.AbandonEntrustAsync(request, requestId);

        }

        /// <summary>
        /// 期货自动行权
        /// </summary>
        /// <param name="b">成分股的期货合约</param>
        /// <param name="c">交易用户</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void FutuExercisEntrustAsync(BasketImportEntrustInfo b, User c)
        {
            //判断用户类型
            if (!(c is FutuUser))
            {
                b.DealFlag = "2";
                b.EntrustErrInfo = "请选择期权交易币种";
                this._delayedCompleteInfoCol.Add(b);

                this.ImportLog(string.Format("[{0}]期权备兑划转[{1}]委托失败[{2}]", b.FundAccount, b.ComponentCode, b.EntrustErrInfo));
                return;
            }

            FutuUser futuUser = c as FutuUser;

            // Same fields as the futures abandon request; only the API method called,
            // ExercisEntrustAsync, differs.
            FutuExercisEntrustRequest request = new FutuExercisEntrustRequest(futuUser)
            {
                OpEntrustWay = this.futuEntrustWay = futuEntrustWay == '\0' ? TradeHelper.GetMenuEntrustWay(ToolMenuId, futuUser) : this.futuEntrustWay,
                ExchangeType = b.ExchangeType,
                ContractCode = b.ComponentCode,
                EntrustAmount = (int)b.EntrustAmount,
            };

            //绑定ID
            int requestId = RequestId.New();

            //访问队列添加
            _singleEntrustResultInfosByReference.TryAdd(requestId, b);

            b.DealFlag = "1";
            b.EntrustErrInfo = "";
            //委托
            await futuUser.Api.ExercisEntrustAsync(request, requestId);

        }

        /// <summary>
        /// 期权执行类委托前检查执行月
        /// </summary>
        /// <param name="b">成分股的期权合约</param>
        /// <param name="c">交易用户</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OptionEntrustDatedRequestAsync(BasketImportEntrustInfo b, User c)
        {
            //判断用户类型
            if (!(c is OptionUser))
            {
                b.DealFlag = "2";
                b.EntrustErrInfo = "请选择期权交易币种";
                this._delayedCompleteInfoCol.Add(b);

                this.ImportLog(string.Format("[{0}]期权备兑划转[{1}]委托失败[{2}]", b.FundAccount, b.ComponentCode, b.EntrustErrInfo));
                return;
            }
            OptionUser optionUser = c as OptionUser;
            // No OpEntrustWay is set here, and the cached optionEntrustWay value is neither read nor
            // filled.
            OptionEntrustDatedRequest request = new OptionEntrustDatedRequest(optionUser)
            {
                ExchangeType = b.ExchangeType,
                OptionCode = b.ComponentCode,
                EntrustAmount = (int)b.EntrustAmount,
            };

            //绑定ID
            int requestId = RequestId.New();

            //访问队列添加
            _singleEntrustResultInfosByReference.TryAdd(requestId, b);

            // Like the orders, the date check uses a request id and marks the component sent, so
            // its reply is matched through the same map.
            b.DealFlag = "1";
            b.EntrustErrInfo = "";
            //委托
            await optionUser.OptionApiService.EntrustDatedRequestAsync(request, requestId);

        }

        /// <summary>
        /// 期货执行类委托前检查执行月
        /// </summary>
        /// <param name="b">成分股的期权合约</param>
        /// <param name="c">交易用户</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void FutuEntrustDatedRequestAsync(BasketImportEntrustInfo b, User c)
        {
            //判断用户类型
            if (!(c is FutuUser))
            {
                // Like FutuEnterRecordAbandonAsync, this futures date check reports a mismatch
                // with the futures currency prompt.
                b.DealFlag = "2";
                b.EntrustErrInfo = "请选择期货交易币种";
                this._delayedCompleteInfoCol.Add(b);

                this.ImportLog(string.Format("[{0}]期货备兑划转[{1}]委托失败[{2}]", b.FundAccount, b.ComponentCode, b.EntrustErrInfo));
                return;
            }
            FutuUser futuUser = c as FutuUser;
            // Like the option version, this date-check request sets no OpEntrustWay and leaves
            // futuEntrustWay untouched.
            FutuEntrustDatedRequest request = new FutuEntrustDatedRequest(futuUser)
            {
                ExchangeType = b.ExchangeType,
                ContractCode = b.ComponentCode,
                EntrustAmount = (int)b.EntrustAmount,
            };

            //绑定ID
            int requestId = RequestId.New();

            //访问队列添加
            _singleEntrustResultInfosByReference.TryAdd(requestId, b);

            b.DealFlag = "1";
            b.EntrustErrInfo = "";
            //委托
            await futuUser.Api.EntrustDatedRequestAsync(request, requestId);

        }

        /// <summary>
        /// 保存交易数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void SaveTradeData()
        {
            // The trading day goes into Global.UserConfig, while the component list below is
            // written to its own JSON file through DataHelper.
            var conf = Global.UserConfig;
            // The day is kept under the key OnImportsSatisfied reads back: for ClientId "C1" the
            // value of "C1_BasketSimpleTradeDay".
            string userDateKey = string.Format("{0}_{1}", SecuUser.ClientId, CommonConfig.ConfigBasketPermissionTime);
            // The day is written as eight digits (year, month, day) under the key with "/Value"
            // appended.
            conf.SetItem(userDateKey + "/Value", System.DateTime.Today.ToString("yyyyMMdd"));

            // One file is kept per fund account: FundAccount "F1" writes
            // Files\Trade\BasketSimple\F1_BasketTrade.json. TypeNameHandling.Auto makes
            // Newtonsoft.Json record an item's concrete type whenever it differs from the declared
            // type, so subclasses in BasketComponentInfos read back as themselves.
            DataHelper.SaveUserJsonData(string.Format(@"Files\Trade\BasketSimple\{0}_BasketTrade.json", SecuUser.FundAccount), BasketComponentInfos, TypeNameHandling.Auto);
        }

        /// <summary>
        /// 刷新委托状态
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshEntrustData()
        {
            // Only components whose entrust number parses to a positive int are refreshed: "12345"
            // is kept, while "0", "-1", "abc" or null are skipped. ToList makes the loop walk a
            // copy rather than the live collection.
            foreach (BasketImportEntrustInfo b in BasketComponentInfos.Where(c => int.TryParse(c.EntrustNo, out var entrustNo) && entrustNo > 0).ToList())
            {
                //抓取委托数据
                if ("1,4".Contains(b.ExchangeType))
                {
                    // This branch runs when ExchangeType is a substring of "1,4", such as "1" or
                    // "4". Those orders are looked up by entrust number in EntrustDictionary.
                    EntrustQryResponse item;
                    // An unchanged status continues past the secuEntrustInfos insert too. A
                    // component with no dictionary entry yet is still inserted. The key joins fund
                    // account and entrust number, for example "F1_123", and TryAdd keeps the first
                    // component stored under a key.
                    if (SecuUser.TradeData.EntrustDictionary.TryGetValue(b.EntrustNo, out item))
                    {
                        //更新委托状态
                        if (b.EntrustStatus == item.EntrustStatus)
                            continue;

                        // The status is copied first, then business amount, balance, price and
                        // withdrawn amount, all from the same query entry.
                        b.EntrustStatus = item.EntrustStatus;

                        b.BusinessAmount = item.BusinessAmount;
                        b.BusinessBalance = item.BusinessBalance;
                        b.BusinessPrice = item.BusinessPrice;
                        b.WithdrawAmount = item.WithdrawAmount;

                        // Only components whose status changed are queued for statistics, so a
                        // poll with no changes adds nothing to _delayedCompleteInfoCol.
                        _delayedCompleteInfoCol.Add(b);
                    }
                    //将委托信息放入停止的委托中
                    secuEntrustInfos.TryAdd(SecuUser.FundAccount + "_" + b.EntrustNo, b);
                }
                else
                {
                    // Other exchange types are looked up in HKEntrustDictionary and tracked in
                    // hkEntrustInfos instead.
                    EntrustQryResponse item;
                    if(SecuUser.TradeData.HKEntrustDictionary.TryGetValue(b.EntrustNo, out item))
                    {
                        // As above, an unchanged status skips both the field copy and the insert
                        // into hkEntrustInfos.
                        if (b.EntrustStatus == item.EntrustStatus)
                        {
                            continue;
                        }

                        b.EntrustStatus = item.EntrustStatus;

                        b.BusinessAmount = item.BusinessAmount;
                        b.BusinessBalance = item.BusinessBalance;
                        b.BusinessPrice = item.BusinessPrice;
                        b.WithdrawAmount = item.WithdrawAmount;

                        // The queued component reaches ToolStatistics through
                        // ProcessingEntrustData. A component whose status changes over several
                        // polls is queued once for each change.
                        _delayedCompleteInfoCol.Add(b);
                    }
                    //将委托信息放入停止的委托中
                    hkEntrustInfos.TryAdd(SecuUser.FundAccount + "_" + b.EntrustNo, b);
                }
            }
        }

        /// <summary>
        /// 处理导入的成分股文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessingImportData()
        {
            // GetConsumingEnumerable removes each item as it is taken and waits while the
            // collection is empty. It ends only after adding is marked complete and every item is
            // taken, so this loop holds its calling thread for that whole time.
            foreach (var date in _entrustErrorMessages.GetConsumingEnumerable())
            {
                try
                {
                    // A parse error here jumps straight to the catch, so nothing from that item is
                    // added to the basket.
                    List<BasketImportEntrustInfo> entrustInfos = GetImportBasketsFromText(date);
                    // Components are added to BasketComponentInfos before HandleImportedComponents
                    // runs. If that call throws, the components already added stay in the list
                    // while the import is reported as failed.
                    entrustInfos.ForEach(f =>
                    {
                        BasketComponentInfos.Add(f);
                    });

                    HandleImportedComponents(entrustInfos);
                    ImportLog(string.Format("[{0}]成分股载入完成", date));
                    // An empty third argument reports success; the catch passes the exception
                    // message instead.
                    ReportImportResult(date, "BasketAgency", "");
                }
                catch (Exception ex)
                {
                    // Catching here keeps the consumer loop running, so one bad item does not stop
                    // later imports.
                    UcfContext.LogException(ex, "读取交易文件失败");
                    ImportLog(string.Format("[{0}]成分股载入失败 原因:{1}", ex.Message, date));
                    ReportImportResult(date, "BasketAgency", ex.Message);
                }
            }
        }

        /// <summary>
        /// 委托用户无效
        /// </summary>
        /// <param name="b">篮子交易成分股</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetEntrustUserInvalid(BasketImportEntrustInfo b)
        {
            // Sets the same failure state as the inline type checks, with the message 委托用户类型错误
            // (wrong entrust user type), and sends nothing.
            b.DealFlag = "2";
            b.EntrustErrInfo = "委托用户类型错误";
            this._delayedCompleteInfoCol.Add(b);
            this.ImportLog(string.Format("[{0}]期权[{1}]委托失败[{2}]", b.FundAccount, b.ComponentCode, b.EntrustErrInfo));
        }

        /// <summary>
        /// 撤单用户无效
        /// </summary>
        /// <param name="b">篮子交易成分股</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetWithdrawUserInvalid(BasketImportEntrustInfo b)
        {
            // Identical to SetEntrustUserInvalid, including the 委托失败 log wording, so the log does
            // not show that a cancel was refused.
            b.DealFlag = "2";
            b.EntrustErrInfo = "委托用户类型错误";
            this._delayedCompleteInfoCol.Add(b);
            this.ImportLog(string.Format("[{0}]期权[{1}]委托失败[{2}]", b.FundAccount, b.ComponentCode, b.EntrustErrInfo));
        }

        /// <summary>
        /// 定时处理委托委托数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessingEntrustData()
        {
            // Takes records from the queue that the send methods' failure paths, the two
            // Set…UserInvalid helpers and RefreshEntrustData add to. Like the import loop, it
            // waits while the queue is empty.
            foreach (var record in _delayedCompleteInfoCol.GetConsumingEnumerable())
            {
                try
                {
                    ToolStatistics(record);
                }
                catch (Exception ex)
                {
                    // A failing record is logged and dropped without being requeued, and the loop
                    // moves on to the next record.
                    UcfContext.LogException(ex, "处理交易记录失败");
                }
            }
        }
    }
}
