/*
 * Turns incoming quote ticks into batches of option calculation results for registered listeners.
 * The adapter's OnPublished handler filters ticks, keeps the latest clone per product code in
 * MemCache under lockObj, and queues PublishOptionAggregationData on the event queue. That
 * callback swaps MemCache with RefCache and writes the batch into the shared CMOptionBaseDataCache
 * entries. It then runs OptionParamsCalc.CalcMethod, raises OnOptionCalcFinished, and sends each
 * OptionPublishEvent handler only the registered codes that appear in the batch. Registrations
 * live in subscribe_record keyed by the handler's Target object, so the object passed to
 * AddCMSubscribe must be the one whose method is attached to OptionPublishEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System.Collections.Concurrent;
using QUABERIX.Adapter.Quote;

namespace SELLAFEN.CalculateManager
{
    public class CMQuotationManager
    {
        /// <summary>
        /// Guards only the MemCache/RefCache swap and the writes into MemCache; subscribe_record is
        /// locked on its own instance instead.
        /// </summary>
        private readonly object lockObj = new object();

        /// <summary>
        /// Write buffer: the tick handler stores the latest clone for each product code here, and a
        /// second tick for the same code before the next swap replaces the first.
        /// </summary>
        private Dictionary<string, QuoteSnapshot> MemCache = new Dictionary<string, QuoteSnapshot>();

        /// <summary>
        /// Read buffer: after a swap it holds the batch being processed, and it is cleared once
        /// published so the next swap hands an empty dictionary back to the tick handler.
        /// </summary>
        private Dictionary<string, QuoteSnapshot> RefCache = new Dictionary<string, QuoteSnapshot>();

        /// <summary>
        /// Per listener object, the set of option codes it asked for; the key must equal the Target
        /// of that listener's OptionPublishEvent handler, since both publish paths match on it.
        /// </summary>
        private Dictionary<object, HashSet<string>> subscribe_record = null;

        public CMQuotationManager()
        {
            // EVENT_ID is an instance field with an initializer, which runs before this
            // constructor body, so it already holds 1 here.
            eventSource = new OEventQueue();
            eventSource.RegisterEventOnce(EVENT_ID);
            subscribe_record = new Dictionary<object, HashSet<string>>();
        }

        /// <summary>
        /// Hooks this manager to the adapter's tick stream and subscribes the given codes at tick
        /// level, with this instance as the owner that Dispose later cancels by.
        /// </summary>
        public void QUABERIXQuoteSubscribe(List<QuoteCode> quoteCode)
        {
            // Detaching before attaching keeps a single attachment of the handler when this method
            // is called again for more codes.
            QUABERIX.Core.QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;

            QUABERIX.Core.QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;

            var snapshot = GetSnapshot(quoteCode);

            QUABERIX.Core.QuaberixContext.QuoteAdapter.Subscribe(quoteCode, this, SubscribeType.V2_TICK);
        }

        /// <summary>
        /// Fetches current snapshots from the adapter; any exception is caught and null is returned
        /// in its place.
        /// </summary>
        private IList<QuoteSnapshot> GetSnapshot(List<QuoteCode> d)
        {
            IList<QuoteSnapshot> res = null;
            try
            {
                res = QUABERIX.Core.QuaberixContext.QuoteAdapter.GetSnapshot(d);
            }
            catch (Exception ex)
            {
            }
            return res;
        }

        private void Dispose()
        {
            // Cancels the adapter subscriptions registered with this instance as owner.
            QUABERIX.Core.QuaberixContext.QuoteAdapter.CancelSubscribe(this);
        }

        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot snapshot)
        {
            // A tick whose last, bid and ask prices are all zero is dropped; for example last 0,
            // bid 0, ask 0 is skipped, while last 0, bid 12.5, ask 0 is kept.
            if (decimal.Zero == snapshot.LastPrice && decimal.Zero == snapshot.BuyPrice && decimal.Zero == snapshot.SellPrice)
                return;

            // Only product codes present as keys of CMOptionBaseDataCache.QuoteCodes are cached;
            // any other tick stops here.
            if (!CMOptionBaseDataCache.QuoteCodes.ContainsKey(snapshot.ProdCode))
                return;

            // The clone is taken before entering the lock, so the locked section only touches the
            // dictionary.
            var copy = QuoteSnapshot.Clone(snapshot);
            lock (lockObj)
            {
                if (MemCache.ContainsKey(snapshot.ProdCode))
                {
                    MemCache[snapshot.ProdCode] = copy;
                }
                else
                {
                    MemCache.Add(snapshot.ProdCode, copy);
                }
            }

            // Each accepted tick queues PublishOptionAggregationData under EVENT_ID; the callback
            // handles whatever has gathered in MemCache by then, so one run may cover many ticks.
            eventSource.AddEvent(EVENT_ID,null, PublishOptionAggregationData);
        }

        #region 訂閱選擇權的報價資料

        /// <summary>
        /// 訂閱選擇權的報價資料，提供選擇權計算的參數
        /// </summary>
        /// <param name="optionCodes"></param>
        /// <returns></returns>
        public bool AddCMSubscribe(IList<string> optionCodes, object obj)
        {
            if (subscribe_record == null)
            {
                subscribe_record = new Dictionary<object, HashSet<string>>();
            }

            // A null or empty list returns false before anything is recorded, calculated or
            // published.
            if (optionCodes == null || optionCodes.Count() == 0)
            {
                return false;
            }

            lock (subscribe_record)
            {
                // Codes are merged into the listener's existing set; HashSet ignores duplicates,
                // so adding a code twice leaves one entry.
                if (subscribe_record.ContainsKey(obj))
                {
                    foreach (var op in optionCodes)
                    {
                        subscribe_record[obj].Add(op);
                    }
                }
                else
                {
                    HashSet<string> op_set = new HashSet<string>();
                    foreach (var op in optionCodes)
                    {
                        op_set.Add(op);
                    }
                    subscribe_record.Add(obj, op_set);
                }
            }
            //Calc start
            OptionParamsCalc.CalcMethod();
            //Calc end

            //Publish start (Single)
            var pub_option = OptionBaseCalRes(optionCodes);
            // Sends the current results for the requested codes only to handlers whose Target is
            // obj, without waiting for a tick; codes missing from OptionBaseDict stay registered
            // but are left out of this batch.
            PublishToTarget(obj, pub_option);
            //Publish end

            return true;
        }

        //訂閱所有option
        public bool AddCMSubscribe(object obj)
        {
            if (subscribe_record == null)
            {
                subscribe_record = new Dictionary<object, HashSet<string>>();
            }

            lock (subscribe_record)
            {
                if (subscribe_record.ContainsKey(obj))
                {
                    // Registers every OptionCode currently in OptionBaseDict; options added to the
                    // cache later are not in this set unless registered again.
                    foreach (var kvp in CMOptionBaseDataCache.OptionBaseDict)
                    {
                        subscribe_record[obj].Add(kvp.Value.OptionCode);
                    }
                }
                else
                {
                    HashSet<string> op_set = new HashSet<string>();
                    foreach (var kvp in CMOptionBaseDataCache.OptionBaseDict)
                    {
                        op_set.Add(kvp.Value.OptionCode);
                    }
                    subscribe_record.Add(obj, op_set);
                }
            }

            OptionParamsCalc.CalcMethod();

            // The parameterless overload builds the full call-and-put list from the expirations
            // rather than from the set just recorded.
            var pub_option = OptionBaseCalRes();
            PublishToTarget(obj, pub_option);

            return true;
        }

        /// <summary>
        /// 取消訂閱選擇權
        /// </summary>
        /// <param name="optionCodes"></param>
        /// <returns></returns>
        public bool RemoveCMSubscribe(IList<string> optionCodes, object obj)
        {
            if (subscribe_record == null)
            {
                subscribe_record = new Dictionary<object, HashSet<string>>();
            }

            // Returns false only for a null or empty list; removing codes that were never
            // registered, or for an unknown listener, still returns true.
            if (optionCodes == null || optionCodes.Count() == 0)
            {
                return false;
            }

            if (subscribe_record.ContainsKey(obj))
            {
                // Each listed code is removed from the listener's set if present; the listener's
                // key stays even when its set becomes empty.
                optionCodes?.ToList().ForEach(x =>
                {
                    if (subscribe_record[obj].Contains(x))
                    {
                        subscribe_record[obj].Remove(x);
                    }
                });
            }
            else
            {
                //key已經不存在，已經取消訂閱了
            }

            return true;
        }

        //取消訂閱所有選擇權
        public bool RemoveCMSubscribe(object obj)
        {
            if (subscribe_record == null)
            {
                subscribe_record = new Dictionary<object, HashSet<string>>();
            }

            if (subscribe_record.ContainsKey(obj))
            {
                var op_set = new HashSet<string>();
                // The key is kept with an empty set rather than removed, so the listener still
                // counts as registered when ticks are published and keeps receiving (empty)
                // batches.
                subscribe_record[obj] = op_set;
            }
            else
            {
                //key已經不存在，已經取消訂閱了
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Copies the cached calculation fields of each requested code into one response each, in
        /// input order; codes absent from OptionBaseDict are skipped, so an empty or unmatched list
        /// yields args with no results.
        /// </summary>
        CMOptionEventArgs OptionBaseCalRes(IList<string> optionCodes)
        {
            var eventBag = new CMOptionEventArgs();
            foreach (var cde in optionCodes)
            {
                if (CMOptionBaseDataCache.OptionBaseDict.ContainsKey(cde))
                {
                    CMOptionCode tempCModel = CMOptionBaseDataCache.OptionBaseDict[cde];
                    // InnerValue maps to IntrinsicValue, BuyPrice to BidPrice and SellPrice to
                    // AskPrice; Underlying must be non-null for its SnapShot to be read.
                    CMOptionAggregationCalcResponse newCModel = new CMOptionAggregationCalcResponse
                    {
                        OptionCode = tempCModel.OptionCode,
                        UnderlyingCode = tempCModel.UnderlyingCode,
                        LastIV = tempCModel.LastIV,
                        MidIV = tempCModel.MidIV,
                        AskIV = tempCModel.AskIV,
                        BidIV = tempCModel.BidIV,
                        TheroeticalIV = tempCModel.TheoreticalIV,
                        TheroeticalPrice = tempCModel.TheroeticalPrice,
                        IntrinsicValue = tempCModel.InnerValue,
                        TimeValue = tempCModel.TimeValue,
                        Delta = tempCModel.Delta,
                        Gamma = tempCModel.Gamma,
                        Psi = tempCModel.Psi,
                        Rho = tempCModel.Rho,
                        Theta = tempCModel.Theta,
                        Vega = tempCModel.Vega,
                        Vanna = tempCModel.Vanna,
                        Vomma = tempCModel.Vomma,
                        SnapShot = tempCModel.SnapShot,
                        LastPrice = tempCModel.LastPrice,
                        BidPrice = tempCModel.BuyPrice,
                        AskPrice = tempCModel.SellPrice,
                        UnderlyingSnapshot = tempCModel.Underlying.SnapShot
                    };
                    eventBag.OptionCalcRes.Add(newCModel);
                }
            }

            return eventBag;
        }

        /// <summary>
        /// Builds results for every option listed under every cached expiration, a call then a put
        /// for each entry of OptionTCodes; for example two expirations with five entries each give
        /// 20 results.
        /// </summary>
        CMOptionEventArgs OptionBaseCalRes()
        {
            CMOptionEventArgs eventBag = new CMOptionEventArgs();
            var expirations = CMOptionBaseDataCache.OptionExpirations.Values.ToList();
            if (expirations != null)
            {
                foreach (var expiration in expirations)
                {
                    foreach (var code in expiration.OptionTCodes)
                    {
                        // Both codes of an entry are read through the OptionBaseDict indexer with
                        // no ContainsKey check, so each must be present in the cache.
                        CMOptionAggregationCalcResponse newCModel = new CMOptionAggregationCalcResponse
                        {
                            OptionCode = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].OptionCode,
                            UnderlyingCode = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].UnderlyingCode,
                            LastIV = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].LastIV,
                            MidIV = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].MidIV,
                            AskIV = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].AskIV,
                            BidIV = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].BidIV,
                            TheroeticalIV = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].TheoreticalIV,
                            TheroeticalPrice = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].TheroeticalPrice,
                            IntrinsicValue = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].InnerValue,
                            TimeValue = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].TimeValue,
                            Delta = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].Delta,
                            Gamma = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].Gamma,
                            Psi = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].Psi,
                            Rho = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].Rho,
                            Theta = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].Theta,
                            Vega = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].Vega,
                            Vanna = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].Vanna,
                            Vomma = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].Vomma,
                            SnapShot = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].SnapShot,
                            UnderlyingSnapshot = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].Underlying.SnapShot,
                            LastPrice = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].LastPrice,
                            BidPrice = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].BuyPrice,
                            AskPrice = CMOptionBaseDataCache.OptionBaseDict[code.COptionCode.OptionCode].SellPrice
                        };
                        eventBag.OptionCalcRes.Add(newCModel);

                        CMOptionAggregationCalcResponse newCModel2 = new CMOptionAggregationCalcResponse
                        {
                            OptionCode = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].OptionCode,
                            UnderlyingCode = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].UnderlyingCode,
                            LastIV = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].LastIV,
                            MidIV = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].MidIV,
                            AskIV = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].AskIV,
                            BidIV = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].BidIV,
                            TheroeticalIV = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].TheoreticalIV,
                            TheroeticalPrice = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].TheroeticalPrice,
                            IntrinsicValue = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].InnerValue,
                            TimeValue = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].TimeValue,
                            Delta = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].Delta,
                            Gamma = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].Gamma,
                            Psi = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].Psi,
                            Rho = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].Rho,
                            Theta = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].Theta,
                            Vega = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].Vega,
                            Vanna = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].Vanna,
                            Vomma = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].Vomma,
                            SnapShot = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].SnapShot,
                            UnderlyingSnapshot = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].Underlying.SnapShot,
                            LastPrice = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].LastPrice,
                            BidPrice = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].BuyPrice,
                            AskPrice = CMOptionBaseDataCache.OptionBaseDict[code.POptionCode.OptionCode].SellPrice
                        };

                        eventBag.OptionCalcRes.Add(newCModel2);
                    }
                }
            }
            return eventBag;
        }

        private void PublishToTarget(object target, CMOptionEventArgs args)
        {
            // Takes the invocation list once and starts each handler whose Target equals target;
            // with no handlers attached nothing is sent.
            var handlers = OptionPublishEvent?.GetInvocationList();
            if (handlers == null)
                return;
            foreach (EventHandler<CMOptionEventArgs> handler in handlers)
            {
                if (Equals(handler.Target, target))
                {
                    // BeginInvoke runs the handler asynchronously, so a slow listener does not
                    // hold up this thread.
                    handler.BeginInvoke(this, args, null, null);
                }
            }
        }

        /// <summary>
        /// Writes a batch of snapshots into the shared cache entries and reruns the calculation; if
        /// either the underlying or the option cache is null or empty, the batch is ignored.
        /// </summary>
        private void QuoteManagerToDataManager(IList<QuoteSnapshot> snapshots, bool needPub=true)
        {
            if (CMOptionBaseDataCache.Underlyings == null || CMOptionBaseDataCache.Underlyings.Count() == 0)
            {
                return;
            }
            if (CMOptionBaseDataCache.OptionBaseDict == null || CMOptionBaseDataCache.OptionBaseDict.Count() == 0)
            {
                return;
            }
            // CalcMethod runs once after the whole batch, and not at all for a null or empty
            // batch.
            if (snapshots != null && snapshots.Count() > 0)
            {
                foreach (var snapshot in snapshots)
                {
                    // Only the cached code is upper-cased before comparing, so a cached underlying
                    // abc matches a tick for ABC but not one for abc.
                    var c_m = CMOptionBaseDataCache.Underlyings.Values.FirstOrDefault(p => p.UnderlyingCode.ToUpper() == snapshot.ProdCode);

                    //如果是underlying,寫到暫存的quotedata進去
                    if (c_m != null)
                    {
                        // A code found among underlyings is handled only as an underlying, even if
                        // an option has the same code; prices are converted from decimal to
                        // double.
                        c_m.LastPrice = (double)snapshot.LastPrice;
                        c_m.BuyPrice = (double)snapshot.BuyPrice;
                        c_m.SellPrice = (double)snapshot.SellPrice;
                        c_m.SnapShot = QuoteSnapshot.Clone(snapshot);

                        // A tick on an underlying flags the expiration of every option on it for
                        // recalculation and publishing, scanning all cached options each time.
                        foreach (var op in CMOptionBaseDataCache.OptionBaseDict.Values)
                        {
                            if (op.UnderlyingCode.ToUpper() == snapshot.ProdCode)
                            {
                                op.OptionExpiration.NeedCalc = true;
                                op.OptionExpiration.NeedPublish = true;
                            }
                        }
                    }
                    else
                    {
                        // A code matching neither an underlying nor an option changes nothing.
                        var cOption = CMOptionBaseDataCache.OptionBaseDict.Values.FirstOrDefault(p => p.OptionCode.ToUpper() == snapshot.ProdCode);
                        if (cOption != null)
                        {
                            cOption.BuyPrice = (double)snapshot.BuyPrice;
                            cOption.SellPrice = (double)snapshot.SellPrice;
                            cOption.LastPrice = (double)snapshot.LastPrice;
                            cOption.SnapShot = QuoteSnapshot.Clone(snapshot);
                            cOption.OptionExpiration.NeedCalc = true;
                            cOption.OptionExpiration.NeedPublish = true;
                        }
                    }

                }
                //call calcmethod
                OptionParamsCalc.CalcMethod();
            }
        }

        /// <summary>
        /// Identifies this manager's entry in the event queue; it is registered in the constructor
        /// and used for every accepted tick.
        /// </summary>
        readonly int EVENT_ID = 1;

        //cache the quote snapshot and use second event to process it
        private void PublishOptionAggregationData(OEventItem item)
        {
            //to sync underlying and option
            Dictionary<string, QuoteSnapshot> quote_cache = RefCache;
            List<string> batch_options = new List<string>();
            lock (lockObj)
            {
                // Swapping the two dictionaries under lockObj lets the tick handler keep writing
                // into a fresh MemCache while this batch is processed outside the lock.
                RefCache = MemCache;
                MemCache = quote_cache;
            }

            //如果有訂閱，再去publish
            if (RefCache.Count > 0 && OptionPublishEvent != null)
            {
                // Reaching here needs a non-empty batch and at least one handler; otherwise
                // RefCache keeps its entries, which return to MemCache on the next swap and are
                // handled in a later run.
                QuoteManagerToDataManager(RefCache.Values.ToList(), true);
                RefCache.Values?.ToList().ForEach(x=>
                {
                    // batch_options holds every product code in the batch, underlyings included,
                    // collected before RefCache is cleared.
                    batch_options.Add(x.ProdCode);
                });
                RefCache.Clear();

                // OnOptionCalcFinished is raised synchronously, after the cache is updated and
                // before any listener batch is sent.
                OnOptionCalcFinished?.Invoke();

                Delegate[] delegates = OptionPublishEvent.GetInvocationList();
                foreach (var proxy in delegates)
                {
                    IList<string> op_cur_subscribe = new List<string>();
                    // Handlers whose Target was never registered through AddCMSubscribe get
                    // nothing; a registered one gets only its codes that are in this batch.
                    if (subscribe_record.ContainsKey(proxy.Target))
                    {
                        lock (subscribe_record)
                        {
                            foreach (var opCode in subscribe_record[proxy.Target])
                            {
                                // A registered code matches as written or upper-cased, so abc
                                // matches a batch code ABC; an option whose underlying alone
                                // ticked is not in the batch and is not resent here.
                                if (batch_options.Contains(opCode) || batch_options.Contains(opCode.ToUpper()))
                                {
                                    op_cur_subscribe.Add(opCode);
                                }
                            }
                        }
                        // op_cur_subscribe may be empty, in which case the handler still receives
                        // args with no results.
                        CMOptionEventArgs pub_option = OptionBaseCalRes(op_cur_subscribe);
                        // The args built for one target go only to the handler whose codes were
                        // collected.
                        ((EventHandler<CMOptionEventArgs>)proxy).BeginInvoke(this, pub_option, null, null);
                    }
                }
            }
        }

        #region event define

        /// <summary>
        /// Raised with no arguments once per processed batch, on the thread running
        /// PublishOptionAggregationData.
        /// </summary>
        public event OnOptionCalcFinishedEventHandler OnOptionCalcFinished;
        /// <summary>
        /// Queue that runs PublishOptionAggregationData for ticks accepted by
        /// QuoteAdapter_OnPublished.
        /// </summary>
        OEventQueue eventSource;
        /// <summary>
        /// Attach a handler whose Target is the same object passed to AddCMSubscribe; handlers are
        /// started with BeginInvoke, so they run off the caller's thread.
        /// </summary>
        public event EventHandler<CMOptionEventArgs> OptionPublishEvent;
        #endregion
    }
}
