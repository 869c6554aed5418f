/*
 * A view model for a trading plugin that loads lending-channel data through a shared service and
 * refreshes it on a timer. OnOpened runs in a fixed order: it takes the service's static Instance,
 * sets the service's IsIPTS flag from menu configuration, fills the three query-plugin collections
 * according to that flag, creates the timer and then starts the asynchronous Init. Init, the
 * Refresh command and the timer all end in LoadData. LoadData uses the inherited IsIdle flag,
 * guarded by loadLock, so that only one load runs at a time; an overlapping request returns at
 * once and does not wait.
 */
using DevExpress.Xpf.Grid;
using TORREBEX.WPF.Core;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.BorrowSecuChannel.Models;
using Bribebex.PTrade.BorrowSecuChannel.Views;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.BorrowSecuChannel.ViewModels
{
    [Export("BorrowSecuChannelViewModel", typeof(global::Bribebex.PBOXFAST.Infrastructure.IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [NeedUser(UserType = UserType.Credit)]
    public class BorrowSecuChannelViewModel : global::Bribebex.PTrade.Core.Plugin
    {
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so Timer_Elapsed and the
        /// LoadData it calls run off the UI thread.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// Guards only the check-and-set of IsIdle in LoadData, so two threads cannot both see the
        /// flag as idle and start a load.
        /// </summary>
        private readonly object loadLock = new object();

        public BorrowSecuChannelViewModel() : base()
        {
            this.SummaryQryPlugins = new ObservableCollection<QueryPlugin>();
            this.EntrustQryPlugins = new ObservableCollection<QueryPlugin>();
            this.DealContractQryPlugins = new ObservableCollection<QueryPlugin>();
            // Starts as true and is cleared by Init for as long as initialization and the first
            // load take.
            this.IsReady = true;
        }

        public IntentionSecuChannelService Service
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => this.Service);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => this.Service, value);
            }
        }

        public bool IsReady
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => this.IsReady);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => this.IsReady, value);
            }
        }

        /// <summary>
        /// The value is in minutes; the setter's callback converts it to milliseconds for the
        /// timer.
        /// </summary>
        public int TimerInterval
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => this.TimerInterval);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => this.TimerInterval, value, () => {
                    // Zero or negative values are ignored, and so is a set made before InitTimer
                    // creates the timer. For example, 10 becomes 10 * 60 * 1000 = 600000 ms.
                    if ((value > 0) && (this.timer != null))
                    {
                        this.timer.Interval = this.TimerInterval * 60 * 1000;
                    }
                });
            }
        }
        public string NoticeText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => this.NoticeText);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => this.NoticeText, value);
            }
        }
        public bool ShowRetry
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => this.ShowRetry);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => this.ShowRetry, value);
            }
        }

        public ObservableCollection<QueryPlugin> SummaryQryPlugins
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => this.SummaryQryPlugins);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => this.SummaryQryPlugins, value);
            }
        }

        public ObservableCollection<QueryPlugin> EntrustQryPlugins
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => this.EntrustQryPlugins);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => this.EntrustQryPlugins, value);
            }
        }

        public ObservableCollection<QueryPlugin> DealContractQryPlugins
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => this.DealContractQryPlugins);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => this.DealContractQryPlugins, value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            base.OnOpened();
            // IsIPTS is written on this shared instance, and the other service calls read it, so
            // this assignment has to come first.
            this.Service = IntentionSecuChannelService.Instance;
            // Must run before InitQryPlugins, which picks plugins by IsIPTS. InitTimer must run
            // before Init, because Init calls timer.Start when its first load succeeds.
            this.RefreshCustStatus();
            this.InitQryPlugins();
            this.InitTimer();
            this.Init();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnClosed()
        {
            base.OnClosed();
            // The timer exists only if OnOpened ran. It is unhooked and disposed, but the field
            // keeps its reference.
            if (this.timer != null)
            {
                this.timer.Stop();
                this.timer.Elapsed -= new ElapsedEventHandler(this.Timer_Elapsed);
                this.timer.Dispose();
            }
        }

        public ICommand EntrustCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(new Action(this.Entrust));
            }
        }

        public ICommand RefreshCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(new Action(this.Refresh));
            }
        }

        public ICommand RetryCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(new Action(this.Retry));
            }
        }
        /// <summary>
        /// The dialog is modal, so the entrust list is refreshed only after the user closes it.
        /// Because this is async void, an exception from the refresh is not returned to the
        /// command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void Entrust()
        {
            IPlugin plugin = IoC.Get<IPlugin>(Language.IntentionSubmitEntrustViewModel);
            this.WindowManager.ShowDialog(plugin, null);
            await this.Service.RefreshIntentionEntrustInfos();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Refresh()
        {
            // Runs on the thread pool so the UI is not blocked. Passing false also reloads code,
            // rate and exchange data when IsIPTS is false.
            Task.Run(() => {
                this.LoadData(false);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Retry()
        {
            // Reached through RetryCommand, whose button is shown only after Init reports an
            // error.
            this.Init();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshCustStatus()
        {
            bool isIPTS = false;
            // Finds the first item keyed PBOX_FAST_CONTAINER_VIEW in the hub's menu config. isIPTS
            // becomes true only when that item's PluginKey attribute equals
            // BorrowSecuChannelContainer; a missing item leaves it false.
            ConfigItem item = (from i in base.Global.MenuConfig["PBOX_FAST_HUB_ID"].Items
                               where i.Key == "PBOX_FAST_CONTAINER_VIEW"
                               select i).FirstOrDefault<ConfigItem>();
            if (item != null)
            {
                isIPTS = item.GetAttribute("PluginKey") == "BorrowSecuChannelContainer";
            }
            this.Service.IsIPTS = isIPTS;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitQryPlugins()
        {
            // Appends without clearing. When IsIPTS is true, the collections get one summary, one
            // entrust and two deal/contract plugins; when it is false, they get a different
            // summary view, an extra extend-entrust plugin and the same two deal/contract plugins.
            if (this.Service.IsIPTS)
            {
                this.SummaryQryPlugins.Add(IoC.Get<QueryPlugin>("QueryIntentionCodeSummaryViewModel"));
            }
            else
            {
                this.SummaryQryPlugins.Add(IoC.Get<QueryPlugin>("BorrowSecuChannelSummaryExView"));
            }
            this.EntrustQryPlugins.Add(IoC.Get<QueryPlugin>("QueryIntentionEntrustViewModel"));
            if (!this.Service.IsIPTS)
            {
                this.EntrustQryPlugins.Add(IoC.Get<QueryPlugin>("QueryIntentionExtendEntrustViewModel"));
            }
            this.DealContractQryPlugins.Add(IoC.Get<QueryPlugin>("QueryIntentionDealViewModel"));
            this.DealContractQryPlugins.Add(IoC.Get<QueryPlugin>("QueryIntentionContractViewModel"));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitTimer()
        {
            if (this.timer == null)
            {
                this.timer = new Timer();
                this.timer.Elapsed += new ElapsedEventHandler(this.Timer_Elapsed);
            }
            // Set after the timer exists so the setter's callback applies the 10-minute interval.
            this.TimerInterval = 10;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping while the load runs keeps a slow load from overlapping the next tick.
            // Passing true skips the code, rate and exchange reload.
            this.timer.Stop();
            this.LoadData(true);
            this.timer.Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void Init()
        {
            // On failure the timer is never started, and IsReady stays false until a retry
            // succeeds.
            this.IsReady = false;
            this.ShowRetry = false;
            this.NoticeText = "正在初始化，请稍候...";
            Reply reply = await this.Service.Init();
            if (reply.HasError)
            {
                this.NoticeText = reply.ErrorInfo;
                this.ShowRetry = true;
            }
            else
            {
                this.NoticeText = "初始化完成，正在加载数据，请稍候...";
                // If another load already holds IsIdle, LoadData returns at once, and this path
                // still clears the notice and starts the timer.
                await Task.Run(() => this.LoadData(false));
                this.NoticeText = string.Empty;
                this.timer.Start();
                this.IsReady = true;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadData(bool isNeedSyncTime = true)
        {
            lock (this.loadLock)
            {
                // A caller that finds a load in progress returns without loading; the work itself
                // runs outside the lock so the lock is held only briefly.
                if (!base.IsIdle)
                {
                    return;
                }
                base.IsIdle = false;
            }
            try
            {
                // This is the same as "!isNeedSyncTime && !IsIPTS". For example, Refresh with
                // IsIPTS false runs these three tasks, while a timer tick (true) skips them.
                if (!(isNeedSyncTime || this.Service.IsIPTS))
                {
                    // Task.Run with an async lambda returns the inner task, so WaitAll waits for
                    // each refresh to finish. This group completes before the second group starts.
                    Task.WaitAll(new Task[] { Task.Run(() => this.RefreshCodeInfo()), Task.Run(() => this.RefreshCodeRateInfo()), Task.Run(() => this.RefreshExchangeInfo()) });
                }
                // A failure in any task makes WaitAll throw an AggregateException; the catch logs
                // it, and the finally block still restores IsIdle.
                Task.WaitAll(new Task[] { Task.Run(() => this.SyncTime()), Task.Run(() => this.RefreshCustInfo()), Task.Run(() => this.RefreshCustCreditInfo()), Task.Run(() => this.RefreshDealCodeInfo()), Task.Run(() => this.RefreshEntrustCodeInfo()) });
            }
            catch (Exception exception)
            {
                UcfContext.LogException(exception, "LoadData");
            }
            finally
            {
                base.IsIdle = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task SyncTime()
        {
            // The two branches call different service refreshes but write identical log lines.
            if (this.Service.IsIPTS)
            {
                UcfContext.LogDebug("开始刷新意向授信券商代码上次委托信息...", null);
                await this.Service.RefreshIntentionLendCodeInfos();
                UcfContext.LogDebug("结束刷新意向授信券商代码上次委托信息.", null);
            }
            else
            {
                UcfContext.LogDebug("开始刷新意向授信券商代码上次委托信息...", null);
                await this.Service.RefreshIntentionCodeSummaryInfos();
                UcfContext.LogDebug("结束刷新意向授信券商代码上次委托信息.", null);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task RefreshCustInfo()
        {
            UcfContext.LogDebug("开始刷新意向授信券商委托...", null);
            // If the service call throws, the end log line is skipped and the exception reaches
            // LoadData's WaitAll.
            await this.Service.RefreshIntentionEntrustInfos();
            UcfContext.LogDebug("结束刷新意向授信券商委托.", null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task RefreshCustCreditInfo()
        {
            // Skipped when IsIPTS is true, matching InitQryPlugins, which adds the extend-entrust
            // plugin only when IsIPTS is false.
            if (!this.Service.IsIPTS)
            {
                UcfContext.LogDebug("开始刷新意向授信券商展期委托...", null);
                await this.Service.RefreshIntentionExtendEntrustInfos();
                UcfContext.LogDebug("结束刷新意向授信券商展期委托.", null);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task RefreshDealCodeInfo()
        {
            UcfContext.LogDebug("开始刷新意向授信券商成交合约信息...", null);
            // Deal data is fetched here, and RefreshEntrustCodeInfo fetches contract data; these
            // match the two plugins in DealContractQryPlugins.
            await this.Service.RefreshIntentionDealInfos();
            UcfContext.LogDebug("结束刷新意向授信券商成交合约信息.", null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task RefreshEntrustCodeInfo()
        {
            UcfContext.LogDebug("开始刷新意向授信券商合约信息...", null);
            await this.Service.RefreshIntentionContractInfos();
            UcfContext.LogDebug("结束刷新意向授信券商合约信息.", null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task RefreshExchangeInfo()
        {
            UcfContext.LogDebug("开始刷新意向授信券商汇集数据...", null);
            // Like the code and rate refreshes, this is reached only from the first task group in
            // LoadData.
            await this.Service.RefreshIntentionExchangeRateInfos();
            UcfContext.LogDebug("结束刷新意向授信券商汇集数据.", null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task RefreshCodeInfo()
        {
            UcfContext.LogDebug("开始刷新意向授信券商券源...", null);
            await this.Service.RefreshIntentionCodeInfos();
            UcfContext.LogDebug("结束刷新意向授信券商券源.", null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task RefreshCodeRateInfo()
        {
            UcfContext.LogDebug("开始刷新意向授信券商利率档位...", null);
            await this.Service.RefreshIntentionCodeRateInfos();
            UcfContext.LogDebug("结束刷新意向授信券商利率档位.", null);
        }
    }
}
