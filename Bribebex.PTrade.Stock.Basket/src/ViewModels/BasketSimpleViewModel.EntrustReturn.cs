/*
 * Keeps basket order rows in step with order updates from the trading side, and resolves the
 * order-book price label chosen for an order. EntrustReturnMsgHandle registers handlers for stock,
 * margin, futures and option update messages and for a startup message, and the error pair
 * attaches or detaches one error handler. Each update handler builds a key from fund account and
 * order number and looks the row up in its per-product map. If that fails, it falls back once to
 * _singleEntrustResultInfosByReference by request id and moves a row matched that way into the
 * keyed map. Keyed matches are filtered against final, empty or backward states, then overwritten
 * with the reported figures and queued on _delayedCompleteInfoCol.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    /// <summary>
    /// 一篮子下单的viewModel
    /// </summary>
    public partial class BasketSimpleViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        #region 委托盘口映射
        /// <summary>
        /// 获取委托单盘口报价
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        private decimal GetEntrustHandicpPrice(BasketImportEntrustInfo item)
        {
            decimal price;
            // Each label maps to exactly one Handicap member. 买N价 maps to BidPriceN and 卖N价 to
            // OfferPriceN, for N from one to ten; 昨收价 maps to PreClose, 涨停价 to UpPrice and 跌停价 to
            // DownPrice. Every case looks the quote up by component code and the market code
            // converted from the item's exchange type, then casts the result to decimal. Example:
            // 买三价 reads BidPrice3 for that code's market.
            switch (item.EntrustHandicap)
            {
                case "买一价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.BidPrice1);
                    break;
                case "买二价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.BidPrice2);
                    break;
                case "买三价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.BidPrice3);
                    break;
                case "买四价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.BidPrice4);
                    break;
                case "买五价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.BidPrice5);
                    break;
                case "买六价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.BidPrice6);
                    break;
                case "买七价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.BidPrice7);
                    break;
                case "买八价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.BidPrice8);
                    break;
                case "买九价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.BidPrice9);
                    break;
                case "买十价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.BidPrice10);
                    break;
                case "卖一价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.OfferPrice1);
                    break;
                case "卖二价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.OfferPrice2);
                    break;
                case "卖三价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.OfferPrice3);
                    break;
                case "卖四价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.OfferPrice4);
                    break;
                case "卖五价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.OfferPrice5);
                    break;
                case "卖六价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.OfferPrice6);
                    break;
                case "卖七价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.OfferPrice7);
                    break;
                case "卖八价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.OfferPrice8);
                    break;
                case "卖九价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.OfferPrice9);
                    break;
                case "卖十价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.OfferPrice10);
                    break;
                case"昨收价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.PreClose);
                    break;
                case "涨停价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.UpPrice);
                    break;
                case "跌停价":
                    price = (decimal)QuoteHelper.GetHandicapPrice(item.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType), Handicap.DownPrice);
                    break;
                default:
                    // A null or unrecognised label, including one with extra spaces, lands here.
                    // It yields -1, which is a marker rather than a quote, so code using the
                    // result as a price has to check for it.
                    price = -1;
                    break;
            }
            return price;
        }
        #endregion

        #region 委托状态
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        /// <summary>
        /// 委托返回订阅消息
        /// </summary>
        protected void EntrustReturnMsgHandle()
        {
            // Each product type's update message gets its own handler. These four are subscribed
            // without a thread option argument, while the startup message below asks for a
            // background thread.
            SubscribeMessage<SecuEntrustUpdateMessage>(SecuEntrustUpdateEvents);
            SubscribeMessage<MarginEntrustUpdateMessage>(MarginEntrustUpdateEvents);
            SubscribeMessage<FutuEntrustUpdateMessage>(FutuEntrustUpdateEvents);
            SubscribeMessage<OptionEntrustUpdateMessage>(OptionEntrustUpdateEvents);
            SubscribeMessage<PostInitMessage>(PostInitEvents, null, ThreadOption.BackgroundThread); //程序启动加载查询委托
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        /// <summary>
        /// 错误消息返回
        /// </summary>
        public void EntrustErrorMsgHandle()
        {
            // Uses += on the event, so each call adds one more subscription and a single error
            // would then run the handler once per call. Each call is meant to be paired with
            // EntrustErrorMsgHandleCancel.
            UfxCallback.OnErrorResponse += OnEntrustOrCancelErrInfo;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public void EntrustErrorMsgHandleCancel()
        {
            // -= removes one subscription of this same method and does nothing if none is
            // attached.
            UfxCallback.OnErrorResponse -= OnEntrustOrCancelErrInfo;
        }

        /// <summary>
        /// 检查目录是否存在，不存在则创建
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected bool CreateDirectory(string path)
        {
            // Returns true both when the directory already existed and when it was just created;
            // Directory.CreateDirectory also builds any missing parent folders. A null, empty or
            // invalid path, or a permission error, throws inside the try, is logged, and gives
            // false.
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, "检查目录是否存在失败：");
                return false;
            }

        }

        /// <summary>
        /// 处理现货委托返回数据
        /// </summary>
        /// <param name="message">委托返回消息实体</param>
        /// <param name="item">篮子委托实体</param>
        /// <param name="entrust">委托返回的委托实体信息</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        private void SetSecuOff(SecuEntrustUpdateMessage message, BasketImportEntrustInfo item, TradeApi.EntrustQryResponse entrust)
        {
            // Status, traded amount, price, balance and withdrawn amount come from the pushed
            // message. Order number, time, date and both error texts come from the attached query
            // response.
            item.EntrustNo = entrust.EntrustNo.ToString();
            item.EntrustStatus = message.EntrustStatus;
            item.BusinessAmount = message.BusinessAmount;
            item.BusinessPrice = message.BusinessPrice;
            item.BusinessBalance = message.BusinessBalance;
            item.EntrustTime = entrust.EntrustTime;
            item.EntrustDate = entrust.EntrustDate;
            item.DealFlag = "成交更新";
            item.WithdrawAmount = message.WithdrawAmount;
            // Tests the response's own status rather than the message's: only '9' copies the
            // cancel reason, and any other value clears the text to empty.
            item.EntrustErrInfo = entrust.EntrustStatus == '9' ? entrust.CancelInfo : "";
            // The withdraw error text is kept only while WithdrawErrorFlag is set. The
            // remaining-amount line after it gives 0 for any status listed in ABCEHI, and
            // otherwise ordered amount minus traded amount: 1000 ordered with 300 traded gives
            // 700.
            item.WithdrawErrorInfo = entrust.WithdrawErrorFlag ? entrust.WithdrawErrorInfo : "";
            //已报未确认、正在撤单、已报告待成交、委托未报、部撤、待成交
            item.OrderAmount = "ABCEHI".Contains(message.EntrustStatus) ? 0 : entrust.EntrustAmount - message.BusinessAmount;
        }

        /// <summary>
        /// 现货委托刷新
        /// </summary>
        /// <param name="message"></param>
        /// <param name="isEntrustFrom"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void EntrustSecuUpdate(SecuEntrustUpdateMessage message, bool isEntrustFrom)
        {
            // isEntrustFrom picks the map that holds the rows: hkEntrustInfos when true,
            // secuEntrustInfos when false. Both branches use the same key and the same request-id
            // fallback, but only the false branch skips TWAP rows.
            var entrust = message.EntrustInfo;
            // Fund account and order number are joined with ┋; account A1 and order 57 give
            // "A1┋57". The margin, option and futures handlers build their keys in the same shape.
            var kk = message.FundAccount + "┋" + entrust.EntrustNo;
            if (isEntrustFrom)
            {
                //通过委托编号匹配
                if (hkEntrustInfos.TryGetValue(kk, out var item))
                {
                    // An entry whose stored status is 'C' or 'F' is treated as final and ignores
                    // every later update; the answer's '0' (not yet reported) is not final.
                    if ("CF".Contains(item.EntrustStatus))
                    //已经成交、失败、废单的不进行后续操作
                    {
                        return;
                    }

                    // A status-'5' update is dropped when any of traded price, balance or amount
                    // is zero, since the product is then zero; amount 0 with price 10.5 returns
                    // here. A '5' with all three non-zero goes on, and the next test exempts '5',
                    // so it is applied.
                    if (message.EntrustStatus == '5' && message.BusinessPrice * message.BusinessBalance * message.BusinessAmount == 0)
                    //废单返回无意义，丢弃
                    {
                        return;
                    }

                    // Status codes compare as characters, so an update normally applies only when
                    // it moves forward. With stored '6', an incoming '2' is dropped and an
                    // incoming '8' is applied, and a repeat of the same status is dropped because
                    // of >=. A withdraw-error flag, or an incoming '5' or '7', bypasses this test
                    // even when it would go backwards.
                    if (item.EntrustStatus >= message.EntrustStatus && !entrust.WithdrawErrorFlag && message.EntrustStatus != '5' && message.EntrustStatus != '7')
                    {
                        //如果委托状态比之前小并且不是撤单失败以及废单、失败直接丢弃
                        return;
                    }

                    //这里值需要计算过了，直接赋值
                    SetSecuOff(message, item, entrust);
                    // The queue receives what ChangerToModel builds from the message and the row,
                    // not the row itself.
                    _delayedCompleteInfoCol.Add(ChangerToModel(message, item));
                    return;
                }

                //通过请求句柄匹配一次
                if (_singleEntrustResultInfosByReference.TryGetValue(entrust.RequestId, out item))
                {
                    // A row found by request id skips the final-state, empty-'5' and ordering
                    // checks above, so the first update reaching it is applied whatever its
                    // status.
                    SetSecuOff(message, item, entrust);
                    _delayedCompleteInfoCol.Add(ChangerToModel(message, item));
                    // The row moves into the keyed map before it leaves the request-id map, so it
                    // stays reachable through one of them. Later updates for the order then take
                    // the keyed path with its filters. TryAdd leaves any entry already stored
                    // under kk in place.
                    hkEntrustInfos.TryAdd(kk, item);
                    _singleEntrustResultInfosByReference.TryRemove(entrust.RequestId, out _);
                    return;
                }

                // An update that matches neither map is ignored.
                return;

            }
            else
            {
                if (secuEntrustInfos.TryGetValue(kk, out var cl))
                {
                    // Pushed updates never touch TWAP rows in this branch, whether they are
                    // matched by key or by request id.
                    if (cl.AlgoType == AlgoTypeEnum.TWAP)
                    {
                        return;
                    }

                    if ("CF".Contains(cl.EntrustStatus))
                    //已经成交、失败、废单的不进行后续操作
                    {
                        return;
                    }

                    if (message.EntrustStatus == '5' && message.BusinessPrice * message.BusinessBalance * message.BusinessAmount == 0)
                    //废单返回无意义，丢弃
                    {
                        return;
                    }

                    if (cl.EntrustStatus >= message.EntrustStatus && !entrust.WithdrawErrorFlag && message.EntrustStatus != '5' && message.EntrustStatus != '7')
                    {
                        //如果委托状态比之前小并且不是撤单失败以及废单、失败直接丢弃
                        return;
                    }

                    //这里值需要计算过了，直接赋值
                    SetSecuOff(message, cl, entrust);
                    _delayedCompleteInfoCol.Add(ChangerToModel(message, cl));
                    return;
                }
                //通过请求句柄匹配一次
                if (_singleEntrustResultInfosByReference.TryGetValue(entrust.RequestId, out cl))
                {
                    // This returns before the move below, so a TWAP row matched by request id
                    // stays in _singleEntrustResultInfosByReference and is not added to
                    // secuEntrustInfos here.
                    if (cl.AlgoType == AlgoTypeEnum.TWAP)
                    {
                        return;
                    }

                    SetSecuOff(message, cl, entrust);
                    _delayedCompleteInfoCol.Add(ChangerToModel(message, cl));
                    secuEntrustInfos.TryAdd(kk, cl);
                    _singleEntrustResultInfosByReference.TryRemove(entrust.RequestId, out _);
                }

                return;
            }
        }

        /// <summary>
        /// 融资融券委托刷新
        /// </summary>
        /// <param name="message"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void EntrustMarginUpdate(MarginEntrustUpdateMessage message)
        {
            var entrust = message.EntrustInfo;
            // As in the stock handler, the key takes the fund account from the message.
            var kk = message.FundAccount + "┋" + entrust.EntrustNo;
            //通过委托编号匹配
            if (marginEntrustInfos.TryGetValue(kk, out var item))
            {
                if ("CF".Contains(item.EntrustStatus))
                //已经成交、失败、废单的不进行后续操作
                {
                    return;
                }

                if (message.EntrustStatus == '5' && message.BusinessPrice * message.BusinessBalance * message.BusinessAmount == 0)
                //废单返回无意义，丢弃
                {
                    return;
                }

                // There is no withdraw-error exemption here, so only an incoming '5' or '7' may
                // repeat or lower the stored status. With stored '7', another '7' is applied
                // again.
                if (item.EntrustStatus >= message.EntrustStatus && message.EntrustStatus != '5' && message.EntrustStatus != '7')
                {
                    //如果委托状态比之前小， 并且之前状态不是失败、废单、直接丢弃
                    return;
                }

                //这里值需要计算过了，直接赋值
                item.EntrustNo = entrust.EntrustNo.ToString();
                // The fields written match SetSecuOff except WithdrawErrorInfo, which is not set
                // here, so any earlier value on the row stays.
                item.EntrustStatus = message.EntrustStatus;
                item.BusinessAmount = message.BusinessAmount;
                item.BusinessBalance = message.BusinessBalance;
                item.BusinessPrice = message.BusinessPrice;
                //下单日期存委托返回的日期，兼容之前某天的委托显示
                item.EntrustTime = entrust.EntrustTime;
                item.EntrustDate = entrust.EntrustDate;
                item.WithdrawAmount = message.WithdrawAmount;
                item.DealFlag = "成交更新";
                // The cancel reason again depends on the response's status being '9'. The
                // remaining amount below follows the same ABCEHI rule as the stock path.
                item.EntrustErrInfo = entrust.EntrustStatus == '9' ? entrust.CancelInfo : "";
                //已报未确认、正在撤单、已报告待成交、委托未报、部撤、待成交
                item.OrderAmount = "ABCEHI".Contains(message.EntrustStatus) ? 0 : entrust.EntrustAmount - message.BusinessAmount;
                _delayedCompleteInfoCol.Add(ChangerToModel(message, item));
                return;
            }

            //通过请求句柄匹配一次
            if (_singleEntrustResultInfosByReference.TryGetValue(entrust.RequestId, out item))
            {
                //这里值需要计算过了，直接赋值
                item.EntrustNo = entrust.EntrustNo.ToString();
                // A request-id match is copied without the keyed-path filters. The row then moves
                // into marginEntrustInfos, so later updates for the same order are filtered.
                item.EntrustStatus = message.EntrustStatus;
                item.BusinessAmount = message.BusinessAmount;
                item.BusinessBalance = message.BusinessBalance;
                item.BusinessPrice = message.BusinessPrice;
                item.EntrustTime = entrust.EntrustTime;
                item.EntrustDate = entrust.EntrustDate;
                item.WithdrawAmount = message.WithdrawAmount;
                item.DealFlag = "成交更新";
                item.EntrustErrInfo = entrust.EntrustStatus == '9' ? entrust.CancelInfo : "";
                //已报未确认、正在撤单、已报告待成交、委托未报、部撤、待成交
                item.OrderAmount = "ABCEHI".Contains(message.EntrustStatus) ? 0 : entrust.EntrustAmount - message.BusinessAmount;
                _delayedCompleteInfoCol.Add(ChangerToModel(message, item));
                marginEntrustInfos.TryAdd(kk, item);
                _singleEntrustResultInfosByReference.TryRemove(entrust.RequestId, out _);
            }

        }

        /// <summary>
        /// 期权委托刷新
        /// </summary>
        /// <param name="message"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void EntrustOptionUpdate(OptionEntrustUpdateMessage message)
        {
            //通过委托句柄刷新
            var entrust = message.EntrustInfo;
            // Unlike the stock and margin handlers, the key takes the fund account from
            // EntrustInfo rather than from the message itself.
            var kv = entrust.FundAccount + "┋" + entrust.EntrustNo;
            if (optionEntrustInfos.TryGetValue(kv, out var item))
            {
                if ("CF".Contains(item.EntrustStatus))
                //已经成交、失败、废单的不进行后续操作
                {
                    return;
                }

                if (message.EntrustStatus == '5' && message.BusinessPrice * message.BusinessBalance * message.BusinessAmount == 0)
                //废单返回无意义，丢弃
                {
                    return;
                }

                // As in the margin handler there is no withdraw-error exemption; only an incoming
                // '5' or '7' may repeat or lower the stored status.
                if (item.EntrustStatus >= message.EntrustStatus && message.EntrustStatus != '5' && message.EntrustStatus != '7')
                {
                    //如果委托状态比之前小则直接丢弃
                    return;
                }

                // Writes the same field set as the margin handler, including the ABCEHI
                // remaining-amount rule below, and takes date and time from the response.
                item.EntrustNo = entrust.EntrustNo.ToString();
                item.EntrustStatus = message.EntrustStatus;
                item.BusinessAmount = message.BusinessAmount;
                item.BusinessBalance = message.BusinessBalance;
                item.BusinessPrice = message.BusinessPrice;
                item.EntrustDate = entrust.EntrustDate;
                item.EntrustTime = entrust.EntrustTime;
                item.WithdrawAmount = message.WithdrawAmount;
                item.DealFlag = "成交更新";
                item.EntrustErrInfo = entrust.EntrustStatus == '9' ? entrust.CancelInfo : "";
                //已报未确认、正在撤单、已报告待成交、委托未报、部撤、待成交
                item.OrderAmount = "ABCEHI".Contains(message.EntrustStatus) ? 0 : entrust.EntrustAmount - message.BusinessAmount;
                _delayedCompleteInfoCol.Add(ChangerToModel(message, item));
                return;
            }

            //通过请求句柄匹配一次
            if (_singleEntrustResultInfosByReference.TryGetValue(entrust.RequestId, out item))
            {
                // A request-id match is applied unfiltered, queued, then moved from the request-id
                // map into optionEntrustInfos under kv.
                item.EntrustNo = entrust.EntrustNo.ToString();
                item.EntrustStatus = message.EntrustStatus;
                item.BusinessAmount = message.BusinessAmount;
                item.BusinessBalance = message.BusinessBalance;
                item.BusinessPrice = message.BusinessPrice;
                item.EntrustDate = entrust.EntrustDate;
                item.EntrustTime = entrust.EntrustTime;
                item.WithdrawAmount = message.WithdrawAmount;
                item.DealFlag = "成交更新";
                item.EntrustErrInfo = entrust.EntrustStatus == '9' ? entrust.CancelInfo : "";
                //已报未确认、正在撤单、已报告待成交、委托未报、部撤、待成交
                item.OrderAmount = "ABCEHI".Contains(message.EntrustStatus) ? 0 : entrust.EntrustAmount - message.BusinessAmount;
                _delayedCompleteInfoCol.Add(ChangerToModel(message, item));
                optionEntrustInfos.TryAdd(kv, item);
                _singleEntrustResultInfosByReference.TryRemove(entrust.RequestId, out _);
            }

        }

        /// <summary>
        /// 期货委托刷新
        /// </summary>
        /// <param name="response"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void EntrustFutureUpdate(FutuQryEntrustResponse response)
        {
            // Works on the query response directly, so status, traded figures, order number, fund
            // account and request id all come from one object.
            var kk = response.FundAccount + "┋" + response.EntrustNo;
            if (futuEntrustInfos.TryGetValue(kk, out var item))
            {
                if ("CF".Contains(item.EntrustStatus))
                //已经成交、失败、废单的不进行后续操作
                {
                    return;
                }

                // The same empty-'5' discard as the other handlers: a zero traded price, balance
                // or amount drops the update.
                if (response.EntrustStatus == '5' && response.BusinessPrice * response.BusinessBalance * response.BusinessAmount == 0)
                //废单返回无意义，丢弃
                {
                    return;
                }

                // No withdraw-error exemption; only an incoming '5' or '7' may repeat or lower the
                // stored status.
                if (item.EntrustStatus >= response.EntrustStatus && response.EntrustStatus != '5' && response.EntrustStatus != '7')
                {
                    //如果委托状态比之前小则直接丢弃
                    return;
                }

                // Only order number, status, traded figures, time, date and deal flag are written.
                // Withdrawn amount, error text and remaining amount keep whatever the row already
                // held.
                item.EntrustNo = response.EntrustNo.ToString();
                item.EntrustStatus = response.EntrustStatus;
                item.BusinessAmount = response.BusinessAmount;
                item.BusinessBalance = response.BusinessBalance;
                item.BusinessPrice = response.BusinessPrice;
                // Convert.ToInt32 throws if EntrustTime cannot be converted, and nothing here
                // catches it. The row would be left with the fields above set but the date, deal
                // flag and queueing undone.
                item.EntrustTime = Convert.ToInt32(response.EntrustTime);
                // The order date is taken from InitDate.
                item.EntrustDate = response.InitDate;
                item.DealFlag = "成交更新";
                // The row itself is queued here, not a ChangerToModel result as in the other
                // handlers.
                _delayedCompleteInfoCol.Add(item);
                return;
            }

            //通过请求句柄匹配一次
            if (_singleEntrustResultInfosByReference.TryGetValue(response.RequestId, out item))
            {
                // A request-id match writes the same fields without the keyed-path filters.
                item.EntrustNo = response.EntrustNo.ToString();
                item.EntrustStatus = response.EntrustStatus;
                item.BusinessAmount = response.BusinessAmount;
                item.BusinessBalance = response.BusinessBalance;
                item.BusinessPrice = response.BusinessPrice;
                item.EntrustTime = Convert.ToInt32(response.EntrustTime);
                item.EntrustDate = response.InitDate;
                item.DealFlag = "成交更新";
                _delayedCompleteInfoCol.Add(item);
                // Moving the row into futuEntrustInfos means later responses for this order number
                // go through the filtered keyed path.
                futuEntrustInfos.TryAdd(kk, item);
                _singleEntrustResultInfosByReference.TryRemove(response.RequestId, out _);
            }
        }


        #endregion
    }
}
