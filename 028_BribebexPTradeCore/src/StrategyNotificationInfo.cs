using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using System;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Strategy alert row for binding. Every property is stored through BindableBase, so each
    /// change raises a notification.
    /// </summary>
    public class StrategyNotificationInfo:BindableBase
    {
        public DateTime TriggerTime
        {
            get { return GetValue(() => TriggerTime); }
            set { SetValue(() => TriggerTime, value, null); }
        }
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value, null); }
        }
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value, null); }
        }
        /// <summary>
        /// Buy/sell direction is a single char code, the same type used by the entrust request and
        /// the responses.
        /// </summary>
        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value, null); }
        }
        public EntrustAmountType EntrustAmountType
        {
            get { return GetValue(() => EntrustAmountType); }
            set { SetValue(() => EntrustAmountType, value, null); }
        }
        public int EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value, null); }
        }
        public EntrustPriceType EntrustPriceType
        {
            get { return GetValue(() => EntrustPriceType); }
            set { SetValue(() => EntrustPriceType, value, null); }
        }
        public double EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value, null); }
        }
        public char EntrustType
        {
            get { return GetValue(() => EntrustType); }
            set { SetValue(() => EntrustType, value, null); }
        }
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value, null); }
        }
    }
}
