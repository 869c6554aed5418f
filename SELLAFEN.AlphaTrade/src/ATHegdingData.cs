/*
 * Holds one contract's hedging state as bindable properties: the contract and its market price,
 * the planned, ordered and traded amounts, the directions, and an OrderAction. Every property
 * except OrderPara reads and writes through the base class's GetValue and SetValue, keyed by an
 * expression naming the property. The copy constructor carries over only the contract and price
 * fields and starts the amounts fresh. Init clears the traded and planned figures for reuse and
 * keeps the contract, the prices and OrderAmount.
 */
using TORREBEX.WPF.Core;
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace SELLAFEN.AlphaTrade
{
    public class ATHegdingData : ViewModelBase
    {
        /// <summary>
        /// Starts with zero amounts, a zero price and a new OrderAction. ContractCode, LastPrice,
        /// PriceChangeRatio, ProgressBarValue and the two direction properties are not set here, so
        /// they hold whatever the base store yields for an unset value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ATHegdingData()
        {
            BusinessAmount = 0;
            PlanAmount = 0;
            OrderAmount = 0;
            BusinessPrice = 0;
            OrderPara = new OrderAction();
        }

        /// <summary>
        /// Copies ContractCode, LastPrice and PriceChangeRatio from data, but zeroes the amounts
        /// and BusinessPrice and gives the copy its own OrderAction, so the new item shares no
        /// order state with data. ProgressBarValue, FuturesEntrustBS and FuturesDirection are not
        /// copied. A null data throws NullReferenceException on the first read of
        /// data.ContractCode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ATHegdingData(ATHegdingData data)
        {
            ContractCode = data.ContractCode;
            BusinessAmount = 0;
            PlanAmount = 0;
            OrderAmount = 0;
            LastPrice = data.LastPrice;
            PriceChangeRatio = data.PriceChangeRatio;
            BusinessPrice = 0;
            OrderPara = new OrderAction();
        }

        /// <summary>
        /// Clears BusinessAmount, PlanAmount and BusinessPrice, but leaves OrderAmount, OrderPara
        /// and the contract and price fields as they are.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Init()
        {
            this.BusinessAmount = 0;
            this.PlanAmount = 0;
            this.BusinessPrice = 0.0;
        }

        public string ContractCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The lambda is only built as an expression tree that names the property for the
                // base store. It is never compiled or run here, so the getter does not call
                // itself. Every stored property below uses the same pattern.
                Expression<Func<string>> expression = (() => ContractCode);
                return GetValue(expression);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Expression<Func<string>> expression = (() => ContractCode);
                SetValue(expression, value);
            }
        }

        public double LastPrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Expression<Func<double>> expression = (() => LastPrice);
                return GetValue(expression);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Expression<Func<double>> expression = (() => LastPrice);
                SetValue(expression, value);
            }
        }

        public double PriceChangeRatio
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Expression<Func<double>> expression = (() => PriceChangeRatio);
                return GetValue(expression);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Expression<Func<double>> expression = (() => PriceChangeRatio);
                SetValue(expression, value);
            }
        }

        public double ProgressBarValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Expression<Func<double>> expression = (() => ProgressBarValue);
                return GetValue(expression);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Expression<Func<double>> expression = (() => ProgressBarValue);
                SetValue(expression, value);
            }
        }

        public EntrustBS FuturesEntrustBS
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Expression<Func<EntrustBS>> expression = (() => FuturesEntrustBS);
                return GetValue(expression);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Expression<Func<EntrustBS>> expression = (() => FuturesEntrustBS);
                SetValue(expression, value);
            }
        }

        public FuturesDirection FuturesDirection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Expression<Func<FuturesDirection>> expression = (() => FuturesDirection);
                return GetValue(expression);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Expression<Func<FuturesDirection>> expression = (() => FuturesDirection);
                SetValue(expression, value);
            }
        }

        /// <summary>
        /// PlanAmount, OrderAmount and BusinessAmount are plain ints with no range check here, so
        /// any value, including a negative one, is stored as given.
        /// </summary>
        public int PlanAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Expression<Func<int>> expression = (() => PlanAmount);
                return GetValue(expression);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Expression<Func<int>> expression = (() => PlanAmount);
                SetValue(expression, value);
            }
        }

        public int OrderAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Expression<Func<int>> expression = (() => OrderAmount);
                return GetValue(expression);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Expression<Func<int>> expression = (() => OrderAmount);
                SetValue(expression, value);
            }
        }

        public int BusinessAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Expression<Func<int>> expression = (() => BusinessAmount);
                return GetValue(expression);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Expression<Func<int>> expression = (() => BusinessAmount);
                SetValue(expression, value);
            }
        }

        public double BusinessPrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Expression<Func<double>> expression = (() => BusinessPrice);
                return GetValue(expression);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Expression<Func<double>> expression = (() => BusinessPrice);
                SetValue(expression, value);
            }
        }

        /// <summary>
        /// Unlike the other properties, OrderPara is an ordinary auto-property kept outside the
        /// base store, so assigning it makes no SetValue call.
        /// </summary>
        public OrderAction OrderPara { get; set; }
    }
}
