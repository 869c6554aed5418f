/*
 * Tracks one futures leg of an order. UpdateDic merges each entrust query response into FutureDic,
 * under a key from ArbitrageHelper.GetFutureKey, and then recomputes DealAmount, TradingAmount and
 * LastEntrustPrice from every entry while holding syncHelper. Entries dated before today are
 * folded into LastDealAmount and dropped, so fills from earlier days still count in DealAmount
 * after their records are gone. Init resets the counters for a new run, and Copy takes over
 * another monitor's figures and dictionary.
 */
using TORREBEX.WPF.Core;
using System;
using System.Collections.Generic;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// 期货 
    /// </summary>
    public class FutureDetailMonitor : ViewModelBase
    {
        public FutureAttributes futureObject
        {
            get { return this.GetValue(() => futureObject); }
            set
            {
                // Once a non-null contract is set, IsSelected is re-assigned its own current
                // value; the plain IsSelected setter keeps that value unchanged.
                this.SetValue(() => futureObject, value);
                if (value != null)
                    IsSelected = IsSelected; //比如修改了code
            }
        }

        /// <summary>
        /// 下单量
        /// </summary>
        public int Amount
        {
            get { return this.GetValue(() => Amount); }
            set { this.SetValue(() => Amount, value); } 
        }

        /// <summary>
        /// 成交数量
        /// </summary>
        public int DealAmount
        {
            get { return this.GetValue(() => DealAmount); }
            set { this.SetValue(() => DealAmount, value); } 
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int TradingAmount
        {
            get { return this.GetValue(() => TradingAmount); }
            set { this.SetValue(() => TradingAmount, value); }
        }

        /// <summary>
        /// 上一笔委托价格
        /// </summary>
        public double LastEntrustPrice
        {
            get { return this.GetValue(() => LastEntrustPrice); }
            set { this.SetValue(() => LastEntrustPrice, value); } 
        }

        /// <summary>
        /// 合约数量
        /// </summary>
        public int CodeAmount
        {
            get { return this.GetValue(() => CodeAmount); }
            set { this.SetValue(() => CodeAmount, value); } 
        }

        public bool IsSelected
        {
            get { return this.GetValue(() => IsSelected); }
            set { this.SetValue(() => IsSelected, value); }
        }

        /// <summary>
        /// Fills carried over from entrusts dated before today; UpdateDic adds to it as it drops
        /// those entries, and Init sets it back to zero.
        /// </summary>
        public int LastDealAmount { get; set; }

        #region 实现逻辑

        public Dictionary<string, FutureEntrustQueryResponse> FutureDic { get; set; }

        private readonly object syncHelper = new object();

        public void UpdateDic(FutureEntrustQueryResponse response)
        {
            // Repeated responses for one entrust map to the same key, so a later status replaces
            // the earlier one instead of adding a second entry.
            var key = ArbitrageHelper.GetFutureKey(response);
            lock (syncHelper)
            {
                if (FutureDic.ContainsKey(key))
                {
                    FutureDic[key] = response;
                }
                else
                {
                    FutureDic.Add(key, response);
                }
                // Example: LastDealAmount 5, a prior-day entry with 3 filled, and a today entry of
                // 10 with 4 filled and unfinished give dealAmount 12, tradingAmount 6,
                // LastDealAmount 8 and one entry removed; the next call starts from 8 and gets 12
                // again.
                var dealAmount = LastDealAmount;
                var tradingAmount = 0;
                LastEntrustPrice = 0;
                List<string> needRemovList = new List<string>();
                // Today as an integer in yyyyMMdd form, so comparing it numerically with
                // EntrustDate orders entries by calendar day.
                var currentDate = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
                foreach (var kv in FutureDic)
                {
                    var obj = kv.Value;
                    dealAmount += obj.BusinessAmount;
                    if (obj.EntrustDate < currentDate)
                    {
                        LastDealAmount += obj.BusinessAmount;
                        needRemovList.Add(kv.Key);
                    }
                    else if (!ArbitrageHelper.IsFutuEntrustFinished(kv.Value))
                    {
                        tradingAmount += obj.EntrustAmount - obj.BusinessAmount;
                        // Ends as the price of the last unfinished entry in enumeration order, or
                        // stays 0 when no entry is unfinished.
                        LastEntrustPrice = obj.EntrustPrice;
                    }
                }
                // Removal waits until after the loop because changing a Dictionary while
                // enumerating it throws InvalidOperationException.
                foreach (var k in needRemovList)
                {
                    FutureDic.Remove(k);
                }
                TradingAmount = tradingAmount;
                // dealAmount already holds the carried total plus every fill counted in the loop.
                DealAmount = dealAmount;
            }            
        }

        public void Init()
        {
            Amount = 0;
            DealAmount = 0;
            TradingAmount = 0;
            LastEntrustPrice = 0;
            LastDealAmount = 0;
            IsSelected = true;
            // The dictionary is cleared in place, so a monitor that took it through Copy sees it
            // emptied as well.
            FutureDic.Clear();
        }

        public void Copy(FutureDetailMonitor obj)
        {
            Amount = obj.Amount;
            DealAmount = obj.DealAmount;
            TradingAmount = obj.TradingAmount;
            LastEntrustPrice = obj.LastEntrustPrice;
            LastDealAmount = obj.LastDealAmount;
            // The other monitor's dictionary is shared rather than copied; IsSelected and
            // futureObject are not carried over.
            FutureDic = obj.FutureDic;
        }

        public FutureDetailMonitor()
        {
            IsSelected = true;
            FutureDic = new Dictionary<string, FutureEntrustQueryResponse>();
        }
        #endregion
    }
}
