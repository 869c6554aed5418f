/*
 * A sell strategy that passes only when the last traded price has fallen to or below the cost
 * price returned by MultiStrategyTradeService. Initialize sets the default time window and entrust
 * settings. Each Verify call fetches the cost again and stores it in CostPrice, which Reset zeroes
 * and Clone leaves out, so a copy carries only the time window and entrust handicap.
 */
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    public class SellAtBreakEvenCallAutionStrategy : Strategy
    {
        private DateTime _beginTime;
        private DateTime _endTime;
        private TriggerHandicap _entrustHandicap;
        /// <summary>
        /// Holds the cost price from the most recent Verify call; 0.0 means no cost price was
        /// available.
        /// </summary>
        private double _costPrice;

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

        [DisplayName("委托价格")]
        public override TriggerHandicap EntrustHandicap
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _entrustHandicap;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _entrustHandicap = value;
        }

        /// <summary>
        /// The cost is fetched at run time, so JsonIgnore keeps it out of the saved strategy
        /// settings.
        /// </summary>
        [JsonIgnore]
        private double CostPrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _costPrice;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _costPrice = value;
        }


        /// <summary>
        /// Defaults to a window from 09:00 to 15:00 on the current date, with EntrustBS set to '2'
        /// and the DownPrice handicap.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Initialize()
        {
            StrategyType = StrategyType.SellAtBreakEvenCallAution;
            EntrustBS = '2';
            BeginTime = DateTime.Today.AddHours(9.0);
            EndTime = DateTime.Today.AddHours(15.0);
            EntrustHandicap = TriggerHandicap.DownPrice;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Verify(QuoteSnapshot snapshot)
        {
            CostPrice = MultiStrategyTradeService.GetCostPrice(snapshot.ProdCode, snapshot.MarketCode);
            // A zero cost fails the check, so the strategy never triggers without a cost price.
            if (DoubleHelper.DoubleEquals(CostPrice, 0.0))
            {
                return false;
            }
            // Example: with a cost of 10.00, a last price of 10.05 logs and returns false, while
            // 9.98 or 10.00 goes on to pass.
            if (DoubleHelper.DoubleGreaterThan(ObjectHelper.CastTo<double>(snapshot.LastPrice, 0.0), CostPrice))
            {
                LogAction?.Invoke(string.Format(StringDecryptor.Get(113402), StrategyKey, ObjectHelper.CastTo<double>(snapshot.LastPrice, 0.0), CostPrice));
                return false;
            }
            // Reaching this point means the last price is at or below the cost, so the trigger is
            // logged together with the snapshot time.
            LogAction?.Invoke(string.Format(StringDecryptor.Get(113460), StrategyKey, snapshot.DataTime, ObjectHelper.CastTo<double>(snapshot.LastPrice, 0.0), CostPrice));
            return true;
        }

        /// <summary>
        /// Only the fetched cost is cleared, because Verify reloads it on its next call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Reset()
        {
            CostPrice = 0.0;
        }

        /// <summary>
        /// Only the user-set properties are copied, so the copy's CostPrice stays 0.0 until its own
        /// Verify call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            return new SellAtBreakEvenCallAutionStrategy
            {
                BeginTime = BeginTime,
                EndTime = EndTime,
                EntrustHandicap = EntrustHandicap
            };
        }
    }
}
