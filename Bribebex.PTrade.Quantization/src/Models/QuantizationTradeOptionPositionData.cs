/*
 * Holds one option position as bindable properties, each a thin wrapper that reads and writes
 * through the inherited GetValue and SetValue rather than a field of its own. Code, name, stock,
 * direction, type, exercise date and exchange are strings. Amounts, margin, prices and income are
 * nullable decimals, so a missing figure can be told apart from zero. No property reads or changes
 * another, so they can be set in any order.
 */
using System;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    public class QuantizationTradeOptionPositionData : BindableBase
    {
        /// <summary>
        /// Sets nothing itself; until a setter runs, each property reads back whatever the base
        /// class returns for a value never stored.
        /// </summary>
        public QuantizationTradeOptionPositionData()
        {
        }

        /// <summary>
        /// Getter and setter both pass a lambda naming this same property, which is what ties them
        /// to one stored value; a new property must name itself in both places, or it would read
        /// one value and write another.
        /// </summary>
        public String OptionCode
        {
            get
            {
                return GetValue<String>(() => OptionCode);
            }
            set
            {
                SetValue(() => OptionCode, value);
            }

        }

        public String OptionName
        {
            get
            {
                return GetValue<String>(() => OptionName);
            }
            set
            {
                SetValue(() => OptionName, value);
            }

        }

        public String StockCode
        {
            get
            {
                return GetValue<String>(() => StockCode);
            }
            set
            {
                SetValue(() => StockCode, value);
            }

        }

        /// <summary>
        /// Direction is free text; nothing here limits it to a fixed set of values, so comparisons
        /// against it depend on the exact strings supplied.
        /// </summary>
        public String OptionPositionDirection
        {
            get
            {
                return GetValue<String>(() => OptionPositionDirection);
            }
            set
            {
                SetValue(() => OptionPositionDirection, value);
            }

        }

        public String OptionType
        {
            get
            {
                return GetValue<String>(() => OptionType);
            }
            set
            {
                SetValue(() => OptionType, value);
            }

        }

        /// <summary>
        /// Nullable, like every numeric property in this class, so null can stand for a figure that
        /// was not supplied, distinct from a real zero.
        /// </summary>
        public decimal? OptionEnableAmount
        {
            get
            {
                return GetValue<decimal?>(() => OptionEnableAmount);
            }
            set
            {
                SetValue(() => OptionEnableAmount, value);
            }

        }

        public decimal? OptionHoldMargin
        {
            get
            {
                return GetValue<decimal?>(() => OptionHoldMargin);
            }
            set
            {
                SetValue(() => OptionHoldMargin, value);
            }

        }

        public decimal? OptionAveragePrice
        {
            get
            {
                return GetValue<decimal?>(() => OptionAveragePrice);
            }
            set
            {
                SetValue(() => OptionAveragePrice, value);
            }

        }

        public decimal? OptionCurrentAmount
        {
            get
            {
                return GetValue<decimal?>(() => OptionCurrentAmount);
            }
            set
            {
                SetValue(() => OptionCurrentAmount, value);
            }

        }

        public decimal? IncomeBalance
        {
            get
            {
                return GetValue<decimal?>(() => IncomeBalance);
            }
            set
            {
                SetValue(() => IncomeBalance, value);
            }

        }

        public decimal? ExerciseIncome
        {
            get
            {
                return GetValue<decimal?>(() => ExerciseIncome);
            }
            set
            {
                SetValue(() => ExerciseIncome, value);
            }

        }

        public decimal? OptionLastPrice
        {
            get
            {
                return GetValue<decimal?>(() => OptionLastPrice);
            }
            set
            {
                SetValue(() => OptionLastPrice, value);
            }

        }

        public decimal? ExercisePrice
        {
            get
            {
                return GetValue<decimal?>(() => ExercisePrice);
            }
            set
            {
                SetValue(() => ExercisePrice, value);
            }

        }

        /// <summary>
        /// Held as a string, not a DateTime, so no parsing or format check happens here and any
        /// date arithmetic needs a conversion first.
        /// </summary>
        public String ExerciseDate
        {
            get
            {
                return GetValue<String>(() => ExerciseDate);
            }
            set
            {
                SetValue(() => ExerciseDate, value);
            }

        }

        public String OptionExchange
        {
            get
            {
                return GetValue<String>(() => OptionExchange);
            }
            set
            {
                SetValue(() => OptionExchange, value);
            }

        }

    }
}
