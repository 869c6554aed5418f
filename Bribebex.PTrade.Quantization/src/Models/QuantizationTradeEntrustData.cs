/*
 * Describes one entrust record for a bindable list: entrust number and time, stock, the EntrustBS
 * text, entrust and business price and amount, stock price and a status text, plus a selection
 * flag and a withdraw flag. Prices and amounts are nullable decimals, so a missing figure stays
 * null rather than becoming zero; the other fields are strings or bools.
 */
using Bribebex.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    public class QuantizationTradeEntrustData : BindableBase
    {
        public QuantizationTradeEntrustData()
        {
        }

        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        public bool IsCanWithDraw
        {
            // IsCanWithDraw is set by whoever fills the row; nothing here derives it from Status.
            get { return GetValue(() => IsCanWithDraw); }
            set { SetValue(() => IsCanWithDraw, value); }
        }

        public string EntrustNo
        {
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }

        public string EntrustTime
        {
            get { return GetValue(() => EntrustTime); }
            set { SetValue(() => EntrustTime, value); }
        }

        public string Stock
        {
            get { return GetValue(() => Stock); }
            set { SetValue(() => Stock, value); }
        }

        public string EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        public decimal? EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }

        public decimal? EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        public decimal? BusinessPrice
        {
            // The business price and amount sit beside the entrust pair, so both pairs can be
            // shown side by side, each nullable on its own.
            get { return GetValue(() => BusinessPrice); }
            set { SetValue(() => BusinessPrice, value); }
        }

        public decimal? BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        public decimal? StockPrice
        {
            get { return GetValue(() => StockPrice); }
            set { SetValue(() => StockPrice, value); }
        }
       
        public string Status
        {
            // Status is free text here, unlike the nullable int status on QuantizationTradeData.
            get { return GetValue(() => Status); }
            set { SetValue(() => Status, value); }
        }
    }
}
