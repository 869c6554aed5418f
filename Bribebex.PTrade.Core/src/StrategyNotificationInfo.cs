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
            set { SetValue(() => TriggerTime, value, (Action)null); }
        }
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value, (Action)null); }
        }
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value, (Action)null); }
        }
        /// <summary>
        /// Buy/sell direction is a single char code, the same type used by the entrust request and
        /// the responses.
        /// </summary>
        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value, (Action)null); }
        }
        public EntrustAmountType EntrustAmountType
        {
            get { return GetValue(() => EntrustAmountType); }
            set { SetValue(() => EntrustAmountType, value, (Action)null); }
        }
        public int EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value, (Action)null); }
        }
        public EntrustPriceType EntrustPriceType
        {
            get { return GetValue(() => EntrustPriceType); }
            set { SetValue(() => EntrustPriceType, value, (Action)null); }
        }
        public double EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value, (Action)null); }
        }
        public char EntrustType
        {
            get { return GetValue(() => EntrustType); }
            set { SetValue(() => EntrustType, value, (Action)null); }
        }
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value, (Action)null); }
        }
    }
}
