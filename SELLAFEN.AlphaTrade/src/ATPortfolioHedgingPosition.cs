/*
 * Holds one hedging position row: contract and market codes, held amount, buy or sell side, and
 * market value. Each value is stored through the base class's GetValue/SetValue, and the type has
 * no logic of its own.
 */
using TORREBEX.WPF.Core;

namespace SELLAFEN.AlphaTrade
{
    public class ATPortfolioHedgingPosition : ViewModelBase
    {
        public string ContractCode
        {
            get { return GetValue(() => this.ContractCode); }
            set { SetValue(() => this.ContractCode, value); }
        }

        public string MarketCode
        {
            get { return GetValue(() => this.MarketCode); }
            set { SetValue(() => this.MarketCode, value); }
        }

        public int HoldAmount
        {
            get { return GetValue(() => this.HoldAmount); }
            set { SetValue(() => this.HoldAmount, value); }
        }

        public EntrustBS EntrustBS
        {
            get { return GetValue(() => this.EntrustBS); }
            set { SetValue(() => this.EntrustBS, value); }
        }

        public double MarketValue
        {
            get { return GetValue(() => this.MarketValue); }
            set { SetValue(() => this.MarketValue, value); }
        }
    }
}
