/*
 * Sends futures orders for an arbitrage combination and keeps an index from each placed order's
 * key to its series number. Entrust and SingleEntrust set the "Entend" model id and the
 * container's future account on each request and submit it through
 * SELLAFENContext.EntrustData.FutuEntrust. They then check the response with isErrorEntrust. On an
 * error the strategy is stopped through the UI dispatcher. On success the order key goes into
 * FutureKeyToSeriesNo, and Entrust also subscribes the monitor item to that order's reports and
 * records withdraw info.
 */
using System;
using System.Collections.Generic;
using SELLAFEN.DataCenter;
using QUABERIX.Core;
using TORREBEX.Log;
using System.Windows;

namespace SELLAFEN.CrossFutureArbitrage
{
    public class OrderManager : Region
    {
        /// <summary>
        /// 品种代码作为key，获得该品种一个套利组合
        /// key为品种代码，value为线条代码
        /// </summary>
        public Dictionary<string, string> FutureKeyToSeriesNo
        {
            get
            {
                return GetValue(() => FutureKeyToSeriesNo);
            }
            set
            {
                SetValue(() => FutureKeyToSeriesNo, value);
            }
        }

        /// <summary>
        /// 线条代码作为key，对应的套利组合的多个子单的ID
        /// </summary>
        public Dictionary<string, List<string>> SeriesNoToStrategeID
        {
            get
            {
                return GetValue(() => SeriesNoToStrategeID);
            }
            set
            {
                SetValue(() => SeriesNoToStrategeID, value);
            }
        }
    
        /// <summary>
        /// Both dictionaries are created here so the entrust methods can write to
        /// FutureKeyToSeriesNo without null checks; nothing in this class fills
        /// SeriesNoToStrategeID.
        /// </summary>
        public OrderManager()
        {
            SeriesNoToStrategeID = new Dictionary<string, List<string>>();
            FutureKeyToSeriesNo = new Dictionary<string, string>();
        }
        /// <summary>
        /// (前置编号，会话编号，报单引用)
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private static string PlaceOrder(FutureEntrustQueryResponse a)
        {
            // Joins the three ids with underscores; for example FrontId 1, SessionId 42 and
            // OrderRef "7" give "1_42_7".
            return a.FrontId.ToString() + "_" +
                            a.SessionId.ToString() + "_" + a.OrderRef;
        }


        /// <summary>
        /// 委托
        /// </summary>
        /// <param name="frist">买入品种请求</param>
        /// <param name="second">卖出品种请求</param>
        /// <param name="seriesNo">线条代码</param>
        /// <param name="strategy">策略</param>
        /// <param name="monitorItem">用来指定订阅此期货委托回报</param>
        public void Entrust(List<FutureEntrustRequest> frist, List<FutureEntrustRequest> second, string seriesNo, Strategy strategy, IUpdateResponse monitorItem)
        {
            //买入一方
            foreach (FutureEntrustRequest item in frist)
            {
                // ModelID and Account are overwritten here, so any values the caller set on the
                // request are lost before sending.
                item.ModelID = "Entend";
                item.Account = Container.futuAccount.AccountID;
                // The trigger info ties the order to the container's future account and to the
                // strategy's id.
                FutureEntrustResponse res = SELLAFENContext.EntrustData.FutuEntrust(item, new TriggerInfos((Container as CrossFutureArbitrage).GetAccount(OptionGroupAccountType.Future)) { ModelId = "Entend", StrategyID = strategy.StrategyID, TriggerId = "", TriggerInfo = "套利期货委托" }
                , true);

                // The strategy's name, not its id, goes into the log text.
                bool isErr = isErrorEntrust(res, strategy.Name, item.ContractCode);

                if (isErr)
                {
                    StopStrategyEntrust(strategy.StrategyID);
                    // Returning here leaves orders sent in earlier iterations working and indexed;
                    // if a buy leg fails, no sell leg is sent at all.
                    return;
                }

                //添加品种给组合编号索引
                string request = ArbitrageHelper.GetFutureKey(res);
                // Only accepted orders reach this point, so index entries, subscriptions and
                // withdraw info exist only for them.
                ArbitrageHelper.AddOrPeplace(FutureKeyToSeriesNo, request, seriesNo);
                // Reports for this order key are routed to monitorItem as a PlaceOrder entry.
                SELLAFENContext.EntrustData.AddSubscriber(request, monitorItem, EntrustKeyType.PlaceOrder);
                Container.CF_ArbitrageInfoMonitorRegion.CF_ArbitrageInfoRegion.CreateWithdrawInfo(seriesNo, strategy.StrategyID, res, item);
            }
            //卖出一方
            foreach (FutureEntrustRequest item in second)
            {
                // The sell leg repeats the buy leg's steps; an error here stops the strategy after
                // every buy order has already been sent.
                item.ModelID = "Entend";
                item.Account = Container.futuAccount.AccountID;
                FutureEntrustResponse res = SELLAFENContext.EntrustData.FutuEntrust(item, new TriggerInfos((Container as CrossFutureArbitrage).GetAccount(OptionGroupAccountType.Future)) { ModelId = "Entend", StrategyID = strategy.StrategyID, TriggerId = "", TriggerInfo = "套利期货委托" }
                , true);

                bool isErr = isErrorEntrust(res, strategy.Name, item.ContractCode);

                if (isErr)
                {
                    StopStrategyEntrust(strategy.StrategyID);
                    return;
                }

                //添加品种给组合编号索引
                string request = ArbitrageHelper.GetFutureKey(res);
                ArbitrageHelper.AddOrPeplace(FutureKeyToSeriesNo, request, seriesNo);
                SELLAFENContext.EntrustData.AddSubscriber(request, monitorItem, EntrustKeyType.PlaceOrder);
                Container.CF_ArbitrageInfoMonitorRegion.CF_ArbitrageInfoRegion.CreateWithdrawInfo(seriesNo, strategy.StrategyID, res, item);
            }
        }




        /// <summary>
        /// 内同委托
        /// </summary>
        /// <param name="request"></param>
        /// <param name="seriesNo"></param>
        /// <param name="strategyID"></param>
        /// <param name="temp"></param>
        public void SingleEntrust(FutureEntrustRequest request, string seriesNo, string strategyID, CF_FutureEntrustInfo temp)
        {
            bool ho = false;
            request.ModelID = "Entend";
            request.Account = Container.futuAccount.AccountID;
            // The trigger info here has an empty StrategyID; the strategyID parameter is used only
            // for the log text and for stopping.
            FutureEntrustResponse res = SELLAFENContext.EntrustData.FutuEntrust(request, new TriggerInfos((Container as CrossFutureArbitrage).GetAccount(OptionGroupAccountType.Future)) { ModelId = "Entend", StrategyID = "", TriggerId = "", TriggerInfo = "套利期货委托" }
                , true);

            bool isErr = isErrorEntrust(res, strategyID, request.ContractCode);
            if (isErr)
            {
                ho = true;
                // On error both flags on temp are cleared before the strategy is stopped.
                temp.IsNeedReedem = false;
                temp.IsReedemed = false;
            }

            if (ho)
            {
                StopStrategyEntrust(strategyID);
            }
            else
            {
                // Dictionary.Add throws ArgumentException if this key is already indexed; unlike
                // Entrust, no subscriber or withdraw info is created.
                FutureKeyToSeriesNo.Add(ArbitrageHelper.GetFutureKey(res), seriesNo);
            }
        }


        /// <summary>
        /// 判断委托信息是否报错，记录在日志中
        /// 返回值：是否报错,
        /// true:报错
        /// false:无错误
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private bool isErrorEntrust(FutureEntrustResponse response, string strategyName, string code)
        {
            // Both checks run independently, so a response that fails both writes two log lines
            // but still returns true only once.
            bool isError = false;
            if (response.HasError)
            {
                //后台信息

                AddLogInfoAsync(strategyName + "套利委托合约：" + code + "询价结果：" + response.ErrorInfo, HSLogLevel.Error);
                isError = true;
            }
            // Either EntrustStatus.Error or the submit status character '5' counts as a failed
            // order.
            if (response.EntrustStatus == EntrustStatus.Error || response.EntrustSubmitStatus == '5')
            {

                AddLogInfoAsync(strategyName + "套利委托合约：" + code + "委托结果:" + response.CancleInfo + ",策略停止运行！", HSLogLevel.Error);
                isError = true;
            }
            return isError;
        }

        private void StopStrategyEntrust(string strategyID)
        {
            // Invoke runs ErrorStopStrategy on the UI thread and blocks the calling thread until
            // it finishes.
            Application.Current.Dispatcher.Invoke(new Action(() => Container.CFAMonitorRegion.ErrorStopStrategy(strategyID)));
        }
        private void AddBackLogInfo(string a, HSLogLevel b)
        {
            Container.LogRegion.AddBackLog(a, b);
        }
        private void AddLogInfoAsync(string a, HSLogLevel b)
        {
            // Invoke is synchronous, so the caller waits until the log entry has been added on the
            // UI thread.
            Application.Current.Dispatcher.Invoke(new Action(() => Container.LogRegion.AddLog(a, b)));
        }
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
        }
    }
}
