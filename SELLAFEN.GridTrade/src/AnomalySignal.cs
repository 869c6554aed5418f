using System;
using QUABERIX.Common.Models;

namespace SELLAFEN.GridTrade
{
    /// <summary>A fill drawn on the time-sharing chart: its code, side, futures direction, time, price and data-point index (-1 until found).</summary>
    public class AnomalySignal
    {
        public QuoteCode QuoteCode { get; set; }

        public EntrustBS EntrustBS { get; set; }

        public FuturesDirection? Directions { get; set; }

        public DateTime Time { get; set; }

        public double Price { get; set; }

        public int index { get; set; } = -1;
    }
}
