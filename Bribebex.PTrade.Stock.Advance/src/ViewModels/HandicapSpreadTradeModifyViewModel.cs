/*
 * Backs a dialog that edits handicap spread monitor parameters, either in batch mode or for one
 * selected quote code. SetParameterValue copies an incoming parameter into MonitorParameter and
 * multiplies the up and down percentages by 100 for editing. IsValid checks the edited copy. In
 * single-stock mode it also resolves the target market code and name. It then divides the
 * percentages back by 100 and defers to the base check.
 */
using QUABERIX.Common.Models;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class HandicapSpreadTradeModifyViewModel : ConfigDialog
    {
        /// <summary>
        /// 选中的代码
        /// </summary>
        public QuoteCode QuoteCode
        {
            get { return GetValue(() => QuoteCode); }
            set { SetValue(() => QuoteCode, value); }
        }

        /// <summary>
        /// 选中的代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 选中的关联代码
        /// </summary>
        public QuoteCode TargetQuoteCode
        {
            get { return GetValue(() => TargetQuoteCode); }
            set { SetValue(() => TargetQuoteCode, value); }
        }

        /// <summary>
        /// 是否批量修改
        /// </summary>
        public bool BatchFlag
        {
            get { return GetValue(() => BatchFlag); }
            set { SetValue(() => BatchFlag, value); }
        }

        /// <summary>
        /// 参数
        /// </summary>
        public HandicapSpreadTradeMonitorParameter MonitorParameter
        {
            get { return GetValue(() => MonitorParameter); }
            set { SetValue(() => MonitorParameter, value); }
        }

        /// <summary>
        /// Batch mode: no quote code is selected, and IsValid skips resolving the target market and
        /// name.
        /// </summary>
        public HandicapSpreadTradeModifyViewModel(IToolParameter parameter)
            : base(parameter)
        {
            BatchFlag = true;
        }

        /// <summary>
        /// Single-stock mode. BatchFlag is not set here. TargetQuoteCode is built only when
        /// MonitorParameter names a non-empty target stock code.
        /// </summary>
        public HandicapSpreadTradeModifyViewModel(IToolParameter parameter, QuoteCode quoteCode)
            : base(parameter)
        {
            QuoteCode = quoteCode;
            StockCode = QuoteCode.ProdCode;
            if (!string.IsNullOrEmpty(MonitorParameter.TargetStockCode))
                TargetQuoteCode = new QuoteCode(MonitorParameter.TargetStockCode, MonitorParameter.TargetMarketCode);
        }

        protected override void SetParameterValue(IToolParameter parameter)
        {
            // A parameter of any other type leaves MonitorParameter unchanged.
            var param = parameter as HandicapSpreadTradeMonitorParameter;
            if (param != null)
            {
                // Percentages are scaled by 100 for editing, so 0.05 becomes 5. SSEntrustAmount
                // and SZEntrustAmount both start from EntrustAmount.
                MonitorParameter = new HandicapSpreadTradeMonitorParameter
                {
                    TargetStockCode = param.TargetStockCode,
                    TargetMarketCode = param.TargetMarketCode,
                    TargetStockName = param.TargetStockName,
                    BuyBasis = param.BuyBasis,
                    SellBasis = param.SellBasis,
                    TargetUpPercent = param.TargetUpPercent * 100,
                    TargetDownPercent = param.TargetDownPercent * 100,
                    SpreadPitfall = param.SpreadPitfall,
                    RiseDifferenceLimit = param.RiseDifferenceLimit,
                    EntrustAmount = param.EntrustAmount,
                    SSEntrustAmount = param.EntrustAmount,
                    SZEntrustAmount = param.EntrustAmount,
                };
            }
        }

        protected override bool IsValid()
        {
            // A failed ValidCheck returns before the percentages are divided back, so they stay on
            // the editing scale.
            if (!MonitorParameter.ValidCheck(BatchFlag))
                return false;
            if (!BatchFlag)
            {
                // The selected target quote is used only when its product code still matches the
                // typed TargetStockCode. Otherwise the market code and name are cleared to empty.
                if (TargetQuoteCode != null && TargetQuoteCode.ProdCode == MonitorParameter.TargetStockCode)
                {
                    MonitorParameter.TargetMarketCode = TargetQuoteCode.MarketCode;
                    var snapShot = QuoteHelper.GetSnapshot(TargetQuoteCode.ProdCode, TargetQuoteCode.MarketCode);
                    // Without a snapshot, the earlier TargetStockName is kept.
                    if (snapShot != null)
                        MonitorParameter.TargetStockName = snapShot.Name;
                }
                else
                    MonitorParameter.TargetMarketCode = MonitorParameter.TargetStockName = string.Empty;
            }
            // Undoes the scaling from SetParameterValue, so 5 becomes 0.05 again before the base
            // check.
            MonitorParameter.TargetDownPercent = MonitorParameter.TargetDownPercent / 100;
            MonitorParameter.TargetUpPercent = MonitorParameter.TargetUpPercent / 100;
            return base.IsValid();
        }
    }
}
