/*
 * Holds one row of RSI strategy monitoring as a bindable model: a selection flag, stock identity
 * text, strategy settings, order fields and timing values. No property has a field of its own.
 * Reads and writes go through the inherited GetValue and SetValue, each given a lambda naming the
 * property, so the value is stored by the base class. Most settings are kept as text, including
 * the period, K-line amount, rates and price, so nothing here checks their format or range. Only
 * RSIParams is a decimal, and only EntrustAmount, ExecuteTime and OverTime are integers.
 */
using System;
using System.Linq.Expressions;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// Instances are gathered into SumRSIStrategyMonitorData.Details, but this class keeps no
    /// reference back to that group.
    /// </summary>
    public class RSIStrategyMonitorData : BindableBase
    {
        /// <summary>
        /// Sets nothing, so each property starts with whatever the base class returns for a value
        /// that has not been set yet.
        /// </summary>
        public RSIStrategyMonitorData()
        {

        }

        public Boolean IsChecked 
        {
            get { return GetValue<Boolean>(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        public String StockCode
        {
            get { return GetValue<String>(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        public String StockMic
        {
            get { return GetValue<String>(() => StockMic); }
            set { SetValue(() => StockMic, value); }
        }

        public String StockCodeEx
        {
            get { return GetValue<String>(() => StockCodeEx); }
            set { SetValue(() => StockCodeEx, value); }
        }

        public String StockName
        {
            get { return GetValue<String>(() => StockName); }
            set { SetValue(() => StockName, value); }
        }        

        public String RSIPeriod
        {
            get { return GetValue<String>(() => RSIPeriod); }
            set { SetValue(() => RSIPeriod, value); }
        }

        public String KLineAmount
        {
            get { return GetValue<String>(() => KLineAmount); }
            set { SetValue(() => KLineAmount, value); }
        }

        /// <summary>
        /// Unlike the text settings around it, this one is a decimal, so callers can use it without
        /// parsing while the others need their own conversion.
        /// </summary>
        public Decimal RSIParams
        {
            get { return GetValue<Decimal>(() => RSIParams); }
            set { SetValue(() => RSIParams, value); }
        }

        public String CancelDeviateRate
        {
            get { return GetValue<String>(() => CancelDeviateRate); }
            set { SetValue(() => CancelDeviateRate, value); }
        }

        public  String RSIChange
        {
            get { return GetValue<String>(() => RSIChange); }
            set { SetValue(() => RSIChange, value); }
        }

        public String PriceChange
        {
            get { return GetValue<String>(() => PriceChange); }
            set { SetValue(() => PriceChange, value); }
        }

        public String PermissionTime
        {
            get { return GetValue<String>(() => PermissionTime); }
            set { SetValue(() => PermissionTime, value); }
        }

        public String EntrustBS
        {
            get { return GetValue<String>(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        /// <summary>
        /// The amount is an integer but EntrustPrice below is text, so any code that computes an
        /// order value must parse the price first.
        /// </summary>
        public int EntrustAmount
        {
            get { return GetValue<int>(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        public String ObStatus
        {
            get { return GetValue<String>(() => ObStatus); }
            set { SetValue(() => ObStatus, value); }
        }

        public String EntrustPrice
        {
            get { return GetValue<String>(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }

        /// <summary>
        /// ExecuteTime and OverTime are integers, whereas PermissionTime, ResetTime and CreateTime
        /// are strings, so the two groups cannot be compared without a conversion.
        /// </summary>
        public int ExecuteTime
        {
            get { return GetValue<int>(() => ExecuteTime); }
            set { SetValue(() => ExecuteTime, value); }
        }

        public int OverTime
        {
            get { return GetValue<int>(() => OverTime); }
            set { SetValue(() => OverTime, value); }
        }

        public String ResetTime
        {
            get { return GetValue<String>(() => ResetTime); }
            set { SetValue(() => ResetTime, value); }
        }

        public String CreateTime
        {
            get { return GetValue<String>(() => CreateTime); }
            set { SetValue(() => CreateTime, value); }
        }

  
    }
}
