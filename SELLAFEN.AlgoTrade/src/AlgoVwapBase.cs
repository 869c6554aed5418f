/*
 * Keeps a reference price that an algorithmic order is compared against, driven by quote
 * snapshots. The base class sums the deltas of traded amount and balance between snapshots, but
 * only while a time slice is open and no suspension is active, and turns them into a running
 * average trade price. The TWAP subclass records the last price at the start of each time slice
 * and averages those prices instead. StartOrEndTimeSpan(true) must be called before any snapshot
 * counts. SuspendSection derives an average price for one section from its start and end totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TORREBEX.Log;
using QUABERIX.Core;
using System.Runtime.CompilerServices;
using QUABERIX.Common.Models;

namespace SELLAFEN.AlgoTrade
{
    /// <summary>
    /// 比较价格计算基础类
    /// </summary>
    public class AlgoComparePrcieClcBase:TORREBEX.WPF.Core.ViewModelBase
    {
        /// <summary>
        /// Running price computed as accumulated balance over accumulated (scaled) amount, seeded
        /// from the first trading snapshot's last price.
        /// </summary>
        public double? BusinessPirce
        {
            get { return GetValue(() => BusinessPirce); }
            set { SetValue(() => BusinessPirce, value); }
        }

        /// <summary>
        /// 比较价格
        /// </summary>
        public double? ComparePrice
        {
            get { return GetValue(() => ComparePrice); }
            set 
            { 
                SetValue(()=>ComparePrice,value);
            }
        }

        public string StockCode { get; set; }
        public string Market { get; set; }

        private bool inTimeSpan;
        private bool isSuspended;

        /// <summary>
        /// Trading means inside a time slice and not suspended.
        /// </summary>
        protected bool isTrading
        {
            get { return inTimeSpan && !isSuspended; }
        }

        protected QuoteSnapshot LastSnapShot;

        public CompRefType RefType
        {
            get { return GetValue(() => RefType); }
            set { SetValue(() => RefType, value); }
        }

        protected List<SuspendSection> TradeSections;

        protected decimal totalBalance;
        protected decimal totalAmount;

        private object sectionLock;

        public AlgoComparePrcieClcBase() 
        {
            TradeSections = new List<SuspendSection>();
            totalBalance = 0;
            totalAmount = 0;
            sectionLock = new object();
            RefType = CompRefType.BusinessPrice;
        }

        public virtual void UpdateSnapShot(QuoteSnapshot snapshot)
        {
            // Snapshots taken while suspended or outside a time slice are dropped, but once seeded
            // LastSnapShot follows them, so the first delta after a resume excludes the pause.
            if (!isTrading)
            {
                if (LastSnapShot != null)
                    LastSnapShot = snapshot;
                return;
            }
            if (LastSnapShot != null)
            {
                // The amount delta is multiplied by 100 before summing while the balance delta is
                // not; for example, a balance delta of 5000 with an amount delta of 5 gives 5000 /
                // 500 = 10.
                totalAmount += (snapshot.TotalAmount - LastSnapShot.TotalAmount) * 100;
                totalBalance += snapshot.TotalBalance - LastSnapShot.TotalBalance;
                LastSnapShot = snapshot;
                // With no volume accumulated yet, the method returns before dividing by zero,
                // which also skips the ComparePrice update below.
                if (totalAmount == 0)
                    return;
                BusinessPirce = (double)(totalBalance / totalAmount);
            }
            else
            {
                LastSnapShot = snapshot;
                // The first trading snapshot has no earlier snapshot to diff against, so its last
                // price stands in for the average.
                BusinessPirce = (double)(snapshot.LastPrice);
            }

            // In any other reference mode, ComparePrice is left for the subclass to set.
            if (this.RefType == CompRefType.BusinessPrice)
            {
                ComparePrice = BusinessPirce;
            }
        }

        public virtual void StartOrEndTimeSpan(bool isStart)
        {
            if (isStart)
            {
                inTimeSpan = true;
            }
            else
            {
                inTimeSpan = false;
            }
        }

        public virtual void StartOrEndSuspend(bool isStart)
        {
            lock (sectionLock)
            { 
                if (isStart)
                {
                    isSuspended = true;
                }
                else
                {
                    isSuspended = false;
                }
            }
        }
    }

    public class SuspendSection
    {
        public int? StartTime { get; set; }
        public int? EndTime { get; set; }
        public double StartTotalAmount { get; set; }
        public double StartTotalBalance { get; set; }
        public double EndTotalAmount { get; set; }
        public double EndTotalBalance { get; set; }
        public double TotalBalance { get; set; }
        public double TotalAmount { get; set; }
        public double SectionAmount { get; set; }
        public double AvgPrice { get; set; }

        public List<SuspendSection> suspendSection { get; set; }

        public void Clc(QuoteSnapshot shot)
        {
            //评估均价
            if (EndTotalAmount == StartTotalAmount)
            {
                AvgPrice = (double)shot.LastPrice;
            }
            else
            {
                // The totals are differenced directly here and divided by 100 afterwards; for
                // example, a balance change of 10000 over an amount change of 10 gives 10000 / 10
                // / 100 = 10.
                AvgPrice = (EndTotalBalance - StartTotalBalance) / (EndTotalAmount - StartTotalAmount) / 100;
            }
        }
    }


    /// <summary>
    /// TWAP比较阶梯价格创建类
    /// </summary>
    public class TwapComparePrice:AlgoComparePrcieClcBase
    {
        private double currPrice;
        private List<double> twapTimeSpan;
        private double totalPrice;

        public TwapComparePrice() : base()
        {
            currPrice = 0.00;
            twapTimeSpan = new List<double>();
            totalPrice = 0.00;
            // Overrides the base default set just before, so a new TWAP instance compares against
            // the time-slice average.
            RefType = CompRefType.TimeSpan;
        }

        public override void UpdateSnapShot(QuoteSnapshot snapshot)
        {
            // The base call runs first, so BusinessPirce is already updated when ComparePrice is
            // chosen below.
            base.UpdateSnapShot(snapshot);
            if (isTrading)
            {
                if (twapTimeSpan.Count > 0)
                {
                    // The newest entry is the price recorded when the current slice opened; it is
                    // swapped for the live last price. For example, entries [10, 11] with last
                    // price 12 give (10 + 12) / 2 = 11.
                    totalPrice = twapTimeSpan.Sum() - twapTimeSpan.Last() + (double)snapshot.LastPrice;
                    currPrice = totalPrice / twapTimeSpan.Count;
                }
            }

            if (this.RefType == CompRefType.BusinessPrice)
            {
                ComparePrice = BusinessPirce;
            }
            else
            {
                // currPrice stays 0 until a slice start has recorded a price.
                ComparePrice = currPrice;
            }
        }

        public override void StartOrEndTimeSpan(bool isStart)
        {
            base.StartOrEndTimeSpan(isStart);
            if (isStart)
            {
                var snapshot = QuoteHelper.GetSnapshot(StockCode, Market);
                // Last prices below 0.01 are not recorded, so they neither add an entry nor count
                // toward the average.
                if ((double)snapshot.LastPrice >= 0.01)
                    twapTimeSpan.Add((double)snapshot.LastPrice);
                totalPrice = twapTimeSpan.Sum();
                currPrice = totalPrice / twapTimeSpan.Count;
                StringBuilder sb = new StringBuilder();
                twapTimeSpan.ForEach(i => sb.Append("," + i));
            }
            if (this.RefType == CompRefType.BusinessPrice)
            {
                ComparePrice = BusinessPirce;
            }
            else
            {
                ComparePrice = currPrice;
            }
        }
    }
}
