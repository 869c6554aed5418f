using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 行情中心
    /// </summary>
    public class QuoteCenter
    {
        /// <summary>
        /// 码表
        /// </summary>
        private readonly ConcurrentDictionary<Tuple<string, string>, IList> quoteCodes = new ConcurrentDictionary<Tuple<string, string>, IList>();

        /// <summary>
        /// 快照缓存
        /// </summary>
        private readonly BlockingDictionary<Tuple<string, string>, QuoteSnapshot> snapshots = new BlockingDictionary<Tuple<string, string>, QuoteSnapshot>();

        /// <summary>
        /// One background task drains the snapshot buffer for as long as this object lives. It
        /// starts before the push event is hooked, so snapshots that arrive straight away are still
        /// consumed.
        /// </summary>
        public QuoteCenter()
        {
            Task.Run(() =>
            {
                // This loop blocks while the buffer is empty. The buffer is keyed by market and
                // product code, so there is one entry per instrument.
                foreach (var snapshot in snapshots.GetConsumingEnumerable())
                {
                    try
                    {
                        HandleSnapshot(snapshot);
                    }
                    catch (Exception e)
                    {
                        // Failures are caught per snapshot, so one faulty subscriber cannot end
                        // the loop and stop all later dispatch.
                        TORREBEX.WPF.Core.UcfContext.LogException(e);
                    }
                }
            });
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
        }

        /// <summary>
        /// 收到快照推送
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="snapshot"></param>
        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot snapshot)
        {
            // A snapshot with a last price of zero is dropped here and never reaches any
            // subscriber.
            if (snapshot.LastPrice == 0)
            {
                return;
            }
            var key = new Tuple<string, string>(snapshot.MarketCode, snapshot.ProdCode);
            snapshots.AddOrUpdate(key, snapshot);
        }

        /// <summary>
        /// 处理行情快照
        /// </summary>
        /// <param name="snapshot"></param>
        private void HandleSnapshot(QuoteSnapshot snapshot)
        {
            var key = new Tuple<string, string>(snapshot.MarketCode, snapshot.ProdCode);
            quoteCodes.TryGetValue(key, out IList subscribers);
            if (subscribers == null)
            {
                return;
            }
            // The subscriber list is copied first, so a Subscribe or UnSubscribe call made during
            // dispatch cannot break the enumeration.
            foreach (var subscriber in subscribers.Cast<IQuoteSubcriber>().ToList())
            {
                subscriber.HandleSnapshot(snapshot);
            }
        }

        /// <summary>
        /// 订阅行情
        /// </summary>
        /// <param name="marketCode"></param>
        /// <param name="stockCode"></param>
        /// <param name="subscriber"></param>
        public void Subscribe(string marketCode, string stockCode, IQuoteSubcriber subscriber)
        {
            var key = new Tuple<string, string>(marketCode, stockCode);
            // Only the first subscriber for a key triggers the upstream snapshot subscription.
            // Later subscribers are just added to the existing list.
            if (quoteCodes.ContainsKey(key))
            {
                quoteCodes[key].Add(subscriber);
            }
            else
            {
                var subscribers = ArrayList.Synchronized(new List<IQuoteSubcriber>());
                subscribers.Add(subscriber);
                quoteCodes.TryAdd(key, subscribers);
                QuoteHelper.SubscribeSnapshot(stockCode, marketCode, this, SubscribeType.FullInfo);
            }
        }

        /// <summary>
        /// 取消订阅
        /// </summary>
        /// <param name="marketCode"></param>
        /// <param name="stockCode"></param>
        /// <param name="subscriber"></param>
        public void UnSubscribe(string marketCode, string stockCode, IQuoteSubcriber subscriber)
        {
            var key = new Tuple<string, string>(marketCode, stockCode);
            if (quoteCodes.ContainsKey(key))
            {
                quoteCodes[key].Remove(subscriber);
                // When the last subscriber leaves, the upstream subscription is cancelled and the
                // key is removed. The next Subscribe for that key then subscribes upstream again.
                if (quoteCodes[key].Count <= 0)
                {
                    QuoteHelper.CancelSubscribeSnapshot(stockCode, marketCode, this);
                    quoteCodes.TryRemove(key, out IList subscribers);
                }
            }
        }
    }
}
