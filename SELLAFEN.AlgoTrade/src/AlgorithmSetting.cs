/*
 * Holds the run-time state of one algorithmic order: its trigger window, slice position and count,
 * step, status and side. Only TriggerBeginTime and TriggerEndTime go through the base
 * GetValue/SetValue helpers; the other members are plain auto-properties.
 */
namespace SELLAFEN.AlgoTrade
{
    using TORREBEX.WPF.Core;
    using System;
    public class AlgorithmSetting : ViewModelBase
    {
        public AlgorithmSetting()
        {
            // A value of -1 means no slice has been chosen yet, so any code that reads the index
            // must allow for a value below 0.
            this.SliceIndex = -1;
        }

        public int Offset { get; set; }

        public DateTime NextTradeTime { get; set; }

        public DateTime TriggerBeginTime
        {
            get
            {
                return base.GetValue<DateTime>(() => this.TriggerBeginTime);
            }
            set
            {
                base.SetValue<DateTime>(() => this.TriggerBeginTime, value);
            }
        }

        /// <summary>
        /// Nullable, so the absence of a recorded suspend can be told apart from a real time.
        /// </summary>
        public DateTime? LastSuspendTime { get; set; }

        public DateTime TriggerEndTime
        {
            get
            {
                return base.GetValue<DateTime>(() => this.TriggerEndTime);
            }
            set
            {
                base.SetValue<DateTime>(() => this.TriggerEndTime, value);
            }
        }

        public int Step { get; set; }

        public int SliceIndex { get; set; }

        public int SliceCount { get; set; }

        public CommissionType Handicap { get; set; }

        public AlgorithmicType AlgorithmicType { get; set; }

        public bool NeedStop { get; set; }

        public AlgoTradeStatus TradeStatus { get; set; }

        public EntrustBS EntrustBS { get; set; }

        public int ContineOrderStep { get; set; }

        public int WithdrawSpan { get; set; }

        /// <summary>Key that the monitor's delayed follow-up orders are added under.</summary>
        public string TriggerKey { get; set; }
    }
}
