/*
 * Plain data holder for one Key and Value string pair, with no logic.
 */
namespace Bribebex.PTrade.SmartInvest
{
    public class TradeFactorKeyValue
    {
        public string Key {
            get;
            set;
        }
        public string Value {
            get;
            set;
        }
    }
}
