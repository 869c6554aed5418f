namespace Bribebex.TradeApi
{
    /// <summary>
    /// This is the reply payload for a buy-amount query. The amounts are whole-unit integers, while
    /// the balance is a double.
    /// </summary>
    public class EnableBuyQryResponse : Response
    {
        /// <summary>
        /// enableAmount
        /// </summary>
        public int EnableAmount
        {
            // The value is stored through GetValue/SetValue, keyed by this property's expression
            // rather than by a backing field.
            get { return GetValue<int>(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }
        /// <summary>
        /// enableBuyAmount
        /// </summary>
        public int EnableBuyAmount
        {
            get { return GetValue<int>(() => EnableBuyAmount); }
            set { SetValue(() => EnableBuyAmount, value); }
        }
        /// <summary>
        /// enableSellAmount
        /// </summary>
        public int EnableSellAmount
        {
            get { return GetValue<int>(() => EnableSellAmount); }
            set { SetValue(() => EnableSellAmount, value); }
        }
        /// <summary>
        /// enableBalance
        /// </summary>
        public double EnableBalance
        {
            get { return GetValue<double>(() => EnableBalance); }
            set { SetValue(() => EnableBalance, value); }
        }
    }
}
