/*
 * Holds the state of a single algorithmic order: stock, market, side, algorithm type, planned
 * amount, price, times, status, group and slice indexes, plus a thread-safe map of WithdrawInfo
 * entries and a ResponseManger. Properties bound to the view are stored through the base class's
 * expression-keyed GetValue/SetValue helpers, while the rest are plain auto-properties. The
 * constructor makes Responses and OrderManger non-null from the start.
 */
using SELLAFEN;
using SELLAFEN.DataCenter;
using TORREBEX.WPF.Core;
using System;
using System.Collections.Concurrent;

namespace SELLAFEN.AlgoTrade
{
    /// <summary>
    /// 算法订单信息
    /// </summary>
    public class AlgoEntrustInfo : ViewModelBase
    {
        public AlgoEntrustInfo()
        {
            // Created here so callers can add entries without a null check; the concurrent
            // dictionary lets several threads add or read entries keyed by int at once.
            Responses = new ConcurrentDictionary<int, WithdrawInfo>();
            isFinished = false;
            OrderManger = new ResponseManger();
        }
        public string StockName
        {
            get
            {
                return GetValue(() => this.StockName);
            }
            set
            {
                SetValue(() => this.StockName, value);
            }
        }
        public string StockCode
        {
            get
            {
                return GetValue(() => this.StockCode);
            }
            set
            {
                SetValue(() => this.StockCode, value);
            }
        }
        /// <summary>
        /// 证券交易市场，0：上海，1：深圳
        /// </summary>
        public string Martket { get; set; }
        public EntrustBS EntrustBS { get; set; }
        public AlgorithmicType AlgorithmicType { get; set; }
        public ResponseManger OrderManger
        {
            get
            {
                return GetValue(() => this.OrderManger);
            }
            set
            {
                SetValue(() => this.OrderManger, value);
            }
        }
        public int PlanAmount { get; set; }
        public double OrderPrice
        {
            get
            {
                return GetValue(() => this.OrderPrice);
            }
            set
            {
                SetValue(() => this.OrderPrice, value);
            }
        }
        /// <summary>
        /// Plain auto-property, so unlike StockName or Status its changes do not go through
        /// SetValue.
        /// </summary>
        public bool isFinished { get; set; }
        public DateTime EntrustTime
        {
            get
            {
                return GetValue(() => this.EntrustTime);
            }
            set
            {
                SetValue(() => this.EntrustTime, value);
            }
        }
        /// <summary>
        /// Nullable: stays null until a stop time is assigned.
        /// </summary>
        public DateTime? StopTime { get; set; }
        public AlgoTradeStatus Status
        {
            get
            {
                return GetValue(() => this.Status);
            }
            set
            {
                SetValue(() => this.Status, value);
            }
        }
        public string GroupID
        {
            get
            {
                return GetValue(() => this.GroupID);
            }
            set
            {
                SetValue(() => this.GroupID, value);
            }
        }
        public string TriggerKey { get; set; }
        public int EntrustSliceIndex { get; set; }
        public ConcurrentDictionary<int, WithdrawInfo> Responses { get; set; }
        /// <summary>
        /// Only code in the same assembly can set this, while EntrustSliceIndex is publicly
        /// settable.
        /// </summary>
        public int SliceIndex { get; internal set; }
        public void UpdateResponse(StockEntrustQueryResponse befor, StockEntrustQueryResponse after) { }
    }
}
