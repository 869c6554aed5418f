/*
 * Moves the trade settings' slice index forward to the first slice whose stored trigger time is
 * still in the future.
 */
namespace SELLAFEN.AlgoTrade
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public class AlgoStepTimerTradeMonitor : AlgoTradeMonitor
    {
        [JsonProperty]
        public List<DateTime> TrigerTimes;

        /// <summary>
        /// Starts at the current index, or 0 if it is negative, so the index never moves back;
        /// TrigerTimes must hold SliceCount entries. Times 10:00, 10:05 and 10:10 at 10:06 give
        /// index 2; with no future time left, the index becomes SliceCount.
        /// </summary>
        protected override void CorrectSliceIndex()
        {
            bool found = false;
            for (int i = Math.Max(base.TradeSetings.SliceIndex, 0); i < base.TradeSetings.SliceCount; i++)
            {
                if (DateTime.Now < this.TrigerTimes[i])
                {
                    base.TradeSetings.SliceIndex = i;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                base.TradeSetings.SliceIndex = base.TradeSetings.SliceCount;
            }
        }

        public AlgoStepTimerTradeMonitor()
        {
            this.TrigerTimes = new List<DateTime>();
        }
    }
}
