/*
 * Edits the execution parameters of one portfolio detail, identified by StockCode and MarketCode,
 * through five sub-editors for trigger, price, amount, algorithm and other settings. SetContainer
 * hands the same container to each of them. Validate checks three of them in turn and switches the
 * displayed template to the first that fails.
 */
using TORREBEX.WPF.Core;

namespace SELLAFEN.AlphaTrade
{
    public class ATPortfolioDetailExecutionSetting : Editor
    {
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        public string MarketCode
        {
            get { return GetValue(() => MarketCode); }
            set { SetValue(() => MarketCode, value); }
        }

        public ATPortfolioTriggerSetting TriggerSetting
        {
            get { return GetValue(() => TriggerSetting); }
            set { SetValue(() => TriggerSetting, value); }
        }

        public ATPortfolioPriceSetting PriceSetting
        {
            get { return GetValue(() => PriceSetting); }
            set { SetValue(() => PriceSetting, value); }
        }

        public ATPortfolioAmountSetting AmountSetting
        {
            get { return GetValue(() => AmountSetting); }
            set { SetValue(() => AmountSetting, value); }
        }

        public ATPortfolioAlgorithmSetting AlgorithmSetting
        {
            get { return GetValue(() => AlgorithmSetting); }
            set { SetValue(() => AlgorithmSetting, value); }
        }

        public ATPortfolioOtherSetting OtherSetting
        {
            get { return GetValue(() => OtherSetting); }
            set { SetValue(() => OtherSetting, value); }
        }

        public bool IsModifyParam
        {
            get { return GetValue(() => IsModifyParam); }
            set { SetValue(() => IsModifyParam, value); }
        }

        /// <summary>
        /// All five setting properties must be assigned before this runs, because each one is
        /// dereferenced to pass the container on.
        /// </summary>
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            TriggerSetting.SetContainer(container);
            PriceSetting.SetContainer(container);
            AmountSetting.SetContainer(container);
            AlgorithmSetting.SetContainer(container);
            OtherSetting.SetContainer(container);
        }

        /// <summary>
        /// The order is trigger, then price, then amount, and checking stops at the first failure.
        /// Setting SelectedKey to that sub-editor's template key brings its page into view; on
        /// success SelectedKey is left as it was.
        /// </summary>
        public override bool Validate()
        {
            var qcControl = (QCControl)Container;

            if (!TriggerSetting.Validate())
            {
                SelectedKey = Themes.AlphaTradeThemeKeys.ATPortfolioTriggerSettingTemplateKey;
                return false;
            }
            if (!PriceSetting.Validate())
            {
                SelectedKey = Themes.AlphaTradeThemeKeys.ATPortfolioPriceSettingTemplateKey;
                return false;
            }
            if (!AmountSetting.Validate())
            {
                SelectedKey = Themes.AlphaTradeThemeKeys.ATPortfolioAmountSettingTemplateKey;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only delegates to base.Save and adds no step of its own.
        /// </summary>
        public override void Save()
        {
            base.Save();
        }

    }
}
