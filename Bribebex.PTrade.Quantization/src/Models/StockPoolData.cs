/*
 * Represents one entry of a stock pool as a bindable object: a selection flag, identifying codes
 * and name, price and change figures, and text tags for industry, concept, region and strategy.
 * Each property reads and writes its value through the base class's GetValue and SetValue, with a
 * lambda naming that property, rather than through a field of this class.
 */
using System;
using System.Linq.Expressions;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    public class StockPoolData : BindableBase
    {
        public StockPoolData()
        {
        }

        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// Code, Mic and StockCode are three independent strings. No property here builds one from
        /// the others, so whoever fills an entry must set each of them.
        /// </summary>
        public string Code
        {
            get { return GetValue(() => Code); }
            set { SetValue(() => Code, value); }
        }

        public string Mic
        {
            get { return GetValue(() => Mic); }
            set { SetValue(() => Mic, value); }
        }

        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// The market figures are non-nullable decimals, unlike the nullable doubles in the other
        /// models, so an entry cannot mark one of them as absent. Decimal keeps values exact in
        /// base ten.
        /// </summary>
        public decimal ChangePct
        {
            get { return GetValue(() => ChangePct); }
            set { SetValue(() => ChangePct, value); }
        }
        public decimal ChangePct5
        {
            get { return GetValue(() => ChangePct5); }
            set { SetValue(() => ChangePct5, value); }
        }

        public decimal TurnoverRatio
        {
            get { return GetValue(() => TurnoverRatio); }
            set { SetValue(() => TurnoverRatio, value); }
        }
        public decimal OpenPrice
        {
            get { return GetValue(() => OpenPrice); }
            set { SetValue(() => OpenPrice, value); }
        }
        public decimal LastPrice
        {
            get { return GetValue(() => LastPrice); }
            set { SetValue(() => LastPrice, value); }
        }

        public string Industry
        {
            get { return GetValue(() => Industry); }
            set { SetValue(() => Industry, value); }
        }
        public string Concept
        {
            get { return GetValue(() => Concept); }
            set { SetValue(() => Concept, value); }
        }

        public string Region
        {
            get { return GetValue(() => Region); }
            set { SetValue(() => Region, value); }
        }

        /// <summary>
        /// StrategyCombo is plain text, and nothing in this class splits or parses it.
        /// </summary>
        public string StrategyCombo
        {
            get { return GetValue(() => StrategyCombo); }
            set { SetValue(() => StrategyCombo, value); }
        }

        /// <summary>
        /// BirthDay is held as a string, not a date type, so any sorting or comparison on it works
        /// on the text.
        /// </summary>
        public String BirthDay
        {
            get { return GetValue(() => BirthDay); }
            set { SetValue(() => BirthDay, value); }
        }
    }
}
