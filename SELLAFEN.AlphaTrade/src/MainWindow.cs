/*
 * Defines view-model regions for a trading window. The first shows balances for a stock account
 * and a futures account. The second hosts position and order monitors and offers a command that
 * edits trading parameters. The third holds K-line values for a code. ATCapitalMonitor reads its
 * two accounts from the container in SetContainer, loads their balances once, subscribes to
 * balance push events and also polls every five minutes; OnClosed stops both the polling and the
 * events. ATGeneral creates four monitors in its constructor, and SetContainer then wires them to
 * the container and accounts. Every bound property is stored through the base GetValue/SetValue
 * pair, keyed by the property expression.
 */
namespace SELLAFEN.AlphaTrade
{
    using Amib.Threading;
    using SELLAFEN;
    using SELLAFEN.AlgoTrade;
    using SELLAFEN.AlphaTrade.Themes;
    using SELLAFEN.DataCenter;
    using TORREBEX.WPF.Core;
    using QUABERIX.Common.Models;
    using QUABERIX.Component.Quote;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Shows balances for the container's stock (SEU) and futures accounts. Values come from an
    /// initial query, from push events and from a five-minute poll, and all three write to the same
    /// properties.
    /// </summary>
    public class ATCapitalMonitor : Region
    {
        public double TotalAsset
        {
            get => 
                base.GetValue<double>(() => this.TotalAsset);
            set => 
                base.SetValue<double>(() => this.TotalAsset, value);
        }

        public double EnableBalance
        {
            get => 
                base.GetValue<double>(() => this.EnableBalance);
            set => 
                base.SetValue<double>(() => this.EnableBalance, value);
        }

        public double FutuTotalBalance
        {
            get => 
                base.GetValue<double>(() => this.FutuTotalBalance);
            set => 
                base.SetValue<double>(() => this.FutuTotalBalance, value);
        }

        public double FutuEnableBalance
        {
            get => 
                base.GetValue<double>(() => this.FutuEnableBalance);
            set => 
                base.SetValue<double>(() => this.FutuEnableBalance, value);
        }

        /// <summary>
        /// Held balance divided by total futures balance, or 1.0 when the total is zero.
        /// </summary>
        public double FutuRiskRatio
        {
            get => 
                base.GetValue<double>(() => this.FutuRiskRatio);
            set => 
                base.SetValue<double>(() => this.FutuRiskRatio, value);
        }

        /// <summary>
        /// Queries both accounts and refreshes the properties. An account is skipped when it is
        /// null or when its query returns null. The method then re-attaches the push handlers. It
        /// runs from SetContainer and from the interval timer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateAccount()
        {
            // If the timer calls this after OnClosed, returning here keeps the handlers from being
            // attached again to a closed panel.
            if (this.isClosed)
            {
                return;
            }
            if (this.SecuAccount != null)
            {
                StockQryBalanceResponse response = DataCenter.SELLAFENContext.EntrustData.QueryStockBalance(this.SecuAccount);
                if (response != null)
                {
                    this.TotalAsset = response.FundBalance;
                    this.EnableBalance = response.EnableBalance;
                }
            }
            if (this.FutuAccount != null)
            {
                FutureQryBalanceResponse response2 = DataCenter.SELLAFENContext.EntrustData.QueryFutureBalance(this.FutuAccount);
                if (response2 != null)
                {
                    this.FutuTotalBalance = response2.TotalBalance;
                    this.FutuEnableBalance = response2.EnableBalance;
                    // Dividing by a zero total in double arithmetic would give Infinity or NaN, so
                    // 1.0 is stored instead. For example, a hold of 30000 over a total of 100000
                    // gives 0.3.
                    if (response2.TotalBalance == 0.0)
                    {
                        this.FutuRiskRatio = 1.0;
                    }
                    else
                    {
                        this.FutuRiskRatio = response2.HoldBanlance / response2.TotalBalance;
                    }
                }
            }
            // Removing each handler before adding it keeps exactly one subscription per handler,
            // even though every poll runs this method again. Removing a handler that is not
            // attached does nothing.
            DataCenter.SELLAFENContext.EntrustData.StockBalanceUpdate -= this.OnStockBalanceUpdate;
            DataCenter.SELLAFENContext.EntrustData.FutuBalanceUpdate -= this.OnFutuBalanceUpdate;
            DataCenter.SELLAFENContext.EntrustData.StockBalanceUpdate += this.OnStockBalanceUpdate;
            DataCenter.SELLAFENContext.EntrustData.FutuBalanceUpdate += this.OnFutuBalanceUpdate;
        }

        /// <summary>
        /// Push handler for stock balances. Every account's update arrives on the same event, so
        /// the update applies only when the account ID matches and the type is SEU.
        /// </summary>
        private void OnStockBalanceUpdate(StockQryBalanceResponse a, Account b)
        {
            if (this.SecuAccount != null && ((b.AccountID == this.SecuAccount.AccountID) && (b.AccountType == OptionGroupAccountType.SEU)))
            {
                this.TotalAsset = a.FundBalance;
                this.EnableBalance = a.EnableBalance;
            }
        }

        private void OnFutuBalanceUpdate(FutureQryBalanceResponse a, Account b)
        {
            // Only updates for this panel's own futures account are applied; pushes for other
            // accounts share the same event and are ignored.
            if (this.FutuAccount != null && ((b.AccountID == this.FutuAccount.AccountID) && (b.AccountType == OptionGroupAccountType.FUTURE)))
            {
                this.FutuTotalBalance = a.TotalBalance;
                this.FutuEnableBalance = a.EnableBalance;
                // Uses the same zero-total guard as UpdateAccount, so the polled and pushed paths
                // agree on the ratio.
                if (a.TotalBalance == 0.0)
                {
                    this.FutuRiskRatio = 1.0;
                }
                else
                {
                    this.FutuRiskRatio = a.HoldBanlance / a.TotalBalance;
                }
            }
        }

        /// <summary>
        /// The accounts must be looked up before UpdateAccount runs, because that method queries
        /// nothing for a null account. The cast requires the container to be a QCControl.
        /// </summary>
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            this.SecuAccount = ((QCControl) container).GetAccount(OptionGroupAccountType.SEU);
            this.FutuAccount = ((QCControl) container).GetAccount(OptionGroupAccountType.FUTURE);
            this.UpdateAccount();
            // Periodic polling backs up the push events in case an update is missed; the timer
            // keeps a reference to this instance until OnClosed ends it.
            this.updateTask = DataCenter.SELLAFENContext.Timer.AddIntervalAction(TimeSpan.FromMinutes(5.0), new Amib.Threading.Action(this.UpdateAccount));
        }

        /// <summary>
        /// Sets the closed flag first so that a later timer call returns early. It then expires the
        /// interval task and detaches both push handlers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnClosed()
        {
            this.isClosed = true;
            if (this.updateTask != null) this.updateTask.Expired();
            DataCenter.SELLAFENContext.EntrustData.StockBalanceUpdate -= this.OnStockBalanceUpdate;
            DataCenter.SELLAFENContext.EntrustData.FutuBalanceUpdate -= this.OnFutuBalanceUpdate;
        }

        private bool isClosed;

        private IntervalTask updateTask;

        private Account SecuAccount { get; set; }

        private Account FutuAccount { get; set; }
    }

    /// <summary>
    /// Hosts hold and entrust monitors for the container's stock and futures accounts, plus a
    /// command that edits the portfolio's trading parameters.
    /// </summary>
    public class ATGeneral : Region
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ATGeneral()
        {
            this.SecuHoldMonitor = new SELLAFEN.DataCenter.SecuHoldMonitor();
            this.SecuEntrustMonitor = new SELLAFEN.DataCenter.SecuEntrustMonitor();
            this.FutuHoldMonitor = new SELLAFEN.DataCenter.FutuHoldMonitor();
            this.FutuEntrustMonitor = new SELLAFEN.DataCenter.FutuEntrustMonitor();
        }

        public SELLAFEN.DataCenter.SecuHoldMonitor SecuHoldMonitor
        {
            get => 
                base.GetValue<SELLAFEN.DataCenter.SecuHoldMonitor>(() => this.SecuHoldMonitor);
            set => 
                base.SetValue<SELLAFEN.DataCenter.SecuHoldMonitor>(() => this.SecuHoldMonitor, value);
        }

        public SELLAFEN.DataCenter.SecuEntrustMonitor SecuEntrustMonitor
        {
            get => 
                base.GetValue<SELLAFEN.DataCenter.SecuEntrustMonitor>(() => this.SecuEntrustMonitor);
            set => 
                base.SetValue<SELLAFEN.DataCenter.SecuEntrustMonitor>(() => this.SecuEntrustMonitor, value);
        }

        public SELLAFEN.DataCenter.FutuHoldMonitor FutuHoldMonitor
        {
            get => 
                base.GetValue<SELLAFEN.DataCenter.FutuHoldMonitor>(() => this.FutuHoldMonitor);
            set => 
                base.SetValue<SELLAFEN.DataCenter.FutuHoldMonitor>(() => this.FutuHoldMonitor, value);
        }

        public SELLAFEN.DataCenter.FutuEntrustMonitor FutuEntrustMonitor
        {
            get => 
                base.GetValue<SELLAFEN.DataCenter.FutuEntrustMonitor>(() => this.FutuEntrustMonitor);
            set => 
                base.SetValue<SELLAFEN.DataCenter.FutuEntrustMonitor>(() => this.FutuEntrustMonitor, value);
        }

        /// <summary>
        /// Each read of this property builds a new RelayCommand. When the container has no contract
        /// codes, the action shows a warning box and opens nothing.
        /// </summary>
        [JsonIgnore]
        public ICommand ConfigCommand =>
            new RelayCommand(delegate {
                SELLAFEN.AlphaTrade.AlphaTrade container = (SELLAFEN.AlphaTrade.AlphaTrade) base.Container;
                if ((container != null) && ((container.ContractCodes == null) || (container.ContractCodes.Count == 0)))
                {
                    container.MessageBox.Show("该交易组合未设置交易品种", "警告", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    // The dialog's window settings are passed as a dynamic ExpandoObject property
                    // bag.
                    dynamic configWin = new ExpandoObject();
                    configWin.ResizeMode = ResizeMode.NoResize;
                    configWin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    configWin.Title = "设置交易参数";
                    // The dialog edits a clone, so a cancelled dialog leaves the live
                    // PortfolioManager untouched. The clone replaces it only when the dialog is
                    // confirmed.
                    ATPortfolioManager portfolioManager = (ATPortfolioManager) container.PortfolioManager.Clone();
                    bool confirmed = WindowHelper.ShowDialog(container.WindowType, portfolioManager, AlphaTradeThemeKeys.ATPortfolioManagerRegionTemplateKey, configWin, container.Owner);
                    if (confirmed)
                    {
                        container.PortfolioManager = portfolioManager;
                        // On confirmation, the buying, selling and transferring monitors of every
                        // item are flagged so they pick up the new portfolio. A null MonitorItems
                        // list is treated as empty.
                        foreach (ATPortfolioMonitorItem item in container.PortfolioMonitorRegion.MonitorItems ?? Enumerable.Empty<ATPortfolioMonitorItem>())
                        {
                            item.BuyingMonitor.IsPortfolioChanged = true;
                            item.SellingMonitor.IsPortfolioChanged = true;
                            item.TransferringMonitor.IsPortfolioChanged = true;
                        }
                    }
                }
            });

        /// <summary>
        /// Each monitor receives the container before its account. The stock entrust monitor is
        /// then initialized with a folder under the container's root path, keyed by the two account
        /// IDs joined with the + operator.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            Account secuAccount = ((QCControl) base.Container).GetAccount(OptionGroupAccountType.SEU);
            Account futureAccount = ((QCControl) base.Container).GetAccount(OptionGroupAccountType.FUTURE);
            this.SecuHoldMonitor.SetContainer(container);
            this.SecuHoldMonitor.SetAccount(secuAccount);
            this.SecuEntrustMonitor.SetContainer(container);
            this.SecuEntrustMonitor.SetAccount(secuAccount);
            this.SecuEntrustMonitor.Init(Path.Combine(((QCControl) base.Container).GetRootPath(secuAccount.AccountID + futureAccount.AccountID), "委托数据去重"));
            this.FutuHoldMonitor.SetContainer(container);
            this.FutuHoldMonitor.SetAccount(futureAccount);
            this.FutuEntrustMonitor.SetContainer(container);
            this.FutuEntrustMonitor.SetAccount(futureAccount);
        }

        /// <summary>
        /// Only the two entrust monitors get a close call here; the hold monitors receive none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnClosed()
        {
            this.SecuEntrustMonitor.OnClosed();
            this.FutuEntrustMonitor.OnClosed();
        }
    }

    /// <summary>
    /// Bindable holder for a code, a value, its K-line list and a numeric array, with no logic of
    /// its own.
    /// </summary>
    public class ATGetKlineValue : ViewModelBase
    {
        public string StockCode
        {
            get => 
                base.GetValue<string>(() => this.StockCode);
            set => 
                base.SetValue<string>(() => this.StockCode, value);
        }

        public double StockValue
        {
            get => 
                base.GetValue<double>(() => this.StockValue);
            set => 
                base.SetValue<double>(() => this.StockValue, value);
        }

        public IList<KLineInfo> KLines
        {
            get => 
                base.GetValue<IList<KLineInfo>>(() => this.KLines);
            set => 
                base.SetValue<IList<KLineInfo>>(() => this.KLines, value);
        }

        public double[] KLinesCount
        {
            get => 
                base.GetValue<double[]>(() => this.KLinesCount);
            set => 
                base.SetValue<double[]>(() => this.KLinesCount, value);
        }
    }
}
