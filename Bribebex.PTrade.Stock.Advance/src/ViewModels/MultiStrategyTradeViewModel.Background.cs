/*
 * Runs the background side of the multi-strategy trading view model. Entrust updates from the
 * message bus are queued, and quote snapshots are drained one at a time by a task that evaluates
 * strategy conditions. A timer-driven check marks untriggered strategies during the call auction.
 * Each strategy is keyed as trade number, "_" and strategy type; that key is stored in
 * requestIdMap under the thread id, and the response and error handlers split it back apart to log
 * results or reset the strategy to NotTriggerd. Entrust records are saved to a JSON file per fund
 * account.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Data;
using System.Timers;
using Bribebex.Core;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;
using QUABERIX.Common.Models;
using Bribebex.WPF.Controls;
using System.Net.Http;
using TORREBEX.Communication;
using Bribebex.TradeApi;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Charts;
using TORREBEX.Plus;

//多策略条件交易页面model

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
  public partial class MultiStrategyTradeViewModel : ToolPlugin
  {
    private void OnSecuEntrustUpdateMessageReceive(SecuEntrustUpdateMessage msg)
    {
      // Only enqueues the entrust info, so the message handler returns at once and the entry is
      // handled wherever entrustQueue is consumed.
      entrustQueue.Add(msg.EntrustInfo);
    }

    //异步检查智能条件监控列表中所有订阅的策略是否满足成交条件
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ConsumingQuoteQueue()
    {
      // GetConsumingEnumerable blocks while the queue is empty and ends only when adding is
      // completed, so this loop runs for as long as the queue is open.
      foreach (QuoteSnapshot snapshot in snapshotQueue.GetConsumingEnumerable())
      {
        // The try sits inside the loop so a failing snapshot is only logged and the next one is
        // still processed; without it, one exception would end the consumer.
        try
        {
          ThreadCalculateStrategyConditions(snapshot);
        }
        catch (Exception ex)
        {
          LogHelper.LogError(string.Format("处理实时行情队列发生异常:【{0}】", ex.Message));
        }
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RunBackgroundTask()
    {
      // Hands the blocking consumer loop to TaskHelper.Run so it doesn't hold the caller's thread.
      TaskHelper.Run(ConsumingQuoteQueue);
    }

    //无状态检查成交条件的线程
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CheckQuoteThread()
    {
      //实例化时间
      DateTime nowTime = DateTime.Now;

      // The clock is turned into an integer in HHmmss form so it can be compared as a number, e.g.
      // 09:24:56 gives 92456.
      int temtime = int.Parse(nowTime.ToString("HHmmss"));

      //如果当前时间不是集合竞价时间直接跳过集合竞价逻辑
      if (temtime < 92456500 || temtime > 92457500) return;

      //关闭timer
      timer.Stop();

      // Picks trades that have at least one untriggered strategy needing the call auction; ToList
      // takes a snapshot, so tradeInfoMap can change while the loop runs.
      var concurrentDictionary = tradeInfoMap.Values.Where(x => x.StrategyList.Any(y => y.NeedCallAution && y.StrategyStatus == StrategyStatus.NotTriggerd)).ToList();

      //集合竞价逻辑特殊处理
      foreach (var info in concurrentDictionary)
      {

        // Takes every untriggered strategy of the trade, including those whose NeedCallAution is
        // false.
        var strategyNotCall = info.StrategyList.Where(x => x.StrategyStatus == StrategyStatus.NotTriggerd).ToList();

        if (strategyNotCall.Count == 0) continue;

        var snapshot = QuoteHelper.GetSnapshot(info.StockCode, info.ExchangeType.ExchangeTypeToMarketCode());

        //集合竞价时跳过相关逻辑判断
        if (snapshot.IsCallAuction())
        {
          // Each strategy writes its own key in StrategyTriggerDic and records that key under the
          // running thread's id in requestIdMap. PrepareToCancelEntrustNosLog and OnResponseArrive
          // later look the key up by that thread id.
          Parallel.ForEach(strategyNotCall, strategy =>
          {
            // Only a false flag is switched to true, so a strategy that is already marked is not
            // recorded again.
            if (info.StrategyTriggerDic[info.TradeNo + "_" + strategy.StrategyType.ToString()] == false)
            {
              info.StrategyTriggerDic[info.TradeNo + "_" + strategy.StrategyType.ToString()] = true;
              requestIdMap.TryAdd(Thread.CurrentThread.ManagedThreadId, info.TradeNo + "_" + strategy.StrategyType.ToString());

            }
          });
        }
      }

      //处理完毕释放TIMER
      timer.Dispose();
    }

    //监控条件
    [MethodImpl(MethodImplOptions.NoInlining)]
    private async void CommitEntrustSchemeStrategy()
    {
      await Task.Run(() => {
        // One file per fund account, so different accounts never overwrite each other's saved
        // entrusts.
        string fileName = string.Format("FundAccount_{0}_MultiStrategyTradeEntrustInfos.json", SecuUser.FundAccount);

        Dictionary<string,MultiStrategyTradeEntrustInfo> tempDic = new Dictionary<string,MultiStrategyTradeEntrustInfo>();

        // The lock is held through both the copy and the save, so other code using syncRoot can't
        // change EntrustInfos while the file is written.
        lock (syncRoot)
        {
          foreach (MultiStrategyTradeEntrustInfo item in EntrustInfos)
          {
            // Deduplicates by entrust number and keeps the first item; a later item with the same
            // number is dropped along with its TradeNo and StrategyName.
            if (!tempDic.ContainsKey(item.EntrustQryResponse.EntrustNo))
            {
              // Only TradeNo and StrategyName are persisted, keyed by entrust number; the rest of
              // the entrust data is not saved.
              MultiStrategyTradeEntrustInfo info = new MultiStrategyTradeEntrustInfo
              {
                TradeNo = item.TradeNo,
                StrategyName=item.StrategyName
              };

              tempDic.Add(item.EntrustQryResponse.EntrustNo, info);
            }
          }

          DataHelper.SaveUserToolJsonData(fileName, tempDic, Newtonsoft.Json.TypeNameHandling.None, SecuUser.InitDate);

        }
      });
    }

    //撤销委托
    [MethodImpl(MethodImplOptions.NoInlining)]
    private async Task<Reply<WithdrawResponse>> CancelEntrust(IEntrustQryResponse entrustInfo)
    {
      // Fills the same fields as CreateWithdrawRequest, but takes them from a query response and
      // sends the request instead of only building it.
      var menuEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser);
      WithdrawRequest req = new WithdrawRequest(SecuUser);
      req.OpEntrustWay = menuEntrustWay;
      req.EntrustNo = entrustInfo.EntrustNo;
      req.EntrustProp = entrustInfo.EntrustProp;
      req.ExchangeType = entrustInfo.ExchangeType;
      req.PtEntrustSrc = TradeMenuId;
      req.OpStation = GetOpStation(SecuUser);
      Reply<WithdrawResponse> reply = await SecuUser.SecuApiService.Withdraw(req);

      return reply;
    }

    //根据委托信息生成撤单请求
    [MethodImpl(MethodImplOptions.NoInlining)]
    private WithdrawRequest CreateWithdrawRequest(MultiStrategyTradeEntrustInfo entrustInfo)
    {
      WithdrawRequest req = new WithdrawRequest(SecuUser);
      req.OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser);
      req.EntrustNo = entrustInfo.EntrustQryResponse.EntrustNo;
      req.EntrustProp = entrustInfo.EntrustQryResponse.EntrustProp;
      req.ExchangeType = entrustInfo.EntrustQryResponse.ExchangeType;
      req.PtEntrustSrc = TradeMenuId;
      req.OpStation = GetOpStation(SecuUser);
      return req;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private int Entrust(EntrustRequest request, int entrustCount)
    {
      // Returns whatever integer EntrustAsync gives back for the request and count.
      return SecuUser.Api.EntrustAsync(request, entrustCount);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ThreadTimerEvent(object sender, ElapsedEventArgs e)
    {
      // Both timer handlers run the same CheckQuoteThread.
      CheckQuoteThread();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnStrategyTimerElapsed(object sender, ElapsedEventArgs e)
    {
      CheckQuoteThread();
    }

    //挂接策略日志输出
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AttachStrategyLog(IStrategy strategy)
    {
      // Events are multicast, so attaching the same strategy twice makes each log line appear
      // twice.
      strategy.LogAction += AddLog;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void QuoteSubscribe(string stockCode, string exchangeType)
    {
      // QuoteUnSubscribe uses the same exchange-to-market conversion, so a cancel matches the
      // subscription made here.
      string marketCode = exchangeType.ExchangeTypeToMarketCode();
      QuoteHelper.SubscribeSnapshot(stockCode, marketCode, this, SubscribeType.Sub);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void QuoteUnSubscribe(string stockCode, string exchangeType)
    {
      string marketCode = exchangeType.ExchangeTypeToMarketCode();
      QuoteHelper.CancelSubscribeSnapshot(stockCode, marketCode, this);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnPostInitMsgReceive(PostInitMessage msg)
    {
      // Entrust info is queried only after the post-init message arrives.
      QueryEntrustInfo();
    }

    //增加日志输出
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PrepareToCancelEntrustNosLog(int errorNo, string errorInfo, int operationCode, int thread)
    {
      //打印委托策略结果
      if (requestIdMap.TryGetValue(thread, out string strategyInfo))
      {
        LogPlugin.AddLog(string.Format("[Response] 策略信息{0},{1}。", strategyInfo, errorInfo));

        // Splits the stored key, e.g. "123_X" gives trade number "123" here and type text "X"
        // below.
        string tradeNo = strategyInfo.Split('_')[0];

        if (tradeInfoMap.TryGetValue(tradeNo, out MultiStrategyTradeInfo info))
        {
          if (info.StrategyTriggerDic.ContainsKey(strategyInfo))
          {

            // Clearing the flag and setting the status back to NotTriggerd lets the condition
            // checks pick this strategy up again after the failed response.
            info.StrategyTriggerDic[strategyInfo] = false;

            //重置状态，可以继续检查条件
            StrategyType type;
            // If the type text doesn't parse, only the trigger flag is cleared and the strategy
            // status stays as it was.
            if (EnumHelper.TryParse(strategyInfo.Split('_')[1], out type))
            {
              var strategy = info.StrategyList.FirstOrDefault(x => x.StrategyType == type);

              if (strategy != null)
              {
                strategy.StrategyStatus = StrategyStatus.NotTriggerd;
              }
            }
          }
        }
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnResponseArrive(EntrustResponse result, int operationCode, int thread)
    {
      // Only responses whose thread id has a recorded strategy key are logged; all others are
      // ignored.
      if (requestIdMap.TryGetValue(thread, out string strategyInfo))
      {

        //打印委托策略的结果
        LogPlugin.AddLog(string.Format("[委托响应] {0} 委托编号[{1}]-成功", strategyInfo, this.GetEntrustNoView(result.EntrustNo)) + string.Format("[证券代码:{0}]-[证券名称:{1}]-[委托价格:{2}]-[委托数量:{3}]", result.StockCode, result.StockName, result.EntrustPrice, result.EntrustAmount));
      }

    }

    // 获取是否接受响应
    private bool IsReceiveResponse(EntrustQryResponse info)
    {
      // With OnlyShowCanCancel set, only cancellable entrusts are accepted; otherwise every
      // entrust is.
      if (OnlyShowCanCancel)
      {
        return info.CanCancel;
      }
      return true;
    }

  }
}
