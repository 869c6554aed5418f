// Left out (named in the README): members of other programs and versions of the grab limit-up
// screen, moved out of its pieces: a quote login's connect and snapshot events, an order helper's
// manual order, a tiered trigger over ParameterGroup/JobStatus/HeadOrderType, two auto withdrawals
// and a cancel-priority check through EntrustHelper (CancelEntrustRequestRaw, CommonRequest,
// AccountCancelPriority*Request, replies read as ResultData), and a pre/post-init and preloading pair
// over deserialisers no file holds. This version's twins are .Commands.cs's commands, .SaveTimers.cs's
// AddToolPlugin_OpenMonitorClicked, .AutoEntrust.cs's OfferFirstCB, .CancelAndReset.cs's CancelTriggeredEntrusts, .Monitoring.cs's loaders
// and the start in GrabLimitUpViewModel.Added.cs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class GrabLimitUpViewModel
    {
        /// <summary>
        /// 初始化配置模块
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] 
protected override async Task InitData()
        {
            try
            {
                // The quote connection is made before the handlers are attached. If AutoConnect
                // throws, the catch shows the message and no handlers are attached.
                if (QuoteHelper.IsConnected == false)
                {
                    await QuoteHelper.AutoConnect();
                }
                //获取行情与交易回调
                QuoteHelper.ConnectEvent += new QuoteHelper.ConnectEventHandle(QuoteHelper_ConnectEvent);
                //是否是高速的登陆方式
                if (QuoteHelper.QuoteLogin != null)
                {
                    // Snapshot callbacks are wired only when QuoteLogin exists. Without it, only
                    // ConnectEvent feeds this view.
                    QuoteHelper.QuoteLogin.SnapshotEvent += new SnapshotEventHandle(HisQuoteLogin_SnapshotEvent);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Error(ex.Message, "提示");
            }
        }

        /// <summary>
        /// 挂单
        /// </summary>
        /// <param name="info">涨停信息</param>
        private async Task Entrust(GrabLimitUpMonitorInfo info)
        {
            if (info == null) return;
            var message = new MessageViewModel
            {
                LimitUpPrice = info.LimitUpPrice,
                MarketCode = info.MarketCode,
                StockCode = info.StockCode,
                StockName = info.StockName,
                BidHand = info.PricedHand,
                PointReceive = info.PointHand,
                BidPrice = info.TradePrice,
                HandicapPrice = info.PricedPrice,
                Count = info.HighCount
            };
            try
            {
                // IsOnePageEntrust comes from the shared Parameter, not from _parameter.
                var result = await EntrustHelper.Entrust(message, Parameter.IsOnePageEntrust, false, false, IsAdvance: false);
                if (result == OperationResult.Succcessful)
                {
                    // After a successful order the code is moved out of the monitor list by
                    // MoveCode, and only then is the success message shown.
                    this.MoveCode(info.StockCode);
                    MessageBox.Show($"[{info.StockCode}]挂单成功");
                }
                else
                {
                    // The failure reason is looked up by code in MonitorInfos. If the row is no
                    // longer there, the text after the full stop is empty.
                    MessageBox.Show($"[{info.StockCode}]挂单未成功。{MonitorInfos.FirstOrDefault(m => m.StockCode == info.StockCode)?.EntrustFailReason}");
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the order call are only logged. The user sees no message in that
                // case.
                ex.DoLog();
            }
        }

        /// <summary>
        /// 科创板入围
        /// </summary>
        /// <param name="snapshot"></param>
        private void DetectKCBTriggered(QuoteSnapshot snapshot)
        {
            LogDebugInfo($"===========开始执行{snapshot.ProdCode}科创板检测===========");
            // Custom monitors take precedence over automatic ones for the same code. Only the
            // first match is evaluated on each tick.
            if (_customMonitorInfoDict.TryGetValue(snapshot.ProdCode, out var customMonitorInfo) && customMonitorInfo.MonitorStatus == GrabLimitUpMonitorStatus.Monitoring)
            {
                DetectKCBTriggered(snapshot, customMonitorInfo);
                return;
            }
            if (_monitorInfoDict.TryGetValue(snapshot.ProdCode, out var monitorInfo) && monitorInfo.MonitorStatus == GrabLimitUpMonitorStatus.Monitoring)
            {
                DetectKCBTriggered(snapshot, monitorInfo);
                return;
            }
            LogDebugInfo($"不存在{snapshot.ProdCode}代码的监控信息，跳过科创板检测");
        }

        /// <summary>
        /// 自动过撤单
        /// </summary>
        private async Task<Reply<BatchEntrustResponse>> AutoWithdraw(GrabLimitUpMonitorInfo info)
        {
            LogPlugin.AddLog($"{info.StockCode}开始过撤单");
            // This overload matches orders by EntrustNo as a string against EntrustNoList. It
            // returns the reply without requeueing failures.
            var selectData = (await QueryEntrust()).Where(a => info.EntrustNoList.Any(t => t == a.EntrustNo.ToString())).ToList();

            var request = new List<CancelEntrustRequestRaw>();
            foreach (var item in selectData)
            {
                request.Add(new CancelEntrustRequestRaw()
                {
                    CommonRequest = new CommonRequest()
                    {
                        AccountCode = ((User)SecuUser).UserId,
                        BranchCode = ((User)SecuUser).FundAccountInfos.Count != 0 ? ((User)SecuUser).FundAccountInfos[0].BranchCode : "",
                        ClientType = ClientType.ptrade
                    },
                    EntrustBs = item.EntrustBs,
                    EntrustNo = item.SentRequestId
                });
            }
            LogPlugin.AddLog($"{info.StockCode}开始发送批量撤单,撤单笔数：{selectData.Count}");
            var result = await EntrustHelper.BatchCancelEntrustAsync(request);
            LogPlugin.AddLog($"{info.StockCode}过撤单返回数量：{(result.ResultData != null && result.ResultData.CancelResponseCommonInfoRows != null ? result.ResultData.CancelResponseCommonInfoRows.Count : 0)}");
            return result;
        }

        /// <summary>
        /// 自动回撤处理
        /// </summary>
        /// <param name="snapshot"></param>
        private async void AutoWithdraw(QuoteSnapshot snapshot, GrabLimitUpTriggeredInfo triggeredInfo)
        {
            var info = triggeredInfo.MonitorInfo;
            // Triggered orders are matched by SentRequestId. The older AutoWithdraw overload
            // matches by EntrustNo instead.
            var selectData = (await QueryEntrust()).Where(a => triggeredInfo.EntrustNos.Any(t => t == a.SentRequestId)).ToList();
            //重新获取委托数据
            for (int i = 0; i <= 20; i++)
            {
                if (selectData.Count == 0)
                {
                    await Task.Delay(2000);
                    selectData = (await QueryEntrust()).Where(a => triggeredInfo.EntrustNos.Any(t => t == a.SentRequestId)).ToList();
                    LogPlugin.AddLog($"重新查询{triggeredInfo.StockCode}可过撤数据，委托编号：{string.Join(",", triggeredInfo.EntrustNos)}，当前可撤{selectData.Count}笔");
                    continue;
                }
                break;
            }
            // If the orders still cannot be found, they are handed to the automatic withdrawal
            // queue so the cancel keeps being retried. The monitor itself is then marked Error.
            if (selectData.Count == 0)
            {
                #region 放入自动撤单队列

                LogPlugin.AddLog($"{triggeredInfo.StockCode}超过最大获取可撤单数据次数，放入自动撤单队列等待继续获取");
                CommandHelper.AutomaticWithdrawal(info.StockCode, info.EntrustNoList);

                #endregion
                info.UpdateStatus(GrabLimitUpMonitorStatus.Error, "获取可过撤单异常");
                return;
            }
            var request = new List<CancelEntrustRequestRaw>();

            selectData.ForEach(entrust =>
            {
                request.Add(new CancelEntrustRequestRaw()
                {
                    CommonRequest = new CommonRequest()//委托请求
                    {
                        AccountCode = ((User)SecuUser).UserId,
                        BranchCode = ((User)SecuUser).FundAccountInfos.Count != 0 ? ((User)SecuUser).FundAccountInfos[0].BranchCode : "",
                        ClientType = ClientType.ptrade
                    },
                    EntrustBs = entrust.EntrustBs,//市场
                    EntrustNo = entrust.SentRequestId
                });
            });
            LogPlugin.AddLog($"{info.StockCode}开始发送批量撤单,撤单笔数：{selectData.Count}");
            BatchEntrustResponse result = (await EntrustHelper.BatchCancelEntrustAsync(request)).ResultData;
            LogPlugin.AddLog($"{info.StockCode}过撤单返回数量：{(result != null && result.CancelResponseCommonInfoRows != null ? result.CancelResponseCommonInfoRows.Count : 0)}");
            #region 打印每笔撤单原因

            if (result != null && result.CancelResponseCommonInfoRows != null)
            {
                //通知UI
                foreach (var item in result.CancelResponseCommonInfoRows)
                {
                    EventAggregator.GetEvent<PubSubEvent<CancelMessage>>().Publish(new CancelMessage()
                    {
                        State = CancelStateType.TRADE,
                        SentId = item.SentRequestId,
                        RejectType = item.RejectType
                    });

                    // A partially failed batch is not retried here. Only the failed entries are
                    // requeued one by one, using the instrument of the matching queried order.
                    if (item.RejectType != CancelRejectType.SUCCESS)
                    {
                        #region 可能会存在部分单撤单失败，放入撤单队列，等待继续撤单以及买单未成交释放保证金

                        // The failed response row is matched back to the queried order by
                        // SentRequestId. It is logged only when that order is missing from the
                        // query result.
                        var databaseItem = selectData.FirstOrDefault(a => a.SentRequestId == item.SentRequestId);
                        if (databaseItem != null)
                        {
                            LogPlugin.AddLog($"{triggeredInfo.StockCode}撤单失败，放入撤单队列重新撤单");
                            CommandHelper.AutomaticWithdrawal(databaseItem.InstrumentId, new string[] { item.SentRequestId });
                        }
                        else
                        {
                            LogPlugin.AddLog($"{triggeredInfo.StockCode}撤单失败，但在数据库查询不到相关委托数据");
                        }

                        #endregion
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// 检测是否科创板入围
        /// </summary>
        /// <param name="snapshot"></param>
        private async void DetectKCBTriggered(QuoteSnapshot snapshot, GrabLimitUpMonitorInfo info)
        {
            if (info == null)
            {
                LogDebugInfo($"{snapshot.ProdCode}未获取到对应监控信息，跳过科创板检测");
                return;
            }
            if (snapshot.TradeStatus != TradeStatus.Trading)
            {
                LogDebugInfo($"{snapshot.ProdCode}当前交易状态为{snapshot.TradeStatus}，跳过科创板检测");
                return;
            }
            if (info.MonitorStatus != GrabLimitUpMonitorStatus.Monitoring)
            {
                LogDebugInfo($"{snapshot.ProdCode}当前监控状态为{info.MonitorStatus}，跳过科创板检测");
                return;
            }
            // A snapshot carrying open or close prices in its bid, offer or last fields ends the
            // monitor as Closed. It is not treated as a cancellation.
            if (SnapshotHelper.HasClose(snapshot))
            {
                (this as IScreen).Notification($"{snapshot.ProdCode}取消监控");
                info.UpdateStatus(GrabLimitUpMonitorStatus.Closed,"当前截面数据中买一价、卖一价、最新价出现收、开盘价",true);
                LogDebugInfo($"{snapshot.ProdCode}当前六档行情不满足条件，跳过科创板检测");
                return;
            }
            // Only buy-direction parameters can trigger. Any other direction puts the monitor into
            // Error permanently.
            if (info.ParameterInfo.Info.Direction != ConditionalOrderReqDirection.Buy)
            {
                //当设置的买入方向不是买入的时候，直接取消监控
                info.UpdateStatus(GrabLimitUpMonitorStatus.Error, "监控方向不是买入方向，无法监控");
                LogPlugin.AddLog($"{snapshot.ProdCode}当前监控信息设置的方向不是买入方向，无法监控");
                LogDebugInfo($"{snapshot.ProdCode}监控方向不是买入方向，请检查设置！");
                return;
            }

            var isHotStock = snapshot.IsHotStock();
            var isLimitUp = QuoteHelper.IsLimitUp(snapshot) || IsReachedLimit(snapshot);
            // A hot stock may continue even when it is not at the limit. Entry later still
            // requires bid one to equal the up price.
            var isValidStock = isLimitUp ||isHotStock;

            ////判断是否涨停或异动
            if (!isValidStock)
            {
                info.UpdateStatus(GrabLimitUpMonitorStatus.Cancelled);
                LogPlugin.AddLog($"{snapshot.ProdCode}未涨停，取消监控");
                LogDebugInfo($"{snapshot.ProdCode}当前六档行情不满足涨停行情或异动行情，跳过科创板检测");
                return;
            }
            ParameterGroup parameterGroup=info.ParameterInfo;
            Parameter top1Info = parameterGroup.Top1Info, top2Info = parameterGroup.Top2Info, top3Info = parameterGroup.Top3Info, top4Info = parameterGroup.Top4Info;
            #region 开始计算当前入围策略

            ////如果是在涨停板
            JobStatus jobStatus = null;
            #region 当前执行第一档策略 【若最高买入价撤单之后未成交，输入自动进行第二档买入】
            #region 当前金额
            // The value is capped by GotoQuota, so the comparison with CostAmount can pass only if
            // GotoQuota is at least CostAmount. Bid one's value is amount × SharesPerHand × price,
            // truncated to int.
            double currentBalance = (double)Math.Min(top1Info.GotoQuota, (int)(snapshot.BidInfos[0].Amount * snapshot.SharesPerHand * snapshot.BidInfos[0].Price));
            #endregion
            #region 当前量
            // Share count is derived as GotoQuota divided by the bid-one price, then capped by the
            // bid-one amount in hands.
            int currentAmount = (int)Math.Min(top1Info.GotoQuota / snapshot.BidInfos[0].Price, (int)snapshot.BidInfos[0].Amount);
            #endregion
            if (top1Info.OrderType == HeadOrderType.LIMIT_UP)
            {
                //如果单价大于等于涨停价则是涨停板即满足条件
                if (snapshot.BidInfos[0].Price >= snapshot.UpPrice)
                {
                    switch (top1Info.OrderMethod)
                    {
                        case OrderMethod.Amount://金额
                            if (currentBalance >= parameterGroup.CostAmount)
                            {
                                LogPlugin.AddLog($"{snapshot.ProdCode}金额{parameterGroup.CostAmount}元满足买一至卖五入围条件，开始入围");
                                LogDebugInfo($"{snapshot.ProdCode}第一档条件满足，入围触发");
                                jobStatus = new JobStatus()
                                {
                                    SnapShot = snapshot,
                                    LastPriceType = top1Info.LastPriceType,
                                    CostAmount = parameterGroup.CostAmount,
                                };
                            }
                            else
                            {
                                LogDebugInfo($"{snapshot.ProdCode}当前金额{currentBalance}元不满足买一至卖五入围金额{parameterGroup.CostAmount}元");
                            }
                            break;
                        // Amount8888 never triggers tier 1. Evaluation falls through to the lower
                        // tiers.
                        case OrderMethod.Amount8888://当前自动按100% 忽略
                            LogDebugInfo($"{snapshot.ProdCode}按金额可上8888元全额入围,跳过第一档策略入围");
                            break;
                        case OrderMethod.Ratio://比例
                            if (currentAmount >= (int)top1Info.Ratio)
                            {
                                LogPlugin.AddLog($"{snapshot.ProdCode}占比100%满足买一至卖五入围条件，开始入围");
                                LogDebugInfo($"{snapshot.ProdCode}第一档条件满足，入围触发");
                                jobStatus = new JobStatus()
                                {
                                    SnapShot = snapshot,
                                    LastPriceType = top1Info.LastPriceType,
                                    Ratio = top1Info.Ratio,
                                };
                            }
                            else
                            {
                                LogDebugInfo($"{snapshot.ProdCode}当前买一至卖五量{currentAmount}手不满足可入围量{top1Info.Ratio}");
                            }
                            break;
                    }
                }
                else
                {
                    LogDebugInfo($"{snapshot.ProdCode}当前买一价{snapshot.BidInfos[0].Price}没有涨停{snapshot.UpPrice}，跳过第一档策略入围");
                }
            }
            #endregion
            #region 当前执行第二档策略【买五一定价格买入】
            // Tiers are tried in order 1 to 4, and the first that builds a JobStatus wins. The
            // lower tiers reuse currentBalance and currentAmount, recomputed from other book
            // levels.
            if (jobStatus == null) // 上面第一档策略没有触发时，下面开始继续运行第二档策略
            {
                #region 当前金额
                // Tier 2 measures offer level one, the sell side, while tiers 3 and 4 measure bid
                // level two.
                currentBalance = (double)Math.Min(top2Info.Balance, ((int)(snapshot.OfferInfos[0].Amount * snapshot.SharesPerHand * snapshot.OfferInfos[0].Price)));
                #endregion
                #region 当前量
                currentAmount = (int)Math.Min(top2Info.Ratio / snapshot.OfferInfos[0].Price, (int)snapshot.OfferInfos[0].Amount);
                #endregion
                if (top2Info.OrderType == HeadOrderType.SELL_5)
                {
                    switch (top2Info.OrderMethod)
                    {
                        case OrderMethod.Amount://根据金额
                            if (currentBalance >= top2Info.Balance)
                            {
                                LogPlugin.AddLog($"{snapshot.ProdCode}金额{top2Info.Balance}元满足买五入围条件，开始入围");
                                LogDebugInfo($"{snapshot.ProdCode}第二档条件满足，入围触发");
                                jobStatus = new JobStatus()
                                {
                                    SnapShot = snapshot,
                                    CostAmount = top2Info.Balance,
                                    LastPriceType = top2Info.LastPriceType
                                };
                            }
                            else
                            {
                                LogDebugInfo($"{snapshot.ProdCode}当前金额{currentBalance}元不满足买五入围金额{top2Info.Balance}元");
                            }
                            break;
                        case OrderMethod.Ratio://根据比例
                            if (currentAmount >= (int)top2Info.Ratio)
                            {
                                LogPlugin.AddLog($"{snapshot.ProdCode}占比100%满足买五入围条件，开始入围");
                                LogDebugInfo($"{snapshot.ProdCode}第二档条件满足，入围触发");
                                jobStatus = new JobStatus()
                                {
                                    SnapShot = snapshot,
                                    Ratio = top2Info.Ratio,
                                    LastPriceType = top2Info.LastPriceType
                                };
                            }
                            else
                            {
                                LogDebugInfo($"{snapshot.ProdCode}当前买五量{currentAmount}手不满足可入围量{top2Info.Ratio}");
                            }
                            break;
                    }
                }
            }
            #endregion
            #region 当前执行第三挡策略【买二二档均价】
            if (jobStatus == null)// 上面策略均没有触发，下面开始继续第三档策略
            {
                #region 当前金额
                currentBalance = (double)Math.Min(top3Info.Balance, ((int)(snapshot.BidInfos[1].Amount * snapshot.SharesPerHand * snapshot.BidInfos[1].Price)));
                #endregion
                #region 当前量
                // The cap divides by the bid-one price while the amount comes from bid level two.
                // Tier 4 does the same.
                currentAmount = (int)Math.Min(top3Info.Ratio / snapshot.BidInfos[0].Price, (int)snapshot.BidInfos[1].Amount);
                #endregion
                if (top3Info.OrderType == HeadOrderType.BUY_2)
                {
                    switch (top3Info.OrderMethod)
                    {
                        case OrderMethod.Amount:// 根据金额演算
                            if (currentBalance >= top3Info.Balance)
                            {
                                LogPlugin.AddLog($"{snapshot.ProdCode}金额{top3Info.Balance}元满足买二入围条件，开始入围");
                                LogDebugInfo($"{snapshot.ProdCode}第三档条件满足，入围触发");
                                jobStatus = new JobStatus()
                                {
                                    SnapShot = snapshot,
                                    CostAmount = top3Info.Balance,
                                    LastPriceType = top3Info.LastPriceType,
                                };
                            }
                            else
                            {
                                LogDebugInfo($"{snapshot.ProdCode}当前金额{currentBalance}元不满足买二入围金额{top3Info.Balance}元");
                            }
                            break;
                        case OrderMethod.Ratio://比例
                            if (currentAmount >= (int)top3Info.Ratio)
                            {
                                LogPlugin.AddLog($"{snapshot.ProdCode}占比100%满足买二入围条件，开始入围");
                                LogDebugInfo($"{snapshot.ProdCode}第三档条件满足，入围触发");
                                jobStatus = new JobStatus()
                                {
                                    SnapShot = snapshot,
                                    Ratio = top3Info.Ratio,
                                    LastPriceType = top3Info.LastPriceType,
                                };
                            }
                            else
                            {
                                LogDebugInfo($"{snapshot.ProdCode}当前买二量{currentAmount}手不满足可入围量{top3Info.Ratio}");
                            }
                            break;
                    }
                }
            }
            #endregion
            #region 当前执行第四挡策略【二挡均价- 增减 预定价差】
            if (jobStatus == null)// 上面策略都没有执行，继续执行下面第四档策略
            {
                #region 当前金额
                currentBalance = (double)Math.Min(top4Info.Balance, ((int)(snapshot.BidInfos[1].Amount * snapshot.SharesPerHand * snapshot.BidInfos[1].Price)));
                #endregion
                #region 当前量
                currentAmount = (int)Math.Min(top4Info.Ratio / snapshot.BidInfos[0].Price, (int)snapshot.BidInfos[1].Amount);
                #endregion
                if (top4Info.OrderType == HeadOrderType.BUY_2_PLUS)//选择二档价加减预定价差
                {
                    switch (top4Info.OrderMethod)
                    {
                        case OrderMethod.Amount:// 按金额演算
                            if (currentBalance >= top4Info.Balance)
                            {
                                LogPlugin.AddLog($"{snapshot.ProdCode}金额{top4Info.Balance}元满足二价{(top4Info.PlusOrMinus ? "+" : "-")}{top4Info.PriceDifference}入围条件，开始入围");
                                LogDebugInfo($"{snapshot.ProdCode}第四档条件满足，入围触发");
                                jobStatus = new JobStatus()
                                {
                                    SnapShot = snapshot,
                                    CostAmount = top4Info.Balance,
                                    LastPriceType = top4Info.LastPriceType,
                                };
                            }
                            else
                            {
                                LogDebugInfo($"{snapshot.ProdCode}当前金额{currentBalance}元不满足买二入围金额{top4Info.Balance}元");
                            }
                            break;
                        case OrderMethod.Ratio:// 按比例演算
                            if (currentAmount >= (int)top4Info.Ratio)
                            {
                                LogPlugin.AddLog($"{snapshot.ProdCode}占比100%满足二价{(top4Info.PlusOrMinus ? "+" : "-")}{top4Info.PriceDifference}入围条件，开始入围");
                                LogDebugInfo($"{snapshot.ProdCode}第四档条件满足，入围触发");
                                jobStatus = new JobStatus()
                                {
                                    SnapShot = snapshot,
                                    Ratio = top4Info.Ratio,
                                    LastPriceType = top4Info.LastPriceType,
                                };
                            }
                            else
                            {
                                LogDebugInfo($"{snapshot.ProdCode}当前买二量{currentAmount}手不满足可入围量{top4Info.Ratio}");
                            }
                            break;
                    }
                }
            }
            #endregion
            #endregion
            if (jobStatus != null)
            {
                #region 获取入围信息
                //获取入围信息
                //判断买一价 非空指，0值
                if (snapshot.BidInfos != null && snapshot.BidInfos.Count() > 0 && snapshot.BidInfos[0].Price.DoubleGreaterThan(0d))
                {
                    //判断是否为涨停板，涨停板入围时 必须买一价涨停价。（非涨停不对价格校验）
                    if (snapshot.BidInfos[0].Price.DoubleEquals(snapshot.UpPrice))
                    {
                        jobStatus.Message = $"[{snapshot.ProdCode}]金额:[{jobStatus.CostAmount}]占比:[{jobStatus.Ratio}]入围";
                        // The status is set to Triggered before orders go out, so the next timer
                        // tick skips this monitor instead of entering it twice.
                        info.UpdateStatus(GrabLimitUpMonitorStatus.Triggered);
                        if (info.MonitorType == MonitorType.Custom)
                        {
                            TriggerCustomPlugin(info);
                        }
                        else
                        {
                            TriggerPlugin(info);
                        }
                        Work(jobStatus);
                    }
                    else
                    {
                        LogPlugin.AddLog($"[非补单类]{snapshot.ProdCode}买一价不等于涨停价，无法入围");
                        LogDebugInfo($"[非补单类]{snapshot.ProdCode}买一价{snapshot.BidInfos[0].Price}不等于涨停价{snapshot.UpPrice}，无法入围");
                    }
                }
                else
                {
                    LogPlugin.AddLog($"[非补单类]{snapshot.ProdCode}买一价为null,无法入围");
                    LogDebugInfo($"[非补单类]{snapshot.ProdCode}买一价为null,无法入围");
                }
                #endregion
            }
            else
            {
                // When no tier matches, the monitor is Cancelled, not left waiting. A single
                // failed evaluation ends it.
                info.UpdateStatus(GrabLimitUpMonitorStatus.Cancelled);
                LogPlugin.AddLog($"{snapshot.ProdCode}当前行情数据未满足所有入围条件，取消监控");
                LogDebugInfo($"{snapshot.ProdCode}当前行情数据未满足所有入围条件，取消监控");
            }
        }

        /// <summary>
        /// 检查撤单优先级
        /// </summary>
        private async Task CheckWithdrawPriority()
        {
            // Only runs when WithdrawalFlag is set. Each exchange whose priority is not 2 is
            // switched to 2, and the user is notified per exchange.
            if (((AdvanceSetting)Setting).WithdrawalFlag)
            {
                #region 是否可以开启 撤单优先级
                var request = new AccountCancelPriorityQryRequest
                {
                    CommonRequest = new CommonRequest()
                    {
                        AccountCode = ((User)SecuUser).UserId,
                        BranchCode = ((User)SecuUser).FundAccountInfos.Count > 0 ? ((User)SecuUser).FundAccountInfos[0].BranchCode : "",
                        ClientType = ClientType.ptrade
                    },
                    ExchangeType = ExchangeType.All
                };
                var result = await EntrustHelper.AccountCancelPriorityQryAsync(request);
                foreach (var item in result.ResultData.Data)
                {
                    if (item.Priority != 2)
                    {
                        EventAggregator.GetEvent<PubSubEvent<NoticeMessage>>().Publish(new NoticeMessage()
                        {
                            Message = $"当前账户未设置为优先撤单优先级!  系统将自动设置为（{item.ExchangeType.ExchangeTypeToInstrumentCode()} 优先回退）"
                        });


                        //设置优先级
                        await EntrustHelper.AccountCancelPrioritySetAsync(
                                new AccountCancelPrioritySetRequest()
                                {
                                    Priority = 2,
                                    ExchangeType = item.ExchangeType,
                                    CommonRequest = new CommonRequest()
                                    {
                                        AccountCode = ((User)SecuUser).UserId,
                                        BranchCode = ((User)SecuUser).FundAccountInfos.Count != 0 ? ((User)SecuUser).FundAccountInfos[0].BranchCode : "",
                                        ClientType = ClientType.ptrade
                                    }
                                });
                    }
                }
                #endregion
            }

        }

        /// <summary>
        /// The three lists are loaded in this order. Each loader reads its file on a background
        /// task, so loading may finish after the end message is logged.
        /// </summary>
        private void MessageBus_PreInitilized(PreInitMessage obj)
        {
            LogPlugin.AddLog("开始满级自定义抢涨停预加载...", HSLogLevel.Information);

            GrabLimitUpStocksPreInit();

            GrabLimitUpWhitelistPreInit();

            GrabLimitUpForbidInstrumentPreInit();

            LogPlugin.AddLog("结束满级自定义抢涨停预加载...", HSLogLevel.Information);
        }

        private async void MessageBus_PostInitilized(PostInitMessage msg)
        {
            TipInfo = "Loading...";
            // Every save and preload method returns early while _isInitialized is false.
            _isInitialized = true;

            RefreshAccountInfo();
            _entrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, this.SecuUser);
            _opStation = GetOpStation(this.SecuUser);

            FilterDataByMarket();
            UpdateResponseState();

            // The handler is attached before QuoteInit so published quotes are not missed during
            // initialisation.
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;

            QuoteInit();

            // Polls once a second until the trade data is ready. InitTradeData, subscribing and
            // entrust filtering all depend on it, so they must stay after this loop.
            while (!this.SecuUser.TradeData.TradeDataInitialized)
            {
                await Task.Delay(1000);
            }
            InitTradeData();

            SubscribeQuote();

            FilterEntrust();

            //执行初始化
            await base.InitData();
        }

        private async Task OptimizationGrabLimitUpstocksCode()
        {
            // This loop never exits. Each pass drains the queue through GrabLimitUpstocksCode,
            // then yields for 1 ms.
            while (true)
            {
                GrabLimitUpstocksCode();
                await Task.Delay(1);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GrabLimitUpStocksPreInit()
        {
            if (!_isInitialized)
            {
                return;
            }

            // A missing file leaves the list empty. In that case IsReady and TipInfo are not
            // touched by this method.
            string fileName = DataHelper.GetUserToolJsonFile(string.Format(UserToolFileNameFormat, this.SecuUser.FundAccount, this.SecuUser.InitDate, "GrabLimitUpStocks"), TypeNameHandling.None);

            if (File.Exists(fileName))
            {
                // The file is read off the calling thread. IsReady is set true and TipInfo cleared
                // whether or not deserialisation succeeds.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // The file is read with Encoding.Default, so it must have been written in
                        // the machine's ANSI code page for non-ASCII names to read back correctly.
                        StreamReader sr = new StreamReader(fileName, Encoding.Default);
                        string jsonstr = sr.ReadToEnd().TrimStart();
                        DeserializeGrabLimitUpStocks(jsonstr);
                        sr.Close();
                    }
                    catch (Exception ex)
                    {
                        LogPlugin.AddLog($"读取本地数据失败:{ex.Message}", HSLogLevel.Warning);
                        LogHelper.LogException(ex);
                    }
                    finally
                    {
                        IsReady = true;
                        TipInfo = "";
                    }
                });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GrabLimitUpWhitelistPreInit()
        {
            if (!_isInitialized)
            {
                return;
            }

            // Uses the "GrabLimitUpWhitelist" tag, which must match the one used in
            // SaveGrabLimitUpWhitelist.
            string fileName = DataHelper.GetUserToolJsonFile(string.Format(UserToolFileNameFormat, this.SecuUser.FundAccount, this.SecuUser.InitDate, "GrabLimitUpWhitelist"), TypeNameHandling.None);

            if (File.Exists(fileName))
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        StreamReader sr = new StreamReader(fileName, Encoding.Default);
                        string jsonstr = sr.ReadToEnd().TrimStart();
                        DeserializeGrabLimitUpWhitelist(jsonstr);
                        sr.Close();
                    }
                    catch (Exception ex)
                    {
                        LogPlugin.AddLog($"读取本地数据失败:{ex.Message}", HSLogLevel.Warning);
                        LogHelper.LogException(ex);
                    }
                    finally
                    {
                        IsReady = true;
                        TipInfo = "";
                    }
                });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GrabLimitUpForbidInstrumentPreInit()
        {
            if (!_isInitialized)
            {
                return;
            }

            // The tag "GrabLimitUpForbidCode" differs from the method name, but it must match the
            // one used in SaveGrabLimitUpForbidInstrument.
            string fileName = DataHelper.GetUserToolJsonFile(string.Format(UserToolFileNameFormat, this.SecuUser.FundAccount, this.SecuUser.InitDate, "GrabLimitUpForbidCode"), TypeNameHandling.None);

            if (File.Exists(fileName))
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        StreamReader sr = new StreamReader(fileName, Encoding.Default);
                        string jsonstr = sr.ReadToEnd().TrimStart();
                        DeserializeGrabLimitInstrument(jsonstr);
                        sr.Close();
                    }
                    catch (Exception ex)
                    {
                        LogPlugin.AddLog($"读取本地数据失败:{ex.Message}", HSLogLevel.Warning);
                        LogHelper.LogException(ex);
                    }
                    finally
                    {
                        IsReady = true;
                        TipInfo = "";
                    }
                });
            }
        }
}
}
