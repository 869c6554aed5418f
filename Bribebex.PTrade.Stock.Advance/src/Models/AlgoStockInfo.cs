/*
 * Holds one stock row of an algorithmic order as bindable properties stored through BindableBase's
 * GetValue and SetValue. Only IsChecked and EntrustAmount pass OnAmountChanged as a SetValue
 * callback. That makes AmountChanged the single hook for selection or quantity changes, and it
 * carries no arguments saying which row or value changed. Clone builds a new row from another
 * instance's values.
 */
using System;
using System.Linq.Expressions;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public partial class AlgoStockInfo : BindableBase
    {
        /// <summary>
        /// Raised with no arguments, so subscribers must read the row's properties themselves to
        /// see what changed.
        /// </summary>
        public event Action AmountChanged;

        public string GradeType
        {
            get => GetValue(() => GradeType);
            set => SetValue(() => GradeType, value);
        }

        public bool IsChecked
        {
            get => GetValue(() => IsChecked);
            // Checking or unchecking a row counts as an amount change, since it passes the same
            // callback as EntrustAmount.
            set => SetValue(() => IsChecked, value, OnAmountChanged);
        }

        public string ExchangeType
        {
            get => GetValue(() => ExchangeType);
            set => SetValue(() => ExchangeType, value);
        }

        public string StockCode
        {
            get => GetValue(() => StockCode);
            set => SetValue(() => StockCode, value);
        }

        public string StockName
        {
            get => GetValue(() => StockName);
            set => SetValue(() => StockName, value);
        }

        public int EnableAmount
        {
            get => GetValue(() => EnableAmount);
            set => SetValue(() => EnableAmount, value);
        }

        public int SchemeEnableAmount
        {
            get => GetValue(() => SchemeEnableAmount);
            set => SetValue(() => SchemeEnableAmount, value);
        }

        public int EntrustAmount
        {
            get => GetValue(() => EntrustAmount);
            // The only quantity that has the callback; changes to EnableAmount or
            // SchemeEnableAmount never raise AmountChanged.
            set => SetValue(() => EntrustAmount, value, OnAmountChanged);
        }

        public double EntrustPrice
        {
            get => GetValue(() => EntrustPrice);
            set => SetValue(() => EntrustPrice, value);
        }

        public char EntrustBS
        {
            get => GetValue(() => EntrustBS);
            set => SetValue(() => EntrustBS, value);
        }

        public double PreClosePrice
        {
            get => GetValue(() => PreClosePrice);
            set => SetValue(() => PreClosePrice, value);
        }

        public char Status
        {
            get => GetValue(() => Status);
            set => SetValue(() => Status, value);
        }

        public double Ratio
        {
            get => GetValue(() => Ratio);
            set => SetValue(() => Ratio, value);
        }

        public SmartAlgoEntrustBs BasketEntrustBsInfo
        {
            get => GetValue(() => BasketEntrustBsInfo);
            set => SetValue(() => BasketEntrustBsInfo, value);
        }

        /// <summary>
        /// Reads only from the argument and never from this instance, so row.Clone(other) returns a
        /// copy of other, not of row.
        /// </summary>
        public AlgoStockInfo Clone(AlgoStockInfo info)
        {
            // AmountChanged is copied first, so the copy shares the source's subscribers. Any
            // callback SetValue makes for IsChecked or EntrustAmount later in this initializer can
            // already reach them.
            return new AlgoStockInfo
            {
                AmountChanged = info.AmountChanged,
                IsChecked = info.IsChecked,
                ExchangeType = info.ExchangeType,
                StockCode = info.StockCode,
                StockName = info.StockName,
                EnableAmount = info.EnableAmount,
                SchemeEnableAmount = info.SchemeEnableAmount,
                EntrustAmount = info.EntrustAmount,
                EntrustPrice = info.EntrustPrice,
                EntrustBS = info.EntrustBS,
                PreClosePrice = info.PreClosePrice,
                BasketEntrustBsInfo = info.BasketEntrustBsInfo,
                Status = info.Status,
                Ratio = info.Ratio,
                GradeType = info.GradeType,
            };
        }

        /// <summary>
        /// The null-conditional invoke makes this a no-op while nothing is subscribed.
        /// </summary>
        private void OnAmountChanged()
        {
            AmountChanged?.Invoke();
        }
    }
}
