/*
 * Backs the dialog that adds a stock to an ATPortfolio or confirms an edit of one. Typing a
 * StockCode of six or more characters looks up its quote, first under the A-share filter and then
 * the ETF filter, and fills StockName and MarketCode. On OK, Validate runs first; for a new entry,
 * Save then builds an ATPortfolioDetail, fetches its base price for the portfolio's BaseDate and
 * appends it to Portfolio.Details, refreshing market values and weights. Portfolio must be set
 * before any of this runs, and Container must be a QCControl, since every message box is shown
 * through it.
 */
using System;
using System.Linq;
using System.Windows;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;

namespace SELLAFEN.AlphaTrade
{
    public class ATPortfolioDetailEditor : Editor
    {
        /// <summary>
        /// Target portfolio: Validate reads its Details and WeightType, and Save appends the new
        /// detail to it.
        /// </summary>
        public ATPortfolio Portfolio { get; set; }

        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set
            {
                // The guard stops a repeated assignment of the same code from re-running the quote
                // lookup and overwriting StockName and MarketCode.
                if (StockCode == value) return;
                SetValue(() => StockCode, value);
                OnStockCodeChanged();
            }
        }

        public string StockName
        {
            get { return GetValue(() => StockName); }
            set
            {
                SetValue(() => StockName, value);
            }
        }

        public string MarketCode
        {
            get { return GetValue(() => MarketCode); }
            set
            {
                SetValue(() => MarketCode, value);
            }
        }

        public int Amount
        {
            get { return GetValue(() => Amount); }
            set
            {
                SetValue(() => Amount, value);
            }
        }

        public double RelativeWeight
        {
            get { return GetValue(() => RelativeWeight); }
            set
            {
                SetValue(() => RelativeWeight, value);
            }
        }

        public RoundType RoundType
        {
            get { return GetValue(() => RoundType); }
            set
            {
                SetValue(() => RoundType, value);
            }
        }

        public bool EnableRepeat
        {
            get { return GetValue(() => EnableRepeat); }
            set { SetValue(() => EnableRepeat, value); }
        }

        protected override void OnOK()
        {
            try
            {
                if (Validate())
                {
                    // In modify mode OK only closes with a true result; Save is not called on this
                    // path.
                    if (IsModify)
                        DialogResult = true;
                    else
                    {
                        Save();
                        // Save can return early after showing an error without adding anything, so
                        // finding the code in Details is the sign of success; if it is absent the
                        // dialog stays open.
                        if (!Portfolio.Details.Any(a => a.StockCode == StockCode))
                            return;
                        // With EnableRepeat the dialog stays open for the next entry; clearing
                        // StockCode runs OnStockCodeChanged, which blanks StockName because an
                        // empty code is shorter than six characters.
                        if (!EnableRepeat)
                            DialogResult = true;
                        else
                        {
                            StockCode = string.Empty;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from Validate or Save is shown as an error message and the dialog
                // stays open.
                var qcControl = (QCControl)Container;
                qcControl.MessageBox.Show(ex.Message, "[IDS_Error]", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Codes under six characters are treated as incomplete: StockName is blanked but
        /// MarketCode keeps whatever the last lookup set. The A-share filter is tried before the
        /// ETF filter, so a code that both match gets the A-share quote. When neither matches,
        /// StockName becomes the unknown-code placeholder that Validate rejects, and MarketCode is
        /// left unchanged.
        /// </summary>
        private void OnStockCodeChanged()
        {
            if (StockCode.Length < 6)
            {
                StockName = string.Empty;
                return;
            }

            var stockCode = QuoteHelper.GetQuoteCode(StockCode, QuoteHelper.AStockFilter, false);
            if (stockCode == null)
            {
                stockCode = QuoteHelper.GetQuoteCode(StockCode, QuoteHelper.ETFFilter, false);
                if (stockCode == null)
                    StockName = "[IDS_UnknownStockCode]";
                else
                {
                    StockName = stockCode.Name;
                    MarketCode = stockCode.MarketCode;
                }
            }
            else
            {
                StockName = stockCode.Name;
                MarketCode = stockCode.MarketCode;
            }
        }

        /// <summary>
        /// The code, name, market and duplicate checks run only when adding; the weight checks run
        /// in both modes. The first failing check shows a warning and returns false.
        /// </summary>
        public override bool Validate()
        {
            var qcControl = (QCControl)Container;
            if (!IsModify)
            {
                if (string.IsNullOrEmpty(StockCode))
                {
                    qcControl.MessageBox.Show("[IDS_StockCodeCannotBeEmpty]", "[IDS_Warn]", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
                // An empty name means the code was too short or never looked up; the placeholder
                // means neither filter matched.
                if (string.IsNullOrEmpty(StockName) || StockName == "[IDS_UnknownStockCode]")
                {
                    qcControl.MessageBox.Show("[IDS_UnknownStockCode]", "[IDS_Warn]", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
                // A code found only through the ETF filter passes here only if its MarketCode is
                // also in the A-share filter.
                if (!QuoteHelper.AStockFilter.Contains(MarketCode))
                {
                    qcControl.MessageBox.Show("[IDS_AStockLimitMessage]", "[IDS_Warn]", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
                // A code already present in the portfolio's Details is refused.
                if (Portfolio.Details.Any(a => a.StockCode == StockCode))
                {
                    qcControl.MessageBox.Show("[IDS_StockRepeatException]",
                                               "[IDS_Warn]",
                                               MessageBoxButton.OK,
                                               MessageBoxImage.Warning);
                    return false;
                }
            }
            // Under cost weighting the amount must be a whole multiple of 100: 300 passes, 250
            // fails. Zero passes this check and is stopped later in Save.
            if (Portfolio.WeightType == WeightType.CostWeight && Amount % 100 != 0)
            {
                qcControl.MessageBox.Show("[IDS_Amount_Unit100]",
                                           "[IDS_Warn]",
                                           MessageBoxButton.OK,
                                           MessageBoxImage.Warning);
                return false;
            }
            // Only an exact zero is rejected here; Save also stops on any value at or below 1e-8,
            // which includes negatives.
            if (Portfolio.WeightType == WeightType.RelativeWeight && RelativeWeight == 0)
            {
                qcControl.MessageBox.Show("[IDS_RelativeWeightCannotBeZero]",
                                           "[IDS_Warn]",
                                           MessageBoxButton.OK,
                                           MessageBoxImage.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the detail from the editor's fields and looks up its base price as of the
        /// portfolio's BaseDate. Each failing check shows an error and returns before the detail is
        /// added, which OnOK detects through Details.
        /// </summary>
        public override void Save()
        {
            var detail = new ATPortfolioDetail();
            detail.StockCode = StockCode;
            detail.StockName = StockName;
            detail.MarketCode = MarketCode;
            detail.Amount = Amount;
            detail.RelativeWeight = RelativeWeight;
            detail.RoundType = RoundType;
            detail.Portfolio = Portfolio;
            // BaseDate becomes an eight-digit yyyyMMdd integer, the form passed to GetLastPrice
            // and shown in the error messages.
            var transactDate = int.Parse(Portfolio.BaseDate.ToString("yyyyMMdd"));
            detail.BasePrice = QuoteHelper.GetLastPrice(StockCode, MarketCode, transactDate);
            // Any weight type other than CostWeight goes to the relative-weight check in the else
            // branch.
            if (detail.Portfolio.WeightType == WeightType.CostWeight)
            {
                if (detail.Amount <= 0)
                {
                    var qcControl = (QCControl)Container;
                    qcControl.MessageBox.Show("[IDS_LastPrice]" + transactDate.ToString() + "[IDS_Of]" + detail.StockCode + "[IDS_LastPriceIsZero]", "[IDS_Error]", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            else
            {
                if (detail.RelativeWeight <= 0.00000001)
                {
                    var qcControl = (QCControl)Container;
                    qcControl.MessageBox.Show("[IDS_LastPrice]" + transactDate.ToString() + "[IDS_Of]" + detail.StockCode + "[IDS_RelativeWeightIsZero]", "[IDS_Error]", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            // double.NaN.Equals is used because NaN == NaN is false, while Equals treats two NaN
            // values as equal, so a NaN price is caught.
            if (detail.BasePrice == 0 || double.NaN.Equals(detail.BasePrice))
            {
                var qcControl = (QCControl)Container;
                qcControl.MessageBox.Show("[IDS_LastPrice]" + transactDate.ToString() + "[IDS_Of]" + detail.StockCode + "[IDS_LastPriceIsZero]2", "[IDS_Error]", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                // The detail is added before the recalculations, so it is already in Details when
                // they run. Under cost weighting its market value is price times amount, for
                // example 10.5 × 300 = 3150.
                Portfolio.Details.Add(detail);
                if (Portfolio.WeightType == WeightType.CostWeight)
                {
                    detail.MarketValue = detail.BasePrice * detail.Amount;
                }
                else if (Portfolio.WeightType == WeightType.RelativeWeight)
                {
                    Portfolio.UpdateDetailMarketValue();
                }
                // Weights are refreshed after every successful add, whatever the weight type.
                Portfolio.UpdateDetailWeight();
            }
        }
    }
}
