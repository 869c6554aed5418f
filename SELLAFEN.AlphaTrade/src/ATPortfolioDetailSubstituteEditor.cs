/*
 * Edits the choice of a stock to substitute for an existing portfolio entry, whose code is held in
 * OldStockCode. Setting StockCode triggers a quote lookup that fills StockName and MarketCode.
 * Validate then decides from those results whether the new code is usable. Container must be a
 * QCControl for the warnings Validate shows.
 */
using System.Windows;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;

namespace SELLAFEN.AlphaTrade
{
    public class ATPortfolioDetailSubstituteEditor : Editor
    {
        public string OldStockCode
        {
            get { return GetValue(() => OldStockCode); }
            set { SetValue(() => OldStockCode, value); }
        }

        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set
            {
                // Assigning the same code again returns early, so the lookup is not redone and the
                // name and market it set are not overwritten.
                if (StockCode == value) return;
                SetValue(() => StockCode, value);
                OnStockCodeChanged();
            }
        }

        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        public string MarketCode
        {
            get { return GetValue(() => MarketCode); }
            set { SetValue(() => MarketCode, value); }
        }

        /// <summary>
        /// Only an empty code, a code matching no quote, or the same code as the one being replaced
        /// is rejected; the market is not checked.
        /// </summary>
        public override bool Validate()
        {
            // The cast runs before any check, so Validate needs a QCControl container even when
            // every check passes.
            var qcControl = (QCControl)Container;
            if (string.IsNullOrEmpty(StockCode))
            {
                qcControl.MessageBox.Show("[IDS_StockCodeCannotBeEmpty]", "[IDS_Warn]", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            // StockName carries the lookup result: empty when the code has fewer than six
            // characters, the placeholder when neither filter matched.
            if (string.IsNullOrEmpty(StockName) || StockName == "[IDS_UnknownStockCode]")
            {
                qcControl.MessageBox.Show("[IDS_UnknownStockCode]", "[IDS_Warn]", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            // Plain string equality is used, so the comparison is case-sensitive and exact; an
            // identical code such as "600000" against "600000" is refused.
            if (OldStockCode == StockCode)
            {
                qcControl.MessageBox.Show("[IDS_StockRepeatException]", "[IDS_Warn]", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same lookup as in the add dialog: under six characters blanks the name, A-share filter
        /// first, then ETF; on no match the MarketCode is cleared.
        /// </summary>
        private void OnStockCodeChanged()
        {
            // MarketCode is not cleared below six characters, so it can still hold the market from
            // an earlier full-length code until a new lookup replaces it.
            if (StockCode.Length < 6)
            {
                StockName = string.Empty;
                return;
            }

            // A code matched by both filters takes the A-share quote, since the ETF filter is
            // tried only when this lookup returns null.
            var stockCode = QuoteHelper.GetQuoteCode(StockCode, QuoteHelper.AStockFilter, false);
            if (stockCode == null)
            {
                stockCode = QuoteHelper.GetQuoteCode(StockCode, QuoteHelper.ETFFilter, false);
                if (stockCode == null)
                {
                    StockName = "[IDS_UnknownStockCode]";
                    MarketCode = string.Empty;
                }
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
    }
}
