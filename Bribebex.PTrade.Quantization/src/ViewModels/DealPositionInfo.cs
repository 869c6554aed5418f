/*
 * Holds one row of trade or position figures as settable properties and has no logic of its own.
 * Each property reads and writes through the base class's GetValue and SetValue, passing a lambda
 * that names that property, so storage lives in the base class rather than in backing fields here.
 */
using DevExpress.Xpf.Grid;
using TORREBEX.Log;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Has no constructor, so each property starts with whatever the base class returns before its
    /// first set.
    /// </summary>
    public class DealPositionInfo : BindableBase
    {
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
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
        /// Kept as a single char and stored exactly as assigned; nothing here checks or limits its
        /// value.
        /// </summary>
        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        /// <summary>
        /// Stored as a plain int; this class does not parse or validate its format.
        /// </summary>
        public int BusinessTime
        {
            get { return GetValue(() => BusinessTime); }
            set { SetValue(() => BusinessTime, value); }
        }

        public int BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }
        public double BusinessBalance
        {
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }

        public double BusinessPrice
        {
            get { return GetValue(() => BusinessPrice); }
            set { SetValue(() => BusinessPrice, value); }
        }

        public int EnableAmount
        {
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }

        public double LastPrice
        {
            get { return GetValue(() => LastPrice); }
            set { SetValue(() => LastPrice, value); }
        }

        public double AssetPrice
        {
            get { return GetValue(() => AssetPrice); }
            set { SetValue(() => AssetPrice, value); }
        }

        public double CostBalance
        {
            get { return GetValue(() => CostBalance); }
            set { SetValue(() => CostBalance, value); }
        }

        /// <summary>
        /// IncomeBalance, ProfitRatio and MarketValue are not worked out from the cost or price
        /// properties here, so whatever fills the row must set them to agree.
        /// </summary>
        public double IncomeBalance
        {
            get { return GetValue(() => IncomeBalance); }
            set { SetValue(() => IncomeBalance, value); }
        }


        public double ProfitRatio
        {
            get { return GetValue(() => ProfitRatio); }
            set { SetValue(() => ProfitRatio, value); }
        }
        public double MarketValue
        {
            get { return GetValue(() => MarketValue); }
            set { SetValue(() => MarketValue, value); }
        }

        /// <summary>
        /// CostPrice is independent of CostBalance and BusinessAmount in this class, so setting one
        /// never updates the others.
        /// </summary>
        public double CostPrice
        {
            get { return GetValue(() => CostPrice); }
            set { SetValue(() => CostPrice, value); }
        }
    }

}
