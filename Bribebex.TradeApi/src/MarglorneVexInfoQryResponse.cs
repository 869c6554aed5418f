/*
 * Query response describing one security: exchange and stock identifiers, a name, two ratios, two
 * prices, three single-char status flags, a CollateralEndDate and a PositionStr. Every property
 * except FundAccount is stored through BindableBase's GetValue and SetValue, with a lambda naming
 * the property. FundAccount alone uses a private field of this class, so setting it skips SetValue
 * entirely. No property checks ranges or relates values to each other.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class MarglorneVexInfoQryResponse : BindableBase, IResponse
    {
        // Fields
        private string fundAccount;

        // Properties
        public string ExchangeType
        {
            get { return base.GetValue<string>(() => this.ExchangeType); }
            set { base.SetValue<string>(() => this.ExchangeType, value); }
        }

        public string StockCode
        {
            get { return base.GetValue<string>(() => this.StockCode); }
            set { base.SetValue<string>(() => this.StockCode, value); }
        }

        public string StockName
        {
            get { return base.GetValue<string>(() => this.StockName); }
            set { base.SetValue<string>(() => this.StockName, value); }
        }

        /// <summary>
        /// Ratios and prices are doubles, so decimal figures may not be represented exactly. No
        /// range is enforced on any of them.
        /// </summary>
        public double AssureRatio
        {
            get { return base.GetValue<double>(() => this.AssureRatio); }
            set { base.SetValue<double>(() => this.AssureRatio, value); }
        }

        public double FloatRatio
        {
            get { return base.GetValue<double>(() => this.FloatRatio); }
            set { base.SetValue<double>(() => this.FloatRatio, value); }
        }

        public char AssureStatus
        {
            get { return base.GetValue<char>(() => this.AssureStatus); }
            set { base.SetValue<char>(() => this.AssureStatus, value); }
        }

        public double AssetPrice
        {
            get { return base.GetValue<double>(() => this.AssetPrice); }
            set { base.SetValue<double>(() => this.AssetPrice, value); }
        }

        public string PositionStr
        {
            get { return base.GetValue<string>(() => this.PositionStr); }
            set { base.SetValue<string>(() => this.PositionStr, value); }
        }

        public char SellBuyStatus
        {
            get { return base.GetValue<char>(() => this.SellBuyStatus); }
            set { base.SetValue<char>(() => this.SellBuyStatus, value); }
        }

        public double FairPrice
        {
            get { return base.GetValue<double>(() => this.FairPrice); }
            set { base.SetValue<double>(() => this.FairPrice, value); }
        }

        /// <summary>
        /// The property is spelled FairPriceFalg, and any code that refers to it must use that
        /// exact name.
        /// </summary>
        public char FairPriceFalg
        {
            get { return base.GetValue<char>(() => this.FairPriceFalg); }
            set { base.SetValue<char>(() => this.FairPriceFalg, value); }
        }

        /// <summary>
        /// CollateralEndDate is a plain int with no format or range check.
        /// </summary>
        public int CollateralEndDate
        {
            get { return base.GetValue<int>(() => this.CollateralEndDate); }
            set { base.SetValue<int>(() => this.CollateralEndDate, value); }
        }

        /// <summary>
        /// Unlike every other property here, the FundAccount setter just assigns the field and does
        /// not call SetValue.
        /// </summary>
        public string FundAccount
        {
            get { return this.fundAccount; }
            set { this.fundAccount = value; }
        }
    }
}
