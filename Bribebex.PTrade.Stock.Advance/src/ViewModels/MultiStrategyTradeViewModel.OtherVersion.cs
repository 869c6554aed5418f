// Left out (named in the README): members of other versions of the multi-strategy screen, moved
// out of its pieces: another trading program's commands and quote subscription (condition-sheet
// windows, QUABERIX exchange lists and subscriptions, a message-box window, toasts, an Excel
// export, entrust tools, fast-buy shortcut extensions), another version's trigger and order path
// (strategies with IsTriggerd/PricingType/IvInfoDic, a TradeTask/APKernelV3 order kernel,
// TradeHelper.Request with SendServerTag/Bizlist), its entrust-update handler, detail dialogs and
// a load handler over StrategyOrderInfo. This version's twins are the members of .2, .3, .5-.8
// and MultiStrategyTradeViewModel.Added.cs that the commands now run.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class MultiStrategyTradeViewModel : ToolPlugin
    {
    
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            // With no selected item, no shortcut is handled. Otherwise the item gets the shortcut
            // first, and fast buy and sell are handled here only when the item does not take it.
            if (TradeInfo == null)
            {
                return await Task.FromResult(false);
            }
            if (await TradeInfo.HandleShortcut(shortcut) == true)
            {
                return true;
            }
            switch (shortcut.Behavior)
            {
                case Bribebex.PTrade.Core.Behavior.FastBuy:
                    {
                        return await BusinessExtensions.HandleFastBuy(TradeInfo ,shortcut);
                    }
                case Bribebex.PTrade.Core.Behavior.FastSell:
                    {
                        return await BusinessExtensions.HandleFastSell(TradeInfo ,shortcut);
                    }
            }
            return await Task.FromResult(false);
        }

        /// <summary>
        /// 订阅合约代码
        /// </summary>
        /// <returns></returns>
        private async Task RequestSubscriptionsAsync()
        {
            // Only items that have no subscription yet are collected, so starting the quote feed
            // again does not subscribe the same stock twice.
            BlockingCollection<Subscription> subs = new BlockingCollection<Subscription>();
            foreach (var tInfo in TradeInfos)
            {
                if (tInfo.Subscription == null)
                {
                    string code = tInfo.StockCode;
                    // The exchange is taken from the first known exchange whose name is a suffix
                    // of the stock code; a code with no known suffix falls back to SHSE.
                    ExchangeType exchangeType = QuaberixContext.ExchangeTypes.FirstOrDefault(x => code.EndsWith(x.Name) == true) ?? ExchangeType.SHSE;
                    subs.Add(new Subscription { Code = tInfo.StockCode, ExchangeType = exchangeType });
                }
            }
            await QuaberixContext.QuoteAdapter.SubscribeAsync(subs.ToList());
        }

        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set
            {
                SetValue(() => IsSelectedAll, value, () =>
                {
                    // Selection changes made while data is loading are ignored, so a reload cannot
                    // select items that are only partly set up.
                    if (IsReady == false)
                    {
                        return;
                    }
                    if (value == false)
                    {
                        foreach (var tInfo in TradeInfos)
                        {
                            tInfo.IsSelected = false;
                        }
                    }
                    else
                    {
                        foreach (var tInfo in TradeInfos)
                        {
                            // Select-all only selects items whose trimmed code passes
                            // CheckStockCode; items with invalid codes stay unselected.
                            tInfo.StockCode = tInfo.StockCode.Trim();
                            if (EntrustTool.CheckStockCode(tInfo.StockCode))
                            {
                                tInfo.IsSelected = true;
                            }
                        }
                    }
                });
            }
        }

        public ICommand ParamTemplateSetCommand => new DelegateCommand(async () =>
        {
            // Loads the parameter template bundled as a resource, decoded as UTF-8, into the
            // selected item; TradeInfo must not be null here.
            await TradeInfo.InitParams(Encoding.UTF8.GetString(Files.条件模板));
        });

        public ICommand ConditionSheetCreateCommand => new DelegateCommand(() =>
        {
            CreateConditionSheetWindow _win = new CreateConditionSheetWindow
            {
            };
            _win.OnHandled = async (r) =>
            {
                BlockingCollection<Subscription> subs = new BlockingCollection<Subscription>();
                foreach (var tInfo in r)
                {
                    TradeInfos.Add(tInfo);
                    if (tInfo.Subscription == null)
                    {
                        string code = tInfo.StockCode;
                        ExchangeType exchangeType = QuaberixContext.ExchangeTypes.FirstOrDefault(x => code.EndsWith(x.Name) == true) ?? ExchangeType.SHSE;
                        subs.Add(new Subscription { Code = tInfo.StockCode, ExchangeType = exchangeType });
                    }
                }
                // The list is saved before the subscription await, so new items are kept even if
                // subscribing fails.
                SaveTradeInfoList();
                await QuaberixContext.QuoteAdapter.SubscribeAsync(subs.ToList());
                LogPlugin.AddLog($"新增条件单{r.Count}条");
            };
            _win.InitData();
            _win.ShowDialog();
        });

        public ICommand ConditionSheetModCommand => new DelegateCommand<MultiStrategyTradeInfo>(x =>
        {
            CreateConditionSheetWindow _win = new CreateConditionSheetWindow(x)
            {
            };
            _win.OnHandled = async (r) =>
            {

            };
            _win.InitData();
            _win.ShowDialog();
        });

        public ICommand ShowStrategyCommand => new DelegateCommand<MultiStrategyTradeInfo>(x =>
        {
            StrategyList _win = new StrategyList(x)
            {
            };
            _win.InitData();
            _win.ShowDialog();
        });

        public ICommand StartCommand => new DelegateCommand(async () =>
        {
            if (IsReady == false)
            {
                return;
            }
            foreach (var tInfo in TradeInfos)
            {
                if (tInfo.IsSelected == false)
                {
                    continue;
                }
                // The code is trimmed before the permission check so that stray spaces typed into
                // the grid do not make a valid code fail the check.
                tInfo.StockCode = tInfo.StockCode.Trim();
                if ((EntrustTool.CheckCodePermissions(tInfo.StockCode) == false))
                {
                    await tInfo.Log($"函数：StartCommand,消息：当前股票代码无权限或有误，请检查！");
                    continue;
                }
                if (tInfo.Subscription == null)
                {
                    string code = tInfo.StockCode;
                    ExchangeType exchangeType = QuaberixContext.ExchangeTypes.FirstOrDefault(x => code.EndsWith(x.Name) == true) ?? ExchangeType.SHSE;
                    // Subscribing only requests quotes; the subscription is expected to be
                    // attached to the item asynchronously, so the start waits one second and
                    // checks again instead of starting strategies with no quote feed.
                    await QuaberixContext.QuoteAdapter.SubscribeAsync(new Subscription { Code = tInfo.StockCode, ExchangeType = exchangeType });
                    await Task.Delay(1000);
                    // If the subscription still has not arrived after the wait, this stock is
                    // skipped and the loop goes on with the other selected items.
                    if (tInfo.Subscription == null)
                    {
                        await tInfo.Log($"函数：StartCommand,消息： 当前订阅消息不存在，策略无法启动！");
                        continue;
                    }
                }
                tInfo.StrategyList.ForEach(x => { x.Start(); });
                tInfo.ConditionSheetStatus = ConditionSheetStatus.Startting;
            }
        });

        public ICommand StopCommand => new DelegateCommand(() =>
        {
            foreach (var tInfo in TradeInfos)
            {
                if (tInfo.IsSelected == false)
                {
                    continue;
                }
                tInfo.ConditionSheetStatus = ConditionSheetStatus.Stopped;
                tInfo.StrategyList.ForEach(x => { x.Stop(); });
            }
        });

        public ICommand DeleteCommand => new DelegateCommand(async () =>
        {
            var win = new MessageBoxWindow(new MessageBoxStyle() { AffirmativeText = "是", NegativeText = "否", EscapeEnabled = false });
            string message = "是否删除选中的条件单？";
            string caption = "提示";
            // The delete runs only when the user confirms. Each strategy is stopped and hidden
            // before its item is removed and unsubscribed, and the list is saved once at the end.
            win.Show(message, caption, MessageBoxIcon.Question, () =>
            {
                // The selection is copied into a list first because items are removed from
                // TradeInfos inside the loop.
                var r = TradeInfos.Where(x => x.IsSelected).ToList();
                r.ForEach((x) =>
                {
                    x.ConditionSheetStatus = ConditionSheetStatus.Stopped;
                    x.StrategyList.ForEach(y =>
                    {
                        y.Stop();
                        y.IsShowBusiness = false;
                    });
                    TradeInfos.Remove(x);
                    UnSubscribe(x.StockCode, x.ExchangeType);
                });
                SaveTradeInfoList();
            });
        });

        public ICommand WithdrawCheckedCommand => new AsyncCommand<MultiStrategyTradeEntrustInfo>(async x =>
        {
            // A single order is withdrawn only if its row is selected; otherwise the command does
            // nothing.
            if (x.IsSelected)
            {
                await MultiStrategyTradeService.WithdrawEntrus(new List<MultiStrategyTradeEntrustInfo>() { x });
            }
        });

        public ICommand WithdrawAllCommand => new AsyncCommand(async () =>
        {
            // Only orders that are both selected and still cancellable are sent for withdrawal.
            var selectEntrust = EntrustInfos.Where(m => m.Status == EntrustStatus.CanCancel && m.IsSelected).ToList();
            await MultiStrategyTradeService.WithdrawEntrus(selectEntrust);
        });

        public ICommand RefreshCommand => new AsyncCommand(async () =>
        {
            MultiStrategyTradeService.TGWQuery();
            await MarketOpenDataSouce();
        });

        public ICommand StrategyPauseCommand => new DelegateCommand<IStrategy>(x =>
        {
            if (x == null)
            {
                return;
            }
            // Pause toggles IsStop on one strategy and leaves the item's status alone; Start and
            // Stop work on whole items.
            x.IsStop = !x.IsStop;
        });

        public ICommand ExportAPDataCommand => new DelegateCommand(() =>
        {
            // Export needs a selected item with a non-empty Remark, which is used in the export
            // call.
            if (TradeInfo == null || string.IsNullOrEmpty(TradeInfo.Remark))
            {
                ShowToast("请先选择标的", ToastType.Warn);
                return;
            }
            ExcelExportManager.ExportStockSign(TradeInfo.Remark, SignList, APList);
            ShowToast("导出成功", ToastType.Success);
        });
    
        /// <summary>
        /// 点击委托明细
        /// </summary>
        private async Task GotoEntrustDetailView(MultiStrategyTradeEntrustInfo entrustInfo)
        {
            var orderView = new MultiStrategyEntrustListViewModel(entrustInfo);
            await WindowManager.TryShowDialogAsync(orderView, this);
        }

        /// <summary>
        /// 点击成交明细
        /// </summary>
        private async Task GotoDealDetailView()
        {
            var dealView = new MultiStrategyDealListViewModel();
            await WindowManager.TryShowDialogAsync(dealView, this);
        }
    
    // 计入队列,计算条件是否满足
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ThreadCalculateStrategyConditions(QuoteSnapshot snapshot)
    {
      // A last price of zero means the snapshot carries no trade yet, so no condition is checked
      // against it.
      if (snapshot.LastPrice == (Decimal)0)
      {
        return;
      }
      // Snapshots are evaluated only while trading or during the call auction.
      if (snapshot.TradeStatus != TradeStatus.Trading && !snapshot.IsCallAuction())
      {
        return;
      }

      // ToList takes a fixed copy of the matching trades, so changes to the dictionary during
      // evaluation do not affect this pass.
      foreach (var info in RtKeQol8Ql.Values.Where(x => x.StockCode == snapshot.SecurityCode).ToList())
      {
        Parallel.ForEach(info.StrategyList, async (strategy) =>
       {
         // A strategy is evaluated only when it is not triggered, not limited to call auction, and
         // its TradeNo_StrategyType flag exists and is still false. This makes it fire at most
         // once until the flag is reset.
         if (strategy != null && strategy.StrategyStatus == StrategyStatus.NotTriggerd && strategy.OnlyCompareInCallAuction == false &&
         info.StrategyTriggerDic.ContainsKey(info.TradeNo + "_" + strategy.StrategyType.ToString()) && info.StrategyTriggerDic[info.TradeNo + "_" + strategy.StrategyType.ToString()] == false)
         {
           //动态获取smart最新价格
           if (strategy.PricingType == PricingType.SmartPrice)
           {
             // A buy prices against ask 1 and a sell against bid 1. The entrust price is
             // recomputed on every snapshot so it follows the latest quote.
             strategy.SmartPrice = info.IsBuy ? snapshot.AskPrice1 : snapshot.BidPrice1;
             //由于smartPrice不确定是那个值。这里采取每次触发都计算一次。不受smartPrice改变后的影响
             strategy.UpdateEntrustPrice(info.IsBuy);
           }

           Decimal strategyComparePrice = strategy.GetStrategyComparePrice();
           // The check works on its own copy of IvInfoDic, so concurrent updates cannot change the
           // values during a single check.
           Dictionary<Period, double> ivDicLine = new Dictionary<Period, double>(info.IvInfoDic);
           bool isTriggerd = strategy.IsTriggerd(strategyComparePrice, snapshot, ivDicLine);

           if (isTriggerd)
           {
             info.StrategyTriggerDic[info.TradeNo + "_" + strategy.StrategyType.ToString()] = true;
             // Only the first key recorded per managed thread id is kept. The response handlers
             // later look it up by thread id to match a response to the strategy that fired on
             // that thread.
             Y6SecFShOq.TryAdd(Thread.CurrentThread.ManagedThreadId, info.TradeNo + "_" + strategy.StrategyType.ToString());

             string msg = strategy.GetConditionString(info.StockName);

             LogPlugin.AddLog(string.Format("{0}  触发策略:{1}", msg, strategy.StrategyType.ToEnumDescription()));

             // Only the first prepared entrust number is withdrawn here. Its EntrustInfos row is
             // found by matching EntrustNo.
             if (info.PrepareToCancelEntrustNos != null && info.PrepareToCancelEntrustNos.Count > 0)
             {
               Reply<WithdrawResponse> reply = await CancelEntrust(this.EntrustInfos.FirstOrDefault(o => o.EntrustQryResponse.EntrustNo == info.PrepareToCancelEntrustNos[0]).EntrustQryResponse);

               LogPlugin.AddLog(string.Format("撤单委托编号{0},撤单结果:{1}.", info.PrepareToCancelEntrustNos[0], reply.Success ? "成功" : "失败," + reply.Result.ErrorMessage));

               if (!reply.Success)
               {
                 // When the withdraw fails, every prepared number is dropped from
                 // EntrustOrderNoList and the list is set to null. A later trigger of this trade
                 // then skips the cancel step.
                 foreach (string entrustNo in info.PrepareToCancelEntrustNos)
                 {
                   info.EntrustOrderNoList.Remove(entrustNo);
                 }

                 info.PrepareToCancelEntrustNos = null;
               }
               else
               {
                 //发送策略委托失败的信息到业务线，变更参数中交易器状态
                 await TradeDataChangeMsgChangeManager.SendTradeDataChangeMsg(this.GetType().FullName, info.TradeNo,
                        EventType.StrategyStatusChanged);
               }
             }
           }
         }
       }


            );
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private async Task<Reply<InputConfirmResponse>> GetInputConfirmByThread(string stockCode, string exchangeType)
    {
      InputConfirmRequest request = new InputConfirmRequest(SecuUser);
      // Exchange type "2" queries both "2" and "3". For example, stock 000001 gives the Bizlist
      // "000001_2,3".
      string exchangeTypes = exchangeType == "2" ? "2,3" : exchangeType;
      request.Bizlist = stockCode + "_" + exchangeTypes;

      Reply<InputConfirmResponse> reply = await TradeHelper.Request(request);


      if (!reply.Success)
      {
        reply.Result.ShowMessageBox();

        return reply;
      }

      return reply;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private async Task<Reply<EnableBuyQryResponse>> GetEnableBuyQryResponseByThread(string exchangeType, string stockCode, Double price, string entrustProp, char entrustBs)
    {
      EnableBuyQryRequest enableBuyRequest = new EnableBuyQryRequest(SecuUser);
      enableBuyRequest.ExchangeType = exchangeType;
      enableBuyRequest.StockCode = stockCode;
      enableBuyRequest.EntrustPrice = price;
      enableBuyRequest.EntrustProp = entrustProp;
      enableBuyRequest.EntrustBs = entrustBs;

      enableBuyRequest.OpEntrustWay = await TradeHelper.GetDefaultEntrustWayForEnableQryAsync((User)SecuUser);
      Reply<EnableBuyQryResponse> enableBuyReply =
        await TradeHelper.Request(enableBuyRequest);


      // On failure this shows the message and returns null rather than the reply, so callers must
      // check for null.
      if (enableBuyReply.Success)
      {
        return enableBuyReply;
      }


      enableBuyReply.Result.ShowMessageBox();

      return null;

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private async Task<Reply<MultiStrategyDataSetResponse>> MultiStrategyDataProcessSet(MultiStrategyDataSetRequest request)
    {
      //Tpi赋值
      if (string.IsNullOrEmpty(request.SendServerTag))
      {
        // A null tag is stored as an empty string. A tag that is already set is left unchanged.
        request.SendServerTag = "";
      }
      Reply<MultiStrategyDataSetResponse> replyInfo = await TradeHelper.Request(request);
      if (replyInfo.Success == false)
      {
        replyInfo.Result.ShowMessageBox();
      }


      return replyInfo;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private async Task<Reply<MultiStrategyDataQryResponse>> MultiStrategyDataProcessQry(MultiStrategyDataQryRequest request)
    {
      //Tpi赋值
      request.SendServerTag = "TPI";
      // The query always goes out with the "TPI" tag, which replaces any value already set.
      Reply<MultiStrategyDataQryResponse> replyInfo = await TradeHelper.Request(request);
      if (replyInfo.Success == false)
      {
        replyInfo.Result.ShowMessageBox();
      }

      return replyInfo;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private async void AsyncConsumeEntrustInfoQueue()
    {

      foreach (var entrustInfo in daGe1lifsF.GetConsumingEnumerable())
      {
        try
        {
          if (string.IsNullOrEmpty(entrustInfo.EntrustNo)) continue;

          // A row matches on the same EntrustNo, or as a placeholder with an empty EntrustNo and
          // the same stock code. The first hit wins.
          var tempEntrustInfo = this.EntrustInfos.Where(o => o.EntrustQryResponse.EntrustNo == entrustInfo.EntrustNo || (string.IsNullOrEmpty(o.EntrustQryResponse.EntrustNo) && o.StockCode == entrustInfo.StockCode)).FirstOrDefault();

          if (tempEntrustInfo == null)
          {
            continue;
          }

          //如果与开始委托不符，则跳过后续处理
          if (tempEntrustInfo.EntrustQryResponse.EntrustNo != entrustInfo.EntrustNo)
          {
            // If the trade number is not found, info stays null.
            RtKeQol8Ql.TryGetValue(tempEntrustInfo.TradeNo, out MultiStrategyTradeInfo info);

            if (info.ClearEntrustQryResponse)
            {
              LogHelper.LogInfo(string.Format("交易编号{0},股票代码:{1},委托编号[{2}]与查询标记不一致[{3}],跳过本次处理.", info.TradeNo, info.StockCode, tempEntrustInfo.EntrustQryResponse.EntrustNo, entrustInfo.EntrustNo));
              continue;
            }
          }

          //更新向RTN窗口的最新数据
          tempEntrustInfo.EntrustQryResponse = entrustInfo;

          //按状态区分处理
          await ProcessEntrustStatus(tempEntrustInfo);

          //保存委托信息
          CommitEntrustSchemeStrategy();



        }
        catch (Exception ex)
        {
          LogHelper.LogError(String.Format("异步处理委托异常:{0}", ex.Message));
          LogPlugin.AddLog("异步处理委托异常", ex);

        }
      }
    }
    
        /// <summary>
        /// 委托成交回报消息
        /// </summary>
        /// <param name="message"></param>
        private void OnReceivedSecuEntrustUpdateMessage(SecuEntrustUpdateMessage message)
        {
            lock (m_EntrustDic)
            {
                // Only replies for this tool's own user that changed clearing material are
                // processed.
                if (message == null || message.SecuUser != SecuUser || message.IsClearingMateiralChanged == false)
                {
                    return;
                }

                if (message.UpdateType == SecuEntrustUpdateType.Reply && TradeInfos != null && TradeInfos.Count > 0)
                {
                    // The query is deferred, so it is enumerated on the UI thread after the lock
                    // is released, reading TradeInfos at that time. Only entrusts whose ExtOrderNo
                    // matches a running strategy's number are included.
                    var entrusts = from entrust in message.Entrusts
                                   join item in TradeInfos.SelectMany(t => t.StrategyList).Where(t => t.ConditionSheetStatus == ConditionSheetStatus.Running) on entrust.ExtOrderNo equals item.StrategyNo
                                   select entrust;

                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        foreach (var buss in entrusts)
                        {
                            // Only entrusts this tool already tracks are updated; new entrust
                            // numbers are not added here.
                            if (m_EntrustDic.ContainsKey(buss.EntrustNo))
                            {
                                var multi = m_EntrustDic[buss.EntrustNo];
                                multi.EntrustQryResponse = buss;
                            }
                        }
                    });
                }
            }
        }

        private async Task<bool> KeyDownParseAsync(IShortcut shortcut)
        {
            bool result = false;
        
            // The tab helper gets the shortcut first; only when it does not handle it, and the
            // value is SelectionMemory, is the shortcut consumed here.
            if (await TabHelper.EventKeyDownParseAsync(shortcut) == false && shortcut.Value == MultiStrategyTradeViewModelStrings.SelectionMemory)
            {
                QueryHotStock();
                MoveFocusHelper.MovePrevFocus(shortcut.Source);
                result = true;
            }
            return result;
        }
    
        /// <summary>
        /// 暂停老的交易信号策略
        /// </summary>
        /// <param name="tradeInfo"></param>
        /// <param name="snapshot"></param>
        public void SuspendOldApSignStrategy(MultiStrategyTradeInfo tradeInfo, QuoteSnapshot snapshot)
        {
            foreach (var strategyKey in tradeInfo.StrategyTriggerDic.Keys)
            {
                // Any key that contains the prefix, not only one that starts with it, is treated
                // as a signal strategy.
                if (strategyKey.Contains(ApSignStrategyKeys.Prefix))
                {
                    var apSignStrategy = tradeInfo.GetApSignStrategy(strategyKey);

                    //将老的交易信号策略暂停，防止交易信号策略恢复正常的时候发送交易指令混乱
                    apSignStrategy.IsPausing = true;
                    LogPlugin.AddLog($"策略[{apSignStrategy.StrategyKey}]将触发器重置为false", TORREBEX.Log.HSLogLevel.Warning);
                    // The resume handler un-pauses the strategy only while the condition sheet is
                    // running. The timer is stopped and disposed only in that case, so otherwise
                    // the strategy stays paused.
                    apSignStrategy.APStrategyTimer.Elapsed += OnResumeTimerElapsed;

                    void OnResumeTimerElapsed(object s, ElapsedEventArgs e)
                    {
                        if (tradeInfo?.ConditionSheetStatus == ConditionSheetStatus.Running)
                        {
                            apSignStrategy.IsPausing = false;
                            LogPlugin.AddLog($"策略[{apSignStrategy.StrategyKey}]从暂停状态下恢复正常", TORREBEX.Log.HSLogLevel.Warning);
                            apSignStrategy.APStrategyTimer.Stop();
                            apSignStrategy.APStrategyTimer.Dispose();
                        }
                    }
                }
            }
        }

        public void OnQuoteSnapshotChanged(object sender, EventArgs e)
        {
            var snapshot = (QuoteSnapshot)sender;
            foreach (var info in TradeInfoDic.Values.Where(a => a.StockCode == ((QuoteCode)snapshot).ProdCode && a.ConditionSheetStatus == ConditionSheetStatus.Running))
            {
                // The async lambda is not awaited by ForEach. All strategies of a trade are
                // evaluated concurrently, and this handler returns before any order completes.
                info.Strategies.ForEach(async strategy =>
                {
                    if (!strategy.NeedCallAution)
                    {
                        // Strategies that don't need the call auction ignore call-auction
                        // snapshots and any snapshot stamped before 09:30 today.
                        if (QuoteHelper.IsCallAuction(snapshot) || snapshot.DataTime < DateTime.Today.AddHours(9).AddMinutes(30))
                            return;
                    }

                    if (strategy is APSignStrategy apSignStrategy && apSignStrategy.IsPausing)
                        return;

                    // Every strategy key must already be present in StrategyTriggerDic. A missing
                    // key throws from the indexer inside the un-awaited lambda.
                    if (info.StrategyTriggerDic[strategy.StrategyKey])
                        return;

                    var beginTime = strategy.BeginTime.ToString("yyyyMMddHHmmss");
                    var endTime = strategy.EndTime.ToString("yyyyMMddHHmmss");
                    var currTime = DateTime.Now.ToString("yyyyMMddHHmmss");
                    // Begin, end and current times are formatted the same way and compared as
                    // integers. Outside that window the strategy only logs and does nothing.
                    if (long.Parse(currTime) < long.Parse(beginTime) || long.Parse(currTime) > long.Parse(endTime))
                    {
                        PanelLogMessage($"策略[{strategy.StrategyKey}]--当前时间：{currTime} 超过TA模式计算时段：{beginTime}-{endTime}");
                        return;
                    }

                    if (!strategy.Verify(snapshot))
                        return;

                    LogPlugin.AddLog($"策略[{strategy.StrategyKey}]触发...", TORREBEX.Log.HSLogLevel.Warning);
                    // The trigger flag is set before the order is awaited, so quote updates that
                    // arrive while the order is in flight skip this strategy. If the trade returns
                    // false, the flag and status are reset so the strategy can fire again.
                    info.StrategyTriggerDic[strategy.StrategyKey] = true;
                    strategy.StrategyStatus = StrategyStatus.Triggerd;
                    if (!await Trade(info, strategy, snapshot))
                    {
                        info.StrategyTriggerDic[strategy.StrategyKey] = false;
                        strategy.StrategyStatus = StrategyStatus.NotTriggerd;
                    }
                });
            }
        }

        public async Task<bool> Trade(MultiStrategyTradeInfo info, IStrategy strategy, QuoteSnapshot snapshot)
        {
            int position = SecuUser.TradeData.Positions.FindAll(a => a.StockCode == info.StockCode && a.ExchangeType == info.ExchangeType)
                .Sum(a => a.Usable);
            if (strategy.NeedSupplement)
            {
                var gapTime = strategy.EndTime - DateTime.Now;
                // Once past EndTime, a confirmation task is sent with the number of whole seconds
                // elapsed since EndTime. The method then returns false, so the caller clears the
                // trigger.
                if (gapTime.TotalMilliseconds <= 0)
                {
                    gapTime = DateTime.Now - strategy.EndTime;

                    //确认单
                    TradeTask task = new TradeTask();
                    var variables = Bribebex.PTrade.Helpers.ClosedRangeHelper.GetRangeVariables(strategy.SupplementParams, (int)gapTime.TotalSeconds, 0);
                    foreach (var variable in variables)
                    {
                        task.Params.AddVariable(variable);
                    }

                    await SecuUser.InputConfirm(info.StockCode, snapshot.BuyPrice[0], task, false);
                    return false;
                }
                else
                {
                    // Before EndTime, CacheList is filled once with one false per whole remaining
                    // second. For example, 90.6 s left gives 90 entries. A non-empty list is left
                    // as it is.
                    if (Math.Round(gapTime.TotalSeconds) > 0 && strategy.CacheList.Count == 0)
                    {
                        for (int i = 1; i <= (int)gapTime.TotalSeconds; i++)
                        {
                            strategy.CacheList.Add(false);
                        }
                    }
                }
            }

            var enableBuyResponse = await SecuUser.EnableBuyQryReq(info.StrategyName, info.StockCode, snapshot.BuyPrice[0]);
            // If the planned amount (price × count) differs from the enabled balance by more than
            // 0.1, the count is rebuilt from the balance and rounded down to a lot of 100. For
            // example, a balance of 10,050 at price 12.3 gives 817, which becomes 800.
            if (Math.Abs(info.TradePrice * info.TradeCount - enableBuyResponse.Response.GetEnableBalance()) > 0.1)
            {
                double gii = info.TradeCount * info.TradePrice;
                info.TradeCount = (int)(enableBuyResponse.Response.GetEnableBalance() / info.TradePrice);
                info.TradeCount = info.TradeCount / 100 * 100;
                LogPlugin.AddLog(string.Format("{0}-{1}-{2}，{3}-份额更新,{4}-更新到-{5}-", info.StrategyCode, info.StockCode, info.StockName, gii, enableBuyResponse.Response.GetEnableBalance(), info.TradeCount), TORREBEX.Log.HSLogLevel.Error);
            }

            TradeTask tradeTask = new TradeTask();
            List<TradeTaskStrategy> variableExternalFactors = new List<TradeTaskStrategy>();
            variableExternalFactors.Add(new TradeTaskStrategy((EtradeStrategy)strategy.StrategyType, strategy.StrategyKey, strategy.StrategyKey)
            {
                EtradeStragey = new EtradeStragey(strategy.Formula, strategy.StrategyKey == PriceStrategyKeys.FixedPrice ? "定价" : "策略", snapshot)
                {
                    BuySell = EntrustBs.Buy,
                    ConditionResult = true,
                    Price = snapshot.BuyPrice[0]
                }
            });
            tradeTask.Direction = "买";
            tradeTask.Params.Strategies.AddRange(variableExternalFactors);

            // A sell uses the whole usable position summed over every matching position row. A buy
            // uses the remaining TradeCount. A quantity of zero places no order and returns false.
            int entrustQty = info.IsSellStrategy ? position : info.TradeCount;
            if (entrustQty > 0)
            {
                var response = await SecuUser.Entrust(info.StockCode, info.IsSellStrategy ? EntrustBs.Sell : EntrustBs.Buy, snapshot.BuyPrice[0], entrustQty, info.UseMkt ? EntrustProp.MarketPrice : EntrustProp.LimitPrice, tradeTask);
                if (response.HasError)
                {
                    LogPlugin.AddLog(string.Format("{0}{1}{2}{3}股失败！,{4}", info.StockCode, info.StockName, info.IsSellStrategy ? "卖出" : "买入", info.TradeCount, response.ErrorInfo), TORREBEX.Log.HSLogLevel.Error);
                    APKernelV3.ReportTradeResult(info.ExchangeType, info.StockCode, info.IsSellStrategy ? "sell" : "buy", response.ErrorInfo, "委托");
                }
                else
                {
                    // Only a successful entrust reduces the remaining count, so a later trigger
                    // buys just what is left.
                    info.TradeCount -= entrustQty;
                    LogPlugin.AddLog(string.Format("{0}{1}{2}{3}股成功！流水号：{4}", info.StockCode, info.StockName, info.IsSellStrategy ? "卖出" : "买入", entrustQty, response.Response.LocalOrderID), TORREBEX.Log.HSLogLevel.Info);
                    APKernelV3.ReportTradeResult(info.ExchangeType, info.StockCode, info.IsSellStrategy ? "sell" : "buy", "成功", "委托");
                    return true;
                }
            }
            return false;
        }
    
        /// <summary>
        /// Handler is async void, so an exception thrown by DataQry is not returned to the caller
        /// and surfaces on the dispatcher instead of being observable here.
        /// </summary>
        private async void MultiStrategyTradeViewModel_Loaded(object sender, RoutedEventArgs e)
        {
            // The filter is set before DataQry runs so the first listing already respects
            // OnlyShowCanCancel; statuses "0" and "2" are the only ones kept as cancellable.
            if (this.OnlyShowCanCancel)
                this.Filter = item => ((StrategyOrderInfo)item).Status == "0" || ((StrategyOrderInfo)item).Status == "2";
            else
                this.Filter = item => true;
            await this.DataQry();
        }
    }
}
