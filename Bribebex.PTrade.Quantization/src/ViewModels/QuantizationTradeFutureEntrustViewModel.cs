/*
 * Shows today's future or option entrusts for the trade account picked through a
 * QuantizationTradeSelectedMessage, and lets the user cancel them one at a time or in bulk.
 * OnOpened creates a disabled one-shot timer and subscribes to the selection event. Picking a new
 * account whose business type is "sgyl-future" or "sgyl-option" stores tradeId and businessType
 * and fires the timer at once. Each tick pages through the API for that kind, replaces the bound
 * collection and re-arms the timer for 60 seconds. Cancels and queries share the
 * TryEnterBusy/IsIdle gate, and cancels that get a response schedule an immediate refresh.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// MEF exports this view model under a named IPlugin contract, and NonShared gives each import
    /// its own instance.
    /// </summary>
    [Export("QuantizationTradeFutureEntrustViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuantizationTradeFutureEntrustViewModel : Plugin
    {
        /// <summary>
        /// Account whose entrusts are queried and cancelled. It is null until the first selection
        /// message arrives, and while it is null every timer tick does nothing.
        /// </summary>
        private string tradeId;

        /// <summary>
        /// Chooses the branch in every method: "sgyl-future" works on the future list and
        /// "sgyl-option" on the option list. Any other value is stored, but timer ticks then return
        /// early.
        /// </summary>
        private string businessType;

        /// <summary>
        /// One-shot timer whose callback runs on a thread-pool thread. StartRefresh re-arms it each
        /// time, so it never fires on a fixed period.
        /// </summary>
        private System.Threading.Timer refreshTimer;

        /// <summary>
        /// Raised on every account switch and cleared at the start of each tick. A query loop that
        /// sees it raised again stops, so pages from the old account are never published.
        /// </summary>
        private bool isAccountChanged;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationTradeFutureEntrustViewModel()
        {
            // Registers the instance with the recycling manager before any state is set up.
            ObjectLifeRecyclingManager.Instance.Register(this);
            // Both lists start empty, so bindings have a non-null collection before the first
            // query.
            QuantizationTradeFutureEntrusts = new ObservableCollection<QuantizationTradeFutureEntrustData>();
            QuantizationTradeOptionEntrusts = new ObservableCollection<QuantizationTradeOptionEntrustData>();
            // Starts raised, and the first tick clears it before it queries.
            isAccountChanged = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            // Created only once, so reopening keeps the same timer. Due time and period of -1
            // leave it disabled until StartRefresh arms it.
            if (refreshTimer == null)
            {
                refreshTimer = new System.Threading.Timer(OnRefreshTimer, null, -1, -1);
            }
            // The selection event is the only thing that first sets tradeId and starts the refresh
            // cycle.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeSelectedMessage>>().Subscribe(OnQuantizationTradeSelected);
        }

        /// <summary>
        /// Replaced as a whole by QueryFutureEntrusts rather than changed item by item, so bindings
        /// see one property change per refresh.
        /// </summary>
        public ObservableCollection<QuantizationTradeFutureEntrustData> QuantizationTradeFutureEntrusts
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue(() => QuantizationTradeFutureEntrusts);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => QuantizationTradeFutureEntrusts, value);
            }
        }

        public ObservableCollection<QuantizationTradeOptionEntrustData> QuantizationTradeOptionEntrusts
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue(() => QuantizationTradeOptionEntrusts);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => QuantizationTradeOptionEntrusts, value);
            }
        }

        /// <summary>
        /// Set from the business type when an account is selected: true for "sgyl-future", false
        /// for "sgyl-option".
        /// </summary>
        public bool IsFuture
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue(() => IsFuture);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => IsFuture, value);
            }
        }

        /// <summary>
        /// Cleared at the start of every query, because rebuilt rows all start unchecked, and also
        /// when any single row is unchecked.
        /// </summary>
        public bool IsSelectedAll
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue(() => IsSelectedAll);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => IsSelectedAll, value);
            }
        }

        /// <summary>
        /// Each get builds a new DelegateCommand bound to the clicked future row. The other command
        /// getters below work the same way.
        /// </summary>
        public ICommand SingleWithDrawCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand<QuantizationTradeFutureEntrustData>(SingleWithDraw);
            }
        }

        public ICommand SingleOptionWithDrawCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand<QuantizationTradeOptionEntrustData>(SingleOptionWithDraw);
            }
        }

        public ICommand WithDrawCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(WithDraw);
            }
        }

        public ICommand RefreshCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(Refresh);
            }
        }

        public ICommand IsCheckedCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand<bool>(OnIsChecked);
            }
        }

        public ICommand IsAllCheckedCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand<bool>(OnIsAllChecked);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SingleWithDraw(QuantizationTradeFutureEntrustData entrust)
        {
            // Null rows, rows whose status rules out cancelling, or a busy view model end the call
            // before any prompt. Only paths that got past TryEnterBusy reach IsIdle = true.
            if ((entrust == null) || (!entrust.IsCanWithDraw) || !TryEnterBusy())
            {
                return;
            }
            // The prompt shows the entrust number as formatted by GetEntrustNoView. If the user
            // declines, control falls through to IsIdle = true and nothing is sent.
            if (MessageBoxResult.Yes == MessageBox.Confirm("确定要撤销委托" + GetEntrustNoView(entrust.EntrustNo), "提示"))
            {
                // Cancels by the entrust number as a string under the current account and business
                // type.
                QuantizationApiResult quantizationApiResult = QuantizationStatic.GetApi().CancelTradeEntrust(tradeId, entrust.EntrustNo.ToString(), businessType, null);
                // A null result shows no message and skips the refresh, though the busy state is
                // still released.
                if (quantizationApiResult != null)
                {
                    if (quantizationApiResult.ErrorNo == 0)
                    {
                        MessageBox.Success(quantizationApiResult.ErrorInfo, "撤单");
                    }
                    else
                    {
                        MessageBox.Error(quantizationApiResult.ErrorInfo, "错误");
                    }
                    // Re-arms the timer to fire at once so the list shows the new status. The tick
                    // retries every 100 ms until this method releases busy below.
                    StartRefresh(0);
                }
            }
            IsIdle = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SingleOptionWithDraw(QuantizationTradeOptionEntrustData entrust)
        {
            // The same flow as SingleWithDraw, using the option row's own flags and entrust
            // number.
            if ((entrust == null) || (!entrust.OptionIsCanWithDraw) || !TryEnterBusy())
            {
                return;
            }
            if (MessageBoxResult.Yes == MessageBox.Confirm("确定要撤销委托" + GetEntrustNoView(entrust.OptionEntrustNo), "提示"))
            {
                QuantizationApiResult quantizationApiResult = QuantizationStatic.GetApi().CancelTradeEntrust(tradeId, entrust.OptionEntrustNo.ToString(), businessType, null);
                if (quantizationApiResult != null)
                {
                    if (quantizationApiResult.ErrorNo == 0)
                    {
                        MessageBox.Success(quantizationApiResult.ErrorInfo, "撤单");
                    }
                    else
                    {
                        MessageBox.Error(quantizationApiResult.ErrorInfo, "错误");
                    }
                    StartRefresh(0);
                }
            }
            IsIdle = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WithDraw()
        {
            if (!TryEnterBusy())
            {
                return;
            }
            // Only the list matching the current business type is scanned. With any other type the
            // method just releases busy.
            if (businessType == "sgyl-future")
            {
                bool confirmed = false;
                // The first pass only checks whether any row is both checked and cancellable, and
                // asks for one confirmation for the whole batch.
                foreach (QuantizationTradeFutureEntrustData quantizationTradeFutureEntrustData in QuantizationTradeFutureEntrusts)
                {
                    if (quantizationTradeFutureEntrustData.IsChecked && quantizationTradeFutureEntrustData.IsCanWithDraw)
                    {
                        if (MessageBoxResult.Yes != MessageBox.Confirm("确定要执行批量撤销吗?", "提示"))
                        {
                            // Declining the batch releases busy and sends no cancels.
                            IsIdle = true;
                            return;
                        }
                        confirmed = true;
                        break;
                    }
                }
                if (confirmed)
                {
                    int cancelCount = 0;
                    int cancelledCount = 0;
                    // The second pass sends one cancel per checked, cancellable row in list order,
                    // one request at a time.
                    foreach (QuantizationTradeFutureEntrustData quantizationTradeFutureEntrustData2 in QuantizationTradeFutureEntrusts)
                    {
                        if (quantizationTradeFutureEntrustData2.IsChecked && quantizationTradeFutureEntrustData2.IsCanWithDraw)
                        {
                            cancelCount++;
                            // A null result makes the ?. expression null, which is not 0, so it
                            // counts as a failure. For example, three selected rows with two
                            // accepted report 3 and 2.
                            if (QuantizationStatic.GetApi().CancelTradeEntrust(tradeId, quantizationTradeFutureEntrustData2.EntrustNo.ToString(), businessType, null)?.ErrorNo == 0)
                            {
                                cancelledCount++;
                            }
                        }
                    }
                    MessageBox.Info(string.Concat(new object[]
                    {
                                "撤销委托笔数：",
                                cancelCount,
                                "，成功撤销笔数：",
                                cancelledCount
                    }), "委托撤销");
                    // The refresh is scheduled even when some cancels failed, so the list shows
                    // each row's current status.
                    StartRefresh(0);
                }
                else
                {
                    // Shown when no row is both checked and cancellable.
                    MessageBox.Info("没有可撤委托。", "委托撤销");
                }
            }
            else if (businessType == "sgyl-option")
            {
                bool confirmed = false;
                // Same two-pass batch as the future branch, using OptionIsChecked and
                // OptionIsCanWithDraw.
                foreach (QuantizationTradeOptionEntrustData quantizationTradeOptionEntrustData in QuantizationTradeOptionEntrusts)
                {
                    if (quantizationTradeOptionEntrustData.OptionIsChecked && quantizationTradeOptionEntrustData.OptionIsCanWithDraw)
                    {
                        if (MessageBoxResult.Yes != MessageBox.Confirm("确定要执行批量撤销吗?", "提示"))
                        {
                            IsIdle = true;
                            return;
                        }
                        confirmed = true;
                        break;
                    }
                }
                if (confirmed)
                {
                    int cancelCount = 0;
                    int cancelledCount = 0;
                    foreach (QuantizationTradeOptionEntrustData quantizationTradeOptionEntrustData2 in QuantizationTradeOptionEntrusts)
                    {
                        if (quantizationTradeOptionEntrustData2.OptionIsChecked && quantizationTradeOptionEntrustData2.OptionIsCanWithDraw)
                        {
                            cancelCount++;
                            if (QuantizationStatic.GetApi().CancelTradeEntrust(tradeId, quantizationTradeOptionEntrustData2.OptionEntrustNo.ToString(), businessType, null)?.ErrorNo == 0)
                            {
                                cancelledCount++;
                            }
                        }
                    }
                    MessageBox.Info(string.Concat(new object[]
                    {
                                "撤销委托笔数：",
                                cancelCount,
                                "，成功撤销笔数：",
                                cancelledCount
                    }), "委托撤销");
                    StartRefresh(0);
                }
                else
                {
                    MessageBox.Info("没有可撤委托。", "委托撤销");
                }
            }
            // Reached by every path through the method except a declined confirmation, which
            // released busy on its own.
            IsIdle = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Refresh()
        {
            // With no account selected, nothing is scheduled. Otherwise the timer fires at once.
            if ((tradeId == null) || (tradeId == ""))
            {
                return;
            }
            StartRefresh(0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnIsChecked(bool isChecked)
        {
            // Unchecking any row clears select-all, but checking a row never sets it, even when
            // every row ends up checked.
            if (!isChecked && (IsSelectedAll != isChecked))
            {
                IsSelectedAll = isChecked;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnIsAllChecked(bool isChecked)
        {
            // Sets every row in the active list to the select-all state. Any exception while
            // looping is swallowed, so some rows may have changed and others not.
            try
            {
                if (businessType == "sgyl-future")
                {
                    foreach (QuantizationTradeFutureEntrustData quantizationTradeFutureEntrustData in QuantizationTradeFutureEntrusts)
                    {
                        quantizationTradeFutureEntrustData.IsChecked = isChecked;
                    }
                }
                else if (businessType == "sgyl-option")
                {
                    foreach (QuantizationTradeOptionEntrustData quantizationTradeOptionEntrustData in QuantizationTradeOptionEntrusts)
                    {
                        quantizationTradeOptionEntrustData.OptionIsChecked = isChecked;
                    }
                }
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartRefresh(int dueTime = 60000)
        {
            var obj = refreshTimer;

            obj?.Change(dueTime, -1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRefreshTimer(object state)
        {
            // Returns without re-arming, so an unselected account or an unknown business type
            // stops the cycle until a new selection calls StartRefresh.
            if ((tradeId == null) || ((businessType != "sgyl-future") && (businessType != "sgyl-option")))
            {
                return;
            }
            // If a cancel or query still holds busy, the tick retries in 100 ms instead of being
            // dropped.
            if (!TryEnterBusy())
            {
                StartRefresh(100);
                return;
            }
            // Clearing the flag here lets a query tell a switch that came during its paging apart
            // from the one that started this tick.
            if (isAccountChanged)
            {
                isAccountChanged = false;
            }
            // Each query method re-arms the timer and releases busy itself.
            if (businessType == "sgyl-future")
            {
                QueryFutureEntrusts();
            }
            else if (businessType == "sgyl-option")
            {
                QueryOptionEntrusts();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueryFutureEntrusts()
        {
            try
            {
                // Pages are 1-based. All pages are collected into a new collection, and the bound
                // list is replaced only after the loop.
                int page = 1;
                IsSelectedAll = false;
                ObservableCollection<QuantizationTradeFutureEntrustData> observableCollection = new ObservableCollection<QuantizationTradeFutureEntrustData>();
                while (true)
                {
                    // The account changed mid-query, so the partial result is dropped. The
                    // selection handler has already armed an immediate tick for the new account.
                    if (isAccountChanged)
                    {
                        IsIdle = true;
                        return;
                    }
                    // Always asks for today's entrusts, using the local date formatted as
                    // yyyyMMdd.
                    QuantizationApiResult<QuantizationTradeFutureEntrustInfos> quantizationApiResult = QuantizationStatic.GetApi().QueryTradeFutureEntrust(tradeId, page, DateTime.Now.ToString("yyyyMMdd"));
                    // An API error or a missing page ends paging, and rows gathered so far are
                    // still published. A null result raises an exception, and the catch keeps the
                    // old list.
                    if (quantizationApiResult.ErrorNo != 0 || quantizationApiResult.Result.transaction == null)
                    {
                        break;
                    }
                    foreach (QuantizationTradeFutureEntrustInfo current in quantizationApiResult.Result.transaction)
                    {
                        QuantizationTradeFutureEntrustData item = new QuantizationTradeFutureEntrustData
                        {
                            IsChecked = false,
                            IsCanWithDraw = CanWithDraw(current.entrust_status),
                            BusinessAmount = current.business_amount,
                            BusinessBalance = current.business_balance,
                            EntrustAmount = current.entrust_amount,
                            EntrustBS = current.entrust_bs,
                            EntrustNo = current.entrust_no,
                            EntrustPrice = current.entrust_price,
                            EntrustTime = current.entrust_time,
                            ErrorMessage = current.error_message,
                            Exchange = current.exchange,
                            FutureCode = current.future_code,
                            FuturesDirection = current.futures_direction,
                            HedgeType = current.hedge_type,
                            EntrustStatus = current.entrust_status,
                            WithDrawAmount = current.withdraw_amount
                        };
                        observableCollection.Add(item);
                    }
                    // Stops on an empty page or once the last page is reached. With totalpage 3,
                    // pages 1, 2 and 3 are fetched. With totalpage 0 or a missing value, only page
                    // 1 is fetched.
                    if (quantizationApiResult.Result.transaction.Count <= 0 || page >= quantizationApiResult.Result.totalpage)
                    {
                        break;
                    }
                    page++;
                }
                // Publishing and re-arming happen only after every page has been read, and the
                // next automatic refresh comes 60 seconds later.
                QuantizationTradeFutureEntrusts = observableCollection;
                StartRefresh();
                IsIdle = true;
            }
            catch
            {
                // On any exception the old list stays, but the cycle still continues and busy is
                // released.
                StartRefresh();
                IsIdle = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueryOptionEntrusts()
        {
            try
            {
                // Mirrors QueryFutureEntrusts for option entrusts, including the account-change
                // check, the paging limits and the behaviour on error.
                int page = 1;
                IsSelectedAll = false;
                ObservableCollection<QuantizationTradeOptionEntrustData> observableCollection = new ObservableCollection<QuantizationTradeOptionEntrustData>();
                while (true)
                {
                    if (isAccountChanged)
                    {
                        IsIdle = true;
                        return;
                    }
                    QuantizationApiResult<QuantizationTradeOptionEntrustInfos> quantizationApiResult = QuantizationStatic.GetApi().QueryTradeOptionEntrust(tradeId, page, DateTime.Now.ToString("yyyyMMdd"));
                    if (quantizationApiResult.ErrorNo != 0 || quantizationApiResult.Result.transaction == null)
                    {
                        break;
                    }
                    foreach (QuantizationTradeOptionEntrustInfo current in quantizationApiResult.Result.transaction)
                    {
                        QuantizationTradeOptionEntrustData item = new QuantizationTradeOptionEntrustData
                        {
                            OptionIsChecked = false,
                            OptionIsCanWithDraw = CanWithDraw(current.entrust_status),
                            CoveredFlag = current.covered_flag,
                            EntrustProp = current.entrust_prop,
                            OptionBusinessAmount = current.business_amount,
                            OptionBusinessBalance = current.business_balance,
                            OptionCode = current.option_code,
                            OptionDirection = current.option_direction,
                            OptionEntrustAmount = current.entrust_amount,
                            OptionEntrustBS = current.entrust_bs,
                            OptionEntrustNo = current.entrust_no,
                            OptionEntrustPrice = current.entrust_price,
                            OptionEntrustStatus = current.entrust_status,
                            OptionEntrustTime = current.entrust_time,
                            OptionExchange = current.exchange,
                            OptionName = current.option_name,
                            OptionWithDrawAmount = current.withdraw_amount,
                            StockCode = current.stock_code
                        };
                        observableCollection.Add(item);
                    }
                    if (quantizationApiResult.Result.transaction.Count <= 0 || page >= quantizationApiResult.Result.totalpage)
                    {
                        break;
                    }
                    page++;
                }
                // Replaces the bound option list in one assignment.
                QuantizationTradeOptionEntrusts = observableCollection;
                StartRefresh();
                IsIdle = true;
            }
            catch
            {
                StartRefresh();
                IsIdle = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CanWithDraw(string entrustStatus)
        {
            // Four status values block cancelling. Every other status, including null or a value
            // not listed here, is treated as cancellable.
            if (entrustStatus == "part_businessed" || entrustStatus == "part_withdrawed" || entrustStatus == "partsuccess_noneedcancel" || entrustStatus == "wait_active")
            {
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnQuantizationTradeSelected(QuantizationTradeSelectedMessage message)
        {
            // A message for the account already shown is ignored, even if its business type
            // differs.
            if (message.TradeId != tradeId)
            {
                tradeId = message.TradeId;
                // Both fields are stored for any business type. With an unsupported type no
                // refresh is armed, and later ticks stop at the guard in OnRefreshTimer.
                businessType = message.BusinessType;
                if (businessType == "sgyl-future" || businessType == "sgyl-option")
                {
                    IsFuture = (businessType == "sgyl-future");
                    // Raising the flag aborts any query still paging for the previous account, and
                    // StartRefresh(0) queries the new one at once.
                    isAccountChanged = true;
                    StartRefresh(0);
                }
            }
        }
    }
}
