/*
 * Carries three double prices for a component code: a handicap price, the previous close and the
 * last price. Each sits in a plain private field, so all start at 0 until set; the field comment
 * marks the handicap price as the first ask or bid level.
 */
namespace Bribebex.PTrade.Stock.Basket
{
    public class BasketComponentCodeHandicapInfo
    {
        /*卖1、买1*/ double mDouHandicapPrice;
        public double HandicapPrice
        {
            get { return mDouHandicapPrice; }
            set { mDouHandicapPrice = value; }
        }

        double mDouPreClosePrice;
        public double PreClosePrice
        {
            get { return mDouPreClosePrice; }
            set { mDouPreClosePrice = value; }
        }

        double mDouLastPrice;
        public double LastPrice
        {
            get { return mDouLastPrice; }
            set { mDouLastPrice = value; }
        }
        
    }
}
