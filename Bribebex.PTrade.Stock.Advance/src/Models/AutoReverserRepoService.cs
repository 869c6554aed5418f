/*
 * Schedules and places automatic reverse-repo purchases for the logged-in securities account,
 * driven by stored plugin settings. OnExecute checks that the account's menu configuration offers
 * the strategy, captures the global and user objects, loads settings through InitialParameter and
 * arms a one-second timer. Event-aggregator messages can later reload the settings and start or
 * stop that timer. On each tick, timer_Elapsed checks a cutoff time, a persisted per-account "done
 * today" marker, an optional quote-based drop-from-high trigger and a time trigger. The first rule
 * that fires stops the timer, saves the marker and calls BuyReverseRepo. BuyReverseRepo reads the
 * available balance, quotes a pair of repo codes, splits the money between them and then either
 * opens a confirmation window or places the orders directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using System.Windows;
using Bribebex.WPF.Controls;
using System.Net.Http;
using Newtonsoft.Json;
using QUABERIX.Common.Models;
using System.Windows.Threading;
using Bribebex.PTrade.Stock.Advance.ViewModels;
using Bribebex.Core;
using Bribebex.WPF.Core;
using System.Timers;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// Exported through MEF under the IService contract. The fields and properties below are loaded
    /// from settings by InitialParameter and are read by the timer handler, the event subscriptions
    /// and BuyReverseRepo.
    /// </summary>
    [Export(typeof(IService))]
    public class AutoReverserRepoService : IService
    {
        /// <summary>
        /// Highest quote LastPrice seen by the drop-from-high trigger since the last reset. A value
        /// of 0 means no high yet, so the first quote at or above ChangePct becomes the high.
        /// InitialParameter and a fired trigger reset it.
        /// </summary>
        private double NewHigh = 0;
        /// <summary>
        /// A System.Timers.Timer, so Elapsed runs on a thread-pool thread rather than the UI
        /// thread; this is why BuyReverseRepo opens its window through Execute.OnUIThread. The
        /// interval and handler are set in OnExecute.
        /// </summary>
        private Timer IntervalTimer;
        /// <summary>
        /// Assigned in OnExecute from the IoC IGlobal; timer_Elapsed reads the fund account through
        /// it.
        /// </summary>
        private Global GlobalStatic;

        /// <summary>
        /// The securities user captured in OnExecute. CheckIsTradeDay, CheckTradeDay and the order
        /// queries all read it, so they need OnExecute to have run first.
        /// </summary>
        private SecuUser UserStatic;         
             

        /// <summary>
        ///  逆回购下单状态
        /// </summary>
        public string RepoStatus { get; set; }

        /// <summary>
        /// 是否支持国债逆回购
        /// </summary>
        public bool IsSupportRepo { get; set; }

        /// <summary>
        /// 是否选择逆回购品种
        /// </summary>
        public bool IsCheckedRepoType { get; set; }

        /// <summary>
        /// 国债逆回购
        /// </summary>
        public EntrustRepoEnum RepoType { get; set; }

        /// <summary>
        /// 是否选择时间触发
        /// </summary>
        public bool IsRepoTime { get; set; }

        /// <summary>
        /// 时间触发规则
        /// </summary>
        public DateTime RepoTime { get; set; }

        /// <summary>
        /// 是否选择年化利率范围
        /// </summary>
        public bool IsMPercent { get; set; }

        /// <summary>
        /// 年化利率范围
        /// </summary>
        public double MPercent { get; set; }

        /// <summary>
        /// 是否选择预留资金
        /// </summary>
        public bool IsMoneyLimit { get; set; }

        /// <summary>
        /// 预留资金
        /// </summary>
        public double MoneyLimit { get; set; }

        /// <summary>
        /// 默认从交易日
        /// </summary>
        public MoneyTypeEnum DefaultMoneyType { get; set; }

        /// <summary>
        /// 选中交易日
        /// </summary>
        public List<string> AddDateList;

        /// <summary>
        /// 是否选择行情触发
        /// </summary>
        public bool IsMonitorInterest { get; set; }

        /// <summary>
        /// 上证指数涨幅
        /// </summary>
        public double ChangePct { get; set; }

        /// <summary>
        /// 上证指数下跌幅度
        /// </summary>
        public double DetaPct { get; set; }

        /// <summary>
        /// 指数监控时间
        /// </summary>
        public DateTime MonitorTime { get; set; }

        /// <summary>
        /// Only creates the timer and the date list and subscribes to InitDataMessage; the interval
        /// and the Elapsed handler are attached later, in OnExecute.
        /// </summary>
        public AutoReverserRepoService()
        {
            IntervalTimer = new Timer();
            AddDateList = new List<string>();

            // On each InitDataMessage, settings are reloaded and the timer is restarted if the
            // strategy is enabled and today is a trading date. CheckIsTradeDay reads UserStatic,
            // which is assigned only in OnExecute, so this handler relies on OnExecute having run.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<InitDataMessage>>().Subscribe((model) =>
            {
                InitialParameter();
                if (IsSupportRepo && CheckIsTradeDay())
                {
                    IntervalTimer.Start();
                    LogHelper.LogInfo("国债逆回购重新初始化定时器启动", nameof(AutoReverserRepoService));
                }
            });
        }


        /// <summary>
        /// 加入自动启动任务
        /// </summary>
        public void OnExecute()
        {
            LogHelper.LogInfo("启动国债逆回购自动化任务", nameof(AutoReverserRepoService));
            GlobalStatic = (Global)IoC.Get<TradeApi.IGlobal>();
            // Requires the "Strategys" menu module to contain an item with the strategy name.
            // Without it, the method returns before capturing the user, attaching the timer
            // handler or subscribing, so the timer never acts.
            if (!GlobalStatic.MenuConfig.Modules.Find((m) => m.Key == "Strategys").Items.Exists((e) => e.Name == "国债逆回购"))
            {
                LogHelper.LogInfo("该多账户股票用户不支持该策略！", nameof(AutoReverserRepoService));
                return;
            }
            UserStatic = GlobalStatic.SecuUser;
            InitialParameter();
            // One-second ticks: each tick re-checks the triggers against the clock, so a time
            // trigger fires within about a second of its set time.
            IntervalTimer.Interval = 1000;
            IntervalTimer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);

            //添加交易页面上自动逆回购的开关
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<AutoReverserRepoMessage>>().Subscribe((model) =>
            {
                // The trading-page switch is honoured only on a trading date; on other days the
                // message is ignored and the timer keeps its current state. When it applies,
                // settings are reloaded first, so a start uses the latest values.
                if (CheckIsTradeDay())
                {
                    InitialParameter();
                    if (model.IsStart)
                    {
                        IntervalTimer.Start();
                        LogHelper.LogInfo("启动国债逆回购自动化任务", nameof(AutoReverserRepoService));
                    }
                    else
                    {
                       
                        IntervalTimer.Stop();
                        LogHelper.LogInfo("停止国债逆回购自动化任务", nameof(AutoReverserRepoService));
                    }
                }
            });

            LogHelper.LogInfo("订阅启动消息完成", nameof(AutoReverserRepoService));

            // Startup decision: the timer starts only when the enable setting is on and today is
            // in the exchange date list. If the setting is off, the timer is explicitly stopped.
            if (IsSupportRepo)
            {
                LogHelper.LogInfo("判断自动化任务要求启动国债逆回购", nameof(AutoReverserRepoService));
                if (CheckIsTradeDay())
                {
                    IntervalTimer.Start();
                    LogHelper.LogInfo("启动国债逆回购自动化任务", nameof(AutoReverserRepoService));
                }
                else
                {
                    LogHelper.LogInfo("交易日的判断条件不满足，不启动国债逆回购自动化任务", nameof(AutoReverserRepoService));
                }
            }
            else
            {
                IntervalTimer.Stop();
                LogHelper.LogInfo("停止国债逆回购自动化任务", nameof(AutoReverserRepoService));
            }
        }
        /// <summary>
        /// Tick handler. The checks run in a fixed order: the 15:32 cutoff, the per-account
        /// done-today marker, the optional quote trigger, and then either the default 09:30 rule or
        /// the configured time rule. Whichever rule fires stops the timer and saves the marker
        /// before calling BuyReverseRepo.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Convert.ToDateTime of a bare time yields today's date at that time. Only TimeOfDay
            // is compared, so after 15:32:00 the timer stops for the day without placing orders.
            var targetTime = Convert.ToDateTime("15:32:00");
            if (DateTime.Now.TimeOfDay > targetTime.TimeOfDay)
            {
                IntervalTimer.Stop();
                LogHelper.LogInfo("国债逆回购定时器停止时间大于15:32:00", nameof(AutoReverserRepoService));
                return;
            }

            // RepoStatus is a persisted string of entries joined with "--", each being a fund
            // account followed by an eight-digit yyyyMMdd date. target is this account with
            // today's date, so finding it means an order was already triggered today.
            RepoStatus = SettingService.Read<string>("RepoStatus");
            string target = GlobalStatic.SecuUser.FundAccount + System.DateTime.Now.ToString("yyyyMMdd");
            if (RepoStatus.Contains(target))
            {
                IntervalTimer.Stop();
                LogHelper.LogInfo("国债逆回购定时器停止当天以下单", nameof(AutoReverserRepoService));
                return;
            }

            // If the account has no entry yet, one dated yesterday is appended in memory only.
            // This makes the later IndexOf find the account, so the Substring that cuts out the
            // account plus 8 date characters has a valid start. The entry is persisted only when a
            // rule fires.
            if (!RepoStatus.Contains(GlobalStatic.SecuUser.FundAccount))
            {
                RepoStatus = RepoStatus + "--" + GlobalStatic.SecuUser.FundAccount + DateTime.Now.AddDays(-1).ToString("yyyyMMdd");
            }

            if (IsMonitorInterest)
            {
                // MonitorTime comes from a time-of-day setting, so it holds today's date; the
                // quote trigger is considered only once the clock reaches it.
                TimeSpan MonitopSpan = DateTime.Now - MonitorTime;
                if (MonitopSpan.TotalMilliseconds >= 0)
                {
                    var SHZNIndexQuoteSnapshot = GetQuoteSnapshot();
                    if (SHZNIndexQuoteSnapshot != null)
                    {
                        // Drop-from-high rule. Once LastPrice reaches ChangePct, each higher price
                        // becomes NewHigh, and a later price not above it is measured as a
                        // percentage fall from that high. Example: NewHigh 3.0 and LastPrice 2.7
                        // give (3.0 - 2.7) / 3.0 * 100 = 10, which fires when DetaPct is 10 or
                        // less. Prices below ChangePct neither update the high nor fire.
                        double LastPrice = (double)SHZNIndexQuoteSnapshot.LastPrice;
                        if (LastPrice >= ChangePct)
                        {
                            if (NewHigh < LastPrice)
                            {
                                NewHigh = LastPrice;
                            }
                            else
                            {
                                double ChangePctDelte = (NewHigh - LastPrice) / NewHigh * 100;
                                if (ChangePctDelte >= DetaPct)
                                {
                                    // Stopping the timer and saving the marker come before the
                                    // asynchronous order, so later ticks and restarts on the same
                                    // day find today's marker and stop.
                                    IntervalTimer.Stop();
                                    // Cuts out this account's existing entry (the account plus its
                                    // 8-digit date) and replaces it with target. The saved string
                                    // then holds today's date for this account, while other
                                    // accounts' entries stay as they were.
                                    var at = RepoStatus.Substring(RepoStatus.IndexOf(GlobalStatic.SecuUser.FundAccount), (GlobalStatic.SecuUser.FundAccount.Length + 8));
                                    SettingService.Save("RepoStatus", RepoStatus.Replace(at, target));
                                    LogHelper.LogInfo($"国债逆回购定时器启动并完成指数触发{LastPrice}", nameof(AutoReverserRepoService));
                                    BuyReverseRepo();
                                    NewHigh = 0;
                                    return;
                                }
                            }
                        }
                    }
                }
            }

            // If the quote trigger does not fire, control reaches the time rules. Without a
            // configured time, the default rule fires on the first tick at or after 09:30:00;
            // before that, the tick just returns and waits.
            if (!IsRepoTime)
            {
                var targetTimeEntrust1 = Convert.ToDateTime("09:30:00");
                TimeSpan spantargetTimeEntrust1 = DateTime.Now - targetTimeEntrust1;
                if (spantargetTimeEntrust1.TotalMilliseconds >= 0)
                {
                    IntervalTimer.Stop();
                    var at = RepoStatus.Substring(RepoStatus.IndexOf(GlobalStatic.SecuUser.FundAccount), (GlobalStatic.SecuUser.FundAccount.Length + 8));
                    SettingService.Save("RepoStatus", RepoStatus.Replace(at, target));
                    LogHelper.LogInfo($"国债逆回购定时器启动并完成默认时间执行任务", nameof(AutoReverserRepoService));
                    BuyReverseRepo();
                }
                return;
            }

            // The configured time is re-read from settings on every tick, so a changed time
            // applies without reloading the other parameters. Like MonitorTime, it resolves to
            // today's date at the stored time.
            RepoTime = Convert.ToDateTime(SettingService.Read<string>("AutoReverserRepoPlugin.RepoTiming"));

            TimeSpan span = DateTime.Now - RepoTime;
            if (span.TotalMilliseconds >= 0)
            {
                IntervalTimer.Stop();
                var at =  RepoStatus.Substring(RepoStatus.IndexOf(GlobalStatic.SecuUser.FundAccount), (GlobalStatic.SecuUser.FundAccount.Length + 8));
                SettingService.Save("RepoStatus", RepoStatus.Replace(at, target));
                LogHelper.LogInfo($"国债逆回购定时器启动并完成时间触发 {RepoTime}", nameof(AutoReverserRepoService));
                // BuyReverseRepo is async void, so this handler returns before the order flow
                // completes.
                BuyReverseRepo();
            }
        }

        /// <summary>
        /// 检查是否有足够的交易日
        /// </summary>
        /// <param name="CountDay"></param>
        /// <returns></returns>
        private bool CheckTradeDay(int CountDay)
        {           

            // The result decides, in BuyReverseRepo, whether MoneyLimit is subtracted, based on
            // DefaultMoneyType and CountDay, the days the money would be tied up. Trading dates
            // are held as yyyyMMdd integers.
            List<int> exchangeDateList = UserStatic.TradeData.ExchangeDateInfos.Select(e => e.InitDate).ToList();

            DateTime paytime = DateTime.Now;
            var Tradeday = 0;
            List<string> mustDays = new List<string>();

            switch (this.DefaultMoneyType)
            {
                // AppointDay builds CountDay + 1 dates, from today through today plus CountDay,
                // and returns true if any of them is in AddDateList. Example: CountDay 1 checks
                // today and tomorrow; CountDay 0 checks only today.
                case MoneyTypeEnum.AppointDay:
                    {
                        for (int i = 0; i <= CountDay; i++)
                        {
                            mustDays.Add(DateTime.Now.AddDays(i).ToString("yyyyMMdd"));
                        }
                        if (mustDays.Where(o => this.AddDateList.Exists(t => o.Equals(t))).ToList().Count == 0)
                        {
                            return false;
                        }
                        return true;
                    }

                // Holiday checks tomorrow through today plus CountDay and returns true when at
                // least one of those dates is missing from the exchange date list. Example: on a
                // Friday with CountDay 1 the only date is Saturday; if it is not listed, the
                // result is true. CountDay 0 builds an empty list and returns false.
                case MoneyTypeEnum.Holiday:
                    {
                        for (int i = 1; i <= CountDay; i++)
                        {
                            mustDays.Add(DateTime.Now.AddDays(i).ToString("yyyyMMdd"));
                        }
                        if (mustDays.Where(o => exchangeDateList.Contains(int.Parse(o)) == false).ToList().Count > 0)
                        {
                            return true;
                        }
                        return false;
                    }

                // TradeDay ignores CountDay and returns true only when today itself is a trading
                // date.
                case MoneyTypeEnum.TradeDay:
                    {
                        Tradeday = int.Parse(paytime.ToString("yyyyMMdd"));
                        if (exchangeDateList.Contains(Tradeday))
                        {
                            return true;
                        }
                        return false;
                    }
                // Any other enum value returns false, so no reserve is subtracted.
                default: return false;
            }
            
        }


        /// <summary>
        /// 下国债逆回购委托
        /// </summary>
        private async void BuyReverseRepo()
        {
            // Reloads settings so the order uses current values; this also resets NewHigh. The
            // capital query is awaited, then a fixed 2-second delay passes before EnableBalance is
            // read from CapitalInfo.
            InitialParameter();
            Reply<InputConfirmResponse> confirmResultOne = null;
            Reply<InputConfirmResponse> confirmResultSeven = null;
            ReverseRepoInfo reverseRepoInfoOne = new ReverseRepoInfo();
            reverseRepoInfoOne.ExchangeType = "1";
            ReverseRepoInfo reverseRepoInfoSeven = new ReverseRepoInfo();
            reverseRepoInfoSeven.ExchangeType = "0";
            var reverseRepoInfos = new List<ReverseRepoInfo>();
            await UserStatic.TradeData.QueryCapitalInfo();
            await Task.Delay(2000);
            double EnableBalance = UserStatic.TradeData.CapitalInfo.EnableBalance;
            LogHelper.LogInfo($"国债逆回购委托业务 可用资金:{EnableBalance}", nameof(AutoReverserRepoService));

            // Without an explicit product choice, RepoType falls back to BuyOneDay.
            if (!IsCheckedRepoType)
            {
                RepoType = EntrustRepoEnum.BuyOneDay;
            }

            // Each RepoType selects a pair of codes: one queried with exchange type "1" and one
            // with exchange type "0". Each side gets an input-confirm reply, used for
            // FundUsedDays, plus a code and a name. The variable suffixes One and Seven name these
            // two sides whatever the term. RepoType values outside these cases leave the codes and
            // replies unset.
            switch (RepoType)
            {
                case EntrustRepoEnum.BuyOneDay:
                    confirmResultOne = await QueryEntrustInputConfirm("204001", "1");
                    reverseRepoInfoOne.RepoCode = "204001";
                    reverseRepoInfoOne.RepoName = "GC001";
                    confirmResultSeven = await QueryEntrustInputConfirm("1B0001", "0");
                    reverseRepoInfoSeven.RepoCode = "1B0001";
                    reverseRepoInfoSeven.RepoName = "R-001";
                    break;
                case EntrustRepoEnum.BuyTwoDay:
                    confirmResultOne = await QueryEntrustInputConfirm("204007", "1");
                    reverseRepoInfoOne.RepoCode = "204007";
                    reverseRepoInfoOne.RepoName = "GC007";
                    confirmResultSeven = await QueryEntrustInputConfirm("1B0002", "0");
                    reverseRepoInfoSeven.RepoCode = "1B0002";
                    reverseRepoInfoSeven.RepoName = "R-007";
                    break;
                case EntrustRepoEnum.BuyThreeDay:
                    confirmResultOne = await QueryEntrustInputConfirm("204014", "1");
                    reverseRepoInfoOne.RepoCode = "204014";
                    reverseRepoInfoOne.RepoName = "GC014";
                    confirmResultSeven = await QueryEntrustInputConfirm("1B0003", "0");
                    reverseRepoInfoSeven.RepoCode = "1B0003";
                    reverseRepoInfoSeven.RepoName = "R-014";
                    break;
                case EntrustRepoEnum.BuyFourDay:
                    confirmResultOne = await QueryEntrustInputConfirm("204028", "1");
                    reverseRepoInfoOne.RepoCode = "204028";
                    reverseRepoInfoOne.RepoName = "GC028";
                    confirmResultSeven = await QueryEntrustInputConfirm("1B0004", "0");
                    reverseRepoInfoSeven.RepoCode = "1B0004";
                    reverseRepoInfoSeven.RepoName = "R-028";
                    break;
                case EntrustRepoEnum.BuySevenDay:
                    confirmResultOne = await QueryEntrustInputConfirm("204091", "1");
                    reverseRepoInfoOne.RepoCode = "204091";
                    reverseRepoInfoOne.RepoName = "GC091";
                    confirmResultSeven = await QueryEntrustInputConfirm("1B0007", "0");
                    reverseRepoInfoSeven.RepoCode = "1B0007";
                    reverseRepoInfoSeven.RepoName = "R-182";
                    break;
            }

            // Rates come from the last price of each code's quote snapshot. A missing snapshot for
            // either side stops the order with a logged warning and a notification.
            var reverseRepoInfoOneSnapshot = QuoteHelper.GetSnapshot(reverseRepoInfoOne.RepoCode, "1");
            if (reverseRepoInfoOneSnapshot == null)
            {
                LogHelper.LogInfo($"国债逆回购委托业务 ReverseRepoInfoOneSnapshot为Null", nameof(AutoReverserRepoService)); Notification.Warn("国债逆回购委托业务 ReverseRepoInfoOneSnapshot为Null");
                return;
            }
            reverseRepoInfoOne.MPercent = (double)reverseRepoInfoOneSnapshot.LastPrice;
            reverseRepoInfoOne.BalanceOccupyDays = confirmResultOne.Response.FundUsedDays;
            // The date the money becomes usable is today plus FundUsedDays, except that if the day
            // after that is a Monday, the date moves back two days. Example: with FundUsedDays 2
            // on a Friday, Friday + 3 is Monday, so the date becomes Friday + 0.
            reverseRepoInfoOne.BalanceAvailableDate = (DateTime.Now.AddDays(confirmResultOne.Response.FundUsedDays + 1).DayOfWeek != DayOfWeek.Monday) ? DateTime.Now.AddDays(confirmResultOne.Response.FundUsedDays) : DateTime.Now.AddDays(confirmResultOne.Response.FundUsedDays + 1 - 3);

            var reverseRepoInfoSevenSnapshot = QuoteHelper.GetSnapshot(reverseRepoInfoSeven.RepoCode, "0");
            if (reverseRepoInfoSevenSnapshot == null)
            {
                LogHelper.LogInfo($"国债逆回购委托业务 ReverseRepoInfoOneSnapshot为Null", nameof(AutoReverserRepoService)); Notification.Warn("国债逆回购委托业务 ReverseRepoInfoOneSnapshot为Null");
                return;
            }
            reverseRepoInfoSeven.MPercent = (double)reverseRepoInfoSevenSnapshot.LastPrice;
            reverseRepoInfoSeven.BalanceOccupyDays = confirmResultSeven.Response.FundUsedDays;
            reverseRepoInfoSeven.BalanceAvailableDate = (DateTime.Now.AddDays(confirmResultSeven.Response.FundUsedDays + 1).DayOfWeek != DayOfWeek.Monday) ? DateTime.Now.AddDays(confirmResultSeven.Response.FundUsedDays) : DateTime.Now.AddDays(confirmResultSeven.Response.FundUsedDays + 1 - 3);

            // With a reserve enabled, MoneyLimit is subtracted only when CheckTradeDay, given the
            // "1" side's occupancy days, returns true. A reserve larger than the balance makes it
            // negative, which leaves both amounts below their minimums.
            if (IsMoneyLimit && CheckTradeDay(reverseRepoInfoOne.BalanceOccupyDays))
            {
                EnableBalance = EnableBalance - MoneyLimit;
            }

            // Amounts are truncated to whole units. If the "1" side's rate is at least the
            // other's, it takes whole multiples of 100000 and the "0" side takes the remainder in
            // multiples of 1000; otherwise everything goes to the "0" side in multiples of 1000.
            // Example: 1,234,567.89 gives 1,200,000 and 34,000, or else 0 and 1,234,000.
            if (reverseRepoInfoOne.MPercent >= reverseRepoInfoSeven.MPercent)
            {
                reverseRepoInfoOne.RepoBalance = (long)(EnableBalance) / 100000 * 100000;
                reverseRepoInfoSeven.RepoBalance = (long)(EnableBalance) % 100000 / 1000 * 1000;
            }
            else
            {
                reverseRepoInfoOne.RepoBalance = 0;
                reverseRepoInfoSeven.RepoBalance = (long)(EnableBalance) / 1000 * 1000;
            }

            // The "1" side is capped at 10,000,000 and the excess moves to the "0" side. Example:
            // 12,345,678 first splits into 12,300,000 and 45,000, then becomes 10,000,000 and
            // 2,345,000.
            if (reverseRepoInfoOne.RepoBalance > 10000000)
            {
                reverseRepoInfoSeven.RepoBalance = reverseRepoInfoSeven.RepoBalance + reverseRepoInfoOne.RepoBalance - 10000000;
                reverseRepoInfoOne.RepoBalance = 10000000;
            }

            // Sides below their minimum (100000 for "1", 1000 for "0") are left out. If neither
            // remains, the method warns and stops.
            if (reverseRepoInfoOne.RepoBalance >= 100000)
                reverseRepoInfos.Add(reverseRepoInfoOne);

            if (reverseRepoInfoSeven.RepoBalance >= 1000)
                reverseRepoInfos.Add(reverseRepoInfoSeven);

            if (reverseRepoInfos.Count == 0)
            {
                LogHelper.LogInfo($"国债逆回购委托业务 ReverseRepoInfos.Count == 0", nameof(AutoReverserRepoService));
                Notification.Warn("国债逆回购委托业务 委托数量为0");
                return;
            }

            // Optional minimum rate: each side whose rate is at or below MPercent is removed, and
            // its amount is not reassigned to the other side. If no side remains, the method warns
            // and stops.
            if (IsMPercent)
            {
                if (reverseRepoInfoOne.MPercent <= MPercent && reverseRepoInfos.Contains(reverseRepoInfoOne))
                    reverseRepoInfos.Remove(reverseRepoInfoOne);
                if (reverseRepoInfoSeven.MPercent <= MPercent && reverseRepoInfos.Contains(reverseRepoInfoSeven))
                    reverseRepoInfos.Remove(reverseRepoInfoSeven);
                if (reverseRepoInfos.Count == 0)
                {
                    LogHelper.LogInfo($"国债逆回购委托业务 因最低年化利率无报价", nameof(AutoReverserRepoService));
                    Notification.Warn("国债逆回购委托业务 因最低年化利率无报价");
                    return;
                }
            }

            // The view model receives the balance after any reserve, along with the remaining
            // sides and their amounts.
            ReverseRepoDetialViewModel reverseRepoDetialViewModel =
                   new ReverseRepoDetialViewModel()
                   {
                       EnableBalance = EnableBalance,
                       ReverseRepoInfos = reverseRepoInfos,
                   };

            // When ShowWaringBeforeRepo reads false, the confirmation window is opened on the UI
            // thread, since this method may be running on the timer's thread. When it reads true,
            // OnEntrust is awaited to place the orders without a window.
            if (!SettingService.Read<bool>("ShowWaringBeforeRepo"))
            {
                LogHelper.LogInfo($"国债逆回购委托业务 打开交易委托确认窗口", nameof(AutoReverserRepoService));
                Execute.OnUIThread(() => { IoC.Get<WindowManager>().ShowWindow(reverseRepoDetialViewModel); });
            }
            else
            {
                LogHelper.LogInfo($"国债逆回购委托业务 直接委托", nameof(AutoReverserRepoService));
                await reverseRepoDetialViewModel.OnEntrust();
            }
        }

        /// <summary>
        /// 检查交易日
        /// </summary>
        /// <returns></returns>
        private bool CheckIsTradeDay()
        {
            // Today's date as a yyyyMMdd integer is checked against the exchange date list. An
            // empty list yields false, so the timer is not started. TryParse succeeds on that
            // eight-digit string.
            List<int> exchangeDateList = UserStatic.TradeData.ExchangeDateInfos.Select(e => e.InitDate).ToList();
            int Tradeday;
            int.TryParse(DateTime.Now.Date.ToString("yyyyMMdd"), out Tradeday);
            if (exchangeDateList.Contains(Tradeday))
            {
                LogHelper.LogInfo("当前工作日是交易日", nameof(AutoReverserRepoService));
                return true;
            }
            LogHelper.LogInfo("当前工作日不属于选定交易日", nameof(AutoReverserRepoService));
            return false;
        }

        /// <summary>
        /// 获取上证指数
        /// </summary>
        /// <returns></returns>
        private QuoteSnapshot GetQuoteSnapshot()
        {
            // Returns the quote for the current RepoType pair's "1B" code, requested with exchange
            // type "2"; the trigger in timer_Elapsed compares its LastPrice against ChangePct. An
            // unmatched RepoType returns null, which the trigger skips.
            QuoteSnapshot SHZNIndexQuoteSnapshot = null;
            switch (RepoType)
            {
                case EntrustRepoEnum.BuyOneDay:
                    SHZNIndexQuoteSnapshot = QuoteHelper.GetSnapshot("1B0001", "2");
                    break;
                case EntrustRepoEnum.BuyTwoDay:
                    SHZNIndexQuoteSnapshot = QuoteHelper.GetSnapshot("1B0002", "2");
                    break;
                case EntrustRepoEnum.BuyThreeDay:
                    SHZNIndexQuoteSnapshot = QuoteHelper.GetSnapshot("1B0003", "2");
                    break;
                case EntrustRepoEnum.BuyFourDay:
                    SHZNIndexQuoteSnapshot = QuoteHelper.GetSnapshot("1B0004", "2");
                    break;
                case EntrustRepoEnum.BuySevenDay:
                    SHZNIndexQuoteSnapshot = QuoteHelper.GetSnapshot("1B0007", "2");
                    break;
            }
            return SHZNIndexQuoteSnapshot;
        }

        /// <summary>
        /// 逆回购委托确定
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <returns></returns>
        private async Task<Reply<InputConfirmResponse>> QueryEntrustInputConfirm(string stockCode, string exchangeType)
        {
            // The confirm request uses EntrustProp SELL with the given code and exchange type for
            // this user. BuyReverseRepo reads only Response.FundUsedDays from the reply.
            var request = new InputConfirmRequest(UserStatic)
            {
                EntrustProp = EntrustCode.SELL,
                StockCode = stockCode,
                ExchangeType = exchangeType
            };
            return await CompanyService.Instance.GetCompany(UserStatic).GetStockInfo(request);
        }

        /// <summary>
        /// Resets NewHigh and reloads every parameter from the AutoReverserRepoPlugin settings.
        /// Enum.Parse and Convert.ToDateTime throw on unparsable stored strings, so a bad setting
        /// makes the caller throw. Stored times become today's date at that time.
        /// </summary>
        private void InitialParameter()
        {
            NewHigh = 0;
            IsSupportRepo = SettingService.Read<bool>("AutoReverserRepoPlugin.IsRepoSupper");
            IsCheckedRepoType = SettingService.Read<bool>("AutoReverserRepoPlugin.IsSetRepoTime");
            RepoType = (EntrustRepoEnum)Enum.Parse(typeof(EntrustRepoEnum), SettingService.Read<string>("AutoReverserRepoPlugin.RepoType"));
            IsRepoTime = SettingService.Read<bool>("AutoReverserRepoPlugin.IsRepoTiming");
            RepoTime = Convert.ToDateTime(SettingService.Read<string>("AutoReverserRepoPlugin.RepoTiming"));
            IsMPercent = SettingService.Read<bool>("AutoReverserRepoPlugin.IsPercent");
            MPercent = SettingService.Read<double>("AutoReverserRepoPlugin.PercentParameter");
            IsMoneyLimit = SettingService.Read<bool>("AutoReverserRepoPlugin.IsMoneyLimit");
            MoneyLimit = SettingService.Read<double>("AutoReverserRepoPlugin.MoneyLimit");
            DefaultMoneyType = (MoneyTypeEnum)Enum.Parse(typeof(MoneyTypeEnum), SettingService.Read<string>("AutoReverserRepoPlugin.DefaultMoneyType"));
            IsMonitorInterest = SettingService.Read<bool>("AutoReverserRepoPlugin.IsMonitorInterest");
            ChangePct = SettingService.Read<double>("AutoReverserRepoPlugin.ChangePct");
            DetaPct = SettingService.Read<double>("AutoReverserRepoPlugin.DetaPct");
            MonitorTime = Convert.ToDateTime(SettingService.Read<string>("AutoReverserRepoPlugin.MonitorTime"));

            // The page's AddListInfo is a ';'-separated list of yyyy-MM-dd dates, kept as yyyyMMdd
            // (as CheckTradeDay compares them), and empty pieces from leading, trailing or
            // doubled separators are skipped. Entries are appended without clearing, so repeated
            // calls add duplicates. The Exists check in CheckTradeDay is not affected by those
            // duplicates.
            foreach (var item in SettingService.Read<string>("AutoReverserRepoPlugin.AddListInfo").Split(';'))
            {
                if (item != "")
                {
                    AddDateList.Add(item.Replace("-", ""));
                }
            }
        }
    }
}
