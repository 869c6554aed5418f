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
      // The pushed update is queued and handled in order by AsyncConsumeEntrustInfoQueue.
      daGe1lifsF.Add((IEntrustQryResponse)msg.EntrustInfo);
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

    //异步检查智能条件监控列表中所有订阅的策略是否满足成交条件
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ConsumingQuoteQueue()
    {
      // This blocks until the queue is marked complete. An exception from one snapshot is logged
      // and the loop moves on to the next.
      foreach (QuoteSnapshot snapshot in S7xeejuBgb.GetConsumingEnumerable())
      {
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
      TaskHelper.Run(yhRe57938J);
    }

    //无状态检查成交条件的线程
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CheckQuoteThread()
    {
      //实例化时间
      DateTime nowTime = DateTime.Now;


      // The "HHmmss" format gives an integer such as 93015 for 09:30:15.
      int temtime = int.Parse(nowTime.ToString("HHmmss"));

      
      //如果当前时间不是集合竞价时间直接跳过集合竞价逻辑
      if (temtime < 92456500 || temtime > 92457500) return;


      //关闭timer
      GLweZvrjfM.Stop();


      // This selects trades that still have a call-auction strategy not yet triggered.
      var concurrentDictionary = RtKeQol8Ql.Values.Where(x => x.StrategyList.Any(y => y.StrategyType == StrategyType.CallAuction && y.StrategyStatus == StrategyStatus.NotTriggerd)).ToList();


      //集合竞价逻辑特殊处理
      foreach (var info in concurrentDictionary)
      {

        // All not-triggered strategies of the trade are taken here, not only the call-auction one.
        var strategyNotCall = info.StrategyList.Where(x => x.StrategyStatus == StrategyStatus.NotTriggerd).ToList();

        if (strategyNotCall.Count == 0) continue;

        var snapshot = QuoteHelper.GetSnapshot(info.StockCode, info.ExchangeType.ExchangeTypeToMarketCode());


        //集合竞价时跳过相关逻辑判断
        if (snapshot.IsCallAuction())
        {
          Parallel.ForEach(strategyNotCall, strategy =>
          {
            if (info.StrategyTriggerDic[info.TradeNo + "_" + strategy.StrategyType.ToString()] == false)
            {
              // During the auction the flag is set directly, without calling IsTriggerd.
              info.StrategyTriggerDic[info.TradeNo + "_" + strategy.StrategyType.ToString()] = true;
              Y6SecFShOq.TryAdd(Thread.CurrentThread.ManagedThreadId, info.TradeNo + "_" + strategy.StrategyType.ToString());

            }
          });
        }
      }

      //处理完毕释放TIMER
      GLweZvrjfM.Dispose();
    }

    //监控条件
    [MethodImpl(MethodImplOptions.NoInlining)]
    private async void CommitEntrustSchemeStrategy()
    {
      await Task.Run(() => {
        // One file is kept per fund account.
        string fileName = string.Format("FundAccount_{0}_MultiStrategyTradeEntrustInfos.json", ((User)SecuUser).FundAccount);

        Dictionary<string,MultiStrategyTradeEntrustInfo> tempDic = new Dictionary<string,MultiStrategyTradeEntrustInfo>();

        // The lock is held while EntrustInfos is enumerated and the file is written. When
        // EntrustNo values repeat, the first entry is kept.
        lock (foweFnLNux)
        {
          foreach (MultiStrategyTradeEntrustInfo item in EntrustInfos)
          {
            if (!tempDic.ContainsKey(item.EntrustQryResponse.EntrustNo))
            {
              MultiStrategyTradeEntrustInfo info = new MultiStrategyTradeEntrustInfo
              {
                TradeNo = item.TradeNo,
                StrategyName=item.StrategyName
              };

              tempDic.Add(item.EntrustQryResponse.EntrustNo, info);
            }
          }

          DataHelper.SaveUserToolJsonData(fileName, tempDic, Newtonsoft.Json.TypeNameHandling.None, ((User)SecuUser).InitDate);

        }
      });
    }

    //撤销委托
    [MethodImpl(MethodImplOptions.NoInlining)]
    private async Task<Reply<WithdrawResponse>> CancelEntrust(IEntrustQryResponse entrustInfo)
    {
      string menuEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser);
      WithdrawRequest req = new WithdrawRequest(SecuUser);
      req.OpEntrustWay = menuEntrustWay;
      req.EntrustNo = entrustInfo.EntrustNo;
      req.EntrustProp = entrustInfo.EntrustProp;
      req.ExchangeType = entrustInfo.ExchangeType;
      req.PtEntrustSrc = TradeMenuId;
      req.OpStation = GetOpStation(SecuUser);
      Reply<WithdrawResponse> reply = await SecuUser.Api.Withdraw(req);

      return reply;
    }

    //根据委托信息生成撤单请求
    [MethodImpl(MethodImplOptions.NoInlining)]
    private WithdrawRequest CreateWithdrawRequest(MultiStrategyTradeEntrustInfo entrustInfo)
    {
      WithdrawRequest req = new WithdrawRequest(SecuUser);
      req.OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, (User)SecuUser);
      req.EntrustNo = entrustInfo.EntrustQryResponse.EntrustNo;
      req.EntrustProp = entrustInfo.EntrustQryResponse.EntrustProp;
      req.ExchangeType = entrustInfo.EntrustQryResponse.ExchangeType;
      req.PtEntrustSrc = TradeMenuId;
      req.OpStation = GetOpStation((User)SecuUser);
      return req;
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    private int Entrust(EntrustRequest request, int entrustCount)
    {
      return SecuUser.Api.EntrustAsync(request, entrustCount);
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
    private void ThreadTimerEvent(object sender, ElapsedEventArgs e)
    {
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
      strategy.LogAction += oypQOtaD8u;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void QuoteSubscribe(string stockCode, string exchangeType)
    {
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
      uNeQ0Ej9vK();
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


    //增加日志输出
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PrepareToCancelEntrustNosLog(int errorNo, string errorInfo, int operationCode, int thread)
    {
      //打印委托策略结果
      if (Y6SecFShOq.TryGetValue(thread, out string strategyInfo))
      {
        LogPlugin.AddLog(string.Format("[Response] 策略信息{0},{1}。", strategyInfo, errorInfo));

        // This relies on the key being built as TradeNo + "_" + StrategyType. Index 0 is the trade
        // number only while TradeNo itself contains no underscore.
        string tradeNo = strategyInfo.Split('_')[0];


        if (RtKeQol8Ql.TryGetValue(tradeNo, out MultiStrategyTradeInfo info))
        {
          if (info.StrategyTriggerDic.ContainsKey(strategyInfo))
          {

            // Resetting the trigger flag to false lets the quote loop evaluate this strategy again
            // on the next snapshot.
            info.StrategyTriggerDic[strategyInfo] = false;

            //重置状态，可以继续检查条件
            StrategyType type;
            // Part 1 of the key is the enum name written by StrategyType.ToString(), so it parses
            // back to the same strategy type.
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
      if (Y6SecFShOq.TryGetValue(thread, out string strategyInfo))
      {

        //打印委托策略的结果
        LogPlugin.AddLog(string.Format("[委托响应] {0} 委托编号[{1}]-成功", strategyInfo, this.GetEntrustNoView(result.EntrustNo)) + string.Format("[证券代码:{0}]-[证券名称:{1}]-[委托价格:{2}]-[委托数量:{3}]", result.StockCode, result.StockName, result.EntrustPrice, result.EntrustAmount));
      }

    }

    // 获取是否接受响应
    private bool IsReceiveResponse(EntrustQryResponse info)
    {
      // When OnlyShowCanCancel is set, only entrusts that can still be cancelled are accepted.
      if (OnlyShowCanCancel)
      {
        return info.CanCancel;
      }
      return true;
    }


  }
}
