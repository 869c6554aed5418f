/*
 * Holds one stock position of a portfolio: its code, name and market, its held, target and enabled
 * share counts, buy and sell amounts with their prices and balances, and base price, last price
 * and market value. Every value is read and written through the base class's GetValue and
 * SetValue, keyed by a lambda naming the property, and Clone builds a new instance carrying each
 * of the fifteen values.
 */
using TORREBEX.WPF.Core;

namespace SELLAFEN.AlphaTrade
{
    public class ATPortfolioPosition : ViewModelBase
    {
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
        public string MarketCode
        {
            get { return GetValue(() => MarketCode); }
            set { SetValue(() => MarketCode, value); }
        }
        public int HoldAmount
        {
            get { return GetValue(() => HoldAmount); }
            set { SetValue(() => HoldAmount, value); }
        }
        public int TargetAmount
        {
            get { return GetValue(() => TargetAmount); }
            set { SetValue(() => TargetAmount, value); }
        }
        public int EnableAmount
        {
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }
        public int BuyAmount
        {
            get { return GetValue(() => BuyAmount); }
            set { SetValue(() => BuyAmount, value); }
        }
        public double BuyPrice
        {
            get { return GetValue(() => BuyPrice); }
            set { SetValue(() => BuyPrice, value); }
        }
        /// <summary>
        /// Stored on its own rather than computed, so nothing here links it to BuyAmount or
        /// BuyPrice; whoever changes either must set this balance too.
        /// </summary>
        public double BuyBalance
        {
            get { return GetValue(() => BuyBalance); }
            set { SetValue(() => BuyBalance, value); }
        }
        public int SellAmount
        {
            get { return GetValue(() => SellAmount); }
            set { SetValue(() => SellAmount, value); }
        }
        public double SellPrice
        {
            get { return GetValue(() => SellPrice); }
            set { SetValue(() => SellPrice, value); }
        }
        public double SellBalance
        {
            get { return GetValue(() => SellBalance); }
            set { SetValue(() => SellBalance, value); }
        }
        public double BasePrice
        {
            get { return GetValue(() => BasePrice); }
            set { SetValue(() => BasePrice, value); }
        }
        public double LastPrice
        {
            get { return GetValue(() => LastPrice); }
            set { SetValue(() => LastPrice, value); }
        }
        /// <summary>
        /// Likewise a stored value, not recalculated from HoldAmount or LastPrice when either
        /// changes.
        /// </summary>
        public double MarketValue
        {
            get { return GetValue(() => MarketValue); }
            set { SetValue(() => MarketValue, value); }
        }
        public ATPortfolioPosition() { }
        /// <summary>
        /// Returns object, so callers cast the result back to ATPortfolioPosition.
        /// </summary>
        public object Clone()
        {
            // The copy is filled through the public setters one by one, and all values are strings
            // or numbers, so the clone shares no mutable data with the source. Any new property
            // must also be copied here, or clones will silently lose it.
            ATPortfolioPosition position = new ATPortfolioPosition();
            position.StockCode = StockCode;
            position.StockName = StockName;
            position.MarketCode = MarketCode;
            position.HoldAmount = HoldAmount;
            position.TargetAmount = TargetAmount;
            position.EnableAmount = EnableAmount;
            position.BuyAmount = BuyAmount;
            position.BuyPrice = BuyPrice;
            position.BuyBalance = BuyBalance;
            position.SellAmount = SellAmount;
            position.SellPrice = SellPrice;
            position.SellBalance = SellBalance;
            position.BasePrice = BasePrice;
            position.LastPrice = LastPrice;
            position.MarketValue = MarketValue;
            return position;
        }
    }
}
