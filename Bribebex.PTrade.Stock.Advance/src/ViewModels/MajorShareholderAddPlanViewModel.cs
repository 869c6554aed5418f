/*
 * Backs a dialog that builds one HoldingChangePlanInfo. The user picks a quote code, and the held
 * amount for that code is looked up in SecuUser.TradeData. A percentage of that amount becomes the
 * plan amount, and OK validates the entries before setting DialogResult to true. The plan object
 * is created once in the constructor and filled in place, and IsValidCode depends on its StockCode
 * matching the selected QuoteCode. CheckData also writes ExchangeType and the yyyyMMdd dates into
 * the plan as it passes the earlier checks.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using QUABERIX.Common.Models;
using Bribebex.Core;
using Bribebex.License;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Properties;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Exported as IScreen under a string contract with NonShared creation, so each import gets a
    /// fresh instance with its own plan object.
    /// </summary>
    [Export("MajorShareholderAddPlanViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MajorShareholderAddPlanViewModel : Plugin
    {
        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public HoldingChangePlanInfo HoldingChangePlanInfo
        {
            get { return GetValue(() => HoldingChangePlanInfo); }
            set { SetValue(() => HoldingChangePlanInfo, value); }
        }

        public QuoteCode QuoteCode
        {
            get { return GetValue(() => QuoteCode); }
            set { SetValue(() => QuoteCode, value); }
        }

        public int CurrentAmount
        {
            get { return GetValue(() => CurrentAmount); }
            set { SetValue(() => CurrentAmount, value); }
        }

        public double AmountRate
        {
            get { return GetValue(() => AmountRate); }
            set
            {
                SetValue(() => AmountRate, value, () =>
                {
                    // The rate is stored before this callback runs; while the plan's stock code
                    // and the selected quote disagree, PlanAmount is left as it was.
                    if (!IsValidCode) return;

                    // The rate is a percentage: CurrentAmount 5000 at rate 10 gives 500.0, which
                    // is converted to int and then rounded with a step of 100 in ceiling mode.
                    var planAmount = ObjectHelper.CastTo<int>(CurrentAmount * AmountRate / 100.0, 0);
                    HoldingChangePlanInfo.PlanAmount = Utility.Round(planAmount, 100, RoundType.Ceiling);
                });
            }
        }

        public DateTime BeginDate
        {
            get { return GetValue(() => BeginDate); }
            set { SetValue(() => BeginDate, value); }
        }

        public DateTime EndDate
        {
            get { return GetValue(() => EndDate); }
            set { SetValue(() => EndDate, value); }
        }

        public bool IsValidCode
        {
            // The quote control and the plan's StockCode are set separately, so a code typed into
            // the plan that differs from the selected quote counts as invalid, as does having no
            // quote selected.
            get { return (QuoteCode != null) && (HoldingChangePlanInfo.StockCode == QuoteCode.ProdCode); }
        }

        public MajorShareholderAddPlanViewModel()
        {
            // EntrustBS starts as '1'; CheckData adds its position check only when the value is
            // '2'.
            HoldingChangePlanInfo = new HoldingChangePlanInfo { EntrustBS = '1' };
            // Both dates default to today, which passes the period check in CheckData unless the
            // dialog stays open past midnight.
            BeginDate = EndDate = DateTime.Today;
        }

        public override void OnOpened()
        {
            FocusedElement = FocusedElement.QuoteControl;
        }

        public ICommand QuoteCodeSelectedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Takes the first position that matches both the code and the exchange type;
                    // when none matches, CurrentAmount keeps its previous value.
                    var exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCode.MarketCode);
                    var positionInfo = SecuUser.TradeData.GetPositionInfos(s => (s.StockCode == QuoteCode.ProdCode) && (s.ExchangeType == exchangeType))
                        .FirstOrDefault();

                    if (positionInfo != null)
                        CurrentAmount = positionInfo.CurrentAmount;
                });
            }
        }

        public ICommand StockCodeChangedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Clears the held amount once the codes disagree, so a percentage is not
                    // applied to an amount from another stock.
                    if (!IsValidCode)
                        CurrentAmount = 0;
                });
            }
        }

        public ICommand OKCommand
        {
            // A new command is built on each read; DialogResult becomes true only when CheckData
            // passes, otherwise a warning was shown and the dialog stays open.
            get { return new DelegateCommand(() => { if (!CheckData()) return; DialogResult = true; }); }
        }

        public ICommand CancelCommand
        {
            get { return new DelegateCommand(() => { DialogResult = false; }); }
        }

        private bool CheckData()
        {
            // Checks run in order and stop at the first failure, each showing a warning; the code
            // and amount checks also move focus to the offending input.
            if (!IsValidCode)
            {
                MessageBox.Warn(Properties.Resources.InvalidSecurityCode, Properties.Resources.Warmprompt);
                FocusedElement = FocusedElement.QuoteControl;
                return false;
            }

            // Written before the later checks so the position lookup below can filter by it; it
            // stays written even if a later check fails.
            HoldingChangePlanInfo.ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCode.MarketCode);

            if (HoldingChangePlanInfo.PlanAmount == 0)
            {
                MessageBox.Warn(Properties.Resources.InputPlanAmount, Properties.Resources.Warmprompt);
                FocusedElement = FocusedElement.PlanAmountInput;
                return false;
            }
            // Rejects a begin date after the end date, or either date before today; begin and end
            // both today passes, end before begin fails.
            if (BeginDate.Date > EndDate.Date || (BeginDate.Date < DateTime.Now.Date || EndDate.Date < DateTime.Now.Date))
            {
                MessageBox.Warn(Properties.Resources.InputExecutionPeriod, Properties.Resources.Warmprompt);
                return false;
            }

            // Dates are stored as yyyyMMdd integers, so a later day always gives a larger number.
            HoldingChangePlanInfo.BeginDate = ObjectHelper.CastTo<int>(BeginDate.Date.ToString("yyyyMMdd"), 0);
            HoldingChangePlanInfo.EndDate = ObjectHelper.CastTo<int>(EndDate.Date.ToString("yyyyMMdd"), 0);
            // With EntrustBS '2', at least one position with the same exchange type and stock code
            // must exist.
            if (HoldingChangePlanInfo.EntrustBS == '2' &&
                SecuUser.TradeData.GetPositionInfos(
                    a =>
                        a.ExchangeType == HoldingChangePlanInfo.ExchangeType &&
                        a.StockCode == HoldingChangePlanInfo.StockCode).Count == 0)
            {
                MessageBox.Warn(Properties.Resources.UnableToReduceHoldings,Properties.Resources.Warmprompt);
                return false;
            }
            return true;
        }
    }
}
