/*
 * Holds one set of strategy settings as bindable properties stored through the inherited GetValue
 * and SetValue. RSIParams is the only decimal; every other setting, including IsWorking, PlanId,
 * RSIPeriod, KLineAmount and the ranges, is text. This class does no parsing and sets no bounds or
 * defaults for any of these values.
 */
using System;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    public class RSIStockSettingData : BindableBase
    {
        public RSIStockSettingData()
        {
        }

        /// <summary>
        /// A string rather than a bool, so any on/off meaning rests on which text values callers
        /// write and test for.
        /// </summary>
        public String IsWorking
        {
            get
            {
                return GetValue<String>(() => IsWorking);
            }
            set
            {
                SetValue(() => IsWorking, value);
            }

        }

        public String PlanId
        {
            get
            {
                return GetValue<String>(() => PlanId);
            }
            set
            {
                SetValue(() => PlanId, value);
            }

        }

        /// <summary>
        /// Period and KLineAmount are kept as text, so a non-numeric or empty value is accepted
        /// here and only fails where something converts it.
        /// </summary>
        public string RSIPeriod
        {
            get
            {
                return GetValue<string>(() => RSIPeriod);
            }
            set
            {
                SetValue(() => RSIPeriod, value);
            }

        }

        public string KLineAmount
        {
            get
            {
                return GetValue<string>(() => KLineAmount);
            }
            set
            {
                SetValue(() => KLineAmount, value);
            }

        }

        /// <summary>
        /// The one numeric setting; being a non-nullable decimal it cannot hold null, unlike the
        /// text settings around it.
        /// </summary>
        public decimal RSIParams
        {
            get
            {
                return GetValue<decimal>(() => RSIParams);
            }
            set
            {
                SetValue(() => RSIParams, value);
            }

        }
        public string RSIRange
        {
            get
            {
                return GetValue<string>(() => RSIRange);
            }
            set
            {
                SetValue(() => RSIRange, value);
            }

        }
        public string StockRange
        {
            get
            {
                return GetValue<string>(() => StockRange);
            }
            set
            {
                SetValue(() => StockRange, value);
            }

        }
        public string TrunOver
        {
            get
            {
                return GetValue<string>(() => TrunOver);
            }
            set
            {
                SetValue(() => TrunOver, value);
            }

        }
        /// <summary>
        /// A single string; if it lists several stocks, the way they are separated is not set by
        /// this class.
        /// </summary>
        public string StrategyStocks
        {
            get
            {
                return GetValue<string>(() => StrategyStocks);
            }
            set
            {
                SetValue(() => StrategyStocks, value);
            }

        }
    }
}
