/*
 * Sets two order fields on any DependencyObject from a chosen entrust mode. Setting the
 * EntrustMode attached property runs one callback. That callback reads the StockType and
 * ExchangeType values already on the object and writes EntrustBS and EntrustProp. StockType and
 * ExchangeType must therefore be set before EntrustMode. Changing them afterwards does not
 * recompute anything, and neither does setting the same mode again, because WPF only raises the
 * callback when the value changes.
 */
using System.Linq.Expressions;
using System.Windows;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Core
{
    public class BusinessProperty
    {
        static void OnEntrustModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // This cast relies on the property's registered type, so e.NewValue is always an
            // EntrustMode.
            var entrustMode = (EntrustMode)e.NewValue;
            var stockType = GetStockType(obj);
            var exchangeType = GetExchangeType(obj);

            // Unknow and any mode without a case leave EntrustBS and EntrustProp as they were.
            switch (entrustMode)
            {
                case EntrustMode.Subscribe:
                    SetEntrustBS(obj, '1');
                    // A null StockType or ExchangeType fails these string comparisons, so the else
                    // branch is taken. Example: Purchase with "L" and "1" gives '1' and "LFC", and
                    // any other pair gives '1' and "L".
                    if (stockType == "L" && exchangeType == "1")
                    {
                        SetEntrustProp(obj, "LFS");
                    }
                    else
                    {
                        SetEntrustProp(obj, "3");
                    }
                    break;
                case EntrustMode.Purchase:
                    SetEntrustBS(obj, '1');
                    if (stockType == "L" && exchangeType == "1")
                    {
                        SetEntrustProp(obj, "LFC");
                    }
                    else
                    {
                        SetEntrustProp(obj, "L");
                    }
                    break;
                case EntrustMode.Redeem:
                    SetEntrustBS(obj, '2');
                    if (stockType == "L" && exchangeType == "1")
                    {
                        SetEntrustProp(obj, "LFR");
                    }
                    else
                    {
                        SetEntrustProp(obj, "L");
                    }
                    break;
                // Split, Merge and Transer ignore stock and exchange type and always set '2' with
                // a fixed code.
                case EntrustMode.Split:
                    SetEntrustBS(obj, '2');
                    SetEntrustProp(obj, "LFP");
                    break;
                case EntrustMode.Merge:
                    SetEntrustBS(obj, '2');
                    SetEntrustProp(obj, "LFM");
                    break;
                case EntrustMode.Transer:
                    SetEntrustBS(obj, '2');
                    SetEntrustProp(obj, "0");
                    break;
            }

        }

        /// <summary>
        /// The default is Unknow, so an object that is never given a mode never runs the callback
        /// and keeps the default EntrustBS and EntrustProp.
        /// </summary>
        public static readonly DependencyProperty EntrustModeProperty = DependencyProperty.RegisterAttached("EntrustMode", typeof(EntrustMode), typeof(BusinessProperty), new FrameworkPropertyMetadata(EntrustMode.Unknow, OnEntrustModeChanged));

        public static EntrustMode GetEntrustMode(DependencyObject obj)
        {
            return (EntrustMode)obj.GetValue(EntrustModeProperty);
        }
        public static void SetEntrustMode(DependencyObject obj, EntrustMode value)
        {
            obj.SetValue(EntrustModeProperty, value);
        }

        /// <summary>
        /// StockType and ExchangeType have no change callback; they are only read while the mode
        /// callback runs, and both default to null.
        /// </summary>
        public static readonly DependencyProperty StockTypeProperty = DependencyProperty.RegisterAttached("StockType", typeof(string), typeof(BusinessProperty), new FrameworkPropertyMetadata());

        public static string GetStockType(DependencyObject obj)
        {
            return (string)obj.GetValue(StockTypeProperty);
        }
        public static void SetStockType(DependencyObject obj, string value)
        {
            obj.SetValue(StockTypeProperty, value);
        }

        public static readonly DependencyProperty ExchangeTypeProperty = DependencyProperty.RegisterAttached("ExchangeType", typeof(string), typeof(BusinessProperty), new FrameworkPropertyMetadata());

        public static string GetExchangeType(DependencyObject obj)
        {
            return (string)obj.GetValue(ExchangeTypeProperty);
        }
        public static void SetExchangeType(DependencyObject obj, string value)
        {
            obj.SetValue(ExchangeTypeProperty, value);
        }

        /// <summary>
        /// EntrustBS defaults to '\0' until a mode sets it.
        /// </summary>
        public static readonly DependencyProperty EntrustBSProperty = DependencyProperty.RegisterAttached("EntrustBS", typeof(char), typeof(BusinessProperty), new FrameworkPropertyMetadata());

        public static char GetEntrustBS(DependencyObject obj)
        {
            return (char)obj.GetValue(EntrustBSProperty);
        }
        public static void SetEntrustBS(DependencyObject obj, char value)
        {
            obj.SetValue(EntrustBSProperty, value);
        }

        public static readonly DependencyProperty EntrustPropProperty = DependencyProperty.RegisterAttached("EntrustProp", typeof(string), typeof(BusinessProperty), new FrameworkPropertyMetadata());

        public static string GetEntrustProp(DependencyObject obj)
        {
            return (string)obj.GetValue(EntrustPropProperty);
        }
        public static void SetEntrustProp(DependencyObject obj, string value)
        {
            obj.SetValue(EntrustPropProperty, value);
        }
    }
}
