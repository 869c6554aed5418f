/*
 * Keeps a per-product quote cache that is filled in two ways: GetSnapshot fetches and subscribes
 * on a product's first request, and the QuoteAdapter push handler attached in Init adds or
 * overwrites entries as quotes arrive. Both paths build the key from the product code, a bar, and
 * the market code cut at its first dot, so markets "AB.CD" and "AB" share one entry. Init runs
 * from SetContainer, so pushes reach the cache only after the container is set.
 */
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;
using System.ComponentModel;

namespace SELLAFEN.CrossFutureArbitrage
{
    public class CF_TradeAdapter : Region
    {
        [JsonIgnore]
        public CancellationTokenSource CancelTaskToken { get; set; }

        private ConcurrentDictionary<string, QUABERIX.Common.Models.QuoteSnapshot> SnapshotCache { get; set; }

        /// <summary>
        /// 最新行情的推送时间
        /// </summary>
        private DateTime PushedTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 行情中断阈值
        /// </summary>
        private int LostCheckSeconds { get; set; } = 30;

        public event QuoteLostConnectHandler CloseEventHandler;

        public CF_TradeAdapter()
        {
            SnapshotCache = new ConcurrentDictionary<string, QUABERIX.Common.Models.QuoteSnapshot>();
            CancelTaskToken = new CancellationTokenSource();
        }

        public void Init()
        {
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
        }

        public QuoteSnapshot GetSnapshot(string prodcode, string market)
        {
            market = market.Split('.')[0];
            // A cache hit returns at once, with no second fetch or subscribe.
            if (SnapshotCache.ContainsKey(prodcode + "|" + market)) return SnapshotCache[prodcode + "|" + market];

            QuoteSnapshot snapshot = QuaberixContext.QuoteAdapter.GetSnapshot(prodcode, market, null, null);

            // A null fetch is neither cached nor subscribed, so the next call for that product
            // fetches again.
            if (snapshot == null) return null;

            // The key is built from the returned snapshot's ProdCode, not from the prodcode
            // argument.
            SnapshotCache.TryAdd(snapshot.ProdCode + "|" + market, snapshot);
            QuaberixContext.QuoteAdapter.Subscribe(prodcode, market, this, SubscribeType.Subscribe);
            return snapshot;
        }

        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot snapshot)
        {
            // The cache stores the Clone result rather than the pushed object, and PushedTime is
            // set on every push, whatever the product.
            QuoteSnapshot snap = QUABERIX.Common.Models.QuoteSnapshot.Clone(snapshot);
            PushedTime = DateTime.Now;
            string key = snap.ProdCode + "|" + snap.MarketCode.Split('.')[0];
            if (SnapshotCache.ContainsKey(key))
            {
                SnapshotCache[key] = snap;
            }
            else
            {
                lock (SnapshotCache)
                {
                    SnapshotCache.TryAdd(key, snap);
                }
            }
        }

        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            Init();
        }
    }
}
