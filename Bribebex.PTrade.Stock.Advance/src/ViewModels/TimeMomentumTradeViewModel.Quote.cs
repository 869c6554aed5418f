/*
 * Runs a time-momentum trading plugin: it holds a parameter dialog, routes entrust replies and
 * errors into a shared message list, and places orders when a quote snapshot meets the price
 * check. QuoteOnPublished reads and writes mTaskRunEntrustDatas, the map of stocks being watched.
 * It takes a stock out while one snapshot is handled and puts it back on every exit path. When the
 * check passes inside a trading window, TimeMtmentumEntrustHandle sends one order per securities
 * account, and also one per credit account when the marker bit is set. StopQuote ends quoting and
 * empties both the entry list and that map.
 */
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    using System;
    using System.Text;
    using System.Linq;
    using System.ComponentModel.Composition;
    using System.Collections.Generic;

    using QUABERIX.Core;
    using QUABERIX.Adapter.Quote;
    using QUABERIX.Common.Models;
    using Bribebex.TradeApi;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.PTrade.Stock.Advance.Models;
    using Bribebex.WPF.Core;

    public partial class TimeMomentumTradeViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        #region 交易计划参数配置

        private void QueryTimePlanConfig()
        {
            // Settings can change only while every entry is Stopped. A single entry in any other
            // status blocks the dialog.
            if (TimeMomentumEntrustInfos.Count(si => si.Status != TimeMomentumStatus.Stop) > 0)
            {
                MessageBox.Info("请先结束再进行参数的设置", "提示");
                return;
            }

            // IsIdle stays false until the end of the method, whatever the dialog result.
            base.IsIdle = false;
            StringBuilder sb = new StringBuilder("");
            var viewModel = new TimeMomentumParamViewModel();
            //有默认值
            if (TimeMomentumFactors.Count == 3)
            {
                // The dialog gets clones, so edits made in it do not touch the live factor list
                // unless the user confirms. Factors are copied only when exactly three exist.
                viewModel.Factor1 = TimeMomentumFactors[0].Clone();
                viewModel.Factor2 = TimeMomentumFactors[1].Clone();
                viewModel.Factor3 = TimeMomentumFactors[2].Clone();
            }

            viewModel.LimitChangePctDown = LimitChangePctDown;
            viewModel.LimitChangePctUp = LimitChangePctUp;
            viewModel.EntrustBalance = EntrustBalance;
            viewModel.PriceProp = PriceProp;
            viewModel.PriceOffset = PriceOffset;
            viewModel.IsLimitChangePct = IsLimitChangePct;

            viewModel.IsLimitRegionAmplitude = IsLimitRegionAmplitude;
            viewModel.RegionTime = RegionTime;
            viewModel.RegionChangePctDown = RegionChangePctDown;

            viewModel.IsCompareNClosePrice = IsCompareNClosePrice;
            viewModel.IsCompareNHighPrice = IsCompareNHighPrice;
            viewModel.IsCompareTrendPrice = IsCompareTrendPrice;
            viewModel.CompareNClosePriceDays = CompareNClosePriceDays;
            viewModel.CompareNHighPriceDays = CompareNHighPriceDays;

            viewModel.IsLimitLowPrice = IsLimitLowPrice;
            viewModel.LimitLowPricePct = LimitLowPricePct;

            viewModel.IsAveragePriceDeviate = IsAveragePriceDeviate;
            viewModel.UpAveragePriceDeviate = UpAveragePriceDeviate;
            viewModel.DownAveragePriceDeviate = DownAveragePriceDeviate;

            base.WindowManager.ShowDialog(viewModel);
            if (viewModel.DialogResult == true)
            {
                // This is worked out before the fields below are overwritten, because it compares
                // old day counts with new ones. For example, with N-high compare on and the day
                // count changed from 5 to 10, the result is true. With both compare flags off, it
                // is false and every entry is unsubscribed.
                bool subCompareClose = (viewModel.IsCompareNHighPrice || viewModel.IsCompareNClosePrice) && (CompareNHighPriceDays != viewModel.CompareNHighPriceDays || CompareNClosePriceDays != viewModel.CompareNClosePriceDays);

                TimeMomentumFactors.Clear();
                TimeMomentumFactors.Add(viewModel.Factor1.Clone());
                TimeMomentumFactors.Add(viewModel.Factor2.Clone());
                TimeMomentumFactors.Add(viewModel.Factor3.Clone());
                IsLimitChangePct = viewModel.IsLimitChangePct;
                // A null numeric field in the dialog is stored as 0.
                LimitChangePctDown = viewModel.LimitChangePctDown ?? 0;
                LimitChangePctUp = viewModel.LimitChangePctUp ?? 0;
                EntrustBalance = viewModel.EntrustBalance ?? 0;
                PriceOffset = viewModel.PriceOffset ?? 0;
                PriceProp = viewModel.PriceProp;
                IsLimitRegionAmplitude = viewModel.IsLimitRegionAmplitude;
                RegionTime = viewModel.RegionTime ?? 0;
                RegionChangePctDown = viewModel.RegionChangePctDown ?? 0;

                IsCompareTrendPrice = viewModel.IsCompareTrendPrice;
                IsCompareNHighPrice = viewModel.IsCompareNHighPrice;
                IsCompareNClosePrice = viewModel.IsCompareNClosePrice;
                CompareNHighPriceDays = viewModel.CompareNHighPriceDays;
                CompareNClosePriceDays = viewModel.CompareNClosePriceDays;

                IsLimitLowPrice = viewModel.IsLimitLowPrice;
                LimitLowPricePct = viewModel.LimitLowPricePct ?? 0;
                IsAveragePriceDeviate = viewModel.IsAveragePriceDeviate;
                UpAveragePriceDeviate = viewModel.UpAveragePriceDeviate;
                DownAveragePriceDeviate = viewModel.DownAveragePriceDeviate;

                // Three factors were just added, so Max never sees an empty sequence.
                int maxTimeline = TimeMomentumFactors.Select(si => si.TimeLine).Max();

                #region  订阅推送

                if (subCompareClose)
                {
                    // ToList takes a copy of the entries to iterate over. Each call appends codes
                    // to sb.
                    TimeMomentumEntrustInfos.ToList().ForEach(si => { SubCompareCloseChangePct(sb, si, maxTimeline); });
                }
                else
                {
                    TimeMomentumEntrustInfos.ToList().ForEach(si => { UnSubCompareCloseChangePct(sb, si, maxTimeline); });
                }

                #endregion

                // The code list is shown after both branches, even when sb is empty.
                MessageBox.Show(string.Format("订阅代码：{0}", sb.ToString()));
            }

            base.IsIdle = true;
        }

        /// <summary>
        /// Shows the selection-parameter dialog as a modal window.
        /// </summary>
        private void StartSelectTrade()
        {
            TimeMomentumSelectParamViewModel viewModel = new TimeMomentumSelectParamViewModel();

            base.WindowManager.ShowDialog(viewModel);
        }

        #endregion

        #region 消息订阅

        /// <summary>

        /// 订阅消息

        /// </summary>
        private void SubscribeMessage()
        {
            //委托结果
            EntrustReturnMsgHandle();
            // Entrust events from the position view are recorded as pending withdrawals and listed
            // by optionSingle_EntrustMessage.
            QueryPosition.OnEntrustEvent += new TimeMomentPositionViewModel.OnEntrustDelegate(optionSingle_EntrustMessage);
            //委托错误
            EntrustErrorMsgHandle();
            // The quote handlers are attached by OnOpened, before the quote subscription.
        }

        /// <summary>

        /// 取消订阅消息

        /// </summary>
        private void UnSubscribeMessage()
        {
            //委托错误
            EntrustErrorMsgUnHandle();

            // 取消订阅行情
            QuoteUnSubscribe();
        }

        /// <summary>

        /// 订阅行情

        /// </summary>
        public void QuoteSubscribe()
        {
            // Calling this twice attaches QuoteOnPublished twice, so each snapshot would then be
            // handled twice. QuoteUnSubscribe removes only one attachment.
            QuaberixContext.QuoteAdapter.OnPublished += QuoteOnPublished;

            // Quote monitor messages reach OnQuoteMonitorMessageChanged through the event
            // aggregator. QuoteUnSubscribe does not detach this subscription.
            base.EventAggregator.GetEvent<PubSubEvent<QuoteMonitorMessage>>().Subscribe(OnQuoteMonitorMessageChanged);
        }

        /// <summary>

        /// 退订行情

        /// </summary>
        public void QuoteUnSubscribe()
        {
            // Only the snapshot handler is detached here.
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteOnPublished;
        }

        /// <summary>

        /// 委托处理

        /// </summary>
        protected void EntrustReturnMsgHandle()
        {
            // Securities and margin entrust updates go to separate handlers.
            base.SubscribeMessage<SecuEntrustUpdateMessage>(ProcessStockEntrustUpdateMessage);

            base.SubscribeMessage<MarginEntrustUpdateMessage>(ProcessMarginEntrustUpdateMessage);
        }

        /// <summary>
        /// Looks up the user by fund account and records a pending withdrawal keyed by request id.
        /// It then lists the message on the UI thread.
        /// </summary>
        private void optionSingle_EntrustMessage(SwerveTradeMessage msg)
        {
            // 委托指令
            var creUser = MultiAccountService.GetUser(msg.FundAccount);

            // 添加到委托列表

            mPendingRequestStockWithdrawns.TryAdd(msg.RequestId, new TimeMomentWithdrawInfo()
            {
                EntrustPrpo = msg.EntrustPrpo,
                ExchangeType = msg.ExchangeType,
                EntrustTime = System.Diagnostics.Stopwatch.GetTimestamp(),
                User = creUser
            });

            Execute.BeginOnUIThread(() =>
            {
                // The request is first recorded in mPendingRequestStockWithdrawns with the current Stopwatch
                // timestamp. TryAdd keeps the first record if the same request id arrives twice.
                EntrustQryResponses.Add(msg);
            });
        }

        /// <summary>
        /// Builds the order line shown to the user, with VolRatio rounded to 3 places and Amp to 2.
        /// The line is added on the UI thread, so callers on the quote thread never touch
        /// EntrustQryResponses directly.
        /// </summary>
        private void SwerveRequestDisplayMessage(TimeMomentumEntrustInfo item, string message, int amount)
        {
            //异步委托指令

            SwerveTradeMessage swerveTradeMessage = new SwerveTradeMessage
            {
                InitTime = System.DateTime.Now.ToString("HH:mm:ss.fff"),
                Message = String.Format("偏离下单:备注:{0} {1} {2}[触发速度:{3} 成交额:{4} 成交量:{5} 量比:{6} 振幅:{7} 均价偏离率:{8}] {9} * {10}",
                    message, item.StockCode, item.StockName,
                    item.Speed, item.TotalAmount, item.TotalBalance, Math.Round(item.VolRatio, 3), item.Amplitude,
                    Math.Round(item.Amp, 2),
                    amount,
                    item.EntrustPrice
                    )
            };

            Execute.BeginOnUIThread(() =>
            {
                //异步显示客户端消息
                EntrustQryResponses.Add(swerveTradeMessage);
            });
        }

        /// <summary>
        /// Shows an error only when entrustId matches an id that SecuEntrust stored in
        /// mUserEntrustResultIds. Any other error is ignored here.
        /// </summary>
        private void EntrustWithdrawRequestDisplayMessage(int count, string message, int withdrawRequestId, int entrustId)
        {
            if (mUserEntrustResultIds.TryGetValue(entrustId, out TimeMomentumEntrustInfo entrustInfo))
            {
                //异步委托指令
                SwerveTradeMessage swerveTradeMessage = new SwerveTradeMessage
                {
                    InitTime = System.DateTime.Now.ToString("HH:mm:ss.fff"),
                    Message = String.Format("偏离撤单:{0} {1} 委托价:{2} 委托返回:{3}", entrustInfo.StockCode, entrustInfo.StockName, count, message)
                };

                Execute.BeginOnUIThread(() =>
                {
                    EntrustQryResponses.Add(swerveTradeMessage);
                });
            }
        }
        #endregion

        /// <summary>

        /// 委托错误处理

        /// </summary>
        public void EntrustErrorMsgHandle()
        {
            // EntrustErrorMsgUnHandle detaches this handler again. Each extra attach would show
            // every error one more time.
            UfxCallback.OnErrorResponse += EntrustWithdrawRequestDisplayMessage;
        }

        /// <summary>

        /// 委托错误处理

        /// </summary>
        public void EntrustErrorMsgUnHandle()
        {
            UfxCallback.OnErrorResponse -= EntrustWithdrawRequestDisplayMessage;
        }

        #region Component Handle

        /// <summary>
        /// This relies on all three query plugins already being set, as InitQueryPlugins does.
        /// Otherwise the Title assignments fail.
        /// </summary>
        public void OnImportsSatisfied()
        {
            //初始化插件
            QueryStockEntrust.Title = "委托查询";
            QueryStockDeal.Title = "成交查询";
            QueryPosition.Title = "平仓查询";
        }

        private void InitQueryPlugins()
        {
            // The plugins are resolved by contract name from the container.
            QueryStockEntrust = IoC.Get<IQueryPlugin>("QueryStockEntrustViewModel");
            QueryStockDeal = IoC.Get<IQueryPlugin>("QueryStockDealViewModel");
            // The position view is created directly. SubscribeMessage attaches to its
            // OnEntrustEvent.
            QueryPosition = new TimeMomentPositionViewModel();
        }

        private void InitUsers()
        {
            // Each account is cast to CreUser or SecuUser. An element of any other type throws an
            // InvalidCastException here.
            mCreUsers = MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll(user => (CreUser)user);
            mSecuUsers = MultiAccountService.Instance.MultiSecuUsers.ToList().ConvertAll(user => (SecuUser)user);
        }

        #endregion

        #region 行情处理

        private void StopQuote()
        {
            // After both collections are cleared, a snapshot that arrives late finds no entry and
            // returns at the first TryRemove in QuoteOnPublished.
            QuaberixContext.QuoteAdapter.CancelSubscribe(this);

            TimeMomentumEntrustInfos.Clear();

            mTaskRunEntrustDatas.Clear();
        }

        /// <summary>

        /// 行情结果处理

        /// </summary>
        /// <param name="sender"></param>
        /// <param name="snapshot"></param>
        private void QuoteOnPublished(object sender, QuoteSnapshot snapshot)
        {
            // 从原位置移除 每次快照到达立即移除。在委托线程如果不通过需重新添加，避免行情线程重新入队后再次触发执行异步线程。
            if (!mTaskRunEntrustDatas.TryRemove(snapshot.ProdCode, out TimeMomentumEntrustInfo timeMomentumEntrustInfo))
                return;

            // An entry that is not Started is put back without a tick. For example, a triggered
            // entry is skipped on every later snapshot.
            if (TimeMomentumStatus.Start != timeMomentumEntrustInfo.Status)
            {
                mTaskRunEntrustDatas.TryAdd(timeMomentumEntrustInfo.StockCode, timeMomentumEntrustInfo);
                return;
            }

            #region 识别非交易时间

            // multiply is the lot step that order amounts are rounded down to.
            int multiply = TradeHelper.GetAmountStep(timeMomentumEntrustInfo.StockType, timeMomentumEntrustInfo.ExchangeType, base.SecuUser.NodeType, "", ' ');

            TimeMomentumTickInfo tickInfo = new TimeMomentumTickInfo() { ChangePct = snapshot.ChangePct };

            // Snapshots older than mThirdFixedTime take their volume and turnover from the first bid
            // level instead of the day totals. For example, a bid amount of 100, a multiply of 100
            // and a price of 10.50 give a TotalBalance of 105000.00.
            if (snapshot.DataTime < mThirdFixedTime)
            {
                timeMomentumEntrustInfo.IsTradeTime = false;

                timeMomentumEntrustInfo.SpecialMark = snapshot.SpecialMarker;
                // This branch reads BidInfos[0], so it needs at least one bid level.
                tickInfo.TotalAmount = snapshot.BidInfos[0].Amount;
                tickInfo.TotalBalance = Math.Round(snapshot.BidInfos[0].Amount * multiply * snapshot.BidInfos[0].Price, 2);
            }
            else
            {
                timeMomentumEntrustInfo.IsTradeTime = true;
                tickInfo.TotalAmount = snapshot.TotalAmount;
                tickInfo.TotalBalance = snapshot.TotalBalance;
            }

            #endregion

            timeMomentumEntrustInfo.TimeMomentumTicks.Add(tickInfo);
            // Ticks form a sliding window of TickLength. For example, with a TickLength of 5, the
            // sixth tick drops the oldest one.
            if (timeMomentumEntrustInfo.TimeMomentumTicks.Count > timeMomentumEntrustInfo.TickLength)
            {
                timeMomentumEntrustInfo.TimeMomentumTicks.RemoveAt(0);
            }

            timeMomentumEntrustInfo.LastPrice = snapshot.LastPrice;
            timeMomentumEntrustInfo.CurrChangePct = snapshot.ChangePct;

            #region 偏离值计算

            // When CheckPrice passes inside a window, the code sets the price and the amount. With
            // PriceProp None, the price is bid 1 with no offset. Otherwise it is the chosen level
            // minus PriceOffset times EntrustPriceInterval: 10.50 with offset 2 and interval 0.01
            // gives 10.48. The amount is EntrustBalance times 10000, divided by the price,
            // truncated, then rounded down to the lot step. A balance of 5 gives 4770, then 4700
            // with a step of 100.
            if (CheckPrice(timeMomentumEntrustInfo, snapshot))
            {
                // Outside the trading windows no order is placed and the entry is put back. If the
                // snapshot is older than mThirdFixedTime, the stock is also recorded in mPendingRequestStockEntrusts.
                if (!IsTradingTime())
                {
                    if (!timeMomentumEntrustInfo.IsTradeTime)
                    {
                        mPendingRequestStockEntrusts.TryAdd(timeMomentumEntrustInfo.StockCode, timeMomentumEntrustInfo);
                    }
                    // The entry goes back into the map so the next snapshot is checked again.
                    mTaskRunEntrustDatas.TryAdd(timeMomentumEntrustInfo.StockCode, timeMomentumEntrustInfo);
                    return;
                }

                // 取消订阅深度行情
                QuoteHelper.CancelSubscribeSnapshot(timeMomentumEntrustInfo.StockCode, timeMomentumEntrustInfo.MarketCode, this);

                // SetEntrustPriceInterval is called before the price is computed because the price uses
                // EntrustPriceInterval.
                SetEntrustPriceInterval(MarketExchangeTypeHelper.MarketCodeToStockType(timeMomentumEntrustInfo.MarketCode), timeMomentumEntrustInfo.ExchangeType);

                // 委托价格
                timeMomentumEntrustInfo.EntrustPrice = PriceProp == Handicap.None ? QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice1) : QuoteHelper.GetHandicapPrice(snapshot, PriceProp) - (timeMomentumEntrustInfo.PriceOffset * EntrustPriceInterval);

                // 委托数量
                timeMomentumEntrustInfo.EntrustAmount = (int)(EntrustBalance * 10000 / timeMomentumEntrustInfo.EntrustPrice) / multiply * multiply;

                //避免订阅和取消操作并发导致添加失效的问题。

                if (TimeMomentumStatus.Start != timeMomentumEntrustInfo.Status)
                {
                    // The status is checked again just before ordering. If the entry was stopped
                    // meanwhile, it is put back and no order is sent.
                    mTaskRunEntrustDatas.TryAdd(timeMomentumEntrustInfo.StockCode, timeMomentumEntrustInfo);
                    return;
                }

                // 改变状态
                timeMomentumEntrustInfo.Status = TimeMomentumStatus.Trigger;

                // 异步委托
                TimeMtmentumEntrustHandle(timeMomentumEntrustInfo, snapshot.SpecialMarker);
                // The sound plays once per trigger, after the orders for all accounts have been
                // sent.
                Utility.PlaySound(EntrustSuccessSoundFile);

                // The log records the bid 1 amount and price and the weighted average price used
                // for this trigger.
                LogHelper.LogInfo(String.Format("P:{0} LP:{1} StockTime:{2} StockDateTime:{3} BP:{5} BA:{4} WAvgPrice:{6} LowPrice:{7}", timeMomentumEntrustInfo.StockCode, snapshot.LastPrice, snapshot.TimeStamp, snapshot.DataTime, snapshot.BidInfos[0].Amount, snapshot.BidInfos[0].Price, snapshot.WAvgPrice, snapshot.LowPrice), "TimeMomentumEntrust");

                // The triggered entry is put back too. From now on its Trigger status makes later
                // snapshots leave it at the first status check.
                mTaskRunEntrustDatas.TryAdd(timeMomentumEntrustInfo.StockCode, timeMomentumEntrustInfo);
                return;
            }

            #endregion

            // When the entry is not triggered, a stock with a snapshot older than mThirdFixedTime is
            // taken off mPendingRequestStockEntrusts again.
            if (!timeMomentumEntrustInfo.IsTradeTime)
            {
                mPendingRequestStockEntrusts.TryRemove(timeMomentumEntrustInfo.StockCode, out TimeMomentumEntrustInfo item);
            }

            // Every path that does not trigger puts the entry back, so it stays watched.
            mTaskRunEntrustDatas.TryAdd(timeMomentumEntrustInfo.StockCode, timeMomentumEntrustInfo);
        }

        #endregion

        #region 下单

        /// <summary>

        /// 委托处理

        /// </summary>
        /// <param name="timeMomentumEntrustInfo"></param>
        /// <param name="specialMarker"></param>
        private void TimeMtmentumEntrustHandle(TimeMomentumEntrustInfo timeMomentumEntrustInfo, string specialMarker)
        {
            // The marker is parsed as a number, and only bit 0x04 is tested. When the bit is
            // clear, only securities accounts get orders; when it is set, credit accounts get them
            // too. A non-numeric marker throws a FormatException.
            if ((Convert.ToUInt64(specialMarker) & 0x04) == 0)
            {
                mSecuUsers.ForEach(secuUser =>
                {
                    SecuEntrust(timeMomentumEntrustInfo.EntrustAmount, timeMomentumEntrustInfo, secuUser);
                });
            }
            else
            {
                //创信委托
                mSecuUsers.ForEach(secuUser =>
                {
                    SecuEntrust(timeMomentumEntrustInfo.EntrustAmount, timeMomentumEntrustInfo, secuUser);
                });
                mCreUsers.ForEach(creUser =>
                {
                    CreEntrust(timeMomentumEntrustInfo.EntrustAmount, timeMomentumEntrustInfo, creUser);
                });
            }
        }

        private void SecuEntrust(int amount, TimeMomentumEntrustInfo timeMomentumEntrustInfo, SecuUser secuUser)
        {
            // The request id is mapped to the entry before the order is sent. That way a fast
            // error reply can already be matched by EntrustWithdrawRequestDisplayMessage.
            int requestId = Bribebex.PBOXFAST.Infrastructure.RequestId.New();
            mUserEntrustResultIds.TryAdd(requestId, timeMomentumEntrustInfo);

            // 异步委托指令
            EntrustForcibly(timeMomentumEntrustInfo, secuUser, amount, requestId);

            // The fund account is passed as the note in the displayed message.
            SwerveRequestDisplayMessage(timeMomentumEntrustInfo, secuUser.FundAccount, amount);
        }

        private bool IsTradingTime()
        {
            // Only the time of day is compared, so the dates in the four fields are ignored.
            TimeSpan now = DateTime.Now.TimeOfDay;
            // Both windows include their ends. For example, with windows 09:30–11:30 and
            // 13:00–15:00, 11:30 returns true and 12:00 returns false.
            if ((now - mStartTime.TimeOfDay).TotalMilliseconds >= 0d && (now - mFirstFixedTime.TimeOfDay).TotalMilliseconds <= 0d
                || (now - mSecondFixedTime.TimeOfDay).TotalMilliseconds >= 0d && (now - mEndTime.TimeOfDay).TotalMilliseconds <= 0d)
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
