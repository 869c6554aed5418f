/*
 * Turns JSON text messages into typed message objects and hands them out in batches. SendMessage
 * either queues a ready object or reads an envelope and converts it by type. For results it also
 * builds per-day strategy details. Items collect in a concurrent queue, and a one-shot timer
 * drains it about once a second. Each non-empty batch is raised through MessageEvent on a
 * thread-pool thread, and Result keeps the latest result message for callers.
 */
using QUABERIX.Engine.BackTesting;
using QUABERIX.Engine.BackTesting.Rqalpha;
using Newtonsoft.Json;
using MessageModels;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Runtime.CompilerServices;
using ValueConversions;

namespace QUABERIX.Engine.BackTesting.Rqalpha
{
    public class MessageWrapper
    {
        private RqalphaContext _context;
        /// <summary>
        /// Producers calling SendMessage on any thread share this queue with the timer callback
        /// that drains it, hence the concurrent type.
        /// </summary>
        private ConcurrentQueue<IMessage> _messageQueue;
        private Timer _flushTimer;
        public event EventHandler<List<IMessage>> MessageEvent;
        public ResultMessage Result { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MessageWrapper(RqalphaContext context)
        {
            _context = context;

            _messageQueue = new ConcurrentQueue<IMessage>();
            // Due in 1000 ms with a period of -1, so it fires once. OnFlushTimer re-arms it after
            // each flush, which keeps callbacks from overlapping even when a handler is slow.
            _flushTimer = new Timer(OnFlushTimer, null, 1000, -1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendMessage(IMessage message)
        {
            _messageQueue.Enqueue(message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendMessage(string message)
        {
            var msgObject = ParseMessage(message);
            switch (msgObject.Type)
            {
                case MessageType.Progress:
                    decimal progress = 0;
                    // Progress text that does not parse as a decimal is dropped and produces no
                    // message.
                    if (decimal.TryParse(msgObject.Message, out progress))
                    {
                        _messageQueue.Enqueue(new ProgressMessage(msgObject.Time, progress));
                    }

                    break;
                case MessageType.Log:
                    // Only carriage returns and line feeds at either end are removed; inner line
                    // breaks stay.
                    _messageQueue.Enqueue(new LogMessage(msgObject.Time, msgObject.Message.Trim(new char[] {'\r', '\n'})));
                    break;
                case MessageType.Result:
                    Result = new ResultMessage(msgObject.Time);
                    // Leading and trailing single quotes are stripped so that only the JSON
                    // between them is deserialized.
                    var res = JsonConvert.DeserializeObject<RqResultInfo>(msgObject.Message.Trim(new char[] {'\''}));
                    // BuildDetails is lazy. Copying it into a list runs it once here, so Details
                    // is complete before the result is queued.
                    Result.Details = new List<StrategyDetailInfo>(BuildDetails(res));
                    Result.CostTime = res.cost_time;
                    // The result is queued before its profiler data, so handlers see them in that
                    // order, in the same batch or in consecutive ones.
                    _messageQueue.Enqueue(Result);
                    _messageQueue.Enqueue(new ProfilerMessage(msgObject.Time, res.Profile));
                    break;
                case MessageType.Profiler:
                    _messageQueue.Enqueue(new ProfilerMessage(msgObject.Time, msgObject.Message));
                    break;
                default:
                    // Keeps the whole raw input string, not just the envelope's message text.
                    _messageQueue.Enqueue(new UnknownMessage(msgObject.Time, message));
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerable<StrategyDetailInfo> BuildDetails(RqResultInfo result)
        {
            // There is one detail per trade date. AlgorithmProfit, BenchmarkProfit, ActualProfit
            // and DailyProfitLoss are read at the same index, so each needs at least
            // TradeTime.Length entries.
            for (int i = 0; i < result.TradeTime.Length; i++)
            {
                // The three return values are divided by 100 before conversion, so 12.5 becomes
                // 0.125. Pnl is converted without scaling.
                var info = new StrategyDetailInfo
                {
                    DateTime = result.TradeTime[i].ParseTradeDate(),
                    AlgorithmPeriodReturn = Convert.ToDouble(result.AlgorithmProfit[i] / 100),
                    BenchmarkPeriodReturn = Convert.ToDouble(result.BenchmarkProfit[i] / 100),
                    Returns = Convert.ToDouble(result.ActualProfit[i] / 100),
                    Pnl = Convert.ToDouble(result.DailyProfitLoss[i])
                };
                // Orders and holdings belong to a day when their Index equals i, and a day with
                // none gets an empty array. Each filter rescans its whole list once per day.
                info.Transactions = result.Order.Where(o => o.Index == i).Select(o => new TransactionInfo()
                {
                    OrderId = o.OrderId,
                    StockCode = o.Symbol,
                    CreateTime = o.Time,
                    BusinessAmount = o.Amount.DecimalToLong(),
                    BusinessPrice = o.Price.DecimalToDouble(),
                    BusinessDirection = o.Direction,
                    Commission = o.Cost.DecimalToDouble()
                }).ToArray();
                info.Positions = result.Holding.Where(o => o.Index == i).Select(o => new PositionInfo()
                {
                    StockCode = o.StockCode,
                    CostBasis = o.OpenAvgPrice.DecimalToDouble(),
                    HoldAmount = o.Holding.DecimalToLong(),
                    LastPrice = o.LastPrice.DecimalToDouble()
                }).ToArray();
                // Summary metrics from TotalPerformance are set only on the last day's detail.
                // Values that do not parse as doubles become 0.
                if (i == result.TradeTime.Length - 1)
                {
                    info.Alpha = result.TotalPerformance[StringTable.GetString(3386)].ToDoubleOrZero();
                    info.Beta = result.TotalPerformance[StringTable.GetString(3400)].ToDoubleOrZero();
                    info.Sharpe = result.TotalPerformance[StringTable.GetString(3412)].ToDoubleOrZero();
                    info.Sortino = result.TotalPerformance[StringTable.GetString(3428)].ToDoubleOrZero();
                    info.MaxDrawdown = result.TotalPerformance[StringTable.GetString(3446)].ToDoubleOrZero();
                }
                yield return info;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<IMessage> DequeueAll()
        {
            var temp = new List<IMessage>();
            IMessage msg = null;
            // Drains until the queue is empty. Items enqueued while the loop runs may land in this
            // batch or the next.
            while (_messageQueue.TryDequeue(out msg))
            {
                temp.Add(msg);
            }

            return temp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFlushTimer(object o)
        {
            var messages = DequeueAll();
            // Empty batches are not raised, so handlers always get at least one message.
            if (messages != null && messages.Count > 0)
            {
                OnMessageEvent(messages);
            }

            // Re-armed only after the event handlers return, so the next flush comes about a
            // second after this one ends.
            _flushTimer.Change(1000, -1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnMessageEvent(List<IMessage> messages)
        {
            // Handlers run on the timer's thread-pool thread and receive a fresh list built by
            // DequeueAll.
            MessageEvent?.Invoke(this, messages);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static MessageEnvelope ParseMessage(string o)
        {
            return JsonConvert.DeserializeObject<MessageEnvelope>(o);
        }
    }
}
