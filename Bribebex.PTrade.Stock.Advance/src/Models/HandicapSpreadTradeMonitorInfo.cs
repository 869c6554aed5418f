/*
 * Tracks one stock for spread trading. Quote snapshots for the stock and an optional target stock
 * are cached. A System.Timers timer, started by StartMonitor and stopped by StopMonitor,
 * periodically turns the cached quotes into change percentages and basis values, then invokes a
 * callback set through SetHandleMonitorAction. Order records are kept in a dictionary keyed by
 * entrust number and fed by HandleEntrustResponse, HandleEntrustInfo and UpdateEntrustInfos, and
 * each of these recomputes Position and LastBuyPrice. One lock object serializes the tick, the
 * order updates and the start, stop and reset calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using QUABERIX.Common.Models;
using Bribebex.PTrade.Core;
using System.Timers;
using System.Runtime.Serialization;
using Bribebex.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public partial class HandicapSpreadTradeMonitorInfo : BindableBase
    {
        /// <summary>
        /// Serializes the timer tick with start, stop, reset and every change to _entrustInfos;
        /// UpdateIntent relies on its callers already holding it.
        /// </summary>
        private readonly object _thisLock;
        private Timer _timer;
        /// <summary>
        /// Runs at the end of each tick that has usable quotes, receiving this instance and the
        /// monitored stock's snapshot; while null, ticks only refresh the displayed values.
        /// </summary>
        private Action<HandicapSpreadTradeMonitorInfo, QUABERIX.Common.Models.QuoteSnapshot> _handleMonitorAction;
        /// <summary>
        /// Keyed by entrust number; a key holds either a placeholder made by HandleEntrustResponse
        /// or the latest queried record, and UpdateIntent derives Position and LastBuyPrice from
        /// these values.
        /// </summary>
        private Dictionary<string, EntrustQryResponse> _entrustInfos;
        /// <summary>
        /// Latest snapshots, written by HandleQuoteSnapshot without taking the lock and read by the
        /// tick; null means no matching snapshot since the last start or reset.
        /// </summary>
        private QUABERIX.Common.Models.QuoteSnapshot _currentMonitorQuote;
        private QUABERIX.Common.Models.QuoteSnapshot _targetMonitorQuote;
        private int _groupId;
        private double _priceInterval;
        private HandicapSpreadEntrustStatus _entrustStatus;

        public HandicapSpreadTradeMonitorInfo()
        {
            _thisLock = new object();
            _entrustInfos = new Dictionary<string, EntrustQryResponse>();
            // New monitors start selected.
            IsChecked = true;
        }

        public int GroupId
        {
            get { return _groupId; }
            set { _groupId = value; }
        }

        public double PriceInterval
        {
            get { return _priceInterval; }
            set { _priceInterval = value; }
        }

        /// <summary>
        /// Tick period in seconds; the timer works in milliseconds, so 3 becomes 3000. The callback
        /// only adjusts a timer that already exists, and StartMonitor reads this value when it
        /// first creates the timer.
        /// </summary>
        public int TimeInterval
        {
            get { return GetValue(() => TimeInterval); }
            set
            {
                SetValue(() => TimeInterval, value,
                    () => {
                        if (_timer != null)
                        {
                            _timer.Interval = value * 1000;
                        }
                    }
                );
            }
        }

        public HandicapSpreadEntrustStatus EntrustStatus
        {
            get { return _entrustStatus; }
            set { _entrustStatus = value; }
        }

        public bool IsMonitoring
        {
            get { return MonitorStatus == HandicapSpreadTradeMonitorStatus.Monitoring; }
        }

        public HandicapSpreadTradeMonitorParameter MonitorParameter
        {
            get { return GetValue(() => MonitorParameter); }
            set { SetValue(() => MonitorParameter, value); }
        }

        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        public HandicapSpreadTradeMonitorStatus MonitorStatus
        {
            get { return GetValue(() => MonitorStatus); }
            set { SetValue(() => MonitorStatus, value); }
        }

        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        public string MarketCode
        {
            get { return GetValue(() => MarketCode); }
            set { SetValue(() => MarketCode, value); }
        }

        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        public int Position
        {
            get { return GetValue(() => Position); }
            set { SetValue(() => Position, value); }
        }

        public double LastBuyPrice
        {
            get { return GetValue(() => LastBuyPrice); }
            set { SetValue(() => LastBuyPrice, value); }
        }

        public double CurrentBuyBasis
        {
            get { return GetValue(() => CurrentBuyBasis); }
            set { SetValue(() => CurrentBuyBasis, value); }
        }

        public double CurrentSellBasis
        {
            get { return GetValue(() => CurrentSellBasis); }
            set { SetValue(() => CurrentSellBasis, value); }
        }

        public double UpDownPercent
        {
            get { return GetValue(() => UpDownPercent); }
            set { SetValue(() => UpDownPercent, value); }
        }

        public double TargetUpDownPercent
        {
            get { return GetValue(() => TargetUpDownPercent); }
            set { SetValue(() => TargetUpDownPercent, value); }
        }

        public void SetHandleMonitorAction(Action<HandicapSpreadTradeMonitorInfo, QUABERIX.Common.Models.QuoteSnapshot> action)
        {
            _handleMonitorAction = action;
        }

        /// <summary>
        /// With batchFlag false the whole parameter object is replaced. With batchFlag true,
        /// MonitorParameter must already be set, and only the listed fields are copied into it, so
        /// fields such as TargetStockCode keep their per-stock values. The entrust amount comes
        /// from the SH field when ExchangeType is "SH" and from the SZ field for any other value.
        /// </summary>
        public void UpdateMonitorParameter(HandicapSpreadTradeMonitorParameter monitorParemater, bool batchFlag = false)
        {
            if (batchFlag == false)
            {
                MonitorParameter = monitorParemater;
                return;
            }

            MonitorParameter.BuyBasis = monitorParemater.BuyBasis;
            MonitorParameter.SellBasis = monitorParemater.SellBasis;
            MonitorParameter.TargetDownPercent = monitorParemater.TargetDownPercent;
            MonitorParameter.TargetUpPercent = monitorParemater.TargetUpPercent;
            MonitorParameter.SpreadPitfall = monitorParemater.SpreadPitfall;
            MonitorParameter.RiseDifferenceLimit = monitorParemater.RiseDifferenceLimit;
            MonitorParameter.EntrustAmount = (ExchangeType == "SH" ? monitorParemater.SSEntrustAmount : monitorParemater.SZEntrustAmount);
        }

        /// <summary>
        /// Does nothing if already monitoring. The timer is created once, with TimeInterval
        /// converted to milliseconds; a TimeInterval of zero or less makes the System.Timers.Timer
        /// constructor throw.
        /// </summary>
        public void StartMonitor()
        {
            lock (_thisLock)
            {
                if (IsMonitoring == false)
                {
                    if (_timer == null)
                    {
                        var interval = TimeInterval * 1000;
                        _timer = new Timer(interval);
                        _timer.Elapsed += _timer_Elapsed;
                    }

                    // Dropping cached snapshots makes ticks wait for fresh quotes instead of
                    // acting on ones received before the last stop.
                    _currentMonitorQuote = null;
                    _targetMonitorQuote = null;

                    _timer.Start();
                    MonitorStatus = HandicapSpreadTradeMonitorStatus.Monitoring;
                }
            }
        }

        /// <summary>
        /// Stops ticks and returns the order state to Normal; cached quotes and order records are
        /// kept, and StartMonitor later clears only the quotes.
        /// </summary>
        public void StopMonitor()
        {
            lock (_thisLock)
            {
                if (IsMonitoring == true)
                {
                    _timer?.Stop();

                    EntrustStatus = HandicapSpreadEntrustStatus.Normal;
                    MonitorStatus = HandicapSpreadTradeMonitorStatus.NoMonitoring;
                }
            }
        }
        
        /// <summary>
        /// Clears quotes, percentages and all order records, then recomputes. With an empty
        /// dictionary Position becomes 0, while LastBuyPrice keeps its old value because no
        /// matching entrust is found.
        /// </summary>
        public void ResetMonitor()
        {
            lock (_thisLock)
            {
                _currentMonitorQuote = null;
                _targetMonitorQuote = null;
                UpDownPercent = TargetUpDownPercent = 0;
                EntrustStatus = HandicapSpreadEntrustStatus.Normal;
                _entrustInfos.Clear();

                UpdateIntent();
            }
        }

        /// <summary>
        /// Snapshots arriving while not monitoring are dropped. One snapshot fills both slots when
        /// StockCode equals the target code, and snapshots for other products are ignored.
        /// </summary>
        public void HandleQuoteSnapshot(QUABERIX.Common.Models.QuoteSnapshot snapshot)
        {
            if (!IsMonitoring)
            {
                return;
            }

            if(snapshot.ProdCode == StockCode)
            {
                _currentMonitorQuote = snapshot;
            }

            if(snapshot.ProdCode == MonitorParameter.TargetStockCode)
            {
                _targetMonitorQuote = snapshot;
            }
        }

        public void HandleEntrustResponse(string entrustNo, char entrustBS, double entrustPrice)
        {
            lock (_thisLock)
            {
                // A placeholder is added only for an unknown entrust number, so it never
                // overwrites a record HandleEntrustInfo already stored; it lets the order be
                // tracked before a query result arrives.
                if (_entrustInfos.ContainsKey(entrustNo) == false)
                {
                    EntrustQryResponse fakeResponse = new EntrustQryResponse();
                    fakeResponse.EntrustNo = entrustNo;
                    fakeResponse.EntrustBS = entrustBS;
                    fakeResponse.StockCode = StockCode;
                    fakeResponse.ExchangeType = ExchangeType;
                    fakeResponse.EntrustProp = "0";
                    fakeResponse.EntrustStatus = '0';
                    fakeResponse.EntrustPrice = entrustPrice;

                    _entrustInfos.Add(entrustNo, fakeResponse);
                }

                UpdateIntent();
            }
        }

        /// <summary>
        /// Inserts or replaces the record for its entrust number, so a queried record replaces the
        /// placeholder and each later update replaces the earlier one.
        /// </summary>
        public void HandleEntrustInfo(EntrustQryResponse entrustInfo)
        {
            lock (_thisLock)
            {
                if (_entrustInfos.ContainsKey(entrustInfo.EntrustNo))
                {
                    _entrustInfos[entrustInfo.EntrustNo] = entrustInfo;
                }
                else
                {
                    _entrustInfos.Add(entrustInfo.EntrustNo, entrustInfo);
                }

                UpdateIntent();
            }
        }

        /// <summary>
        /// Only refreshes entrust numbers already tracked; records for unknown numbers are skipped,
        /// so a batch query adds no new orders to this monitor. UpdateIntent runs once after the
        /// whole batch.
        /// </summary>
        public void UpdateEntrustInfos(List<EntrustQryResponse> entrustInfos)
        {
            lock (_thisLock)
            {
                foreach (var entrustInfo in entrustInfos)
                {
                    if (_entrustInfos.ContainsKey(entrustInfo.EntrustNo))
                    {
                        _entrustInfos[entrustInfo.EntrustNo] = entrustInfo;
                    }
                }

                UpdateIntent();
            }
        }

        /// <summary>
        /// Returns a new list copied under the lock, holding cancelable records of the given side,
        /// so callers can iterate it while orders keep changing; an empty list means nothing to
        /// cancel.
        /// </summary>
        public List<EntrustQryResponse> GetEntrustingInfos(char entrustBS)
        {
            List<EntrustQryResponse> list = new List<EntrustQryResponse>();

            lock (_thisLock)
            {
                list = _entrustInfos.Values.Where(i => i.CanCancel && i.EntrustBS == entrustBS).ToList();
            }

            return list;
        }
        
        /// <summary>
        /// Stopping the timer while a tick runs keeps further Elapsed events from queuing behind
        /// the lock; the finally block restarts it even when the callback throws, so one failure
        /// does not end monitoring.
        /// </summary>
        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (_thisLock)
            {
                if (IsMonitoring)
                {
                    _timer.Stop();
                    try
                    {
                    // Read once so a snapshot arriving mid-tick can't swap the quote between the
                    // null check and the callback.
                    var currentQuote = _currentMonitorQuote;
                    if (currentQuote != null)
                    {
                        // The target snapshot is required only when a target stock code is set;
                        // without one the tick runs on the monitored stock alone and
                        // TargetUpDownPercent keeps its last value.
                        if (string.IsNullOrEmpty(MonitorParameter.TargetStockCode) || _targetMonitorQuote != null)
                        {
                            // ChangePct is divided by 100, so 2.5 becomes 0.025.
                            UpDownPercent = (Double)currentQuote.ChangePct /100;
                            if (_targetMonitorQuote != null)
                            {
                                TargetUpDownPercent = (Double)_targetMonitorQuote.ChangePct / 100;
                            }

                            var buyPrice = QuoteHelper.GetHandicapPrice(currentQuote, Handicap.Buy1);
                            var sellPrice = QuoteHelper.GetHandicapPrice(currentQuote, Handicap.Sell1);

                            // Differences are rounded by formatting with "0.###" and converting
                            // back: Sell1 10.05 minus Buy1 10.02 gives 0.030000000000001137,
                            // stored as 0.03. CurrentSellBasis measures Sell1 against LastBuyPrice
                            // the same way.
                            CurrentBuyBasis = Bribebex.Core.ObjectHelper.CastTo((sellPrice - buyPrice).ToString("0.###"), 0.0);
                            CurrentSellBasis = Bribebex.Core.ObjectHelper.CastTo((sellPrice - LastBuyPrice).ToString("0.###"), 0.0);

                            // Position and LastBuyPrice are refreshed before the callback so it
                            // reads current values.
                            UpdateIntent();
                            _handleMonitorAction?.Invoke(this, currentQuote);
                        }
                    }
                    }
                    finally
                    {
                        _timer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Callers hold _thisLock. LastBuyPrice takes the BusinessPrice of the last entrust flagged
        /// '1' with a positive BusinessAmount, in the dictionary's enumeration order, and stays
        /// unchanged when none exists. Position is the total BusinessAmount flagged '1' minus that
        /// flagged '2': amounts of 500 and 300 against 200 give 600.
        /// </summary>
        private void UpdateIntent()
        {
            var lastEntrust = _entrustInfos.Values.LastOrDefault(i=>i.EntrustBS == '1' && i.BusinessAmount > 0);
            if (lastEntrust != null)
            {
                LastBuyPrice = lastEntrust.BusinessPrice;
            }

            var totalBuy = _entrustInfos.Values.Where(i => i.EntrustBS == '1').Sum(i => i.BusinessAmount);
            var totalSell = _entrustInfos.Values.Where(i => i.EntrustBS == '2').Sum(i => i.BusinessAmount);
            Position = totalBuy - totalSell;
        }

        /// <summary>
        /// 反序列化后
        /// 重置状态
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            // StartMonitor skips when IsMonitoring is true, so a restored Monitoring status with
            // no running timer would leave the item impossible to start.
            MonitorStatus = HandicapSpreadTradeMonitorStatus.NoMonitoring;
        }
    }
}
