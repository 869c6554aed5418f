/*
 * Recomputes option index snapshots when underlying or option quotes arrive. AppendQueue queues
 * each quote, and only one drain runs at a time on a SmartThreadPool, taking quotes in FIFO order.
 * DoUpdateOptionIndex matches each quote against the underlying and option product lists from
 * InitBasicData, so that method has to run before quotes are appended. For each matching T-code
 * row, SetValue recalculates both legs, and then both snapshots are passed to the adapter's
 * RefreshOptionIndexSnapshot method, which the constructor finds by reflection.
 */
using Amib.Threading;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QUABERIX.Common.Models;
using QUABERIX.Core;

namespace QUABERIX.QuoteDataProcess
{
    public class OptionIndexManage
    {
        /// <summary>
        /// This is null when the adapter's runtime type has no public method of that name. In that
        /// case every dequeued quote is dropped without any work.
        /// </summary>
        private MethodInfo _refreshOptionIndexSnapshot;
        private List<OptionTCodeModel> _optionTItemSouce;
        private List<QuoteSnapshot> _underlyingList;
        private List<QuoteSnapshot> _optionProductList;
        private ConcurrentQueue<QuoteSnapshot> _dataqueue = new ConcurrentQueue<QuoteSnapshot>();
        private SmartThreadPool _fifoPool;
        /// <summary>
        /// This flag is read and written only under _workLock. It is true while one caller is
        /// waiting on a drain, so other callers only enqueue and return.
        /// </summary>
        private bool _updateWork = false;
        private readonly object _workLock = new object();
        public OptionIndexManage()
        {
            _refreshOptionIndexSnapshot = QuaberixContext.QuoteAdapter.GetType().GetMethod("RefreshOptionIndexSnapshot");
            _fifoPool = new SmartThreadPool();
        }

        /// <summary>
        /// The lists are stored by reference, so later changes the caller makes to them are seen by
        /// the lookups in DoUpdateOptionIndex.
        /// </summary>
        public void InitBasicData(List<OptionTCodeModel> optionTItemSouce, List<QuoteSnapshot> underlyingList, List<QuoteSnapshot> optionProductList)
        {
            _optionTItemSouce = optionTItemSouce;
            _underlyingList = underlyingList;
            _optionProductList = optionProductList;
        }

        public void AppendQueue(QuoteSnapshot snapshot)
        {
            _dataqueue.Enqueue(snapshot);
            while (true)
            {
                lock (_workLock)
                {
                    // The empty check sits inside the lock so that the retry loop below stops as
                    // soon as a pass finds nothing left to drain.
                    if (_updateWork || _dataqueue.IsEmpty)
                        return;
                    _updateWork = true;
                }
                try
                {
                    // Result blocks the caller until the drain loop ends; the flag is then
                    // cleared and the queue checked again, so quotes appended meanwhile are drained.
                    _ = _fifoPool.QueueWorkItem(UpdateOptionIndex, WorkItemPriority.Normal).Result;
                }
                finally
                {
                    lock (_workLock)
                    {
                        _updateWork = false;
                    }
                }
            }
        }

        /// <summary>
        /// A quote for an underlying updates every T-code row of that underlying. An option quote
        /// updates only the first row whose call leg (for "C") or put leg (for any other CallPut)
        /// has the same product and market. Rows where either leg's ProdCode is still null are
        /// skipped. The adapter is passed both as the invoke target and as the first argument.
        /// </summary>
        private void DoUpdateOptionIndex(QuoteSnapshot snapshot)
        {
            if (_refreshOptionIndexSnapshot == null)
            {
                return;
            }
            if (_underlyingList.Exists(x => x.ProdCode == snapshot.ProdCode && x.MarketCode == snapshot.MarketCode))
            {
                foreach (var item in _optionTItemSouce.Where(x => x.UnderlyingSnapshot.ProdCode == snapshot.ProdCode && x.UnderlyingSnapshot.MarketCode == snapshot.MarketCode))
                {
                    if (item.COptionCode.OptionIndexSnapshot.ProdCode == null || item.POptionCode.OptionIndexSnapshot.ProdCode == null)
                        continue;
                    SetValue(item, snapshot);
                    _refreshOptionIndexSnapshot.Invoke(QuaberixContext.QuoteAdapter, new object[] { QuaberixContext.QuoteAdapter, item.COptionCode.OptionIndexSnapshot });
                    _refreshOptionIndexSnapshot.Invoke(QuaberixContext.QuoteAdapter, new object[] { QuaberixContext.QuoteAdapter, item.POptionCode.OptionIndexSnapshot });
                }
            }
            else if (_optionProductList.Exists(x => x.ProdCode == snapshot.ProdCode && x.MarketCode == snapshot.MarketCode))
            {
                OptionTCodeModel option;
                if (snapshot.CallPut == "C")
                    option = _optionTItemSouce.FirstOrDefault(x => x.COptionCode.OptionIndexSnapshot.ProdCode == snapshot.ProdCode && x.COptionCode.OptionIndexSnapshot.MarketCode == snapshot.MarketCode);
                else
                    option = _optionTItemSouce.FirstOrDefault(x => x.POptionCode.OptionIndexSnapshot.ProdCode == snapshot.ProdCode && x.POptionCode.OptionIndexSnapshot.MarketCode == snapshot.MarketCode);

                if (option == null || option.COptionCode.OptionIndexSnapshot.ProdCode == null || option.POptionCode.OptionIndexSnapshot.ProdCode == null)
                    return;
                SetValue(option, snapshot);
                _refreshOptionIndexSnapshot.Invoke(QuaberixContext.QuoteAdapter, new object[] { QuaberixContext.QuoteAdapter, option.COptionCode.OptionIndexSnapshot });
                _refreshOptionIndexSnapshot.Invoke(QuaberixContext.QuoteAdapter, new object[] { QuaberixContext.QuoteAdapter, option.POptionCode.OptionIndexSnapshot });
            }
        }

        /// <summary>
        /// A quote with a blank CallPut replaces the row's underlying snapshot. The value passed as
        /// svIV is the mid of the underlying's buy and sell prices, for example 10 and 10.2 give
        /// 10.1, and it stays 0 when the row has no underlying. Both legs then share one
        /// TheoreticalIV. If only one leg's MidIV is a number, both legs take that value. Otherwise
        /// both take the average, so 0.20 and 0.24 give 0.22, and two NaN values give NaN.
        /// </summary>
        private void SetValue(OptionTCodeModel d, QuoteSnapshot i)
        {
            double svIV = 0;
            if (string.IsNullOrWhiteSpace(i.CallPut))
            {
                d.UnderlyingSnapshot = i;
            }
            if (d.UnderlyingSnapshot != null)
            {
                svIV = (double)(d.UnderlyingSnapshot?.BuyPrice + d.UnderlyingSnapshot?.SellPrice) / 2;
            };
            if (i.CallPut == "C")
            {
                d.COptionCode.UpdateSnapshot(i);
            }
            else if (i.CallPut == "P")
            {
                d.POptionCode.UpdateSnapshot(i);
            }

            d.COptionCode.UpdateRFVValue(d.UnderlyingSnapshot?.LastPrice);
            d.POptionCode.UpdateRFVValue(d.UnderlyingSnapshot?.LastPrice);
            d.COptionCode.UpdateFirstIV(svIV, _optionTItemSouce);
            d.POptionCode.UpdateFirstIV(svIV, _optionTItemSouce);
            //理论都取中间价
            if (!double.IsNaN(d.POptionCode.OptionIndexSnapshot.MidIV) && double.IsNaN(d.COptionCode.OptionIndexSnapshot.MidIV))
                d.POptionCode.OptionIndexSnapshot.TheoreticalIV = d.COptionCode.OptionIndexSnapshot.TheoreticalIV = d.POptionCode.OptionIndexSnapshot.MidIV;
            else if (double.IsNaN(d.POptionCode.OptionIndexSnapshot.MidIV) && !double.IsNaN(d.COptionCode.OptionIndexSnapshot.MidIV))
                d.POptionCode.OptionIndexSnapshot.TheoreticalIV = d.COptionCode.OptionIndexSnapshot.TheoreticalIV = d.COptionCode.OptionIndexSnapshot.MidIV;
            else
                d.POptionCode.OptionIndexSnapshot.TheoreticalIV = d.COptionCode.OptionIndexSnapshot.TheoreticalIV = (d.POptionCode.OptionIndexSnapshot.MidIV + d.COptionCode.OptionIndexSnapshot.MidIV) / 2;

            // These updates run only after the shared TheoreticalIV has been written to both legs.
            d.COptionCode.UpdateAllFiled(svIV);
            d.POptionCode.UpdateAllFiled(svIV);
            d.COptionCode.UpdateRatios(d.UnderlyingSnapshot?.LastPrice);
            d.POptionCode.UpdateRatios(d.UnderlyingSnapshot?.LastPrice);
        }

        /// <summary>
        /// This method runs on a pool thread and dequeues until the queue is empty. It returns
        /// false only so that QueueWorkItem yields a result the caller can wait on.
        /// </summary>
        private bool UpdateOptionIndex()
        {
            QuoteSnapshot data = null;
            while (_dataqueue.TryDequeue(out data))
            {
                DoUpdateOptionIndex(data);
            }
            return false;
        }
    }
}
