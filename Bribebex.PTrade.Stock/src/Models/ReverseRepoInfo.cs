/*
 * Holds one reverse-repo row for binding: code, name, last price, bond term and market, each
 * stored through the base class's GetValue and SetValue with no further logic.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Models
{
    public class ReverseRepoInfo : BindableBase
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

        public double LastPrice
        {
            get { return GetValue(() => LastPrice); }
            set { SetValue(() => LastPrice, value); }
        }

        /// <summary>
        /// BondTerm is a whole-number int, and no unit or range is enforced here.
        /// </summary>
        public int BondTerm
        {
            get { return GetValue(() => BondTerm); }
            set { SetValue(() => BondTerm, value); }
        }

        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }
    }
}
