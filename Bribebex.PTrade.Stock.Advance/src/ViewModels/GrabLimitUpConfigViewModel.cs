/*
 * A settings dialog for the limit-up grabbing tool, built on ConfigDialog, which receives the
 * parameter and a read-only flag. SetParameterValue copies a GrabLimitUpParameter into the bound
 * properties and turns its two stored fractions into percents for display. IsValid turns those
 * percents back into fractions before base validation runs. Setting UseTemplate to true calls
 * SetParameterValue again with the parameter the constructor kept. A lost-focus command fills an
 * emptied HandicapOffset with zero.
 */
using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Views;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 抢封板窗口
    /// </summary>
    public class GrabLimitUpConfigViewModel : ConfigDialog
    {
        public Global Global { get; private set; }
        /// <summary>
        /// Settings dialog for chasing stocks at the daily price limit; values are loaded from and
        /// validated into an IToolParameter.
        /// </summary>
        public GrabLimitUpConfigViewModel(IToolParameter parameter, bool isReadOnly) : base(parameter, isReadOnly)
        {
            // The explicit cast throws InvalidCastException if the registered IGlobal is not a
            // Global, so the dialog cannot be built without that implementation in the container.
            Global = (Global)IoC.Get<IGlobal>();
            // This keeps the same instance the base constructor received, so the UseTemplate
            // setter can copy its values back into the fields later.
            this.Parameter = parameter;
            // This class only ever sets IsModify to false, here in the constructor.
            IsModify = false;
        }

        /// <summary>
        /// This is private and only written by the constructor, so a template reload always uses
        /// the parameter the dialog was opened with.
        /// </summary>
        private IToolParameter Parameter { get; set; }

        public bool IsModify
        {
            get { return GetValue(() => IsModify); }
            set { SetValue(() => IsModify, value); }
        }

        /// <summary>
        /// A new list is built on every read, so the option order shown to the user is fixed here.
        /// </summary>
        public List<Handicap> Handicaps
        {
            get
            {
                // There are 13 options: last price, bid prices 1 to 5, DownPrice, offer prices 1
                // to 5, then UpPrice. A binding that keeps the selected list item will not match
                // the new instances returned by later reads, but enum values still compare equal.
                return new List<Handicap>
                {
                    Handicap.LastPrice,Handicap.BidPrice1,Handicap.BidPrice2,Handicap.BidPrice3,Handicap.BidPrice4,Handicap.BidPrice5,Handicap.DownPrice,Handicap.OfferPrice1,Handicap.OfferPrice2,
                    Handicap.OfferPrice3, Handicap.OfferPrice4, Handicap.OfferPrice5,Handicap.UpPrice
                };
            }
        }

        /// <summary>
        /// SetParameterValue never assigns MaxTime or MinTime, so a template reload leaves both as
        /// they were.
        /// </summary>
        public int MaxTime
        {
            get { return GetValue(() => MaxTime); }
            set { SetValue(() => MaxTime, value); }
        }
        public int MinTime
        {
            get { return GetValue(() => MinTime); }
            set { SetValue(() => MinTime, value); }
        }
        public bool UseTemplate
        {
            get { return GetValue(() => UseTemplate); }
            // Turning the template on reloads every field from the stored parameter and overwrites
            // any edits; turning it off changes nothing else.
            set { SetValue(() => UseTemplate, value, () => { if (value) { SetParameterValue(Parameter); } }); }
        }

        /// <summary>
        /// This holds a percent while the user edits and a fraction once IsValid has run.
        /// </summary>
        public double UpDownPercent
        {
            get { return GetValue(() => UpDownPercent); }
            set { SetValue(() => UpDownPercent, value); }
        }

        /// <summary>
        /// This is a separate threshold from UpDownPercent. It goes through the same times-100 and
        /// divide-by-100 steps: a stored 0.2 shows as 20.
        /// </summary>
        public double GEMUpDownPercent
        {
            get { return GetValue(() => GEMUpDownPercent); }
            set { SetValue(() => GEMUpDownPercent, value); }
        }

        public double EntrustBalance
        {
            get { return GetValue(() => EntrustBalance); }
            set { SetValue(() => EntrustBalance, value); }
        }

        public Handicap EntrustHandicap
        {
            get { return GetValue(() => EntrustHandicap); }
            set { SetValue(() => EntrustHandicap, value); }
        }

        /// <summary>
        /// The value is nullable so the input box can be emptied while typing.
        /// HandicapOffsetLostFocusCommand turns that empty state back into 0.
        /// </summary>
        public int? HandicapOffset
        {
            get { return GetValue(() => HandicapOffset); }
            set { SetValue(() => HandicapOffset, value); }
        }

        public bool EntrustConfirm
        {
            get { return GetValue(() => EntrustConfirm); }
            set { SetValue(() => EntrustConfirm, value); }
        }

        public bool ReEntrustConfirm
        {
            get { return GetValue(() => ReEntrustConfirm); }
            set { SetValue(() => ReEntrustConfirm, value); }
        }

        public SplitTypeEnum SplitType
        {
            get { return GetValue(() => SplitType); }
            set { SetValue(() => SplitType, value); }
        }

        /// <summary>
        /// IsAutoEntrust and the fields below it are copied as stored, with no unit change in
        /// either direction.
        /// </summary>
        public bool IsAutoEntrust
        {
            get { return GetValue(() => IsAutoEntrust); }
            set { SetValue(() => IsAutoEntrust, value); }
        }

        public int BeginTime
        {
            get { return GetValue(() => BeginTime); }
            set { SetValue(() => BeginTime, value); }
        }

        public int EndTime
        {
            get { return GetValue(() => EndTime); }
            set { SetValue(() => EndTime, value); }
        }

        public GrabLimitUpAutoEntrustTriggerType AutoEntrustTriggerType
        {
            get { return GetValue(() => AutoEntrustTriggerType); }
            set { SetValue(() => AutoEntrustTriggerType, value); }
        }

        public double BidOneBalance
        {
            get { return GetValue(() => BidOneBalance); }
            set { SetValue(() => BidOneBalance, value); }
        }

        public int BidOneAmount
        {
            get { return GetValue(() => BidOneAmount); }
            set { SetValue(() => BidOneAmount, value); }
        }

        public int AutoWithdrawWaitTime
        {
            get { return GetValue(() => AutoWithdrawWaitTime); }
            set { SetValue(() => AutoWithdrawWaitTime, value); }
        }

        public ClosureValueType ClosureValueType
        {
            get { return GetValue(() => ClosureValueType); }
            set { SetValue(() => ClosureValueType, value); }
        }

        public int ClosureAmount
        {
            get { return GetValue(() => ClosureAmount); }
            set { SetValue(() => ClosureAmount, value); }
        }

        public double ClosureBalance
        {
            get { return GetValue(() => ClosureBalance); }
            set { SetValue(() => ClosureBalance, value); }
        }

        /// <summary>
        /// The credit entrust types are single char codes, passed through unchanged from the
        /// parameter.
        /// </summary>
        public char CrdtBuyEntrustType
        {
            get { return GetValue(() => CrdtBuyEntrustType); }
            set { SetValue(() => CrdtBuyEntrustType, value); }
        }

        public char CrdtSellEntrustType
        {
            get { return GetValue(() => CrdtSellEntrustType); }
            set { SetValue(() => CrdtSellEntrustType, value); }
        }

        /// <summary>
        /// Percentages are stored as fractions and shown as percent: a stored 0.1 appears as 10.
        /// Parameters of any other type are ignored, leaving every field as it was.
        /// </summary>
        protected override void SetParameterValue(IToolParameter parameter)
        {
            if (parameter is GrabLimitUpParameter grabLimitUp)
            {
                // Every field except the two percentages is copied directly. Only UpDownPercent
                // and GEMUpDownPercent are multiplied, so the rest keep the same units as the
                // parameter.
                EntrustBalance = grabLimitUp.EntrustBalance;
                // Each assignment goes through SetValue, so bound views see each field change one
                // at a time rather than in a single update.
                UpDownPercent = grabLimitUp.UpDownPercent * 100;
                GEMUpDownPercent = grabLimitUp.GEMUpDownPercent * 100;
                EntrustHandicap = grabLimitUp.EntrustHandicap;
                HandicapOffset = grabLimitUp.HandicapOffset;
                SplitType = grabLimitUp.SplitType;
                EntrustConfirm = grabLimitUp.EntrustConfirm;
                ReEntrustConfirm = grabLimitUp.ReEntrustConfirm;
                IsAutoEntrust = grabLimitUp.IsAutoEntrust;
                BeginTime = grabLimitUp.BeginTime;
                EndTime = grabLimitUp.EndTime;
                AutoEntrustTriggerType = grabLimitUp.AutoEntrustTriggerType;
                BidOneBalance = grabLimitUp.BidOneBalance;
                BidOneAmount = grabLimitUp.BidOneAmount;
                AutoWithdrawWaitTime = grabLimitUp.AutoWithdrawWaitTime;
                ClosureValueType = grabLimitUp.ClosureValueType;
                ClosureAmount = grabLimitUp.ClosureAmount;
                ClosureBalance = grabLimitUp.ClosureBalance;
                CrdtBuyEntrustType = grabLimitUp.CrdtBuyEntrustType;
                CrdtSellEntrustType = grabLimitUp.CrdtSellEntrustType;
            }
        }
        /// <summary>
        /// This is the only place the percent-to-fraction step happens. Code that reads the two
        /// percentages after this call gets fractions, not what the user typed.
        /// </summary>
        protected override bool IsValid()
        {
            // Converts the displayed percent back to a fraction before base validation, so 10
            // becomes 0.1. This changes the bound properties themselves, so each extra call
            // divides again; if validation fails the dialog shows 0.1 instead of 10.
            UpDownPercent /= 100d;
            // Both divisions use 100d, a double literal, so a typed 7.5 becomes 0.075 with no
            // integer truncation.
            GEMUpDownPercent /= 100d;
            // Whatever base.IsValid returns, the two properties keep their divided values.
            return base.IsValid();
        }

        /// <summary>
        /// A new command is created on every read. On losing focus, a cleared offset box is reset
        /// to 0 so that HandicapOffset is never left null.
        /// </summary>
        public DelegateCommand HandicapOffsetLostFocusCommand
        {
            get
            {
                // The closure reads HandicapOffset at the moment focus is lost, not when the
                // command was created.
                return new DelegateCommand(() =>
                {
                    // Only null is replaced. A typed negative or large offset is left exactly as
                    // entered.
                    if (!HandicapOffset.HasValue)
                    {
                        HandicapOffset = 0;
                    }
                });
            }
        }
    }
}
