/*
 * Tracks one stock leg of an order. UpdateDic stores each entrust query response in StockDic by
 * EntrustNo and, while holding syncHelper, recomputes DealAmount, TradingAmount, LastEntrustPrice
 * and FinishPercent over every stored entrust. InitDic handles the day rollover: given a time from
 * another day, it moves all filled amounts into LastDealAmount and empties the dictionary, so the
 * totals keep counting earlier fills. IsSelected follows the state of UnderlyingObject, and
 * setting UnderlyingObject re-applies that rule.
 */
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// 现货 
    /// </summary>
    public class StockDetailMonitor : ViewModelBase
    {
        /// <summary>
        /// 是否选中
        /// </summary>
        [JsonIgnore]
        public bool IsSelected
        {
            get { return this.GetValue(() => IsSelected); }
            set
            {
                // Selection rule: no underlying object forces true, a state of Enable forces
                // false, and any other state takes the given value; the constructor therefore
                // always starts the flag as true.
                if(UnderlyingObject == null)
                    SetValue(() => IsSelected, true);
                else
                {
                    if (UnderlyingObject.State != StockListStates.Enable)
                        this.SetValue(() => IsSelected, value);
                    else
                        this.SetValue(() => IsSelected, false);
                }
            }
        }

        public bool IsHoldSelected
        { 
            get { return this.GetValue(() => IsHoldSelected); }
            set { this.SetValue(() => IsHoldSelected, value); } 
        }

        public StockAttributes UnderlyingObject
        {
            get { return this.GetValue(() => UnderlyingObject); }
            set
            {
                this.SetValue(() => UnderlyingObject, value);
                // Running the setter again with the current value re-checks the rule against the
                // new object's state; for example, a selected row becomes unselected when the new
                // object is Enable.
                if(value != null)
                    IsSelected = IsSelected; //比如修改了code
            }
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
        /// 完成百分比
        /// </summary>
        public double FinishPercent
        {
            get { return this.GetValue(() => FinishPercent); }
            set { this.SetValue(() => FinishPercent, value); } 
        }

        public int TotalAmount
        {
            get { return this.GetValue(() => TotalAmount); }
            set { this.SetValue(() => TotalAmount, value); }
        }
        
        /// <summary>
        /// 持仓
        /// </summary>
        public int HoldAmount
        {
            get { return this.GetValue(() => HoldAmount); }
            set { this.SetValue(() => HoldAmount, value); }
        }

        /// <summary>
        /// 计划委托数量
        /// </summary>
        public int Amount
        {
            get { return this.GetValue(() => Amount); }
            set { this.SetValue(() => Amount, value); } 
        }
        
        /// <summary>
        /// 撤销数量
        /// </summary>
        public int WithdrawAmount
        {
            get { return this.GetValue(() => WithdrawAmount); }
            set { this.SetValue(() => WithdrawAmount, value); }
        }

        /// <summary>
        /// 上一委托日成交数量
        /// </summary>
        public int LastDealAmount { get; set; }

        #region 实现逻辑
        /// <summary>
        /// 股票委托字典
        /// </summary>
        public Dictionary<string, StockEntrustQueryResponse> StockDic { get; set; }
        
        private readonly object syncHelper = new object();

        public StockDetailMonitor()
        {
            IsSelected = true;
            StockDic = new Dictionary<string, StockEntrustQueryResponse>();
        }

        public void Copy(StockDetailMonitor obj)
        {
            DealAmount = obj.DealAmount;
            TradingAmount = obj.TradingAmount;
            LastEntrustPrice = obj.LastEntrustPrice;
            FinishPercent = obj.FinishPercent;
            TotalAmount = obj.TotalAmount;
            HoldAmount = obj.HoldAmount;
            Amount = obj.Amount;
            WithdrawAmount = obj.WithdrawAmount;
            LastDealAmount = obj.LastDealAmount;
            // The dictionary reference is shared, not copied; IsSelected, IsHoldSelected and
            // UnderlyingObject are not carried over.
            StockDic = obj.StockDic;
        }

        /// <summary>
        /// 更新字典中某订单的状态/成交量
        /// </summary>
        public void UpdateDic(StockEntrustQueryResponse response)
        {
            lock (syncHelper)
            {
                // Entries are keyed by EntrustNo, so a newer response for the same entrust
                // replaces the old one and its fills are summed only once.
                if (StockDic.ContainsKey(response.EntrustNo))
                {
                    StockDic[response.EntrustNo] = response;
                }
                else
                {
                    StockDic.Add(response.EntrustNo, response);
                }
                // Totals restart from LastDealAmount on each call, so the result is earlier-day
                // fills plus every stored entrust's BusinessAmount.
                var dealAmount = LastDealAmount;
                var tradingAmount = 0;
                LastEntrustPrice = 0;
                foreach (var kv in StockDic)
                {
                    var obj = kv.Value;
                    dealAmount += obj.BusinessAmount;
                    // Only entrusts still trading add their unfilled remainder; for example, 300
                    // entrusted with 100 filled adds 200. LastEntrustPrice ends as the price of
                    // the last such entrust in enumeration order, or 0 if there is none.
                    if (ArbitrageHelper.IsStockOnTrading(obj))
                    {
                        tradingAmount += obj.EntrustAmount - obj.BusinessAmount;
                        LastEntrustPrice = obj.EntrustPrice;
                    }
                }
                TradingAmount = tradingAmount;
                DealAmount = dealAmount;
                // FinishPercent is DealAmount as a percentage of Amount; for example, 50 dealt of
                // 200 gives 25. When Amount is 0, FinishPercent keeps its previous value.
                if (Amount != 0)
                    FinishPercent = (double)DealAmount / Amount * 100;
            }
        }

        public void InitDic(DateTime time)
        {
            // A time on the same day leaves everything untouched, so only a time from another day
            // triggers the rollover.
            if (time.Date == DateTime.Now.Date)
                return;
            foreach (var kv in StockDic)
            {
                var obj = kv.Value;
                // Fills are moved into LastDealAmount before clearing, so later UpdateDic calls
                // still include them in DealAmount.
                LastDealAmount += obj.BusinessAmount;
            }
            StockDic.Clear();
        }
        #endregion

    }
}
