/*
 * Edits the settings of a handicap spread trade in a configuration dialog. The constructor fills
 * the handicap choices with the five bid price levels. SetParameterValue copies a
 * HandicapSpreadTradeParameter into the bound properties, and IsValid converts the two rates back
 * before the base check runs. The two rates are shown as percentages and stored as fractions.
 */
using Bribebex.PTrade.Core;
using System.Collections.ObjectModel;
using Bribebex.PTrade.Stock.Advance.Models;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class HandicapSpreadTradeConfigViewModel : ConfigDialog
    {
        public HandicapSpreadTradeConfigViewModel(IToolParameter parameter) : base(parameter)
        {
            // The choices are the five bid price levels, listed from level 1 to level 5.
            Handicaps = new ObservableCollection<Handicap>
            {
                Handicap.BidPrice1,
                Handicap.BidPrice2,
                Handicap.BidPrice3,
                Handicap.BidPrice4,
                Handicap.BidPrice5
            };
        }

        public ObservableCollection<Handicap> Handicaps
        {
            get { return GetValue(() => Handicaps); }
            set { SetValue(() => Handicaps, value); }
        }

        public int TimeInterval
        {
            get { return GetValue(() => TimeInterval); }
            set { SetValue(() => TimeInterval, value); }
        }

        public double WithdrawRate
        {
            get { return GetValue(() => WithdrawRate); }
            set { SetValue(() => WithdrawRate, value); }
        }

        public int WithdrawBuyTime
        {
            get { return GetValue(() => WithdrawBuyTime); }
            set { SetValue(() => WithdrawBuyTime, value); }
        }

        public double LimitUpDownPercent
        {
            get { return GetValue(() => LimitUpDownPercent); }
            set { SetValue(() => LimitUpDownPercent, value); }
        }

        public Handicap ClearanceHandicap
        {
            get { return GetValue(() => ClearanceHandicap); }
            set { SetValue(() => ClearanceHandicap, value); }
        }

        protected override void SetParameterValue(IToolParameter parameter)
        {
            // A parameter of any other type fails the cast, so every property keeps its current
            // value.
            var advanceParameter = parameter as HandicapSpreadTradeParameter;
            if (advanceParameter != null)
            {
                TimeInterval = advanceParameter.TimeInterval;
                // The stored fraction is shown as a percentage: 0.05 becomes 5.
                WithdrawRate = advanceParameter.WithdrawRate * 100;
                WithdrawBuyTime = advanceParameter.WithdrawBuyTime;
                LimitUpDownPercent = advanceParameter.LimitUpDownPercent * 100;
                ClearanceHandicap = advanceParameter.ClearanceHandicap;
            }
        }
        protected override bool IsValid()
        {
            // The shown percentages are turned back into fractions before base validation, so 5
            // becomes 0.05. This reverses the scaling done in SetParameterValue.
            WithdrawRate /= 100;
            LimitUpDownPercent /= 100;
            return base.IsValid();
        }
    }
}
