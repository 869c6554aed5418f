/*
 * A sell strategy that passes when the last price is at or below the previous close. It can also
 * require that the previous close equals the prior day's K-line UpPrice. Verify caches the
 * previous close from the snapshot and the UpPrice from a day K-line query in two private fields.
 * While a field is zero, later calls try to load it again. Reset clears both caches, and Clone
 * copies only the configurable settings, so a copy starts with empty caches.
 */
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Bribebex.PTrade.Core;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    /// <summary>
    /// 最新价小于昨收价卖出策略
    /// </summary>
    public class SellAtLastPriceLessThenPreCloseStrategy : Strategy
    {
        private DateTime _beginTime;
        private DateTime _endTime;
        /// <summary>
        /// When true, Verify adds the check that the previous close matches the prior day's
        /// UpPrice.
        /// </summary>
        private bool _checkPreCloseLimitUp;
        /// <summary>
        /// Previous close taken from the first snapshot whose PreClose is nonzero; zero means it
        /// has not been loaded yet.
        /// </summary>
        private decimal _preClosePrice;
        /// <summary>
        /// UpPrice from the prior day's K-line, loaded only when CheckPreCloseLimitUp is on; zero
        /// means it has not been loaded yet.
        /// </summary>
        private decimal _preClosingPrice;
        private TriggerHandicap _entrustHandicap;

        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        [DisplayName("开始时间")]
        public override DateTime BeginTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _beginTime;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _beginTime = value;
        }

        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        [DisplayName("结束时间")]
        public override DateTime EndTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _endTime;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _endTime = value;
        }

        [DisplayName("昨日涨停价收盘")]
        public bool CheckPreCloseLimitUp
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _checkPreCloseLimitUp;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _checkPreCloseLimitUp = value;
        }

        [DisplayName("委托价格")]
        public override TriggerHandicap EntrustHandicap
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _entrustHandicap;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _entrustHandicap = value;
        }

        [JsonIgnore]
        private decimal PreClosePrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _preClosePrice;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _preClosePrice = value;
        }

        /// <summary>
        /// The two cached prices are runtime state, so JsonIgnore keeps them out of the serialized
        /// settings.
        /// </summary>
        [JsonIgnore]
        private decimal PreClosingPrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _preClosingPrice;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _preClosingPrice = value;
        }

        /// <summary>
        /// The limit-up check is off by default, so a new instance compares only the last price
        /// with the previous close.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Initialize()
        {
            StrategyType = StrategyType.SellAtLastPriceLessThenPreClose;
            EntrustBS = '2';
            BeginTime = DateTime.Today.AddHours(9.0);
            EndTime = DateTime.Today.AddHours(15.0);
            CheckPreCloseLimitUp = false;
            EntrustHandicap = TriggerHandicap.DownPrice;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Verify(QuoteSnapshot snapshot)
        {
            // The value is read only while the cache is empty. If PreClose is zero, the next
            // snapshot tries again.
            if (PreClosePrice == decimal.Zero)
            {
                PreClosePrice = snapshot.PreClose;
            }
            if (CheckPreCloseLimitUp)
            {
                if (PreClosingPrice == decimal.Zero)
                {
                    // Asks for one day K-line at offset -1 from the snapshot's market date,
                    // searching backward with forward rights recovery.
                    var klines = QuoteHelper.GetKLineByOffset(snapshot.ProdCode, snapshot.MarketCode, KLinePeriod.Day, snapshot.MarketDate, -1, 1, SearchDirection.Backward, RightRecoveryMode.Forward, null);
                    if (klines == null || klines.Count < 1)
                    {
                        // A missing K-line leaves PreClosingPrice at zero, so the lookup runs
                        // again on the next Verify call.
                        LogAction?.Invoke(string.Format(StringDecryptor.Get(113100), StrategyKey));
                        return false;
                    }
                    PreClosingPrice = klines[0].UpPrice;
                }
                // Decimal equality is exact. For example, a previous close of 11.00 with UpPrice
                // 11.00 continues, while 10.80 against 11.00 logs and fails.
                if (PreClosePrice == decimal.Zero || PreClosingPrice == decimal.Zero || PreClosePrice != PreClosingPrice)
                {
                    LogAction?.Invoke(string.Format(StringDecryptor.Get(113154), StrategyKey, PreClosePrice, PreClosingPrice));
                    return false;
                }
            }
            // Example: with a previous close of 11.00, a last price of 11.01 fails and 10.99 or
            // 11.00 passes. If PreClosePrice is still zero with the check off, any positive last
            // price fails here.
            if (snapshot.LastPrice > PreClosePrice)
            {
                LogAction?.Invoke(string.Format(StringDecryptor.Get(113218), StrategyKey, snapshot.LastPrice, PreClosePrice));
                return false;
            }
            // The log message is built from parts, and the limit-up prices are added only when
            // that check ran.
            var message = string.Format(StringDecryptor.Get(113280), StrategyKey, snapshot.DataTime);
            if (CheckPreCloseLimitUp)
            {
                message += string.Format(StringDecryptor.Get(113318), PreClosePrice, PreClosingPrice);
            }
            message += string.Format(StringDecryptor.Get(113360), snapshot.LastPrice, PreClosePrice);
            LogAction?.Invoke(message);
            return true;
        }

        /// <summary>
        /// Clearing both caches makes the next Verify reload the previous close and repeat the
        /// K-line lookup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Reset()
        {
            PreClosePrice = decimal.Zero;
            PreClosingPrice = decimal.Zero;
        }

        /// <summary>
        /// The cached prices are not copied, so the clone loads its own on its first Verify call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            return new SellAtLastPriceLessThenPreCloseStrategy
            {
                BeginTime = BeginTime,
                EndTime = EndTime,
                CheckPreCloseLimitUp = CheckPreCloseLimitUp,
                EntrustHandicap = EntrustHandicap
            };
        }
    }
}
