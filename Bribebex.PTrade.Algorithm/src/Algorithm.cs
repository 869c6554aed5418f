/*
 * Base for one order-execution run over a planned amount of a single stock. Start launches a loop
 * that runs once a second inside the Parameter begin/end window. Each pass lets the subclass place
 * orders through OrderCore and re-sends cancel requests for open orders whose withdraw deadline
 * has passed. Order reports arrive through UpdateEntrustInfo into a queue; one consumer task
 * started by Init drains it and keeps OrderAmount, BusinessAmount, RemainAmount and Progress in
 * step. Init must run before Start so the consumer and the quote subscription that fills Snapshot
 * exist.
 */
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using UcfCtxt = TORREBEX.WPF.Core.UcfContext;

namespace Bribebex.PTrade.Algorithm
{

    public abstract class Algorithm : BindableBase, IAlgorithm
    {
        /// <summary>
        /// Filled by UpdateEntrustInfo from any thread and drained only by the consumer task, so
        /// UpdateEntrust calls never overlap.
        /// </summary>
        private readonly BlockingCollection<EntrustInfo> entrusts;

        /// <summary>
        /// Replaced on each Start; Stop and Cancel cancel whichever source is current.
        /// </summary>
        private CancellationTokenSource tokenSource;

        /// <summary>
        /// Set to 1 by Interlocked.Exchange in Init, so repeated Init calls start the consumer task
        /// just once.
        /// </summary>
        private int consumerStarted;

        protected NodeType NodeType { get; set; }

        /// <summary>
        /// Known entrusts keyed by EntrustNo; UpdateEntrust and WithdrawCore lock it because they
        /// run on different threads.
        /// </summary>
        protected Dictionary<string, EntrustInfo> AlgorithmEntrusts { get; private set; }

        public ObservableCollection<EntrustInfo> EntrustInfos { get => GetValue(() => EntrustInfos); set => SetValue(() => EntrustInfos, value); }

        /// <summary>
        /// 当前快照
        /// </summary>
        protected QuoteSnapshot Snapshot { get; set; }

        protected int NextOrderTime { get; set; }

        public Guid AlgorithmId { get; set; }

        public AlgorithmType AlgorithmType { get; set; }

        public AlgorithmStatus AlgorithmStatus { get; protected set; }

        public string StockCode { get; set; }

        public string ExchangeType { get; set; }

        public string MarketCode { get; set; }

        public string StockType { get; set; }

        public char EntrustBS { get; set; }

        public int PlanAmount { get => GetValue(() => PlanAmount); set => SetValue(() => PlanAmount, value); }

        public int OrderAmount { get => GetValue(() => OrderAmount); set => SetValue(() => OrderAmount, value); }

        public int BusinessAmount { get => GetValue(() => BusinessAmount); set => SetValue(() => BusinessAmount, value); }

        public int RemainAmount { get => GetValue(() => RemainAmount); set => SetValue(() => RemainAmount, value); }

        /// <summary>
        /// Filled share of the plan, e.g. 300 filled of a PlanAmount of 1000 gives 0.3.
        /// </summary>
        public double Progress { get => GetValue(() => Progress); private set => SetValue(() => Progress, value); }

        public IAlgorithmParameter Parameter { get; set; }

        public event AlgorithmOrderCreatedEventHandler AlgorithmOrderCreated;

        public event AlgorithmProgressChangedEventHandler AlgorithmProgressChanged;

        protected Algorithm()
        {
            // Each instance gets its own id, which the order and progress events carry.
            AlgorithmId = Guid.NewGuid();
            entrusts = new BlockingCollection<EntrustInfo>();
            AlgorithmEntrusts = new Dictionary<string, EntrustInfo>();
            EntrustInfos = new ObservableCollection<EntrustInfo>();
        }

        /// <summary>
        /// 生成算法交易订单
        /// </summary>
        /// <param name="time">当前时间</param>
        protected abstract void OrderCore(int time);

        protected abstract int GetEntrustAmount();

        private void OnSnapshotChanged(object o, QuoteSnapshot s)
        {
            // The quote adapter event is shared, so snapshots for other codes or markets are
            // ignored.
            if (s.ProdCode == StockCode && s.MarketCode.Contains(MarketCode))
            {
                Snapshot = s;
            }
        }

        private void UpdateEntrust(EntrustInfo o)
        {
            // A rejected order moves its whole amount back from ordered to remaining, e.g. a
            // failed 500 lowers OrderAmount by 500 and raises RemainAmount by 500.
            if (o.ErrorNo != 0)
            {
                OrderAmount -= o.EntrustAmount;
                RemainAmount += o.EntrustAmount;
                return;
            }

            // First report for an EntrustNo counts its fills and withdrawals in full and registers
            // it with a cancel deadline WithdrawTime trading seconds from now.
            if (AlgorithmEntrusts.TryGetValue(o.EntrustNo, out EntrustInfo entrust) == false)
            {
                OrderAmount -= o.BusinessAmount + o.WithdrawAmount;
                BusinessAmount += o.BusinessAmount;
                RemainAmount += o.WithdrawAmount;
                Progress = (double)BusinessAmount / PlanAmount;
                var time = int.Parse(DateTime.Now.ToString(@"HHmmss"));
                o.WithdrawTime = time.AddSeconds(Parameter.WithdrawTime);
                lock (AlgorithmEntrusts) AlgorithmEntrusts.Add(o.EntrustNo, o);
                EntrustInfos.Add(o);
                NotifyProgressChanged();

                return;
            }

            // A stored entrust already in one of these final states takes no further changes.
            if (entrust.EntrustStatus == '5' || entrust.EntrustStatus == '6' || entrust.EntrustStatus == '8' || entrust.EntrustStatus == '9')
            {
                //委托已封单或委托已撤单或委托错单或委托作废都不会产生成交和撤单，直接返回
                return;
            }

            // A report with fewer fills than the stored one is older and is dropped, so the
            // counters never go backwards.
            if (entrust.BusinessAmount > o.BusinessAmount)
            {
                return;
            }

            // Only the increase since the stored state counts. Stored 200 filled and 0 withdrawn,
            // with a new report of 500 and 100, gives +300 business, +100 remain and −400 ordered.
            var businessAmount = o.BusinessAmount - entrust.BusinessAmount;
            var retAmount = o.WithdrawAmount - entrust.WithdrawAmount;
            OrderAmount -= businessAmount + retAmount;
            BusinessAmount += businessAmount;
            RemainAmount += retAmount;
            Progress = (double)BusinessAmount / PlanAmount;
            AlgorithmEntrusts[o.EntrustNo].UpdateBy(o);
            NotifyProgressChanged();
        }

        protected virtual void Work()
        {
            // For buys ('1') a remainder below this minimum lot cannot be ordered and ends the
            // run, e.g. 50 left with a minimum of 100.
            var min = TradeHelper.GetAmountMin(StockType, ExchangeType, NodeType);
            var source = tokenSource;
            while (source.IsCancellationRequested == false)
            {
                var remain = PlanAmount - BusinessAmount;
                if (remain == 0 || (remain < min && EntrustBS == '1'))
                {
                    //扫描所有成交发现没有剩余数量需要交易了
                    AlgorithmStatus = AlgorithmStatus.Finished;
                    break;
                }

                // Times are HHmmss integers (10:05:30 → 100530), so the window checks are plain
                // numeric comparisons.
                var time = int.Parse(DateTime.Now.ToString(@"HHmmss"));
                if (time > Parameter.EndTime)
                {
                    //扫描执行时间已过交易时间直接停止
                    AlgorithmStatus = AlgorithmStatus.Finished;
                    break;
                }

                // Before BeginTime the loop only sleeps and keeps checking.
                if (time >= Parameter.BeginTime)
                {
                    OrderCore(time);
                    WithdrawCore(time);
                }
                Thread.Sleep(1000);
            }
            // Reports the final status whether the loop finished or was cancelled.
            NotifyProgressChanged();
        }

        protected virtual void WithdrawCore(int time)
        {
            //撤销中存在的订单
            List<EntrustInfo> list;
            // Values are copied under the lock so the consumer can add entrusts while this loop
            // runs.
            lock (AlgorithmEntrusts) list = AlgorithmEntrusts.Values.ToList();
            foreach (var e in list)
            {
                // Only these statuses are treated as still open and due for a cancel request.
                if (e.EntrustStatus == '0' || e.EntrustStatus == '2' || e.EntrustStatus == '7')
                {
                    if (time >= e.WithdrawTime)
                    {
                        // The deadline moves forward first, so the same entrust is not asked to
                        // cancel again until another interval passes.
                        e.WithdrawTime = time.AddSeconds(Parameter.WithdrawTime);
                        var o = new AlgorithmOrder();
                        o.ExchangeType = e.ExchangeType;
                        o.EntrustNo = e.EntrustNo;
                        // Carries only the entrust number and exchange, with EntrustType '2', as
                        // the withdraw request for that entrust.
                        o.EntrustType = '2';
                        Order(o);
                    }
                }
            }
        }
        /// <summary>
        /// Needs a received Snapshot: price is taken at book level Parameter.Handicap on the trade
        /// side using the instrument's price step, then passed through CorrectPrice.
        /// </summary>
        protected virtual double GetEntrustPrice()
        {
            var bs = EntrustBS == '1' ? Bribebex.PTrade.Core.EntrustBS.Buy : Bribebex.PTrade.Core.EntrustBS.Sell;
            var priceStep = TradeHelper.GetPriceStep(StockType, ExchangeType, NodeType);
            var price = QuoteHelper.GetHandicapPrice(Snapshot, Parameter.Handicap, bs, OffsetType.None, priceStep, 0.01);
            QuoteHelper.CorrectPrice(Snapshot, ref price);
            return price;
        }

        protected void Order(AlgorithmOrder order)
        {
            // Handlers run asynchronously without waiting; the event is invoked without a null
            // check, so a handler must be attached first.
            AlgorithmOrderCreated.BeginInvoke(new AlgorithmOrderCreatedEventArgs(AlgorithmId, order), null, null);
        }

        protected void NotifyProgressChanged()
        {
            // All counters are copied into one object so receivers see values from the same
            // moment.
            var p = new AlgorithmProgress();
            p.AlgorithmStatus = AlgorithmStatus;
            p.PlanAmount = PlanAmount;
            p.OrderAmount = OrderAmount;
            p.BusinessAmount = BusinessAmount;
            p.RemainAmount = RemainAmount;
            p.Progress = Progress;
            AlgorithmProgressChanged.BeginInvoke(new AlgorithmProgressChangedEventArgs(AlgorithmId, p), null, null);
        }

        public virtual void Init()
        {
            // Removing before adding keeps repeated Init calls from attaching the handler twice.
            QuaberixContext.QuoteAdapter.OnPublished -= OnSnapshotChanged;
            QuaberixContext.QuoteAdapter.OnPublished += OnSnapshotChanged;
            //订阅快照
            QuoteHelper.SubscribeSnapshot(StockCode, MarketCode, this, SubscribeType.Sub);

            if (Interlocked.Exchange(ref consumerStarted, 1) == 0)
            Task.Run(() =>
            {
                // Blocks while the queue is empty and ends only when the collection is marked
                // complete.
                foreach (var entrust in entrusts.GetConsumingEnumerable())
                {
                    try
                    {
                        UpdateEntrust(entrust);
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged per item so one bad report does not stop the consumer.
                        UcfCtxt.LogException(ex);
                    }
                }
            });
        }

        public void Start()
        {
            // Only Ready or Paused can start; a resumed run keeps its counters.
            if (AlgorithmStatus == AlgorithmStatus.Ready || AlgorithmStatus == AlgorithmStatus.Paused)
            {
                AlgorithmStatus = AlgorithmStatus.Running;
                tokenSource = new CancellationTokenSource();
                // Faults thrown by Work are logged in the continuation, not rethrown.
                Task.Factory.StartNew(Work, tokenSource.Token).ContinueWith(task =>
                {
                    if (task.IsFaulted)
                    {
                        UcfCtxt.LogError($"执行算法({AlgorithmId})错误", Macros.PTRADE_APPNAME);
                        UcfCtxt.LogError(task.Exception.ToFullString(), Macros.PTRADE_APPNAME);
                    }
                });
            }
        }

        public void Stop()
        {
            if (AlgorithmStatus == AlgorithmStatus.Running)
            {
                //停止运行的任务
                AlgorithmStatus = AlgorithmStatus.Paused;
                // Work sees the cancellation at its next loop check, after up to one second of
                // sleep.
                tokenSource.Cancel();
            }
        }

        public void Cancel()
        {
            // Applies only when not running; tokenSource is null if Start never ran.
            if (AlgorithmStatus != AlgorithmStatus.Running)
            {
                AlgorithmStatus = AlgorithmStatus.Cancelled;
                tokenSource?.Cancel();
            }
        }

        /// <summary>
        /// 刷新算法交易数量和委托状况
        /// </summary>
        /// <param name="entrusts">算法交易的委托</param>
        public void Refresh(IEnumerable<EntrustInfo> entrusts)
        {
            // Rebuilds all counters from the full list. With PlanAmount 1000 and one entrust of
            // 400 ordered, 100 filled and 50 withdrawn, the result is OrderAmount 250,
            // BusinessAmount 100 and RemainAmount 650.
            OrderAmount = 0;
            BusinessAmount = 0;
            RemainAmount = PlanAmount;
            AlgorithmEntrusts.Clear();
            EntrustInfos.Clear();
            foreach (var entrust in entrusts)
            {
                OrderAmount += entrust.EntrustAmount - entrust.BusinessAmount - entrust.WithdrawAmount;
                BusinessAmount += entrust.BusinessAmount;
                RemainAmount -= entrust.EntrustAmount - entrust.WithdrawAmount;
                Progress = (double)BusinessAmount / PlanAmount;
                var time = int.Parse(DateTime.Now.ToString(@"HHmmss"));
                entrust.WithdrawTime = time.AddSeconds(Parameter.WithdrawTime);
                // Throws if the list holds the same EntrustNo twice.
                AlgorithmEntrusts.Add(entrust.EntrustNo, entrust);
                EntrustInfos.Add(entrust);
            }
            NotifyProgressChanged();
        }

        public void UpdateEntrustInfo(EntrustInfo entrust)
        {
            // Producer side: only queues the report, and the consumer task from Init applies it.
            entrusts.Add(entrust);
        }
    }

}
