/*
 * Carries one holding record for an account: fund and stock account strings, the security's
 * exchange type, code, name and type, whole-number amounts, and double-valued prices and balances.
 * It contains no logic. Every property, PositionStr included, reads and writes through the
 * inherited BindableBase GetValue and SetValue with a lambda naming the property, so the class
 * declares no fields. Implementing IResponse lets instances be passed wherever that interface is
 * the expected type.
 */
using TORREBEX.Communication;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// No constructor or validation: the properties are independent and can be set in any order.
    /// </summary>
    public class SecufastStockQryResponse : BindableBase, IResponse
    {
        #region public members

        public string FundAccount
        {
            get
            {
                return base.GetValue<string>(() => this.FundAccount);
            }
            set
            {
                base.SetValue<string>(() => this.FundAccount, value);
            }
        }

        public string ExchangeType
        {
            get
            {
                return base.GetValue<string>(() => this.ExchangeType);
            }
            set
            {
                base.SetValue<string>(() => this.ExchangeType, value);
            }
        }

        public string StockAccount
        {
            get
            {
                return base.GetValue<string>(() => this.StockAccount);
            }
            set
            {
                base.SetValue<string>(() => this.StockAccount, value);
            }
        }

        public string StockCode
        {
            get
            {
                return base.GetValue<string>(() => this.StockCode);
            }
            set
            {
                base.SetValue<string>(() => this.StockCode, value);
            }
        }

        public string StockName
        {
            get
            {
                return base.GetValue<string>(() => this.StockName);
            }
            set
            {
                base.SetValue<string>(() => this.StockName, value);
            }
        }

        public string StockType
        {
            get
            {
                return base.GetValue<string>(() => this.StockType);
            }
            set
            {
                base.SetValue<string>(() => this.StockType, value);
            }
        }

        /// <summary>
        /// HoldAmount and the other amount properties are int, so quantities are whole numbers
        /// limited to the int range of about plus or minus 2.1 billion.
        /// </summary>
        public int HoldAmount
        {
            get
            {
                return base.GetValue<int>(() => this.HoldAmount);
            }
            set
            {
                base.SetValue<int>(() => this.HoldAmount, value);
            }
        }

        public int CurrentAmount
        {
            get
            {
                return base.GetValue<int>(() => this.CurrentAmount);
            }
            set
            {
                base.SetValue<int>(() => this.CurrentAmount, value);
            }
        }

        /// <summary>
        /// CostPrice, IncomeBalance, LastPrice and MarketValue are double values, so a decimal
        /// figure such as 10.01 is held as the nearest binary fraction rather than exactly.
        /// </summary>
        public double CostPrice
        {
            get
            {
                return base.GetValue<double>(() => this.CostPrice);
            }
            set
            {
                base.SetValue<double>(() => this.CostPrice, value);
            }
        }

        public double IncomeBalance
        {
            get
            {
                return base.GetValue<double>(() => this.IncomeBalance);
            }
            set
            {
                base.SetValue<double>(() => this.IncomeBalance, value);
            }
        }

        /// <summary>
        /// FrozenAmount, UnFrozenAmount and EnableAmount are set independently. Nothing here ties
        /// them to HoldAmount or CurrentAmount, so whatever figures arrive are kept as given.
        /// </summary>
        public int FrozenAmount
        {
            get
            {
                return base.GetValue<int>(() => this.FrozenAmount);
            }
            set
            {
                base.SetValue<int>(() => this.FrozenAmount, value);
            }
        }

        public int UnFrozenAmount
        {
            get
            {
                return base.GetValue<int>(() => this.UnFrozenAmount);
            }
            set
            {
                base.SetValue<int>(() => this.UnFrozenAmount, value);
            }
        }

        public int EnableAmount
        {
            get
            {
                return base.GetValue<int>(() => this.EnableAmount);
            }
            set
            {
                base.SetValue<int>(() => this.EnableAmount, value);
            }
        }

        public double LastPrice
        {
            get
            {
                return base.GetValue<double>(() => this.LastPrice);
            }
            set
            {
                base.SetValue<double>(() => this.LastPrice, value);
            }
        }

        /// <summary>
        /// MarketValue is stored, not computed, and is not recalculated when LastPrice or an amount
        /// changes. For 100 shares at 10.5 it reads 1050 only if it was set to 1050.
        /// </summary>
        public double MarketValue
        {
            get
            {
                return base.GetValue<double>(() => this.MarketValue);
            }
            set
            {
                base.SetValue<double>(() => this.MarketValue, value);
            }
        }

        /// <summary>
        /// PositionStr goes through GetValue and SetValue like the rest, unlike the field-backed
        /// PositionStr in SecuEnVoteInfoGetResponse.
        /// </summary>
        public string PositionStr
        {
            get
            {
                return base.GetValue<string>(() => this.PositionStr);
            }
            set
            {
                base.SetValue<string>(() => this.PositionStr, value);
            }
        }

        #endregion
    }
}
