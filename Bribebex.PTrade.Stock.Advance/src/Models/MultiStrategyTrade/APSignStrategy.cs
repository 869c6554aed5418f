/*
 * Abstract base for the AP-family strategies. It limits the allowed market codes to seven AP
 * strategy names and adds a pause flag and a timer slot, both kept out of JSON.
 */
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Timers;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Core.Models;
using Bribebex.PTrade.Stock.Advance.Attributes;
using Bribebex.TradeApi;
using Timer = System.Timers.Timer;
using TimeSpan = System.TimeSpan;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    public abstract class APSignStrategy : Strategy
    {

        protected override string[] AllowMarketCodes
        {
            get
            {
                // Built with nameof, so each code is exactly the SegmentStrategyType member name;
                // a new array is returned on every read.
                return new string[]
                {
                    nameof(SegmentStrategyType.APSell_RiseFall),
                    nameof(SegmentStrategyType.APSell_Gain),
                    nameof(SegmentStrategyType.APSell),
                    nameof(SegmentStrategyType.APBuy_RiseFall),
                    nameof(SegmentStrategyType.APBuy),
                    nameof(SegmentStrategyType.APLowerBuy),
                    nameof(SegmentStrategyType.APHalt)
                };
            }
        }
        protected APSignStrategy()
        {
        }

        [JsonIgnore]
        public bool IsPausing
        {
            // Read and written through the base class's GetValue/SetValue, keyed by this property,
            // rather than through a backing field.
            get { return GetValue(() => IsPausing); }
            set { SetValue(() => IsPausing, value); }
        }

        [JsonIgnore]
        public Timer APStrategyTimer { get; set; }

    }
}
