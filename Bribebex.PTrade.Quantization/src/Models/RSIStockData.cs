/*
 * Holds one row of stock data through the inherited GetValue and SetValue: a selection flag, the
 * stock's code, market and name, and its change, last price, circulation value and total balance.
 * Unlike the position models, the numeric properties are non-nullable decimals, so none of them
 * can be assigned null.
 */
using System;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    public class RSIStockData : BindableBase
    {
        public RSIStockData()
        {
        }

        /// <summary>
        /// The only bool here; as a value type it cannot be null, and what it reads before any
        /// assignment is decided by the base class's GetValue.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return GetValue<bool>(() => IsChecked);
            }
            set
            {
                SetValue(() => IsChecked, value);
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

        public String StockMic
        {
            get
            {
                return GetValue<String>(() => StockMic);
            }
            set
            {
                SetValue(() => StockMic, value);
            }
        }

        public String StockName
        {
            get
            {
                return GetValue<String>(() => StockName);
            }
            set
            {
                SetValue(() => StockName, value);
            }

        }

        /// <summary>
        /// Stored as given; nothing here fixes whether the value is a fraction or a percentage, so
        /// every writer and reader must use the same scale.
        /// </summary>
        public decimal ChangePct
        {
            get
            {
                return GetValue<Decimal>(() => ChangePct);
            }
            set
            {
                SetValue(() => ChangePct, value);
            }
        }
        public decimal LastPrice
        {
            get
            {
                return GetValue<Decimal>(() => LastPrice);
            }
            set
            {
                SetValue(() => LastPrice, value);
            }
        }

        /// <summary>
        /// Like the other decimals it is only stored, never derived here from price or any other
        /// property, so it stays unchanged until something assigns it again.
        /// </summary>
        public decimal CirculationValue
        {
            get
            {
                return GetValue<Decimal>(() => CirculationValue);
            }
            set
            {
                SetValue(() => CirculationValue, value);
            }

        }

        public decimal TotalBalance
        {
            get
            {
                return GetValue<Decimal>(() => TotalBalance);
            }
            set
            {
                SetValue(() => TotalBalance, value);
            }

        }

    }
}
