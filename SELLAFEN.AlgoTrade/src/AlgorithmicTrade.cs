/*
 * Hosts an algorithmic-trading control that waits for an algorithm account, loads that account's
 * saved portfolio monitor for today, attaches the entrust monitor, and polls a quote snapshot to
 * learn when today's last trade section closes. OnClosed and OnOpened form a pair: OnClosed stops
 * running trades, drops trades created before today and saves the monitor under the account ID and
 * today's yyyyMMdd key, while OnOpened reloads it. An account switch and a timer set 20 minutes
 * before the close both run that pair. A market-initialized event prunes stale trades under a lock
 * and rebuilds the item lists. A converter maps commission types to withdraw-time numbers.
 */
using SELLAFEN.DataCenter;
using TORREBEX.Log;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace SELLAFEN.AlgoTrade
{
    public class AlgorithmicTrade : QCControl
    {
        /// <summary>
        /// Lock taken around the market-initialized rebuild of the trade dictionary and item lists.
        /// </summary>
        private object _syncObj = new object();
        /// <summary>
        /// Pending pre-close rebuild. OnOpened cancels any earlier one before it may schedule a new
        /// one, so reopening leaves at most one queued.
        /// </summary>
        Timeout _timeout;
        static AlgorithmicTrade()
        {
            // Reference-type defaults given in PropertyMetadata are single instances shared by
            // every AlgorithmicTrade until InitMonitor assigns a per-account monitor.
            PortfolioMonitorProperty = DependencyProperty.Register("PortfolioMonitor", typeof(AlgoPortfolioMonitor), typeof(AlgorithmicTrade), new PropertyMetadata(new AlgoPortfolioMonitor()));

            // Nothing in this class replaces this default, so InitSecuEntrustMonitor configures
            // the default instance itself.
            SecuEntrustMonitorProperty = DependencyProperty.Register("SecuEntrustMonitor", typeof(SecuEntrustMonitor), typeof(AlgorithmicTrade), new PropertyMetadata(new SecuEntrustMonitor()));
            // Makes the control look up its themed default style keyed on this type rather than on
            // QCControl.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AlgorithmicTrade), new FrameworkPropertyMetadata(typeof(AlgorithmicTrade)));
        }

        /// <summary>
        /// Set only in AccountChanged, which accepts only Algorithm-type accounts. OnOpened blocks
        /// until it is non-null.
        /// </summary>
        private Account Account { get; set; }

        protected override void OnOpened()
        {
            #region 合约初始化可能需要使用时间
            // Polls once a second with no upper bound. The thread running OnOpened stays here
            // until AccountChanged stores an account.
            while (Account == null)
            {
                this.BusyText = "正在获取当前账户...";
                System.Threading.Thread.Sleep(1000);
            }

            // Removing before adding keeps one handler attached even though OnOpened runs again on
            // account switch and on the pre-close timer.
            QUABERIX.Core.QuaberixContext.QuoteAdapter.OnMarketInitialized -= QuoteAdapter_OnMarketInitialized;
            QUABERIX.Core.QuaberixContext.QuoteAdapter.OnMarketInitialized += QuoteAdapter_OnMarketInitialized;

            BusyText = "正在初始化监视器...";
            // Order matters: InitMonitor needs Account to pick the saved file, and the entrust
            // monitor is then handed the same account.
            InitMonitor();
            BusyText = "正在获取账户...";
            InitSecuEntrustMonitor();
            _timeout?.Cancel();

            BusyText = "正在获取合约信息...";
            QuoteSnapshot snapShot = null;
            // Retries every 500 ms until a snapshot arrives, logging a warning on each miss. Only
            // its trade sections are used below.
            while (snapShot == null)
            {
                snapShot = QuoteHelper.GetSnapshot("m1805-C-2400", "DCE");
                if (snapShot == null)
                {
                    LogRegion.AddLog("无法获取行情信息，暂时无法校验违规报撤单记录", HSLogLevel.Warn);
                    System.Threading.Thread.Sleep(500);
                }
            }

            // Schedules a rebuild 20 minutes before today's last trade-section close. For example,
            // with a close at minute 900 (15:00) and a current time of 10:00, the delay is 15:00 -
            // 10:20 = 4h40m. If no sections are configured, LastOrDefault() returns null and this
            // throws.
            var timeSpan = DateTime.Now.Date.AddMinutes(snapShot.MarketInfo.TradeSections.LastOrDefault().CloseMinutes) - DateTime.Now.AddMinutes(20);

            // If the close is less than 20 minutes away, or already past, no rebuild is scheduled
            // for this session.
            if (timeSpan.TotalMilliseconds > 0)
            {
                // The callback reruns the close/open pair: running trades are stopped, the monitor
                // is saved under today's key and then reloaded.
                _timeout = SELLAFENContext.Timer.AddOneTimeAction(timeSpan, (a) =>
                {
                    BusyText = "正在重新初始化监视器...";
                    OnClosed();
                    OnOpened();
                });
            }
            // Busy state is cleared only after the snapshot loop has ended.
            IsBusy = false;
            #endregion
        }

        /// <summary>
        /// Runs when the quote side reports a market initialized. It removes trades created before
        /// today and rebuilds the flattened item lists without saving anything.
        /// </summary>
        private void QuoteAdapter_OnMarketInitialized(object sender, ServerInfo serverInfo, MarketInfo market)
        {
            BusyText = "正在重新初始化监视器...";
            List<int> needRemoveKeys = new List<int>();
            lock (_syncObj)
            {
                try
                {
                    // A failure reading one trade is swallowed so the remaining trades are still
                    // checked.
                    foreach (var item in PortfolioMonitor.NormalTrades)
                    {
                        try
                        {
                            var time = item.Value.CreateTime;
                            // Trades created before midnight today are collected here and removed
                            // after the loop.
                            if (item.Value.CreateTime < DateTime.Now.Date)
                            {
                                needRemoveKeys.Add(item.Key);
                            }
                        }
                        catch
                        {
                        }
                    }
                    foreach (var item in needRemoveKeys)
                    {
                        PortfolioMonitor.NormalTrades.TryRemove(item, out _);
                    }
                    LogRegion.AddLog("成功重新初始化监视器", HSLogLevel.Success);
                }
                catch (Exception ex)
                {
                    LogRegion.AddLog("重新初始化监视器出错", HSLogLevel.Error);
                    SELLAFENUserContext.Logger.LogException(ex);
                    // If the scan itself fails, every trade is discarded and the dictionary starts
                    // empty.
                    PortfolioMonitor.NormalTrades = new System.Collections.Concurrent.ConcurrentDictionary<int, AlgoTradeMonitor>();
                }
                finally
                {
                    // Both lists are replaced. TotalMonitorItem is refilled from every remaining
                    // trade's MonitorItems, while MonitorItems is left empty here.
                    PortfolioMonitor.TotalMonitorItem = new System.Collections.ObjectModel.ObservableCollection<AlgoPortfolioMonitorItem>();
                    PortfolioMonitor.MonitorItems = new System.Collections.ObjectModel.ObservableCollection<AlgoPortfolioMonitorItem>();
                    foreach (var item in PortfolioMonitor.NormalTrades)
                    {
                        foreach (var item1 in item.Value.MonitorItems)
                        {
                            PortfolioMonitor.TotalMonitorItem.Add(item1.Value);
                        }
                    }
                    // Assigns the property its own value, which runs its setter again with the
                    // current value.
                    PortfolioMonitor.IsTotalVisable = PortfolioMonitor.IsTotalVisable;
                    IsBusy = false;
                }
            }
        }

        [Description("")]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public AlgoPortfolioMonitor PortfolioMonitor
        {
            get
            {
                AlgoPortfolioMonitor portfolioMonitor = null;
                // Invoke at Send priority returns the value synchronously to a caller on any
                // thread. The setter marshals the same way.
                Dispatcher.Invoke(() =>
                {
                    portfolioMonitor = (AlgoPortfolioMonitor)GetValue(PortfolioMonitorProperty);
                }
                , System.Windows.Threading.DispatcherPriority.Send);
                return portfolioMonitor;
            }
            set
            {
                Dispatcher.Invoke(() =>
                {
                    SetValue(PortfolioMonitorProperty, value);
                });
            }
        }
        public static readonly DependencyProperty PortfolioMonitorProperty;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [Description("")]
        [Browsable(true)]
        public SecuEntrustMonitor SecuEntrustMonitor
        {
            get
            {
                SecuEntrustMonitor secuEntrustMonitor = null;
                // Same marshalling as PortfolioMonitor, but at the dispatcher's default priority.
                Dispatcher.Invoke(() =>
                {
                    secuEntrustMonitor = (SecuEntrustMonitor)GetValue(SecuEntrustMonitorProperty);
                }
                );
                return secuEntrustMonitor;
            }
            set
            {
                Dispatcher.Invoke(() =>
                {
                    SetValue(SecuEntrustMonitorProperty, value);
                });
            }
        }
        public static readonly DependencyProperty SecuEntrustMonitorProperty;

        #region 多策略组合下单
        private void InitSecuEntrustMonitor()
        {
            // The container is set before the account.
            SecuEntrustMonitor.SetContainer(this);
            SecuEntrustMonitor.SetAccount(Account);
        }
        /// <summary>
        /// Stops every trade marked running, prunes trades created before today, then saves. Any
        /// exception, including one from a null Account, is only logged.
        /// </summary>
        protected override void OnClosed()
        {
            var needRemoveKeys = new List<int>();
            try
            {
                foreach (var item in PortfolioMonitor.NormalTrades)
                {
                    try
                    {
                        var time = item.Value.CreateTime;
                        if (item.Value.CreateTime < DateTime.Now.Date)
                        {
                            needRemoveKeys.Add(item.Key);
                        }
                        // A running trade is stopped whether or not it is also being removed as
                        // stale.
                        if (item.Value.TradeSetings.TradeStatus == AlgoTradeStatus.Runnning)
                        {
                            item.Value.OnStop();
                        }
                    }
                    catch
                    {
                    }
                }
                foreach (var item in needRemoveKeys)
                {
                    PortfolioMonitor.NormalTrades.TryRemove(item, out _);
                }
                // Saved under account ID, "PortfolioMonitor" and today's date, the same triple
                // InitMonitor loads, so a reopen the same day restores this state.
                SELLAFENContext.EntrustData.Save(Account.AccountID, "PortfolioMonitor", DateTime.Now.ToString("yyyyMMdd"), PortfolioMonitor);
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        }
        private void InitMonitor()
        {
            if (Account == null)
                return;
            try
            {
                // A null result and a throwing load both end with a new empty monitor.
                PortfolioMonitor = SELLAFENContext.EntrustData.Load<AlgoPortfolioMonitor>(Account.AccountID, "PortfolioMonitor", DateTime.Now.ToString("yyyyMMdd"));
                if (PortfolioMonitor == null)
                {
                    PortfolioMonitor = new AlgoPortfolioMonitor();
                }
            }
            catch
            {
                LogRegion.AddLog("读取历史报单出错，初始化新的监视器", HSLogLevel.Error);
                PortfolioMonitor = new AlgoPortfolioMonitor();
            }
            finally
            {
                // Runs on every path, so whichever monitor ends up assigned gets this control as
                // its container.
                PortfolioMonitor.SetContainer(this);
            }
        }
        #region 账户切换

        /// <summary>
        /// 实际账户切换方法
        /// </summary>
        /// <param name="account">新账户</param>
        protected override Response AccountChanged(Account account)
        {
            // Null and non-Algorithm accounts are rejected with an error response, and the current
            // account stays unchanged.
            if (account == null || account.AccountType != OptionGroupAccountType.Algorithm)
            {
                return new Response() { HasError = true, ErrorInfo = "账户不是算法账户" };
            }
            // On the first assignment the account is only stored. OnOpened's wait loop then
            // proceeds with it.
            if (Account == null)
            {
                Account = account;
                return new Response();
            }

            // Only MonitorItems is checked. Any running item rejects the switch and leaves the
            // current account in place.
            foreach (var item in PortfolioMonitor.MonitorItems)
            {
                if (item.TradeStatus == AlgoTradeStatus.Runnning)
                {
                    return new Response() { HasError = true, ErrorInfo = "账户切换重启策略前，请停止所有运行中的策略" };
                }
            }


            // OnClosed must run before Account changes so the old account's monitor is saved under
            // the old ID. OnOpened then loads the new one.
            OnClosed();
            Account = account;
            OnOpened();
            return new Response();
        }



        /// <summary>
        /// 获取当前OptionGroup的账户
        /// </summary>
        /// <param name="accountType">账户类型</param>
        public override Account GetAccount(OptionGroupAccountType accountType)
        {
            // Any account type other than Algorithm gets null.
            if (accountType != OptionGroupAccountType.Algorithm)
                return null;
            return Account;
        }

        /// <summary>
        /// 刷新方法
        /// </summary>
        protected override void ManualRefreshed()
        {
            // Only defers to the base refresh.
            base.ManualRefreshed();
        }

        #endregion
        #endregion
    }

    /// <summary>
    /// Converts a commission type to a number: 60 for the three withdraw kinds, 5 for every other
    /// type.
    /// </summary>
    public class WithdrawTimeConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value or any value not exactly a CommissionType also yields 60.
            if (value == null || value.GetType() != typeof(CommissionType))
                return 60;
            var type = (CommissionType)value;
            switch (type)
            {
                case CommissionType.SoftWithdraw:
                case CommissionType.HardWithdraw:
                case CommissionType.UrgentWithdraw:
                    return 60;
                default:
                    return 5;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Runs Convert on the incoming value, so any value that is not a CommissionType comes
            // back as 60.
            return Convert(value, targetType, parameter, culture);
        }
    }

    /// <summary>
    /// Result holder carrying an OK flag, an error flag and error text.
    /// </summary>
    public class ExportResult
    {
        public bool IsExportOK { get; set; }
        public bool HasError { get; set; }
        public string ErrorInfo { get; set; }
    }

}
