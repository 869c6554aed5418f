/*
 * Keeps a live summary of one stock account and one futures account: total assets, the available
 * funds of each, and a futures risk ratio. SetContainer resolves both accounts from the host and
 * loads full balances through UpdateAccount. It then starts a three-minute timer that reloads
 * them. Between reloads, balance-update events from SELLAFENContext.EntrustData adjust the figures
 * incrementally. OnClosed stops the timer and detaches the handlers.
 */
using Amib.Threading;
using SELLAFEN.DataCenter;
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// 账户信息
    /// </summary>
    public class AccountInfo : Region
    {
        /// <summary>
        /// Last stock FundBalance added into TotalAssets; the event handlers subtract it before
        /// adding the new value.
        /// </summary>
        private double stockFundBalance;
        /// <summary>
        /// Last futures TotalBalance added into TotalAssets; used the same way as stockFundBalance.
        /// </summary>
        private double futureTotalBalance;
        private IntervalTask refreshTask;

        private IDataApi DataApi { get; set; }

        private FutureSpotArbitrage parent;

        /// <summary>
        /// 总资产
        /// </summary>
        public double TotalAssets { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => TotalAssets);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => TotalAssets, value); }

        /// <summary>
        /// 股票可用资金
        /// </summary>
        public double StockAvailableCapital {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => StockAvailableCapital);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => StockAvailableCapital, value); }

        /// <summary>
        /// 风险率
        /// </summary>
        public double RiskRatio { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => RiskRatio);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => RiskRatio, value); }

        /// <summary>
        /// 股指可用资金
        /// </summary>
        public double FuntureAvailableCapital {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => FuntureAvailableCapital);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => FuntureAvailableCapital, value);
        }

        /// <summary>
        /// Stays null until SetContainer runs. While it is null, UpdateAccount and
        /// OnStockBalanceUpdate do nothing.
        /// </summary>
        private Account StockAccount { get; set; }

        private Account FutureAccount { get; set; }

        /// <summary>
        /// 更新账户信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateAccount()
        {
            try
            {
                // This return leaves the whole method, so the event handlers below are not
                // attached until both accounts are set.
                if (StockAccount==null|| FutureAccount == null)
                    return;
                StockQryBalanceResponse stock = SELLAFENContext.EntrustData.QueryStockBalance(parent.GetAccount(OptionGroupAccountType.经济账户));
                FutureQryBalanceResponse future = SELLAFENContext.EntrustData.QueryFutureBalance(parent.GetAccount(OptionGroupAccountType.期货资金账户));
                stockFundBalance = stock.FundBalance;
                futureTotalBalance = future.TotalBalance;
                // Sets the baseline the handlers adjust by difference; the two cached fields above
                // must match it.
                TotalAssets = stock.FundBalance + future.TotalBalance;
                StockAvailableCapital = stock.EnableBalance;
                FuntureAvailableCapital = future.EnableBalance;
                // A zero total would divide by zero, so it reports 100 instead.
                if (future.TotalBalance == 0)
                {
                    RiskRatio = 100;
                }
                else
                {
                    // Example: HoldBanlance 300000 over TotalBalance 1000000 gives 30.
                    RiskRatio = future.HoldBanlance / future.TotalBalance*100;
                }
            }
            catch
            {

            }
            // Removing before adding keeps exactly one subscription per handler, although this
            // method reruns on every timer tick. Any exception from the queries is swallowed above
            // and these lines still run.
            SELLAFENContext.EntrustData.StockBalanceUpdate -= OnStockBalanceUpdate;
            SELLAFENContext.EntrustData.FutuBalanceUpdate -= OnFutureBalanceUpdate;
            SELLAFENContext.EntrustData.StockBalanceUpdate += OnStockBalanceUpdate;
            SELLAFENContext.EntrustData.FutuBalanceUpdate += OnFutureBalanceUpdate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AccountInfo()
        {
            stockFundBalance = 0;
            futureTotalBalance = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            // Assumes the container is a FutureSpotArbitrage and also a QCControl; any other type
            // throws InvalidCastException here.
            parent = (FutureSpotArbitrage)container;
            StockAccount = ((QCControl)container).GetAccount(OptionGroupAccountType.经济账户);
            FutureAccount = ((QCControl)container).GetAccount(OptionGroupAccountType.期货资金账户);
            // Must follow the account assignments, or UpdateAccount returns at once and no
            // handlers are attached.
            UpdateAccount();
            refreshTask = SELLAFENContext.Timer.AddIntervalAction(TimeSpan.FromMinutes(3), OnRefreshTimer);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnStockBalanceUpdate(StockQryBalanceResponse balance, Account account)
        {
            if (StockAccount==null)
                return;
            // Events arrive for every account, so only the matching ID and account type are
            // applied.
            if (account.AccountID==StockAccount.AccountID&&account.AccountType==OptionGroupAccountType.经济账户)
            {
                // Example: TotalAssets 1500000 with cached 500000 and a new FundBalance of 520000
                // gives 1520000.
                TotalAssets = TotalAssets - stockFundBalance + balance.FundBalance;
                stockFundBalance = balance.FundBalance;
                StockAvailableCapital = balance.EnableBalance;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFutureBalanceUpdate(FutureQryBalanceResponse balance, Account account)
        {
            if (FutureAccount == null)
                return;
            if (account.AccountID == FutureAccount.AccountID && account.AccountType == OptionGroupAccountType.期货资金账户)
            {
                TotalAssets = TotalAssets - futureTotalBalance + balance.TotalBalance;
                futureTotalBalance = balance.TotalBalance;
                FuntureAvailableCapital = balance.EnableBalance;
                if (balance.TotalBalance == 0)
                {
                    RiskRatio = 100;
                }
                else
                {
                    RiskRatio = balance.HoldBanlance / balance.TotalBalance*100;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnClosed()
        {
            // The null check covers a close that happens before SetContainer created the task.
            refreshTask?.Expired();
            SELLAFENContext.EntrustData.StockBalanceUpdate -= OnStockBalanceUpdate;
            SELLAFENContext.EntrustData.FutuBalanceUpdate -= OnFutureBalanceUpdate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRefreshTimer()
        {
            UpdateAccount();
        }
    }
}
