/*
 * View model for a grab-trade configuration dialog built on ConfigDialog. It keeps the tool
 * parameter, and when UseTemplate is turned on it loads a GrabTradeParameter's values into its
 * bindable properties. The two percentages are multiplied by 100 for display, and IsValid divides
 * them by 100 before calling the base check. Handicaps supplies the price levels offered for
 * EntrustHandicap.
 */
using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class GrabTradeConfigViewModel : ConfigDialog
    {
        private Global _global;

        public Global Global
        {
            get => _global;
            private set => _global = value;
        }

        public GrabTradeConfigViewModel(IToolParameter parameter, bool isReadOnly)
            : base(parameter, isReadOnly)
        {
            // Resolved from the IoC container once at construction and cast to the concrete Global
            // type.
            Global = (Global)IoC.Get<IGlobal>();

            // The parameter is kept so that switching UseTemplate on can reload its values later.
            Parameter = parameter;
            IsModify = false;
        }

        private IToolParameter _parameter;

        private IToolParameter Parameter
        {
            get => _parameter;
            set => _parameter = value;
        }

        public bool IsModify
        {
            get => GetValue(() => IsModify);
            set => SetValue(() => IsModify, value);
        }

        /// <summary>
        /// A new list is built on each read, in this order: offer prices 1 to 5, up price, bid
        /// prices 1 to 5, down price, last price.
        /// </summary>
        public List<Handicap> Handicaps => new List<Handicap>
        {
            Handicap.OfferPrice1, Handicap.OfferPrice2, Handicap.OfferPrice3,
            Handicap.OfferPrice4, Handicap.OfferPrice5, Handicap.UpPrice,
            Handicap.BidPrice1, Handicap.BidPrice2, Handicap.BidPrice3,
            Handicap.BidPrice4, Handicap.BidPrice5,
            Handicap.DownPrice, Handicap.LastPrice
        };

        public bool UseTemplate
        {
            get => GetValue(() => UseTemplate);
            // Only switching the flag on reloads the parameter; switching it off keeps the values
            // currently shown.
            set => SetValue(() => UseTemplate, value, () =>
            {
                if (value == true)
                {
                    SetParameterValue(Parameter);
                }
            });
        }

        public double UpDownPercent
        {
            get => GetValue(() => UpDownPercent);
            set => SetValue(() => UpDownPercent, value);
        }

        public double GEMUpDownPercent
        {
            get => GetValue(() => GEMUpDownPercent);
            set => SetValue(() => GEMUpDownPercent, value);
        }

        public double EntrustBalance
        {
            get => GetValue(() => EntrustBalance);
            set => SetValue(() => EntrustBalance, value);
        }

        public Handicap EntrustHandicap
        {
            get => GetValue(() => EntrustHandicap);
            set => SetValue(() => EntrustHandicap, value);
        }

        public int? HandicapOffset
        {
            get => GetValue(() => HandicapOffset);
            set => SetValue(() => HandicapOffset, value);
        }

        public char CrdtBuyEntrustType
        {
            get => GetValue(() => CrdtBuyEntrustType);
            set => SetValue(() => CrdtBuyEntrustType, value);
        }

        public char CrdtSellEntrustType
        {
            get => GetValue(() => CrdtSellEntrustType);
            set => SetValue(() => CrdtSellEntrustType, value);
        }

        public bool EntrustConfirm
        {
            get => GetValue(() => EntrustConfirm);
            set => SetValue(() => EntrustConfirm, value);
        }

        public bool ReEntrustConfirm
        {
            get => GetValue(() => ReEntrustConfirm);
            set => SetValue(() => ReEntrustConfirm, value);
        }

        protected override void SetParameterValue(IToolParameter parameter)
        {
            // Any other parameter type is ignored and the properties stay unchanged. Example: a
            // stored UpDownPercent of 0.1 is shown as 10.
            if (parameter is GrabTradeParameter param)
            {
                EntrustBalance = param.EntrustBalance;
                UpDownPercent = param.UpDownPercent * 100;
                GEMUpDownPercent = param.GEMUpDownPercent * 100;

                EntrustHandicap = param.EntrustHandicap;
                HandicapOffset = param.HandicapOffset;

                CrdtBuyEntrustType = param.CrdtBuyEntrustType;
                CrdtSellEntrustType = param.CrdtSellEntrustType;

                EntrustConfirm = param.EntrustConfirm;
                ReEntrustConfirm = param.ReEntrustConfirm;
            }
        }

        protected override bool IsValid()
        {
            // Converts the displayed percentages back to fractions before the base check, so 10
            // becomes 0.1; each call divides the current value again.
            UpDownPercent = (double)UpDownPercent / 100;
            GEMUpDownPercent = (double)GEMUpDownPercent / 100;
            return base.IsValid();
        }

        /// <summary>
        /// A cleared offset box leaves HandicapOffset null; losing focus replaces that null with 0.
        /// </summary>
        public DelegateCommand HandicapOffsetLostFocusCommand => new DelegateCommand(() =>
        {
            if (HandicapOffset == null)
            {
                HandicapOffset = 0;
            }
        });
    }
}
