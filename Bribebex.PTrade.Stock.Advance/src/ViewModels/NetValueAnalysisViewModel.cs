/*
 * Runs a net-value analysis over a date range and turns the daily net-value ratios into a
 * cumulative curve with drawdowns for display. When IsSimulate is set it makes random weekday data
 * locally. Otherwise it sends an analysis request and keeps the returned serial number. It then
 * waits on an AutoResetEvent until the message subscription opened in the constructor delivers a
 * run result with that serial number, and then queries the daily net values. Both paths end in the
 * same AssignValue overload, which fills Data, and OnClosed removes the subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// NonShared gives each import its own instance, so each one has its own subscription, serial
    /// number and wait event.
    /// </summary>
    [Export(nameof(NetValueAnalysisViewModel), typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NetValueAnalysisViewModel : ToolPlugin
    {
        public NetValueAnalysisViewModel()
        {
            // TradeMenuId is sent as PtEntrustSrc in both requests; subscribing here means a push
            // is caught even if it arrives before the wait starts.
            TradeMenuId = int.Parse(Constant.TOOL_NETVALUE_ANALYSIS);
            Subscribe();
            AssignValue();
        }

        /// <summary>
        /// 正在模拟
        /// </summary>
        public bool IsSimulate
        {
            get { return GetValue(() => IsSimulate); }
            set { SetValue(() => IsSimulate, value); }
        }

        /// <summary>
        /// 繁忙提示
        /// </summary>
        public string BusyText
        {
            get { return GetValue(() => BusyText); }
            set { SetValue(() => BusyText, value); }
        }

        /// <summary>
        /// 开始日期
        /// </summary>
        public int BeginDate
        {
            get { return GetValue(() => BeginDate); }
            set { SetValue(() => BeginDate, value); }
        }

        /// <summary>
        /// 结束日期
        /// </summary>
        public int EndDate
        {
            get { return GetValue(() => EndDate); }
            set { SetValue(() => EndDate, value); }
        }

        /// <summary>
        /// 数据
        /// </summary>
        public IList<AnalysisData> Data
        {
            get { return GetValue(() => Data); }
            set { SetValue(() => Data, value); }
        }

        public ICommand AnalyzeCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    // Dates are yyyyMMdd integers, so this is digit arithmetic, not a day count:
                    // 20240116 - 20220115 = 20001 is rejected, while 20240115 - 20220116 = 19999
                    // passes.
                    if (EndDate - BeginDate > 20000)
                    {
                        MessageBox.Warn("时间跨度不能超过200个月！", "模拟");
                        return;
                    }

                    try
                    {
                        // IsIdle stays false during every stage; the finally block restores it
                        // even when a stage throws.
                        IsIdle = false;

                        if (IsSimulate)
                        {
                            BusyText = "正在生成数据...";
                            // In simulation the delays only pace the BusyText messages; no request
                            // is sent.
                            await Task.Delay(1000);

                            BusyText = "正在模拟...";
                            await Task.Delay(3000);

                            BusyText = "正在生成报告...";
                            var netValueOfLocals = PrepareNetValueLocals();

                            BusyText = "正在此生成报告...";
                            AssignValue(netValueOfLocals);
                        }
                        else
                        {
                            BusyText = "正在生成数据...";
                            await PrepareCalcData();
                            // A serial number of 0 means there is no run result to wait for, so
                            // the push wait is skipped.
                            if (_serialNo != 0)
                            {
                                BusyText = "正在模拟...";
                                // This resumes only after the publish handler sets the event for
                                // this serial number, and throws if the pushed error number is
                                // non-zero.
                                await WaitForPush();
                            }

                            BusyText = "正在生成报告...";
                            var netValues = await QueryNetValue();

                            BusyText = "正在此生成报告...";
                            AssignValue(netValues);
                        }
                    }
                    catch (Exception ex)
                    {
                        UcfContext.LogError(ex.ToFullString());
                        MessageBox.Error(ex.Message);
                    }
                    finally
                    {
                        IsIdle = true;
                    }
                });
            }
        }

        public override void OnClosed()
        {
            Unsubscribe();
            base.OnClosed();
        }

        #region 算法状态推送订阅

        private MC2Subscriber _mc2Subscriber;

        private void Subscribe()
        {
            try
            {
                // The name joins the fund account and the current HHmmss time; the cast throws if
                // a different subscriber type comes back, and the catch below handles it.
                _mc2Subscriber =
                    (MC2Subscriber)UcfContext.GetSubscriber(
                        $"NetValueAnalysisViewModel_{SecuUser.FundAccount}_{DateTime.Now:HHmmss}", 30000);
                _mc2Subscriber.OnPublished += _mc2Subscriber_OnPublished;

                var param = new MC2SubscribeParameter
                {
                    TopicName = "TOPIC_PTRADE_ALGO_RUNRESULT",
                };
                // The ALGO_FLAG filter limits pushes to this fund account's algorithm results.
                param.SetFilter("ALGO_FLAG", SecuUser.FundAccount);
                _mc2Subscriber.Subscribe(param, 10000);
            }
            catch (Exception exception)
            {
                // The error is logged and shown but not rethrown, so construction still completes;
                // _mc2Subscriber may then be null.
                UcfContext.LogException(exception);
                Notification.Error($"订阅算法运行结果失败: {exception.Message}");
            }
        }

        private void Unsubscribe()
        {
            // The subscriber is null when GetSubscriber failed in Subscribe.
            if (_mc2Subscriber != null)
            {
                _mc2Subscriber.OnPublished -= _mc2Subscriber_OnPublished;
                _mc2Subscriber.Dispose();
            }
        }

        /// <summary>
        /// Called by the subscriber on its own thread. The error fields are written before Set so
        /// the woken waiter reads this push's values.
        /// </summary>
        private void _mc2Subscriber_OnPublished(int iPhyAddrId, byte[] pkg, SubscribeRecvData recvData)
        {
            if (recvData.TopicName == "TOPIC_PTRADE_ALGO_RUNRESULT")
            {
                var unPacker = UcfContext.T2.GetT2UnPacker(pkg);
                // Results for other serial numbers, such as an earlier run, are ignored.
                if (!unPacker.IsEmpty && _serialNo == unPacker.GetInt("SERIAL_NO"))
                {
                    _runErrno = unPacker.GetInt("ERRNO");
                    _runError = unPacker.GetStr("ERROR");

                    _eventWaiter.Set();
                }
                // The unpacker is released for every packet on this topic, whether or not it
                // matched.
                UcfContext.T2.ReleaseT2UnPacker(unPacker);
            }
        }
        #endregion

        /// <summary>
        /// Default range runs from yesterday back one month; e.g. on 2024-03-31, yesterday is
        /// 2024-03-30 and AddMonths clamps to 2024-02-29, giving 20240229 to 20240330.
        /// </summary>
        private void AssignValue()
        {
            var now = DateTime.Now.AddDays(-1);
            var lastMonth = now.AddMonths(-1);

            BeginDate = int.Parse(lastMonth.ToString("yyyyMMdd"));
            EndDate = int.Parse(now.ToString("yyyyMMdd"));
        }

        /// <summary>
        /// Starts the server-side calculation and stores its serial number for matching the later
        /// push. A non-PTradeApi session or a reply error throws, and the command's catch shows it.
        /// </summary>
        private async Task PrepareCalcData()
        {
            var analysisReq = new NetValueAnalysisRequest(SecuUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser),
                BeginDate = BeginDate,
                EndDate = EndDate,
                PtEntrustSrc = TradeMenuId
            };

            var ptradeApi = SecuUser.Api as PTradeApi;
            if (ptradeApi == null)
            {
                throw new InvalidOperationException();
            }

            var reply = await ptradeApi.NetValueAnalysis(analysisReq);
            if (reply.HasError)
            {
                throw new Exception(reply.ErrorInfo);
            }

            _serialNo = reply.Response.SerialNo;
        }

        /// <summary>
        /// Fetches the daily rows for the same range and entrust values as the analysis request.
        /// </summary>
        private async Task<IEnumerable<NetValueQryResponse>> QueryNetValue()
        {
            var qryStatusReq = new NetValueQryRequest(SecuUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser),
                BeginDate = BeginDate,
                EndDate = EndDate,
                PtEntrustSrc = TradeMenuId
            };

            var ptradeApi = SecuUser.Api as PTradeApi;
            if (ptradeApi == null)
            {
                throw new InvalidOperationException();
            }

            var reply = await ptradeApi.QueryNetValue(qryStatusReq);

            if (reply.HasError)
            {
                throw new Exception(reply.ErrorInfo);
            }

            return reply.Result;
        }

        /// <summary>
        /// Each NetValue is a daily ratio, so the curve is their running product starting at 1.0.
        /// Drawdown is measured from the running peak. Ratios 1.02, 0.98, 1.01 give 1.02 (new
        /// peak), 0.9996 (drawdown 0.02) and 1.009596 (drawdown about 0.0102). Empty input gives an
        /// empty list.
        /// </summary>
        private void AssignValue(IEnumerable<NetValueQryResponse> value)
        {
            var data = new List<AnalysisData>();
            var highestValue = 1.0;
            var dayNetValue = 1.0;
            foreach (var item in value)
            {
                dayNetValue = dayNetValue * item.NetValue;
                var analysisItem = new AnalysisData
                {
                    InitDate = item.InitDate,
                    TotalAsset = item.EndTotalAsset,
                    NetValue = dayNetValue
                };

                // At or above the peak the value becomes the new peak and DrawDown keeps its
                // default.
                if (DoubleHelper.DoubleGreaterThanEquals(dayNetValue, highestValue))
                {
                    highestValue = dayNetValue;
                }
                else
                {
                    analysisItem.DrawDown = (highestValue - dayNetValue) / highestValue;
                }

                data.Add(analysisItem);
            }
            // A new list is assigned so the property setter raises the change, rather than the old
            // list being edited.
            Data = data;
        }

        #region Locals

        /// <summary>
        /// Builds fake daily rows shaped like the server reply, so the simulated path reuses
        /// AssignValue unchanged.
        /// </summary>
        private IList<NetValueQryResponse> PrepareNetValueLocals()
        {
            var results = new List<NetValueQryResponse>();
            DateTime.TryParseExact(this.BeginDate.ToString(), "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out DateTime beginDate);
            DateTime.TryParseExact(this.EndDate.ToString(), "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out DateTime endDate);
            var rnd = new Random();
            double totalAsset = 0;
            var first = true;
            // Both ends are inclusive and weekends produce no row.
            for (var date = beginDate; date <= endDate; date = date.AddDays(1d))
            {
                if (date.DayOfWeek == DayOfWeek.Sunday || date.DayOfWeek == DayOfWeek.Saturday)
                {
                    continue;
                }

                double inBalance = 0;
                // Next(1, 9) returns 1 to 8, so a deposit happens with a 1 in 8 chance and a
                // withdrawal (>= 8) also with 1 in 8. Both scale with the previous total, so both
                // are zero on the first day.
                if (rnd.Next(1, 9) == 1)
                {
                    inBalance = Math.Round(rnd.NextDouble() * totalAsset, 2);
                }

                double outBalance = 0;
                if (rnd.Next(1, 9) >= 8)
                {
                    outBalance = Math.Round(rnd.NextDouble() * totalAsset, 2);
                }

                var beginTotalAsset = totalAsset;
                double newTotalAsset = 0;
                double netValue = 1;
                // The first weekday sets a random starting asset below 1,000,000 and keeps a ratio
                // of 1.
                if (first)
                {
                    newTotalAsset = Math.Round(rnd.NextDouble() * 1000000, 2);
                    first = false;
                }
                else
                {
                    // The daily ratio is uniform in [0.95, 1.05).
                    netValue = rnd.NextDouble() * 0.1 - 0.05 + 1;
                    // E.g. begin 500000, deposit 0, ratio 1.01, withdrawal 10000 gives 505000 -
                    // 10000 = 495000.
                    newTotalAsset = Math.Round(netValue * (beginTotalAsset + inBalance) - outBalance, 2);
                    // If a withdrawal would take the total below 200000, the withdrawal is dropped
                    // and the total recomputed without it.
                    if (DoubleHelper.DoubleLessThan(newTotalAsset, 200000))
                    {
                        outBalance = 0;
                        newTotalAsset = Math.Round(netValue * (beginTotalAsset + inBalance) - outBalance, 2);
                    }
                }
                totalAsset = newTotalAsset;

                results.Add(new NetValueQryResponse
                {
                    InitDate = int.Parse(date.ToString("yyyyMMdd")),
                    BeginTotalAsset = beginTotalAsset,
                    EndTotalAsset = newTotalAsset,
                    InBalance = inBalance,
                    OutBalance = outBalance,
                    NetValue = netValue
                });
            }
            return results;
        }
        #endregion


        /// <summary>
        /// Starts unsignaled. One Set releases one WaitOne and then resets, and a Set made before
        /// the wait is kept, so an early push is not lost.
        /// </summary>
        AutoResetEvent _eventWaiter = new AutoResetEvent(false);

        /// <summary>
        /// These three fields are written by the publish handler and read by the command, which
        /// connects the two threads.
        /// </summary>
        int _serialNo = 0;
        int _runErrno = 0;
        string _runError = "";


        private void wait()
        {
            _eventWaiter.WaitOne();
        }

        private async Task WaitForPush()
        {
            // The blocking WaitOne runs on a pool thread so the calling UI thread is not blocked.
            await Task.Run(() =>
            {
                wait();
            });
            if (_runErrno != 0)
            {
                throw new Exception(_runError);
            }
        }
    }
}
