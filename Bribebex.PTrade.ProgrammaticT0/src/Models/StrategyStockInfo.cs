/*
 * Represents one stock row in a strategy's stock list, with a check flag, amounts, exchange and
 * income ratio as bindable properties. Equality and hashing use only StockCode and ExchangeType.
 * As a result, hash-based collections and Contains treat two rows for the same stock on the same
 * exchange as one item, whatever their other values.
 */
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.ProgrammaticT0.Models
{
    public class StrategyStockInfo : BindableBase
    {
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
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

        public int EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        public int EnableAmount
        {
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }

        public int EnableReportAmount
        {
            get { return GetValue(() => EnableReportAmount); }
            set { SetValue(() => EnableReportAmount, value); }
        }

        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        public double IncomeRatio
        {
            get { return GetValue(() => IncomeRatio); }
            set { SetValue(() => IncomeRatio, value); }
        }

        /// <summary>
        /// Adds the two hash codes, and overflow wraps in the default unchecked context. A null
        /// StockCode or ExchangeType throws here. Changing either property while the row sits in a
        /// hash set or dictionary strands it under its old hash.
        /// </summary>
        public override int GetHashCode()
        {
            return StockCode.GetHashCode() + ExchangeType.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Requiring an exact runtime type match keeps Equals symmetric between this class and
            // any subclass.
            if (!obj.GetType().Equals(GetType()))
            {
                return false;
            }
            StrategyStockInfo other = (StrategyStockInfo)obj;
            return StockCode.Equals(other.StockCode) && ExchangeType.Equals(other.ExchangeType);
        }
    }
}
